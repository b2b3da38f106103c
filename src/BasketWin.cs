/*
 * Celebrates a basket: when an object on a layer in layerMask enters the trigger while the hoop is
 * visible, it plays win particles, horn and score sounds, a camera shake and controller rumble.
 * Triggers less than one second after the last celebration are ignored.
 */
using UnityEngine;

public class BasketWin : MonoBehaviour
{
    public SFX_Object SFX_Horns;
    public SFX_Object SFX_Score;
    public ParticleSystem Particles_Win;
    public ParticleSystem particles_boom;
    public VisibilityDetector vd;

    public RumbleAsset rumbleGoal;
    public LayerMask layerMask;

    private float LastTime;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        // LastTime is updated only after a celebration, so the one-second window runs from the
        // last goal, not from the last entry.
        if (LastTime + 1f > Time.time) return;
        if (!vd.isVisible) return;

        if (!collision.gameObject.layer.IsInLayerMask(layerMask))
            return;

        Particles_Win.Play();
        particles_boom.Play();
        GameManager.SoundSystem.PlayW_SFX(SFX_Horns, 0.45f);
        GameManager.SoundSystem.PlayW_SFX(SFX_Score, transform.position, 1);
        LevelSpecific.S.PikuCam.Shake(0.5f, 2f);
        // The rumble always goes to Piku's player, whoever scored.
        PlayerManager.S.GetPlayer(LevelSpecific.S.Piku.PlayerID).Vibrate_OneShot(rumbleGoal, 0.3f);
        LastTime = Time.time;
    }
}
