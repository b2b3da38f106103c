/*
 * Switches an air column on and off from a button's ON and OFF events, toggling its particles,
 * lift trigger, rotating helix, heat mesh and extra colliders together, and starting or stopping a
 * looping sound. A trigger plays a sound when a matching collider enters. SetHeight resizes the
 * collider, particle lifetime, heat mesh and buoyancy surface together for one column height.
 */
using UnityEngine;

[SelectionBase]
public class AirBlower : ActivableByButton
{
    public enum AirBlowerState
    {
        ACTIVE,
        INACTIVE
    }

    [ReadOnly]
    public AirBlowerState CurrentState = AirBlowerState.INACTIVE;

    public float height = 12f;
    [Space]
    public ConstantTransformRotation helix;
    public ParticleSystem particles_air;
    private ParticleSystem.MainModule particles_mainModule;
    public BoxCollider2D collider_air;
    public BuoyancyEffector2D effector;
    public Collider2D[] collidersWhenActive;
    public MeshRenderer meshRenderer_heat;

    public LoopingAudioSource loop;
    public SFX_Object SFX_OnPikuEnter;
    public SFX_Object SFX_TurningOn;
    private float sfxCooldown = 0f;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // The cooldown is shared by everything that enters, so this sound plays at most once every
        // 0.5 seconds.
        if (sfxCooldown > Time.time) return;

        if (!collision.IsPiku()) return;

        GameManager.SoundSystem.PlayW_SFX(SFX_OnPikuEnter, collision.bounds.center);

        sfxCooldown = Time.time + 0.5f;
    }

    private void Start()
    {
        // With no button assigned, the blower changes state only through Reset.
        if (button)
        {
            button.Event_ON += OnActivation;
            button.Event_OFF += OnDeactivation;
        }

        // A blower marked active in the inspector only starts its loop here; the other parts are
        // not toggled.
        if (CurrentState == AirBlowerState.ACTIVE)
        {
            loop.Play(true);
        }
    }

    private void OnDeactivation(bool instant = false)
    {
        particles_air.Stop();
        ActivateActiveColliders(false);
        collider_air.enabled = false;
        helix.enabled = false;
        meshRenderer_heat.enabled = false;
        CurrentState = AirBlowerState.INACTIVE;

        loop.Stop(instant);
    }

    private void OnActivation(bool instant = false)
    {
        particles_air.Play();
        ActivateActiveColliders(true);
        collider_air.enabled = true;
        helix.enabled = true;
        meshRenderer_heat.enabled = true;
        CurrentState = AirBlowerState.ACTIVE;

        loop.Play(instant);
    }

    private void ActivateActiveColliders(bool shouldBeEnabled)
    {
        for (int i = 0; i < collidersWhenActive.Length; i++)
        {
            collidersWhenActive[i].enabled = shouldBeEnabled;
        }
    }

    public void Reset(bool shouldBeOn)
    {
        // Reset passes instant as true on to the loop's Play or Stop.
        if (shouldBeOn) OnActivation(true);
        else OnDeactivation(true);
    }

    public void SetHeight(float height)
    {
        particles_mainModule = particles_air.main;
        // Particle lifetime is height / 20, so a height of 12 gives 0.6 seconds.
        particles_mainModule.startLifetime = height / 2f / 10f;
        collider_air.size = new Vector2(collider_air.size.x, height + 1f);
        // The offset is half the new size, so the box spans local y from 0 to height + 1; for
        // height 12 the size is 13, the offset 6.5, and the box spans 0 to 13.
        collider_air.offset = new Vector2(collider_air.offset.x, collider_air.size.y / 2f);
        // The heat mesh's y scale becomes height + 1.4, for example 13.4 for height 12.
        meshRenderer_heat.transform.localScale = new Vector3(meshRenderer_heat.transform.localScale.x, height + 2f - 0.6f, meshRenderer_heat.transform.localScale.z);
        effector.surfaceLevel = height;
    }

    public override void GizmosUpdate()
    {
        // The gizmo sphere, one unit below the blower, is green while active and red otherwise.
        Gizmos.color = CurrentState == AirBlowerState.ACTIVE ? Color.green : Color.red;
        Gizmos.DrawSphere(transform.position - Vector3.up, 0.5f);
        base.GizmosUpdate();
    }
}
