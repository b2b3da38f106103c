/*
 * Turns an object about its vertical axis to face the target each frame; when a VisibilityDetector
 * is set, it runs only while visible.
 */
using UnityEngine;

public class PikuKart_LookAt : MonoBehaviour
{
    public float speed = 7;

    public Transform selfTransform;

    public Transform target;
    public VisibilityDetector vd;

    void Start()
    {
        if (vd)
        {
            vd.Event_OnVisibilityChange += OnVisibilityChanged;
        }
    }

    private void OnVisibilityChanged(bool isVisible)
    {
        this.enabled = isVisible;
    }

    private void Update()
    {
        var targetPos = target.position;
        // Flattening the target to this object's height keeps the rotation to yaw only.
        targetPos.y = selfTransform.position.y;
        selfTransform.LookAt(targetPos);
    }
}
