/*
 * Drives a water cascade that an ActionHook turns on and off. Activation plays the particle system
 * and starts a looping water sound, and Update then fades that sound's multiplier up or down
 * before disabling itself. Particles entering a trigger feed the GrowingWater target through Add
 * until it reports isDone.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This script is handling a water cascade logic :
/// External Functions : Activate(), Deactivate()
/// External Variables : NONE
/// </summary>
public class WaterCascade : MonoBehaviour
{
    public GrowingWater water;
    public ActionHook hook;

    public ParticleSystem particles;
    /// <summary>
    /// Reusable buffer that GetTriggerParticles fills on each trigger callback; the initial
    /// capacity of one only seeds the list, which grows as needed.
    /// </summary>
    List<ParticleSystem.Particle> particlesOn = new List<ParticleSystem.Particle>(1);

    public SFX_Object SFX_WaterLoop;

    private SoundSystem_SFXPlayer SP_Water;
    private bool isActivated;
    /// <summary>
    /// Fade position of the sound multiplier, kept between 0 and 1 by Update.
    /// </summary>
    private float currentLerp;

    public void Start()
    {
        hook.ActivationEvent += Activate;
        hook.DeactivationEvent += Deactivate;
    }

    /// <summary>
    /// Starts the water particles and fades in the looping water sound
    /// </summary>
    public void Activate(bool instant = false)
    {
        isActivated = true;
        particles.Play();
        // A new loop is requested only when no player is held, so repeated activations do not
        // stack loops; Unity's bool conversion also treats a destroyed player as absent.
        if (!SP_Water)
        {
            SP_Water = GameManager.SoundSystem.PlayW_LoopingSFX(SFX_WaterLoop, particles.transform, 1F);
        }
        enabled = true;
    }

    public void Deactivate(bool instant = false)
    {
        isActivated = false;
        particles.Stop();
        if (SP_Water) { SP_Water.Stop(); }
        // Update must run so the multiplier can fall back to zero and the player reference can be
        // released.
        enabled = true;
    }

    private void Update()
    {
        if (!SP_Water)
        {
            enabled = false;
            return;
        }

        if (isActivated)
        {
            // Rises at 1.25 per second, so a fade-in from 0 lasts 0.8 seconds; the fade-out below
            // falls at 1 per second and takes a full second.
            currentLerp += Time.deltaTime * 1.25F;
            if (currentLerp >= 1F) { currentLerp = 1F; enabled = false; }

            SP_Water.SetMultiplier(currentLerp);
        }
        else
        {
            currentLerp -= Time.deltaTime;
            if (currentLerp <= 0F)
            {
                currentLerp = 0F;
                SP_Water.SetMultiplier(currentLerp);

                enabled = false;
                // Dropping the reference lets the next Activate request a fresh loop.
                SP_Water = null;
            }
            else
            {
                SP_Water.SetMultiplier(currentLerp);
            }
        }
    }

    void OnParticleTrigger()
    {
        if (water.isDone) { return; }
        particles.GetTriggerParticles(ParticleSystemTriggerEventType.Enter, particlesOn);

        // One Add per trigger callback, however many particles entered during it.
        if (particlesOn.Count > 0)
        {
            water.Add();
        }
    }
}
