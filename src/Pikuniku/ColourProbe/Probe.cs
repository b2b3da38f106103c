/*
 * Keeps an object inside the area of the VoronoiTexture it is directly parented to, and lets it
 * stand in as a 2D point.
 */
using UnityEngine;

namespace Pikuniku.ColourProbe
{
    [ExecuteInEditMode]
    public class Probe : MonoBehaviour
    {
        VoronoiTexture Parent;

        private void UpdateParent()
        {
            // Only the direct parent is checked; a VoronoiTexture further up the hierarchy leaves
            // Parent null, which turns clamping off.
            Parent = transform.parent != null ? transform.parent.GetComponent<VoronoiTexture>() : null;
        }

        public virtual void Awake()
        {
            UpdateParent();
            // Unity leaves objects tagged EditorOnly out of player builds.
            tag = "EditorOnly";
        }


        public void OnTransformParentChanged()
        {
            UpdateParent();
        }

        public void Update()
        {
            if (transform.hasChanged)
            {
                if (Parent != null)
                {
                    Vector3 pos = transform.position;
                    pos.x = Mathf.Clamp(pos.x, Parent.Area.xMin, Parent.Area.xMax);
                    pos.y = Mathf.Clamp(pos.y, Parent.Area.yMin, Parent.Area.yMax);
                    transform.position = pos;
                    // The flag is only cleared after a clamp, so with no parent it stays set.
                    transform.hasChanged = false;
                }
            }
        }


        public static implicit operator Vector2(Probe probe)
        {
            // Z is dropped, so (3, 4, -2) becomes (3, 4).
            return probe.transform.position;
        }
    }
}
