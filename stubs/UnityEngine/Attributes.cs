// Stand-in for Unity's script attributes: markers for the editor and serialization (SerializeField is read by Instantiate's copy).
namespace UnityEngine
{
    [System.AttributeUsage(System.AttributeTargets.Field)] public sealed class HideInInspector : System.Attribute { }
    [System.AttributeUsage(System.AttributeTargets.Field)] public sealed class SerializeField : System.Attribute { }
    [System.AttributeUsage(System.AttributeTargets.Class)] public sealed class ExecuteInEditMode : System.Attribute { }
    [System.AttributeUsage(System.AttributeTargets.Class)] public sealed class DisallowMultipleComponent : System.Attribute { }
    /// <summary>
    /// Unity's Multiline, TextArea and Space take line counts or a height, but here they take no
    /// arguments, so Multiline(5) does not compile.
    /// </summary>
    [System.AttributeUsage(System.AttributeTargets.Field)] public sealed class MultilineAttribute : System.Attribute { }
    [System.AttributeUsage(System.AttributeTargets.Field)] public sealed class TextAreaAttribute : System.Attribute { }
    [System.AttributeUsage(System.AttributeTargets.Field, AllowMultiple = true)] public sealed class SpaceAttribute : System.Attribute { }

    [System.AttributeUsage(System.AttributeTargets.Field)]
    public sealed class RangeAttribute : System.Attribute
    {
        public readonly float min, max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }

    [System.AttributeUsage(System.AttributeTargets.Method, AllowMultiple = true)]
    public sealed class ContextMenu : System.Attribute
    {
        public readonly string menuItem;
        public ContextMenu(string itemName) { menuItem = itemName; }
    }

    [System.AttributeUsage(System.AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : System.Attribute
    {
        /// <summary>
        /// Only one required type fits here, while Unity's RequireComponent also takes two or three
        /// types.
        /// </summary>
        public System.Type m_Type0;
        public RequireComponent(System.Type requiredComponent) { m_Type0 = requiredComponent; }
    }

    [System.AttributeUsage(System.AttributeTargets.Class)]
    public sealed class AddComponentMenu : System.Attribute
    {
        public AddComponentMenu(string menuName) { componentMenu = menuName; }
        public string componentMenu { get; }
    }

    [System.AttributeUsage(System.AttributeTargets.Field)]
    public sealed class TooltipAttribute : System.Attribute
    {
        public readonly string tooltip;
        public TooltipAttribute(string tooltip) { this.tooltip = tooltip; }
    }

    [System.AttributeUsage(System.AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : System.Attribute
    {
        public readonly string header;
        public HeaderAttribute(string header) { this.header = header; }
    }
}
