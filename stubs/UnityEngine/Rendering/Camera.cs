// Stand-in for UnityEngine.Camera: view settings as state, and real point conversions between world, viewport and screen
// space from the camera Transform's position and rotation (orthographic, and perspective through fieldOfView).
// Cameras default to orthographic, as in a 2D project.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        float fixedAspect = -1f;

        public bool orthographic { get; set; } = true;
        public float orthographicSize { get; set; } = 5f;
        public float fieldOfView { get; set; } = 60f;
        public float depth { get; set; }
        public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public RenderTexture targetTexture { get; set; }

        // The camera drawing right now; the engine sets it only while rendering, which this stand-in never does.
        public static Camera current { get; internal set; }

        // The first enabled, active camera tagged "MainCamera", else the first enabled, active camera.
        public static Camera main
        {
            get
            {
                Camera first = null;
                foreach (Camera camera in Object.FindObjectsOfType<Camera>())
                {
                    if (!camera.isActiveAndEnabled)
                    {
                        continue;
                    }
                    if (camera.gameObject.tag == "MainCamera")
                    {
                        return camera;
                    }
                    if (first == null)
                    {
                        first = camera;
                    }
                }
                return first;
            }
        }

        public Rect pixelRect
        {
            get
            {
                float targetWidth = targetTexture != null ? targetTexture.width : Screen.width;
                float targetHeight = targetTexture != null ? targetTexture.height : Screen.height;
                Rect r = rect;
                float xMin = Mathf.Clamp01(r.xMin);
                float yMin = Mathf.Clamp01(r.yMin);
                float xMax = Mathf.Clamp01(r.xMax);
                float yMax = Mathf.Clamp01(r.yMax);
                return new Rect(xMin * targetWidth, yMin * targetHeight, Mathf.Max(0f, xMax - xMin) * targetWidth, Mathf.Max(0f, yMax - yMin) * targetHeight);
            }
        }

        public int pixelWidth { get { return (int)pixelRect.width; } }
        public int pixelHeight { get { return (int)pixelRect.height; } }

        // Width over height of the pixel rectangle, unless set explicitly.
        public float aspect
        {
            get
            {
                if (fixedAspect > 0f)
                {
                    return fixedAspect;
                }
                Rect p = pixelRect;
                return p.height > 0f ? p.width / p.height : 1f;
            }
            set { fixedAspect = value; }
        }

        Vector3 CameraPosition { get { return transform != null ? transform.position : Vector3.zero; } }
        Quaternion CameraRotation { get { return transform != null ? transform.rotation : Quaternion.identity; } }

        // Half width and height of the view at the given distance in front of the camera.
        Vector2 HalfExtents(float distance)
        {
            float halfHeight = orthographic ? orthographicSize : distance * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return new Vector2(halfHeight * aspect, halfHeight);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(CameraRotation) * (position - CameraPosition);
            Vector2 half = HalfExtents(local.z);
            float x = half.x != 0f ? local.x / (2f * half.x) + 0.5f : 0.5f;
            float y = half.y != 0f ? local.y / (2f * half.y) + 0.5f : 0.5f;
            return new Vector3(x, y, local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector2 half = HalfExtents(position.z);
            Vector3 local = new Vector3((position.x - 0.5f) * 2f * half.x, (position.y - 0.5f) * 2f * half.y, position.z);
            return CameraPosition + CameraRotation * local;
        }

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            Rect p = pixelRect;
            float x = p.width != 0f ? (position.x - p.x) / p.width : 0f;
            float y = p.height != 0f ? (position.y - p.y) / p.height : 0f;
            return new Vector3(x, y, position.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(ScreenToViewportPoint(position));
        }
    }
}
