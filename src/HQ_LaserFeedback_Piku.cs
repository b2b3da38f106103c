/*
 * Sits on Piku's body and notices when a switched-on HQ_Laser beam touches it (as a trigger or a
 * collision): isHit becomes true, the hit mark shows and a sound plays. It stays hit until Reset(),
 * which an HQ_Room calls when it puts the room back.
 */
using UnityEngine;

public class HQ_LaserFeedback_Piku : MonoBehaviour
{
    [ReadOnly] public bool isHit;
    public Renderer renderer_hit;
    public SFX_Object SFX_Hit;

    private void Start()
    {
        if (renderer_hit != null)
            renderer_hit.enabled = isHit;
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        CheckLaser(collision);
    }

    private void OnTriggerStay2D(Collider2D collision)
    {
        CheckLaser(collision);
    }

    private void OnCollisionEnter2D(Collision2D collision)
    {
        CheckLaser(collision.collider);
    }

    private void CheckLaser(Collider2D collision)
    {
        if (isHit || collision == null || !collision.enabled)
            return;

        HQ_Laser laser = collision.GetComponentInParent<HQ_Laser>();
        if (laser == null || laser.isOpen)
            return;

        Hit();
    }

    public void Hit()
    {
        if (isHit)
            return;

        isHit = true;
        if (renderer_hit != null)
            renderer_hit.enabled = true;
        if (SFX_Hit != null)
            GameManager.SoundSystem.PlayW_SFX(SFX_Hit, transform.position);
    }

    public void Reset()
    {
        isHit = false;
        if (renderer_hit != null)
            renderer_hit.enabled = false;
    }
}
