/*
 * Pulls a Transform toward a target each frame: influence 0 leaves it where it is, 1 puts it on the
 * target.
 */
using UnityEngine;

public class TransformFollowTransform : MonoBehaviour
{
    public Transform selfTransform;
    public Transform target;
    [Range(0, 1)] public float influence = 1;

    void Awake()
    {
        if (selfTransform == null)
            selfTransform = transform;
    }

    void LateUpdate()
    {
        if (target)
            selfTransform.position = Vector3.Lerp(selfTransform.position, target.position, influence);
    }
}
