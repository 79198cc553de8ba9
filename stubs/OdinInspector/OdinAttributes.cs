// Stand-in for Odin Inspector's attributes (Sirenix.OdinInspector): editor-only markers, no behaviour.
using System;

namespace Sirenix.OdinInspector
{
    /// <summary>Shows a member in the inspector (editor only; no effect here).</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
    public class ShowInInspectorAttribute : Attribute
    {
    }
}
