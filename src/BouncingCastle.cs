/*
 * Acts as a bounce pad. When something passing the IsPiku check lands on top, it plays a bounce
 * sound at the contact point and wiggles its own scale through autoJuicer. It then makes
 * LevelSpecific.S.lastAskedPiku jump and rumbles that Piku's player's controller.
 */
using UnityEngine;

public class BouncingCastle : MonoBehaviour
{
    public AutoJuicer autoJuicer;

    public SFX_Object SFX_Bounce;
    public RumbleAsset rumble_onBounce;

    public Collider2D collido;

    public float rumble_onBounce_duration = 0.1f;
    public float jumpForce = 10f;

    [Space]
    public Vector2 wiggle_amplitude;
    public float wiggle_speed = 1f;
    public float wiggle_duration = 1f;

    public void OnCollisionEnter2D(Collision2D collision)
    {
        if (!collision.collider.IsPiku())
        {
            return;
        }

        // Only contacts within 0.1 units of the collider's top count. With the top at y 3, a
        // contact at 2.85 is ignored as a side or underside hit.
        if (collision.contacts[0].point.y < collido.bounds.max.y - 0.1f)
        {
            return;
        }

        GameManager.SoundSystem.PlayW_SFX(SFX_Bounce, collision.contacts[0].point, 1f);
        autoJuicer.Launch_Wiggle(wiggle_amplitude, wiggle_speed, wiggle_duration);

        MakeItjump(LevelSpecific.S.lastAskedPiku);
    }

    private void MakeItjump(Piku npc)
    {
        npc.Jump(jumpForce, true);

        PlayerManager.S.GetPlayer(npc.PlayerID).Vibrate_OneShot(rumble_onBounce, rumble_onBounce_duration);
    }
}
