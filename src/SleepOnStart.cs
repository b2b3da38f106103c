/*
 * Puts the Rigidbody2D on the same GameObject to sleep at Start. That GameObject needs one.
 */
using UnityEngine;

public class SleepOnStart : MonoBehaviour
{
    void Start()
    {
        GetComponent<Rigidbody2D>().Sleep();
    }

}
