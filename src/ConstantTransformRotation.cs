/*
 * Spins a Transform about its local axes, axis holding the speed about each in degrees per second.
 */
using UnityEngine;

public class ConstantTransformRotation : MonoBehaviour
{
    public Transform selfTransform;
    public Vector3 axis = new Vector3(0, 0, 90);

    void Awake()
    {
        if (selfTransform == null)
            selfTransform = transform;
    }

    void Update()
    {
        selfTransform.Rotate(axis * Time.deltaTime, Space.Self);
    }
}
