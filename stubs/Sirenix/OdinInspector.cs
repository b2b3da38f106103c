// Stand-in for Sirenix.OdinInspector: the inspector attributes and enums src puts on its members. Editor-only
// in the real library, so here they are plain attribute classes holding their arguments.
using System;

namespace Sirenix.OdinInspector
{
    /// <summary>
    /// Declares Odin Inspector's attribute and enum types so that members can carry them. The
    /// attributes hold what they are given in properties: group attributes pass an id and order to
    /// PropertyGroupAttribute, and ShowIf, HideIf and EnableIf share ConditionAttribute. Nothing
    /// here reads them or draws anything, unlike Odin, whose editor builds the inspector from these
    /// attributes.
    /// </summary>
    public enum ButtonSizes
    {
        Small = 0,
        Medium = 22,
        Large = 31,
        Gigantic = 62
    }

    public enum TitleAlignments
    {
        Left,
        Centered,
        Right,
        Split
    }

    public enum InfoMessageType
    {
        None,
        Info,
        Warning,
        Error
    }

    public enum InlineEditorModes
    {
        GUIOnly,
        GUIAndHeader,
        GUIAndPreview,
        SmallPreview,
        LargePreview,
        FullEditor
    }

    public enum InlineEditorObjectFieldModes
    {
        Boxed,
        Foldout,
        Hidden,
        CompletelyHidden
    }

    public abstract class PropertyGroupAttribute : Attribute
    {
        protected PropertyGroupAttribute(string groupId, float order)
        {
            GroupID = groupId;
            Order = order;
        }

