/*
 * Draws a rope by copying each segment's world position into the required LineRenderer every
 * frame.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;

[RequireComponent(typeof(LineRenderer))]
public class RopeDrawing : MonoBehaviour
{
    /// <summary>
    /// Groups the components of one rope link. Only transform is read in this file.
    /// </summary>
    [Serializable]
    public class RopeSegment
    {
        public Transform transform;
        public Rigidbody2D rb;
        public Joint2D joint;
        public Collider2D collider;
    }

    public Vector3[] points;

    public Rigidbody2D rb1;
    public Rigidbody2D rb2;

    public LineRenderer lineRenderer;

    public List<RopeSegment> segments = new List<RopeSegment>();

    public float lineWidth;

    public float lineSegmentLength;

    public Vector3[] unsmoothedPoints;

    public Rigidbody2D[] ropeRigidbodies;

    public bool withColliders;
    public bool withLimits;
    public float limits = 90;

    public float linearDrag = 0.5f;
    public float angularDrag = 0.5f;

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        // Point i comes from segments[i], so the list needs at least as many entries as the
        // LineRenderer's positionCount.
        for (int i = 0; i < lineRenderer.positionCount; i++)
        {
            lineRenderer.SetPosition(i, segments[i].transform.position);
        }
    }
}
