/*
 * Animates points sliding between firstPoint and lastPoint, and redraws a LineRenderer through
 * both endpoints plus every moving point, ordered by x. Each SortableStuff travels from one end to
 * the other over a time proportional to the distance, and dips downward mid-way. Update advances
 * every point, drops finished ones and redraws. It stops updating once the list is empty.
 */
using System.Collections.Generic;
using UnityEngine;

public class SortVector3 : MonoBehaviour
{
    public Transform firstPoint;
    public Transform lastPoint;
    public LineRenderer line;

    public bool active = false;

    public List<SortableStuff> listo = new List<SortableStuff>();
    public List<Vector3> linePoints = new List<Vector3>(50);

    public void RemoveTrash()
    {
        // Each pass removes at most one finished entry and then rescans from the start. It ends
        // after a pass that removes nothing.
        bool finished = false;
        while (!finished)
        {
            bool changed = false;
            for (int i = 0; i < listo.Count; i++)
            {
                if (listo[i].isDone)
                {
                    listo.RemoveAt(i);
                    changed = true;
                    break;
                }
            }

            if (!changed) finished = true;
        }
    }

    public int CompareVec3X(Vector3 a, Vector3 b)
    {
        // Points are sorted by descending x. The comparer never returns 0, so two points with
        // equal x both compare as 1.
        return (a.x - b.x > 0) ? -1 : 1;
    }

    public void DrawLine()
    {
        linePoints.Clear();
        // Both endpoints are added on every redraw, so the line always spans the full length.
        linePoints.Add(firstPoint.position);
        linePoints.Add(lastPoint.position);
        for (int i = 0; i < listo.Count; i++)
        {
            linePoints.Add(listo[i].point);
        }
        linePoints.Sort(CompareVec3X);

        line.positionCount = linePoints.Count;
        line.SetPositions(linePoints.ToArray());
    }

    public void Update()
    {

        if (active)
        {
            if (listo.Count == 0)
            {
                // When the list is empty, nothing is redrawn and the LineRenderer keeps its last
                // shape.
                active = false;
                return;
            }
            for (int i = 0; i < listo.Count; i++)
            {
                listo[i].SetPoint();
            }

            // Finished points are removed only after their final position is computed, so the
            // redraw uses the updated list.
            RemoveTrash();

            DrawLine();
        }
    }

    [ExposeInEditor(RuntimeOnly = true)]
    public void AddLeftPoint()
    {
        // Direction 1 travels from the endpoint with the lower x to the one with the higher x.
        listo.Add(new SortableStuff(this, 1));
        active = true;
    }

    [ExposeInEditor(RuntimeOnly = true)]
    public void AddRightPoint()
    {
        // Direction -1 travels from the endpoint with the higher x to the one with the lower x.
        listo.Add(new SortableStuff(this, -1));
        active = true;
    }

    [ExposeInEditor(RuntimeOnly = true)]
    public void AddDouble()
    {
        this.listo.Add(new SortableStuff(this, -1));
        this.listo.Add(new SortableStuff(this, 1));
        active = true;
    }

    [System.Serializable]
    public class SortableStuff
    {
        public NPC npc;
        public int direction = 1;
        public Vector3 point = Vector3.zero;
        public float lerp;
        private float StartTime;
        private Vector3 startPosition;
        private Vector3 endPosition;
        public bool isDone = false;

        /// <summary>
        /// The depth, in units, of the dip at the middle of the trip.
        /// </summary>
        float mass = 2.5f;
        private float duration = 5f;

        public SortableStuff(SortVector3 zipline, int direction)
        {
            this.direction = direction;

            if (direction == 1)
            {
                startPosition = zipline.firstPoint.position.x < zipline.lastPoint.position.x ? zipline.firstPoint.position : zipline.lastPoint.position;
                endPosition = zipline.firstPoint.position.x < zipline.lastPoint.position.x ? zipline.lastPoint.position : zipline.firstPoint.position;
            }
            else
            {
                startPosition = zipline.firstPoint.position.x > zipline.lastPoint.position.x ? zipline.firstPoint.position : zipline.lastPoint.position;
                endPosition = zipline.firstPoint.position.x > zipline.lastPoint.position.x ? zipline.lastPoint.position : zipline.firstPoint.position;
            }
            point = startPosition;
            // The duration overwrites the default: 0.1 s per unit, so 20 units apart gives 2 s.
            duration = Vector2.Distance(startPosition, endPosition) * 0.1f;
            StartTime = Time.time;
        }


        public void SetPoint()
        {
            // InverseLerp clamps to 0..1, so the point stays at endPosition once time runs out.
            lerp = Mathf.InverseLerp(StartTime, StartTime + duration, Time.time);
            point = Vector3.Lerp(startPosition, endPosition, lerp);

            // The dip is symmetric about the midpoint, because past 0.5 it uses 1 - lerp. Lerp
            // values of 0.25 and 0.75 give the same drop.
            float calculatedMass = lerp > 0.5f ? EasingFunction.EaseOutCubic(0, 1f, 1f - lerp) : EasingFunction.EaseOutCubic(0, 1f, lerp);
            point.y -= (mass * calculatedMass);
            if (lerp >= 1f) this.isDone = true;
        }
    }
}
