/*
 * Reports a goal to the manager when the ball enters from above. Any entry of the ball, even from
 * below, starts a 1.25-second window in which further entries are ignored.
 */
using UnityEngine;

public class COOP_Baskick_BasketTrigger : MonoBehaviour
{
    public Collider2D target;
    public COOP_Baskick manager;
    public int ID;

    public float LastTime;
    public SFX_Object SFX_Hoop;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (LastTime + 1.25f >= Time.time)
            return;

        if (collision != target)
            return;
        LastTime = Time.time;

        if (collision.bounds.center.y < transform.position.y)
            return;

        GameManager.SoundSystem.PlayW_SFX(SFX_Hoop, target.bounds.center);

        manager.Goal(ID);
    }
}
