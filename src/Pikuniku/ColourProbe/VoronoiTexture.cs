/*
 * Builds a Delaunay triangulation over the colour probes under this object and answers colour
 * queries by finding the triangle that contains a point. Triangulate gathers the child probes,
 * passes them to the triangulator and wraps each index triangle together with the same point list.
 * FindTriangle and GetColorAtPosition read the cached Triangles, so Triangulate must run first.
 * Probe children clamp themselves to Area. Awake fits an optional preview quad to Area, and gizmos
 * draw the area and, once it exists, the triangulation.
 */
using System.Collections.Generic;
using Triangulator;
using Triangulator.Geometry;
using UnityEngine;
using UnityEngine.Rendering;

namespace Pikuniku.ColourProbe
{
    [ExecuteInEditMode]
    public class VoronoiTexture : MonoBehaviour
    {
        /// <summary>
        /// Filled in GetComponentsInChildren order; triangle indices refer to this order.
        /// </summary>
        ColourProbe[] Probes;
        DelaunayTriangle[] Triangles;
        RadialProbe[] RadialProbes;

        [Header("Probe Area")]
        public ColourProbe ProbeSW;
        public ColourProbe ProbeSE;
        public ColourProbe ProbeNE;
        public ColourProbe ProbeNW;

        [Header("Texture")]
        public Texture2D Texture;
        public Material Material;

        [Header("Preview")] 
        public bool LivePreview;
        public bool Preview;
        [Space]
        public GameObject PreviewQuad;
        [Range(-10,10)]
        public float PrevieqQuadZ;


        [Space]
        public Rect Area = Rect.zero;
        [Space]
        public int Width = 1024;
        public int Height = 1024;
        public TextureFormat Format = TextureFormat.RGB24;

        ///////////////////////////////////////////////////////////////////////////////////////////


        void Awake()
        {
            if (PreviewQuad != null)
            {
                // The quad is parented first so that the world position set next is kept as given.
                PreviewQuad.transform.parent = transform;
                PreviewQuad.transform.position = new Vector3(Area.center.x, Area.center.y, PrevieqQuadZ);
                // Local scale matches Area only while this object's own scale is one.
                PreviewQuad.transform.localScale = new Vector3(Area.size.x, Area.size.y, 1);
                PreviewQuad.GetComponent<Renderer>().material = Material;
            }
        }


        public void Triangulate()
        {
            //Get probes
            Probes = GetComponentsInChildren<ColourProbe>();

            //Get voronoi triangles
            List<Point> points = new List<Point>();
            foreach (var p in Probes)
                points.Add(p);

            // Throws ArgumentException when fewer than three probes are found. Three temporary
            // bounding vertices are appended to points and removed again, so the returned indices
            // still index points.
            List<Triangle> triangles = Delauney.Triangulate(points);
            Triangles = new DelaunayTriangle[triangles.Count];
            for (int i = 0; i < triangles.Count; i++)
            {
                // The same list is passed in so each triangle's indices resolve to the probes they
                // came from.
                Triangles[i] = new DelaunayTriangle(triangles[i], points);
            }
        }


        Color BlendRadialProbes(Color color, Vector2 point)
        {
            // Probes are applied in array order, with each result feeding the next, so later
            // probes blend over earlier ones.
            foreach (var probe in RadialProbes)
            {
                color = probe.BlendColourAtPosition(color, point);
            }

            return color;
        }


        public Color GetColorAtPosition(Vector2 point)
        {
            var triangle = FindTriangle(point);
            // Magenta marks a point that lies in no triangle, for example one outside the probes'
            // convex hull.
            if (triangle == null) return Color.magenta;

            return triangle.GetColour(point);
        }


        public DelaunayTriangle FindTriangle(Vector2 point)
        {
            // The first triangle whose IsPointInside accepts the point wins, so a point on a
            // shared edge goes to the earlier triangle.
            foreach (var triangle in Triangles)
            {
                if (triangle.IsPointInside(point)) return triangle;
            }

            return null;
        }


        void OnDrawGizmos()
        {
            // The outline is only drawn once Triangulate has filled Triangles.
            if (Triangles == null) return;

            Gizmos.color = Color.white;
            Gizmos.DrawWireCube(Area.center, Area.size);
        }

        void OnDrawGizmosSelected()
        {
            Gizmos.color = new Color(1,1,1,0.25f);
            Gizmos.DrawCube(Area.center, Area.size);
            
            

            // The fill above is drawn even before triangulation; the edges need Triangles.
            if (Triangles == null) return;


            foreach (var triangle in Triangles)
            {
                Debug.DrawLine((Vector2)triangle.Probe1, (Vector2)triangle.Probe2, new Color(1, 1, 1, 0.5f));
                Debug.DrawLine((Vector2)triangle.Probe2, (Vector2)triangle.Probe3, new Color(1, 1, 1, 0.5f));
                Debug.DrawLine((Vector2)triangle.Probe3, (Vector2)triangle.Probe1, new Color(1, 1, 1, 0.5f));
            }
        }

    }
}
