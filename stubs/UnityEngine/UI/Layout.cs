// Stand-in for the UnityEngine.UI layout system: the ILayout* interfaces, LayoutGroup (base of the game's own
// groups), LayoutUtility (sizes read from ILayoutElement components, else the rect) and
// LayoutRebuilder (marked roots are rebuilt by RebuildMarkedLayouts, which the engine loop calls once a frame).
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public interface ILayoutElement
    {
        float minWidth { get; }
        float preferredWidth { get; }
        float flexibleWidth { get; }
        float minHeight { get; }
        float preferredHeight { get; }
        float flexibleHeight { get; }
        int layoutPriority { get; }

        void CalculateLayoutInputHorizontal();
        void CalculateLayoutInputVertical();
    }

    public interface ILayoutController
    {
        void SetLayoutHorizontal();
        void SetLayoutVertical();
    }

    public interface ILayoutGroup : ILayoutController
    {
    }

    public interface ILayoutSelfController : ILayoutController
    {
    }

    public interface ILayoutIgnorer
    {
        bool ignoreLayout { get; }
    }

    /// <summary>
    /// Unity's LayoutGroup also marks itself dirty when its children change, but this stub has no
    /// such handler, so adding or removing a child rebuilds nothing until something else marks the
    /// layout.
    /// </summary>
    public abstract class LayoutGroup : UIBehaviour, ILayoutElement, ILayoutGroup
    {
        [SerializeField] protected RectOffset m_Padding = new RectOffset();
        [SerializeField] protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;

        [System.NonSerialized] private RectTransform m_Rect;
        protected DrivenRectTransformTracker m_Tracker;

        private Vector2 m_TotalMinSize = Vector2.zero;
        private Vector2 m_TotalPreferredSize = Vector2.zero;
        private Vector2 m_TotalFlexibleSize = Vector2.zero;

        [System.NonSerialized] private List<RectTransform> m_RectChildren = new List<RectTransform>();

        public RectOffset padding
        {
            get { return m_Padding; }
            set { SetProperty(ref m_Padding, value); }
        }

        public TextAnchor childAlignment
        {
            get { return m_ChildAlignment; }
            set { SetProperty(ref m_ChildAlignment, value); }
        }

        protected RectTransform rectTransform
        {
            get
            {
                if (m_Rect == null)
                {
                    m_Rect = GetComponent<RectTransform>();
                }
                return m_Rect;
            }
        }

        protected List<RectTransform> rectChildren
        {
            get { return m_RectChildren; }
        }

        public virtual float minWidth
        {
            get { return GetTotalMinSize(0); }
        }

        public virtual float preferredWidth
        {
            get { return GetTotalPreferredSize(0); }
        }

        public virtual float flexibleWidth
        {
            get { return GetTotalFlexibleSize(0); }
        }

        public virtual float minHeight
        {
            get { return GetTotalMinSize(1); }
        }

        public virtual float preferredHeight
        {
            get { return GetTotalPreferredSize(1); }
        }

        public virtual float flexibleHeight
        {
            get { return GetTotalFlexibleSize(1); }
        }

        public virtual int layoutPriority
        {
            get { return 0; }
        }

        // Gathers the active children that take part in the layout.
        public virtual void CalculateLayoutInputHorizontal()
        {
            m_RectChildren.Clear();
            RectTransform rect = rectTransform;
            if (rect == null)
            {
                return;
            }
            for (int i = 0; i < rect.childCount; i++)
            {
                RectTransform child = rect.GetChild(i) as RectTransform;
                if (child == null || !child.gameObject.activeInHierarchy)
                {
                    continue;
                }
                bool ignored = false;
                Component[] components = child.GetComponents<Component>();
                for (int c = 0; c < components.Length; c++)
                {
                    ILayoutIgnorer ignorer = components[c] as ILayoutIgnorer;
                    if (ignorer != null && LayoutRebuilder.IsEnabled(components[c]) && ignorer.ignoreLayout)
                    {
                        ignored = true;
                        break;
                    }
                }
                if (!ignored)
                {
                    m_RectChildren.Add(child);
                }
            }
            m_Tracker.Clear();
        }

        public abstract void CalculateLayoutInputVertical();

        public abstract void SetLayoutHorizontal();

        public abstract void SetLayoutVertical();

        protected override void OnEnable()
        {
            base.OnEnable();
            SetDirty();
        }

        protected override void OnDisable()
        {
            m_Tracker.Clear();
            LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
            base.OnDisable();
        }

        protected override void OnDidApplyAnimationProperties()
        {
            SetDirty();
        }

        protected float GetTotalMinSize(int axis)
        {
            return m_TotalMinSize[axis];
        }

        protected float GetTotalPreferredSize(int axis)
        {
            return m_TotalPreferredSize[axis];
        }

        protected float GetTotalFlexibleSize(int axis)
        {
            return m_TotalFlexibleSize[axis];
        }

        // Offset of the first child so that content of the given size sits where childAlignment says.
        protected float GetStartOffset(int axis, float requiredSpaceWithoutPadding)
        {
            float requiredSpace = requiredSpaceWithoutPadding + (axis == 0 ? padding.horizontal : padding.vertical);
            float availableSpace = rectTransform.rect.size[axis];
            float surplusSpace = availableSpace - requiredSpace;
            return (axis == 0 ? padding.left : padding.top) + surplusSpace * GetAlignmentOnAxis(axis);
        }

        protected float GetAlignmentOnAxis(int axis)
        {
            int anchor = (int)childAlignment;
            return axis == 0 ? (anchor % 3) * 0.5f : (anchor / 3) * 0.5f;
        }

        protected void SetLayoutInputForAxis(float totalMin, float totalPreferred, float totalFlexible, int axis)
        {
            m_TotalMinSize[axis] = totalMin;
            m_TotalPreferredSize[axis] = totalPreferred;
            m_TotalFlexibleSize[axis] = totalFlexible;
        }

        // Places a child from the top-left corner of this rect, keeping its size.
        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos)
        {
            if (rect == null)
            {
                return;
            }
            SetChildAlongAxis(rect, axis, pos, rect.sizeDelta[axis]);
        }

        // Places a child from the top-left corner of this rect and gives it the size along the axis.
        protected void SetChildAlongAxis(RectTransform rect, int axis, float pos, float size)
        {
            if (rect == null)
            {
                return;
            }
            m_Tracker.Add(this, rect, DrivenTransformProperties.Anchors
                | (axis == 0 ? DrivenTransformProperties.AnchoredPositionX : DrivenTransformProperties.AnchoredPositionY)
                | (axis == 0 ? DrivenTransformProperties.SizeDeltaX : DrivenTransformProperties.SizeDeltaY));
            rect.anchorMin = Vector2.up;
            rect.anchorMax = Vector2.up;
            Vector2 sizeDelta = rect.sizeDelta;
            sizeDelta[axis] = size;
            rect.sizeDelta = sizeDelta;
            Vector2 anchoredPosition = rect.anchoredPosition;
            anchoredPosition[axis] = axis == 0
                ? pos + size * rect.pivot[axis]
                : -pos - size * (1f - rect.pivot[axis]);
            rect.anchoredPosition = anchoredPosition;
        }

        private bool isRootLayoutGroup
        {
            get
            {
                Transform parent = transform.parent;
                if (parent == null)
                {
                    return true;
                }
                return LayoutRebuilder.FindController<ILayoutGroup>(parent.gameObject) == null;
            }
        }

        protected override void OnRectTransformDimensionsChange()
        {
            base.OnRectTransformDimensionsChange();
            if (isRootLayoutGroup)
            {
                SetDirty();
            }
        }

        protected void SetProperty<T>(ref T currentValue, T newValue)
        {
            if ((currentValue == null && newValue == null) || (currentValue != null && currentValue.Equals(newValue)))
            {
                return;
            }
            currentValue = newValue;
            SetDirty();
        }

        protected void SetDirty()
        {
            if (!IsActive())
            {
                return;
            }
            LayoutRebuilder.MarkLayoutForRebuild(rectTransform);
        }
    }

    public static class LayoutUtility
    {
        public static float GetMinSize(RectTransform rect, int axis)
        {
            return axis == 0 ? GetMinWidth(rect) : GetMinHeight(rect);
        }

        public static float GetPreferredSize(RectTransform rect, int axis)
        {
            return axis == 0 ? GetPreferredWidth(rect) : GetPreferredHeight(rect);
        }

        public static float GetFlexibleSize(RectTransform rect, int axis)
        {
            return axis == 0 ? GetFlexibleWidth(rect) : GetFlexibleHeight(rect);
        }

        public static float GetMinWidth(RectTransform rect)
        {
            return GetLayoutProperty(rect, e => e.minWidth, 0, 0);
        }

        public static float GetPreferredWidth(RectTransform rect)
        {
            // With no enabled ILayoutElement on the rect, the preferred size falls back to the
            // rect's current size, whereas Unity gives 0 in that case.
            return Mathf.Max(GetMinWidth(rect), GetLayoutProperty(rect, e => e.preferredWidth, 0, RectSize(rect, 0)));
        }

        public static float GetFlexibleWidth(RectTransform rect)
        {
            return GetLayoutProperty(rect, e => e.flexibleWidth, 0, 0);
        }

        public static float GetMinHeight(RectTransform rect)
        {
            return GetLayoutProperty(rect, e => e.minHeight, 1, 0);
        }

        public static float GetPreferredHeight(RectTransform rect)
        {
            return Mathf.Max(GetMinHeight(rect), GetLayoutProperty(rect, e => e.preferredHeight, 1, RectSize(rect, 1)));
        }

        public static float GetFlexibleHeight(RectTransform rect)
        {
            return GetLayoutProperty(rect, e => e.flexibleHeight, 1, 0);
        }

        public static float GetLayoutProperty(RectTransform rect, System.Func<ILayoutElement, float> property, float defaultValue)
        {
            ILayoutElement source;
            return GetLayoutProperty(rect, property, defaultValue, out source);
        }

        // Takes the value from the enabled ILayoutElement components of highest priority that set it (>= 0);
        // the largest value among those wins.
        public static float GetLayoutProperty(RectTransform rect, System.Func<ILayoutElement, float> property, float defaultValue, out ILayoutElement source)
        {
            source = null;
            if (rect == null)
            {
                return 0f;
            }
            float min = defaultValue;
            int maxPriority = int.MinValue;
            Component[] components = rect.GetComponents<Component>();
            for (int i = 0; i < components.Length; i++)
            {
                ILayoutElement element = components[i] as ILayoutElement;
                if (element == null || !LayoutRebuilder.IsEnabled(components[i]))
                {
                    continue;
                }
                int priority = element.layoutPriority;
                if (priority < maxPriority)
                {
                    continue;
                }
                float value = property(element);
                if (value < 0)
                {
                    continue;
                }
                if (priority > maxPriority)
                {
                    min = value;
                    maxPriority = priority;
                    source = element;
                }
                else if (value > min)
                {
                    min = value;
                    source = element;
                }
            }
            return min;
        }

        private static float GetLayoutProperty(RectTransform rect, System.Func<ILayoutElement, float> property, int axis, float fallback)
        {
            if (rect == null)
            {
                return 0f;
            }
            if (LayoutRebuilder.FindController<ILayoutElement>(rect.gameObject) == null)
            {
                return fallback;
            }
            // Unity's LayoutUtility only reads what the elements last computed, but a query here
            // first runs the layout input calculation, at most once per rect and axis until the
            // outermost rebuild or query ends.
            LayoutRebuilder.EnsureInputs(rect, axis);
            return GetLayoutProperty(rect, property, 0f);
        }

        private static float RectSize(RectTransform rect, int axis)
        {
            return rect.rect.size[axis];
        }
    }

    public static class LayoutRebuilder
    {
        private static readonly List<RectTransform> s_Marked = new List<RectTransform>();
        private static readonly HashSet<RectTransform>[] s_Calculated = { new HashSet<RectTransform>(), new HashSet<RectTransform>() };
        private static int s_RebuildDepth;

        // Remembers the outermost layout root above the rect; rebuilt at the next RebuildMarkedLayouts.
        public static void MarkLayoutForRebuild(RectTransform rect)
        {
            if (rect == null || rect.gameObject == null)
            {
                return;
            }
            RectTransform root = rect;
            Transform parent = rect.parent;
            while (parent is RectTransform && FindController<ILayoutGroup>(parent.gameObject) != null)
            {
                root = (RectTransform)parent;
                parent = parent.parent;
            }
            if (root == rect && FindController<ILayoutController>(rect.gameObject) == null)
            {
                return;
            }
            if (!s_Marked.Contains(root))
            {
                s_Marked.Add(root);
            }
        }

        // Rebuilds every root marked so far; layouts marked during the rebuild wait for the next call.
        public static void RebuildMarkedLayouts()
        {
            if (s_Marked.Count == 0)
            {
                return;
            }
            RectTransform[] roots = s_Marked.ToArray();
            s_Marked.Clear();
            for (int i = 0; i < roots.Length; i++)
            {
                if (roots[i] != null && roots[i].gameObject.activeInHierarchy)
                {
                    Rebuild(roots[i]);
                }
            }
        }

        // Drops every marked layout (used when the engine is reset).
        public static void ClearMarkedLayouts()
        {
            s_Marked.Clear();
        }

        private static void Rebuild(RectTransform root)
        {
            Calculating(() =>
            {
                CalculateInputs(root, 0);
                ControlLayout(root, 0);
                CalculateInputs(root, 1);
                ControlLayout(root, 1);
            });
        }

        // Brings the layout inputs of the rect up to date for LayoutUtility, each rect once per axis within a
        // rebuild or a query. The vertical pass needs the horizontal one first, as in a rebuild.
        internal static void EnsureInputs(RectTransform rect, int axis)
        {
            Calculating(() =>
            {
                for (int a = 0; a <= axis; a++)
                {
                    if (!s_Calculated[a].Contains(rect))
                    {
                        CalculateInputs(rect, a);
                    }
                }
            });
        }

        // Runs a rebuild or a query; when the outermost one ends, every rect's inputs are stale again.
        private static void Calculating(System.Action work)
        {
            s_RebuildDepth++;
            try
            {
                work();
            }
            finally
            {
                s_RebuildDepth--;
                if (s_RebuildDepth == 0)
                {
                    s_Calculated[0].Clear();
                    s_Calculated[1].Clear();
                }
            }
        }

        // Children first, then the rect's own layout elements.
        private static void CalculateInputs(RectTransform rect, int axis)
        {
            if (rect == null)
            {
                return;
            }
            s_Calculated[axis].Add(rect);
            Component[] components = rect.GetComponents<Component>();
            if (FindController<ILayoutGroup>(rect.gameObject) != null)
            {
                for (int i = 0; i < rect.childCount; i++)
                {
                    RectTransform child = rect.GetChild(i) as RectTransform;
                    if (child != null && child.gameObject.activeInHierarchy)
                    {
                        CalculateInputs(child, axis);
                    }
                }
            }
            for (int i = 0; i < components.Length; i++)
            {
                ILayoutElement element = components[i] as ILayoutElement;
                if (element == null || !IsEnabled(components[i]))
                {
                    continue;
                }
                if (axis == 0)
                {
                    element.CalculateLayoutInputHorizontal();
                }
                else
                {
                    element.CalculateLayoutInputVertical();
                }
            }
        }

        // Self controllers first, then the other controllers, then the children.
        private static void ControlLayout(RectTransform rect, int axis)
        {
            if (rect == null)
            {
                return;
            }
            Component[] components = rect.GetComponents<Component>();
            for (int pass = 0; pass < 2; pass++)
            {
                for (int i = 0; i < components.Length; i++)
                {
                    ILayoutController controller = components[i] as ILayoutController;
                    if (controller == null || !IsEnabled(components[i]))
                    {
                        continue;
                    }
                    bool self = controller is ILayoutSelfController;
                    if ((pass == 0) != self)
                    {
                        continue;
                    }
                    if (axis == 0)
                    {
                        controller.SetLayoutHorizontal();
                    }
                    else
                    {
                        controller.SetLayoutVertical();
                    }
                }
            }
            // Descends into every active child, whereas Unity skips the whole subtree below a rect
            // that has no enabled layout controller.
            for (int i = 0; i < rect.childCount; i++)
            {
                RectTransform child = rect.GetChild(i) as RectTransform;
                if (child != null && child.gameObject.activeInHierarchy)
                {
                    ControlLayout(child, axis);
                }
            }
        }

        internal static Component FindController<T>(GameObject go)
        {
            Component[] components = go.GetComponents<Component>();
            for (int i = 0; i < components.Length; i++)
            {
                if (components[i] is T && IsEnabled(components[i]))
                {
                    return components[i];
                }
            }
            return null;
        }

        internal static bool IsEnabled(Component component)
        {
            Behaviour behaviour = component as Behaviour;
            return behaviour == null || behaviour.isActiveAndEnabled;
        }
    }
}
