/*
 * Shakes a tree when a Piku enters its 2D trigger or when LaunchEffect is called, with particles,
 * a wobble and a positioned sound.
 */
using UnityEngine;

public class TreeParticles : MonoBehaviour {

    public ParticleSystem particles;
    public Wobble wobbleScript;
    
    public void OnTriggerEnter2D(Collider2D collision) {

        if(!collision.IsPiku()) return;
        LaunchEffect();
                
    }

    private float cooldown;
    public SFX_Object SFX_InTree;
    public void LaunchEffect() {
        
        particles.Emit(5);
        wobbleScript.MakeItWobble();

        // Particles and wobble run on every call, but the sound plays at most once per 0.2 s.
        if(Time.time < cooldown) return;

        GameManager.SoundSystem.PlayW_SFX((SFX)SFX_InTree, particles.transform.position, 1f);
        cooldown = Time.time + 0.2f;
    }

}
