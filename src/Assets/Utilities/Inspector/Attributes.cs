using System;

namespace Utilities.Inspector
{
    // Inspector decorations: a titled separator above a field, and a field shown read-only.
    [AttributeUsage(AttributeTargets.Field)]
    public class SeparatorAttribute : Attribute
    {
        // The title is for the inspector, which this project doesn't have.
        public SeparatorAttribute(string pTitle)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class ReadOnlyAttribute : Attribute
    {
    }
}
