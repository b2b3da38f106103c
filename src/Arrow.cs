/*
 * Forwards collisions to its launcher only while active; Activate and Deactivate switch the flag
 * and the collider together.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class Arrow : MonoBehaviour
{
    public Rigidbody2D rb;
    public Collider2D collido;
    public ArrowLauncher launcher;
    public bool isActive = false;


    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (!isActive)
        { return; }

        launcher.OnCollision(collision, this);
    }

    public void Deactivate()
    {
        collido.enabled = false;
        isActive = false;
    }

    public void Activate()
    {
        collido.enabled = true;
        isActive = true;
    }
}
