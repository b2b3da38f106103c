/*
 * Forwards any trigger contact with Piku to the manager, passing itself so the manager knows which
 * waterball was touched.
 */
using UnityEngine;

public class Lake_Boss_Waterball : MonoBehaviour
{
    public Lake_Boss_Manager manager;
    public Rigidbody2D rb;
    public Transform meshTransform;
    public Collider2D collido;
    public MeshRenderer meshRenderer;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (!collision.IsPiku()) {
            return;
        }

        manager.CollisionWithWaterball(this);
    }
}
