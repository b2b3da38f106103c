/*
 * A rectangular body of water whose top edge is a row of springs. CreateMesh builds a strip of
 * quads with one WaterPoint on each column's top vertex, and sizes the trigger collider and
 * buoyancy to Size. Bodies entering or leaving the trigger push the nearest point's velocity.
 * FixedUpdate runs each point's spring and then spreads height differences to neighbours. Update
 * writes the heights plus travelling sine waves into the mesh. Both updates run only while the
 * renderer is visible, and Start must build Points first.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Pikuniku.Water
{
    [ExecuteInEditMode]
    [RequireComponent(typeof(MeshRenderer))]
    [RequireComponent(typeof(MeshFilter))]
    [RequireComponent(typeof(BuoyancyEffector2D))]
    public class Water : MonoBehaviour
    {
        [Header("Construction")]
        public MeshFilter MeshFilter;
        public Vector2 Size;
        public BoxCollider2D collider;
        public BuoyancyEffector2D buoyancy;

        /// <summary>
        /// Columns per metre of Size.x, floored; for example, 3 m at 2 per metre gives 6 columns of
        /// quads and 7 points.
        /// </summary>
        public float WavesPerMeter = 2f;
        /// <summary>
        /// Per-point height transfers computed during one spreading pass and applied after it.
        /// </summary>
        float[] _leftDeltas;
        float[] _rightDeltas;

        [Header("Behaviour")]
        public float SpringConstant = 0.02f;
        public float Damping = 0.04f;
        public float Spread = 0.05f;
        public int Iterations = 8;
        public float MaxVelocity = 1f;

        [Header("Splashes")]
        WaterPoint[] Points;

        [Space]
        public bool CheckForJelly = false;
        [Range(0f, 1f)]
        public float JellyMultiplier = 1f;

        public SFX_Object SFX_WaterSplash;
        /// <summary>
        /// Time.time after which the next splash sound may play. It is shared by every body
        /// touching this water.
        /// </summary>
        float splashCooldown;
        float splashCooldownDuration = 0.5f;

        [Header("Waves")]
        public bool MovingWaves = true;
        public float WaveHeight = .1f;
        public float WaveSpeed = 1f;
        public float WavePeriod = 10f;
        [Space]
        public float MaxHeightLeft = 1.0f;
        public float MaxHeightRight = 1.0f;

        List<Vector3> vertices;

        bool _updateMesh;

        void Start()
        {
            CreateMesh();

            vertices = new System.Collections.Generic.List<Vector3>();
            MeshFilter.sharedMesh.GetVertices(vertices);
        }

        void Update()
        {
            if (!_updateMesh) return;

            Vector3 p;
            for (int i = 0; i < Points.Length; i++)
            {
                p = vertices[Points[i].VertexIndex];
                // Absolute height: Size.y is the resting surface, and the spring offset Y is added
                // on top.
                p.y = Size.y + Points[i].Y;

                if (MovingWaves)
                {
                    // Subtracts two sines that travel in opposite directions, the second lower and
                    // 1.25 times faster. With MovingWaves off, the surface shows only the spring
                    // heights.
                    p.y -= Utils.Sin(Points[i].X + Time.time * WaveSpeed, 0, WaveHeight, WavePeriod) - Utils.Sin(Points[i].X - Time.time * WaveSpeed * 1.25f, 0, WaveHeight * 0.55f, -WavePeriod * 1.25f);
                }

                vertices[Points[i].VertexIndex] = p;
            }

            // Caps only the first and last columns, and only upward, at Size.y plus MaxHeightLeft
            // or MaxHeightRight.
            p = vertices[Points[0].VertexIndex];
            p.y = Mathf.Min(vertices[Points[0].VertexIndex].y, Size.y + MaxHeightLeft);
            vertices[Points[0].VertexIndex] = p;

            p = vertices[Points[Points.Length - 1].VertexIndex];
            p.y = Mathf.Min(vertices[Points[Points.Length - 1].VertexIndex].y, Size.y + MaxHeightRight);
            vertices[Points[Points.Length - 1].VertexIndex] = p;

            MeshFilter.sharedMesh.SetVertices(vertices);

        }

        void OnTriggerEnter2D(Collider2D collider)
        {
            // Bodies carrying a JellyMeshReferencePoint get a push scaled by JellyMultiplier only
            // when CheckForJelly is on; all other bodies use 1.
            float multiplier = CheckForJelly && (collider.GetComponent<JellyMeshReferencePoint>() != null) ? JellyMultiplier : 1;
            Splash(collider, multiplier);
        }

        void OnTriggerExit2D(Collider2D collider)
        {
            float multiplier = CheckForJelly && (collider.GetComponent<JellyMeshReferencePoint>() != null) ? JellyMultiplier : 1;
            Splash(collider, multiplier);
        }

        public void Splash(Collider2D collider, float multiplier = 1f)
        {
            Rigidbody2D rb = collider.attachedRigidbody;
            // Bodies without a Rigidbody2D have no velocity to transfer and are ignored.
            if (rb == null) return;

            Splash(rb.position.x, rb.velocity.y, multiplier);

            // SFX for everything but Piku
            if (collider.IsPiku()) return;

            if (splashCooldown < Time.time)
            {
                splashCooldown = Time.time + splashCooldownDuration;
                GameManager.SoundSystem.PlayW_SFX(SFX_WaterSplash, rb.position);
            }

        }

        public void Splash(float position, float velocity, float multiplier = 1f)
        {
            if (position < transform.position.x || position > transform.position.x + Size.x)
                return;

            // Maps world x onto the nearest point. E.g. water at x=10 with Size.x 3 and 7 points,
            // position 11.2 gives 1.2·6/3 = 2.4, which rounds to index 2.
            int index = Mathf.RoundToInt(LinearInterpolation(transform.position.x, transform.position.x + Size.x, 0, Points.Length - 1, position));
            // Clamped to ±MaxVelocity before scaling. Pushes add up, so several splashes within
            // one step stack.
            Points[index].Velocity += Mathf.Clamp(velocity, -MaxVelocity, MaxVelocity) * multiplier;

        }

        void FixedUpdate()
        {
            // Springs stay frozen while the water is off-screen and keep their last heights and
            // velocities.
            if (!_updateMesh) return;

            // Independent updating
            for (int i = 0; i < Points.Length; i++)
            {
                Points[i].Update(SpringConstant, Damping);
            }

            for (int it = 0; it < Iterations; it++)
            {
                for (int i = 0; i < Points.Length; i++)
                {
                    // Handle the left wall
                    WaterPoint p1 = Points[i];

                    if (i > 0)
                    {
                        // WaterPoint is a class, so p0 and p2 refer to the array elements
                        // themselves, and their velocity changes persist.
                        WaterPoint p0 = Points[i - 1];
                        // A point higher than its neighbour gives a positive delta that pulls the
                        // neighbour up. Velocities change at once, but heights change only after
                        // the pass, so every delta uses the same starting heights.
                        _leftDeltas[i] = Spread * (p1.Y - p0.Y);
                        p0.Velocity += _leftDeltas[i];
                    }

                    // Handle right wall
                    if (i < Points.Length - 1)
                    {
                        WaterPoint p2 = Points[i + 1];
                        _rightDeltas[i] = Spread * (p1.Y - p2.Y);
                        p2.Velocity += _rightDeltas[i];
                    }
                }

                // At the end of each iteration
                for (int i = 0; i < Points.Length; i++)
                {
                    if (i > 0)
                    {
                        // _leftDeltas[i] moves point i−1 and _rightDeltas[i] moves point i+1; the
                        // first entry of one array and the last of the other are never used.
                        Points[i - 1].Y += _leftDeltas[i];
                    }

                    if (i < Points.Length - 1)
                    {
                        Points[i + 1].Y += _rightDeltas[i];
                    }
                }
            }
        }

        void OnBecameVisible()
        {
            _updateMesh = true; // Used for updating the mesh in Update()
        }

        void OnBecameInvisible()
        {
            _updateMesh = false;
        }

        void CreateMesh()
        {
            // Mesh, Collider2D
            int wavesCount = Mathf.FloorToInt(Size.x * WavesPerMeter);
            // Two vertices per column over wavesCount + 1 columns; with 6 waves that gives 14
            // vertices and 12 triangles.
            int vertexCount = 1 + 1 + 2 * (wavesCount - 1) + 1 + 1; // Sinus + the edges
            int triangleCount = 2 * wavesCount; // Number of planes

            // Cooridinates
            float left = 0;
            // top is the lower edge at y 0 and bottom is the height Size.y, so the mesh spans Size
            // from the transform origin.
            float top = 0;
            float z = 0;
            float right = Size.x;
            float bottom = Size.y;
            float waveWidth = right / wavesCount;

            Mesh mesh = new Mesh();

            // Instantiating the Points, Arrays
            Points = new WaterPoint[wavesCount + 1];
            _leftDeltas = new float[Points.Length];
            _rightDeltas = new float[Points.Length];

            // Vertices 
            Vector3[] vertices = new Vector3[vertexCount];
            int v = 0;
            int w = 0;
            while (v < vertexCount)
            {
                // Each column adds its lower vertex first, then its upper vertex at Size.y.
                vertices[v++] = new Vector3(left + waveWidth * w * 1, top, z);
                vertices[v++] = new Vector3(left + waveWidth * w * 1, top + bottom, z);

                // Registering a Point
                Points[w] = new WaterPoint(v - 1);
                Points[w].X = left + waveWidth * w * 1;

                w++;
            }

            mesh.vertices = vertices;

            // Triangles
            int[] triangles = new int[triangleCount * 3];
            int t = 0;
            for (int i = 0; i < triangleCount; i += 2)
            {
                // The pairs i, i+1 and i+2, i+3 form a quad of two triangles. Because i steps by
                // 2, the last quad reaches index vertexCount − 1.
                triangles[t++] = 0 + i;
                triangles[t++] = 1 + i;
                triangles[t++] = 2 + i;

                triangles[t++] = 3 + i;
                triangles[t++] = 2 + i;
                triangles[t++] = 1 + i;
            }

            mesh.triangles = triangles;

            // UVs
            Vector2[] uvs = new Vector2[vertexCount];

            for (int i = 0; i < uvs.Length; i++)
            {
                // UVs map x over 0..Size.x and y over 0..Size.y onto 0..1. They are set only once,
                // so moving the top vertices stretches the texture.
                uvs[i] = new Vector2(LinearInterpolation(left, right, 0, 1, vertices[i].x), LinearInterpolation(top, bottom, 0, 1, vertices[i].y));
            }
            mesh.uv = uvs;

            MeshFilter.sharedMesh = mesh;

            // Collider2D
            collider.size = Size;
            // Offsetting by half the size makes the box start at the transform origin, matching
            // the mesh, instead of being centred on it.
            collider.offset = Size / 2;

            // Matches the resting surface height of the mesh.
            buoyancy.surfaceLevel = Size.y;
        }



        /// <summary>
        /// Maps x from x0..x1 onto y0..y1 without clamping. A zero-width source range returns the
        /// midpoint of y0 and y1.
        /// </summary>
        static float LinearInterpolation(float x0, float x1, float y0, float y1, float x)
        {
            float d = (x1 - x0);
            if (d == 0)
                return (y0 + y1) / 2;

            return y0 + (x - x0) * (y1 - y0) / d;
        }

        void OnDrawGizmos()
        {
            Gizmos.color = Color.cyan;
            Gizmos.DrawWireCube((Vector2)transform.position + Size / 2, Size);
        }

    }

    /// <summary>
    /// One spring column of the surface: VertexIndex is the top mesh vertex, X is its local x, and
    /// Y is its offset from rest.
    /// </summary>
    [System.Serializable]
    public class WaterPoint
    {
        public int VertexIndex;
        public float X;
        public float Y;

        public float Velocity;
        public float Acceleration;
        public Vector3 p;

        public WaterPoint(int vertexIndex)
        {
            VertexIndex = vertexIndex;
        }

        // Used for independent motion
        public void Update(float springConstant, float damping)
        {
            // Equilibrium height position
            float height = 0;

            // Damped spring whose constants apply per physics step and are not scaled by time.
            // E.g. k 0.02, damping 0.04, Y 1 and Velocity 0 give an acceleration of −0.02.
            float force = springConstant * (Y - height) + Velocity * damping;
            Acceleration = -force;

            // Height moves with the old velocity before the velocity is updated.
            Y += Velocity;
            Velocity += Acceleration;
        }
    }
}
