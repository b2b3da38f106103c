// Stand-in for the JellyMesh plug-in's reference point: one body of the soft body, with its collider.
using UnityEngine;

public class JellyMeshReferencePoint : MonoBehaviour
{
    public CircleCollider2D Collider2D;
    public Rigidbody2D Body2D;

    public GameObject GameObject
    {
        get { return gameObject; }
    }
}
