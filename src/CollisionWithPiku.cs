/*
 * Tells its listeners which Piku touched it: OnCollisionEvent is raised with that Piku when a collision
 * or a trigger contact starts with a player's body. Contacts with anything else are ignored.
 */
using System;
using UnityEngine;

public class CollisionWithPiku : MonoBehaviour
{
    public Action<Piku> OnCollisionEvent;

    private void OnCollisionEnter2D(Collision2D collision)
    {
        Raise(collision.collider);
    }

    private void OnTriggerEnter2D(Collider2D collision)
    {
        Raise(collision);
    }

    private void Raise(Collider2D collision)
    {
        Piku piku;
        if (LevelSpecific.S == null || !LevelSpecific.S.IsPiku(collision, out piku))
            return;

        if (OnCollisionEvent != null)
            OnCollisionEvent(piku);
    }
}
