using System;

namespace Utilities.Inspector
{
    // Inspector decorations: a titled separator above a field, and a field shown read-only.
    [AttributeUsage(AttributeTargets.Field)]
    public class SeparatorAttribute : Attribute
    {
        public string title;

        public SeparatorAttribute(string pTitle)
        {
            title = pTitle;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class ReadOnlyAttribute : Attribute
    {
    }
}
