/*
 * Chase camera that, each physics step, eases toward a point behind and above the target and turns
 * to look at the target's position shifted by offset_rotation.
 */
using UnityEngine;
using UnityEngine.Rendering;

public class PikuKart_Camera : MonoBehaviour
{
    public float pos_speed = 15;
    public float rot_speed = 15;

    public Transform target;

    public Vector3 offset_position;
    public Vector3 offset_rotation;
    public Transform selfTransform;

    public LayerMask layer_ground;

    RaycastHit[] rayHit = new RaycastHit[1];

    private void FixedUpdate()
    {
        Vector3 desiredPos = Vector3.zero;
        Vector3 desiredRot = target.forward;

        // offset_position.x is the distance behind along the target's forward and .y the height
        // along its up; with a 0.02 s step, pos_speed 15 closes 30% of the gap per step.
        desiredPos = -target.forward * offset_position.x;
        desiredPos = desiredPos + target.up * offset_position.y;

        desiredPos.x = desiredPos.x + target.position.x;
        desiredPos.y = desiredPos.y + target.position.y;
        desiredPos.z = desiredPos.z + target.position.z;

        selfTransform.position = Vector3.Lerp(selfTransform.position, desiredPos, Time.deltaTime * pos_speed);
        selfTransform.rotation = Quaternion.Lerp(selfTransform.rotation, 
            Quaternion.LookRotation((target.position + offset_rotation )- desiredPos),  Time.deltaTime * rot_speed);
    }
}
