/*
 * One of the triggers placed round a co-op loop: whatever enters it is passed on to the loop, with
 * this trigger, so the loop can tell on which side of the circle the car is.
 */
using UnityEngine;

public class Looping_Collision : MonoBehaviour
{
    public TwoPlayers_Looping.TriggerPosition position;
    public TwoPlayers_Looping looping;

    private void Awake()
    {
        if (looping == null)
            looping = GetComponentInParent<TwoPlayers_Looping>();
    }

    private void OnTriggerEnter2D(Collider2D hit)
    {
        if (looping != null)
            looping.HasCollided(hit, this);
    }
}
