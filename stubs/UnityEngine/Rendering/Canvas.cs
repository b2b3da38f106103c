// Stand-in for UnityEngine.Canvas and CanvasGroup: UI root settings and group alpha/interaction flags, as state.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public Camera worldCamera { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
        public float scaleFactor { get; set; } = 1f;

        // True when no Canvas sits above this one in the hierarchy.
        public bool isRootCanvas
        {
            get
            {
                Transform parent = transform != null ? transform.parent : null;
                while (parent != null)
                {
                    if (parent.GetComponent<Canvas>() != null)
                    {
                        return false;
                    }
                    parent = parent.parent;
                }
                return true;
            }
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
    }
}
