/*
 * Holds what rideable objects share: passenger, seat, horizontal input, rigidbody and the boarding
 * action module.
 */
using UnityEngine;

public class Vehicle : MonoBehaviour {

    [ReadOnly]
    public NPC passenger;
    public Transform passengerSeat;
    [ReadOnly]
    public float axisHorizontal;
    [ReadOnly]
    public int lastAxisHorizontal;


    public Rigidbody2D rb;

    public ActionModule actionModule;
    public bool canBeEntered = true;
}
