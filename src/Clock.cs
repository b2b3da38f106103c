/*
 * Turns two clock hands clockwise about Z, the big one at 2 degrees per second and the small one
 * at 1. Each hand starts at a random angle whenever the clock becomes visible, and the component
 * stops updating while it is invisible.
 */
using UnityEngine;

public class Clock : MonoBehaviour
{
    public Transform smallThing, bigThing;

    private void OnBecameVisible()
    {
        smallThing.eulerAngles = Vector3.forward * Random.Range(0, 360);
        bigThing.eulerAngles = Vector3.forward * Random.Range(0, 360);
        enabled = true;
    }

    private void OnBecameInvisible()
    {
        enabled = false;
    }

    void Update()
    {
        bigThing.Rotate(-Vector3.forward, Time.deltaTime * 2f);

        smallThing.Rotate(-Vector3.forward, Time.deltaTime);
    }
}
