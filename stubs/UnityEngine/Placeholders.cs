// Stand-in support for Unity 4 placeholder objects: marks component types that must not be made blank on a
// placeholder's first GetComponent, because their presence means something to the callers (buttons, scroll views, tweens).
using System;

namespace UnityEngine
{
    /// <summary>A placeholder object only has this component when the Resources index (or code) gives it one.</summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = true)]
    public sealed class NoBlankComponentAttribute : Attribute { }
}
