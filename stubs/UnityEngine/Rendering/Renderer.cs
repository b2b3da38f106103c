// Stand-in for UnityEngine.Renderer, MeshRenderer, SkinnedMeshRenderer, SpriteRenderer and MeshFilter: drawing state only.
// Bounds are computed in world space from the mesh or sprite and the Transform; material instances are made on first access.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material[] shared = new Material[0];

        public bool enabled { get; set; } = true;
        // Set by the host (as the engine would when the renderer is seen by a camera).
        public bool isVisible { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;
        public LightProbeUsage lightProbeUsage { get; set; } = LightProbeUsage.BlendProbes;
        public MotionVectorGenerationMode motionVectorGenerationMode { get; set; } = MotionVectorGenerationMode.Object;

        public Material sharedMaterial
        {
            get { return shared.Length > 0 ? shared[0] : null; }
            set
            {
                if (shared.Length == 0)
                {
                    shared = new Material[1];
                }
                shared[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])shared.Clone(); }
            set { shared = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        public Material material
        {
            get { return shared.Length > 0 ? Instance(0) : null; }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get
            {
                for (int i = 0; i < shared.Length; i++)
                {
                    Instance(i);
                }
                return (Material[])shared.Clone();
            }
            set { sharedMaterials = value; }
        }

        Material Instance(int index)
        {
            Material source = shared[index];
            if (source == null || ReferenceEquals(source.instanceOwner, this))
            {
                return source;
            }
            Material copy = new Material(source);
            copy.name = source.name + " (Instance)";
            copy.instanceOwner = this;
            shared[index] = copy;
            return copy;
        }

        // Local-space box of what this renderer draws, or null when it has nothing to measure.
        internal virtual Bounds? LocalBounds()
        {
            return null;
        }

        public Bounds bounds
        {
            get { return WorldBounds(); }
        }

        internal virtual Bounds WorldBounds()
        {
            Transform t = transform;
            Vector3 position = t != null ? t.position : Vector3.zero;
            Bounds? local = LocalBounds();
            if (local == null || t == null)
            {
                return new Bounds(position, Vector3.one);
            }
            return TransformBounds(t.localToWorldMatrix, local.Value);
        }

        internal static Bounds TransformBounds(Matrix4x4 m, Bounds b)
        {
            Vector3 min = b.min;
            Vector3 max = b.max;
            Bounds result = new Bounds(m.MultiplyPoint3x4(min), Vector3.zero);
            for (int i = 1; i < 8; i++)
            {
                Vector3 corner = new Vector3((i & 1) != 0 ? max.x : min.x, (i & 2) != 0 ? max.y : min.y, (i & 4) != 0 ? max.z : min.z);
                result.Encapsulate(m.MultiplyPoint3x4(corner));
            }
            return result;
        }
    }

    public class MeshRenderer : Renderer
    {
        internal override Bounds? LocalBounds()
        {
            MeshFilter filter = GetComponent<MeshFilter>();
            if (filter == null || filter.sharedMesh == null)
            {
                return null;
            }
            return filter.sharedMesh.bounds;
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        readonly Dictionary<int, float> blendShapeWeights = new Dictionary<int, float>();

        public Mesh sharedMesh { get; set; }

        /// <summary>
        /// Any index is stored here, including ones past the mesh's blend shapes, where Unity
        /// checks the index against the mesh's blend shape count.
        /// </summary>
        public void SetBlendShapeWeight(int index, float value)
        {
            blendShapeWeights[index] = value;
        }

        public float GetBlendShapeWeight(int index)
        {
            float value;
            return blendShapeWeights.TryGetValue(index, out value) ? value : 0f;
        }

        internal override Bounds? LocalBounds()
        {
            return sharedMesh == null ? (Bounds?)null : sharedMesh.bounds;
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = new Color(1f, 1f, 1f, 1f);
        public bool flipX { get; set; }

        internal override Bounds? LocalBounds()
        {
            return sprite == null ? (Bounds?)null : sprite.bounds;
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }

        // Like Unity: the first access gives this filter its own copy of the shared mesh.
        public Mesh mesh
        {
            get
            {
                Mesh current = sharedMesh;
                if (current == null || !ReferenceEquals(current.instanceOwner, this))
                {
                    current = current == null ? new Mesh() : current.Copy();
                    current.instanceOwner = this;
                    sharedMesh = current;
                }
                return current;
            }
            set { sharedMesh = value; }
        }
    }
}
