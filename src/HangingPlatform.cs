/*
 * Keeps rope lines drawn between moving points of a hanging platform and can play a creak when it
 * is stepped on. Start sizes each line's buffer to its point count; Update redraws every line from
 * the points' world positions at a fixed z, skipping frames where the rigidbody is asleep.
 */
using Pikuniku;

using UnityEngine;

using System;

public class HangingPlatform : MonoBehaviour
{
    public Rigidbody2D rb;

    [Serializable]
    public class Line
    {
        public LineRenderer lineRenderer;
        public Transform[] points;
        private Vector3[] positions;

        public float zIndex = 5.0f;

        /// <summary>
        /// Setup must run first, because it creates the positions array that Draw fills.
        /// </summary>
        public void Draw()
        {
            for (int i = 0; i < points.Length; i++)
            {
                positions[i] = points[i].position;
                positions[i].z = zIndex;
            }

            lineRenderer.SetPositions(positions);
        }

        public void Setup()
        {
            lineRenderer.positionCount = points.Length;
            positions = new Vector3[lineRenderer.positionCount];
        }
    }

    public Line[] lines;

    [Space] public bool withSound;
    public SpecialPlatform sp;
    public SFX_Object SFX_Screach;
    private float cooldown;

    public void Start()
    {
        for (int i = 0; i < lines.Length; i++)
        {
            lines[i].Setup();
        }

        if (withSound)
        {
            sp.ActivationEvent += PlayScreachSound;
        }
    }

    public void Update()
    {
        if (rb.IsSleeping())
            return;

        for (int i = 0; i < lines.Length; i++)
        {
            lines[i].Draw();
        }
    }

    public void PlayScreachSound(Piku piku)
    {
        // A step within 0.2 s of the last sound plays nothing.
        if (cooldown > Time.time)
            return;

        cooldown = Time.time + 0.2f;

        GameManager.SoundSystem.PlayW_SFX(SFX_Screach, rb.position, 1.0f);
    }
}
