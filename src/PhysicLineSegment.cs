/*
 * One link of a PhysicLine: its body, its collider and the joint holding it to the link before it
 * (to the line's first pin for the first link).
 */
using UnityEngine;

[System.Serializable]
public class PhysicLineSegment
{
    public Rigidbody2D rb;
    public Collider2D collider;
    public Joint2D joint;
}
