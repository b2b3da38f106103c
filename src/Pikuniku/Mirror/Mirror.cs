/*
 * Awake creates a render texture of Size, makes Camera draw into it, and gives Material both the
 * texture as _CameraTex and the camera's world-space rectangle as _CameraBounds. ExecuteInEditMode
 * means this also happens in the editor. The trigger callbacks turn the camera on when an object
 * on one of the Mask layers enters and off when one leaves, so the texture is only redrawn while
 * the camera is enabled.
 */
using FTF.Utilities.Attributes;
using UnityEngine;

namespace Pikuniku.Mirror
{
    /// <summary>
    /// Renders a camera into a texture that a mirror material samples from
    /// </summary>
    [ExecuteInEditMode]
    public class Mirror : MonoBehaviour
    {
        public Camera Camera;
        public Material Material;
        [ReadOnly] public RenderTexture RenderTexture;

        [Header("Activation")]
        public LayerMask Mask;

        [Header("Render Texture")]
        public Vector2 Size = new Vector2(512, 512);
        public FilterMode Mode = FilterMode.Bilinear;

        /// <summary>
        /// Unity Awake function. Creates the render texture and passes it and the camera bounds to the material.
        /// </summary>
        [ExposeInEditor(RuntimeOnly = false)]
        void Awake()
        {
            // Create the render texture
            ReleaseRenderTexture();
            RenderTexture = new RenderTexture((int)Size.x, (int)Size.y, 16);
            RenderTexture.anisoLevel = 0;
            RenderTexture.autoGenerateMips = false;
            RenderTexture.wrapMode = TextureWrapMode.Clamp;
            RenderTexture.filterMode = Mode;

            // Render the camera into it
            Camera.aspect = 1;
            // Aspect 1 matches the default 512 by 512 Size.
            Camera.targetTexture = RenderTexture;
            Material.SetTexture("_CameraTex", RenderTexture);

            // Pass the world space bounds of the camera to the material
            float aspect = Camera.aspect;
            // Half-size of the orthographic view in world units. For example, orthographicSize 5
            // with aspect 1 and the camera at (10, 0) gives bounds (5, -5, 15, 5), ordered as min
            // x, min y, max x, max y.
            Vector2 extents = new Vector2(Camera.orthographicSize * aspect, Camera.orthographicSize);
            Vector2 min = (Vector2)Camera.transform.position - extents;
            Vector2 max = (Vector2)Camera.transform.position + extents;
            Vector4 bounds = new Vector4(min.x, min.y, max.x, max.y);
            Material.SetVector("_CameraBounds", bounds);
        }

        void Update()
        {
        }

        private int _insideCount;

        void OnDestroy()
        {
            ReleaseRenderTexture();
        }

        private void ReleaseRenderTexture()
        {
            if (RenderTexture == null)
                return;
            if (Camera != null && Camera.targetTexture == RenderTexture)
                Camera.targetTexture = null;
            RenderTexture.Release();
            if (Application.isPlaying)
                Destroy(RenderTexture);
            else
                DestroyImmediate(RenderTexture);
            RenderTexture = null;
        }

        /// <summary>
        /// Enables the camera when an object on one of the masked layers enters the trigger
        /// </summary>
        void OnTriggerEnter(Collider other)
        {
            // Adding the object's layer bit leaves Mask unchanged only if that layer is already in
            // Mask; otherwise the object is ignored. For example, with Mask holding only layer 8
            // and the object on layer 9, Mask | 512 differs from Mask, so the method returns.
            if (Mask != (Mask | 1 << other.gameObject.layer))
                return;
            _insideCount++;
            Camera.enabled = true;
        }

        /// <summary>
        /// Disables the camera when an object on one of the masked layers leaves the trigger
        /// </summary>
        void OnTriggerExit(Collider other)
        {
            // Same layer test as on entry, so objects outside Mask leaving the trigger do not turn
            // the camera off.
            if (Mask != (Mask | 1 << other.gameObject.layer))
                return;
            _insideCount = Mathf.Max(0, _insideCount - 1);
            if (_insideCount > 0)
                return;
            Camera.enabled = false;
        }
    }
}
