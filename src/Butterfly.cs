/*
 * Flaps the wings by ping-ponging their x scale between 1 and 0.4. At speed 15 a full cycle takes
 * 2/15 s, about 0.13 s, and the random phase set in Start keeps butterflies out of step.
 */
using UnityEngine;

public class Butterfly : MonoBehaviour
{
    public Transform transform_wings;
    public float speed = 15f;

    private float random;

    private const float maxScale = 1f;
    private const float minScale = 0.4f;

    /// <summary>
    /// y and z stay at 1, overwriting any other scale set on the wings each frame.
    /// </summary>
    private Vector3 currentScale = Vector3.one;

    private void Start()
    {
        random = Random.value;
    }

    private void Update()
    {
        currentScale.x = Mathf.Lerp(maxScale, minScale, Mathf.PingPong(Time.time * speed + random, 1f));
        transform_wings.localScale = currentScale;
    }
}
