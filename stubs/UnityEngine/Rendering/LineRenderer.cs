// Stand-in for UnityEngine.LineRenderer: the point list is real storage (bounds come from it); widths and colours are state.
namespace UnityEngine
{
    public class LineRenderer : Renderer
    {
        Vector3[] points = new Vector3[0];

        public bool useWorldSpace { get; set; } = true;
        public bool loop { get; set; }
        public float widthMultiplier { get; set; } = 1f;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public Color startColor { get; set; } = new Color(1f, 1f, 1f, 1f);
        public Color endColor { get; set; } = new Color(1f, 1f, 1f, 1f);
        public int numCapVertices { get; set; }

        public int positionCount
        {
            get { return points.Length; }
            set
            {
                Vector3[] resized = new Vector3[Mathf.Max(0, value)];
                System.Array.Copy(points, resized, Mathf.Min(points.Length, resized.Length));
                points = resized;
            }
        }

        public void SetPosition(int index, Vector3 position)
        {
            // An out-of-range index is ignored silently here, where Unity logs an
            // index-out-of-bounds error.
            if (index >= 0 && index < points.Length)
            {
                points[index] = position;
            }
        }

        public Vector3 GetPosition(int index)
        {
            return index >= 0 && index < points.Length ? points[index] : Vector3.zero;
        }

        // Like Unity: copies as many points as both sides hold; positionCount is not changed.
        public void SetPositions(Vector3[] positions)
        {
            int count = Mathf.Min(positions.Length, points.Length);
            System.Array.Copy(positions, points, count);
        }

        public int GetPositions(Vector3[] positions)
        {
            int count = Mathf.Min(positions.Length, points.Length);
            System.Array.Copy(points, positions, count);
            return count;
        }

        internal override Bounds WorldBounds()
        {
            Transform t = transform;
            if (points.Length == 0 || (!useWorldSpace && t == null))
            {
                return base.WorldBounds();
            }
            Bounds box = new Bounds(points[0], Vector3.zero);
            for (int i = 1; i < points.Length; i++)
            {
                box.Encapsulate(points[i]);
            }
            if (!useWorldSpace)
            {
                box = TransformBounds(t.localToWorldMatrix, box);
            }
            float halfWidth = widthMultiplier * Mathf.Max(startWidth, endWidth) * 0.5f;
            box.Expand(halfWidth * 2f);
            return box;
        }
    }
}