        public string GroupID { get; private set; }
        public float Order { get; private set; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public class FoldoutGroupAttribute : PropertyGroupAttribute
    {
        public FoldoutGroupAttribute(string groupName, float order = 0) : base(groupName, order)
        {
        }

        public FoldoutGroupAttribute(string groupName, bool expanded, float order = 0) : base(groupName, order)
        {
            Expanded = expanded;
        }

        public bool Expanded { get; set; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public class VerticalGroupAttribute : PropertyGroupAttribute
    {
        public VerticalGroupAttribute(string groupId, float order = 0) : base(groupId, order)
        {
        }

        public VerticalGroupAttribute(float order = 0) : base("_DefaultVerticalGroup", order)
        {
        }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public class HorizontalGroupAttribute : PropertyGroupAttribute
    {
        /// <summary>
        /// In both constructors marginLeft and marginRight are accepted but dropped in this stub,
        /// unlike Odin, which keeps them as MarginLeft and MarginRight.
        /// </summary>
        public HorizontalGroupAttribute(string group, float width = 0, int marginLeft = 0, int marginRight = 0, float order = 0) : base(group, order)
        {
            Width = width;
        }

        public HorizontalGroupAttribute(float width = 0, int marginLeft = 0, int marginRight = 0, float order = 0) : base("_DefaultHorizontalGroup", order)
        {
            Width = width;
        }

        public float Width { get; set; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public class BoxGroupAttribute : PropertyGroupAttribute
    {
        public BoxGroupAttribute(string group, bool showLabel = true, bool centerLabel = false, float order = 0) : base(group, order)
        {
            ShowLabel = showLabel;
            CenterLabel = centerLabel;
        }

        public bool ShowLabel { get; set; }
        public bool CenterLabel { get; set; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public class ButtonGroupAttribute : PropertyGroupAttribute
    {
        public ButtonGroupAttribute(string group = "_DefaultGroup", float order = 0) : base(group, order)
        {
        }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public class ButtonAttribute : Attribute
    {
        public ButtonAttribute()
        {
        }

        public ButtonAttribute(ButtonSizes size) : this((int)size)
        {
        }

        public ButtonAttribute(int buttonSize)
        {
            ButtonHeight = buttonSize;
        }

        public ButtonAttribute(string name)
        {
            Name = name;
        }

        public ButtonAttribute(string name, ButtonSizes buttonSize) : this(name)
        {
            ButtonHeight = (int)buttonSize;
        }

        public string Name { get; set; }
        public int ButtonHeight { get; set; }
    }

    // What ShowIf, HideIf and EnableIf share: the member (or expression) they test, the value it is compared with, and
    // whether the inspector animates the change.
    public abstract class ConditionAttribute : Attribute
    {
        protected ConditionAttribute(string condition, object optionalValue, bool animate)
        {
            Condition = condition;
            Value = optionalValue;
            Animate = animate;
        }

        public string Condition { get; set; }
        public object Value { get; set; }
        public bool Animate { get; set; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public class ShowIfAttribute : ConditionAttribute
    {
        public ShowIfAttribute(string condition, bool animate = true) : base(condition, null, animate)
        {
        }

        public ShowIfAttribute(string condition, object optionalValue, bool animate = true) : base(condition, optionalValue, animate)
        {
        }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public class HideIfAttribute : ConditionAttribute
    {
        public HideIfAttribute(string condition, bool animate = true) : base(condition, null, animate)
        {
        }

        public HideIfAttribute(string condition, object optionalValue, bool animate = true) : base(condition, optionalValue, animate)
        {
        }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public class EnableIfAttribute : ConditionAttribute
    {
        public EnableIfAttribute(string condition, object optionalValue = null) : base(condition, optionalValue, false)
        {
        }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public class TitleAttribute : Attribute
    {
        public TitleAttribute(string title, string subtitle = null, TitleAlignments titleAlignment = TitleAlignments.Left, bool horizontalLine = true, bool bold = true)
        {
            Title = title;
            Subtitle = subtitle;
            TitleAlignment = titleAlignment;
            HorizontalLine = horizontalLine;
            Bold = bold;
        }

        public string Title { get; private set; }
        public string Subtitle { get; private set; }
        public TitleAlignments TitleAlignment { get; private set; }
        public bool HorizontalLine { get; private set; }
        public bool Bold { get; private set; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public class OnValueChangedAttribute : Attribute
    {
        public OnValueChangedAttribute(string methodName, bool includeChildren = false)
        {
            MethodName = methodName;
            IncludeChildren = includeChildren;
        }

        public string MethodName { get; private set; }
        public bool IncludeChildren { get; private set; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public class LabelTextAttribute : Attribute
    {
        public LabelTextAttribute(string text)
        {
            Text = text;
        }

        public string Text { get; private set; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public class InfoBoxAttribute : Attribute
    {
        public InfoBoxAttribute(string message, InfoMessageType infoMessageType = InfoMessageType.Info, string visibleIfMemberName = null)
        {
            Message = message;
            InfoMessageType = infoMessageType;
            VisibleIf = visibleIfMemberName;
        }

        public string Message { get; private set; }
        public InfoMessageType InfoMessageType { get; private set; }
        public string VisibleIf { get; private set; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public class RequiredAttribute : Attribute
    {
        public RequiredAttribute()
        {
        }

        public RequiredAttribute(string errorMessage, InfoMessageType messageType = InfoMessageType.Error)
        {
            ErrorMessage = errorMessage;
            MessageType = messageType;
        }

        public string ErrorMessage { get; private set; }
        public InfoMessageType MessageType { get; private set; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public class MinValueAttribute : Attribute
    {
        public MinValueAttribute(double minValue)
        {
            MinValue = minValue;
        }

        public double MinValue { get; private set; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public class PropertyRangeAttribute : Attribute
    {
        public PropertyRangeAttribute(double min, double max)
        {
            Min = min;
            Max = max;
        }

        public double Min { get; private set; }
        public double Max { get; private set; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public class InlineEditorAttribute : Attribute
    {
        public InlineEditorAttribute(InlineEditorModes inlineEditorMode = InlineEditorModes.GUIOnly, InlineEditorObjectFieldModes objectFieldMode = InlineEditorObjectFieldModes.Boxed)
        {
            InlineEditorMode = inlineEditorMode;
            ObjectFieldMode = objectFieldMode;
            DrawHeader = true;
        }

        public InlineEditorModes InlineEditorMode { get; private set; }
        public InlineEditorObjectFieldModes ObjectFieldMode { get; private set; }
        public bool DrawHeader { get; set; }
        public bool Expanded { get; set; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public class AssetListAttribute : Attribute
    {
        public string Path { get; set; }
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public class AssetsOnlyAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public class HideInEditorModeAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public class HideInPlayModeAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public class DisableInEditorModeAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public class EnumToggleButtonsAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
    public class EnumPagingAttribute : Attribute
    {
    }
}
