using System.Collections.Generic;
using System.Text;

namespace Rules
{
    /// <summary>
    /// Turns the text of a StringBuilder into a shared string: equal texts answer the same string
    /// instance until Clear. Get hands out an empty builder for composing such a text.
    /// </summary>
    public static class StringBuilderIntern
    {
        private static readonly Dictionary<string, string> s_strings = new Dictionary<string, string>();
        private static readonly StringBuilder s_builder = new StringBuilder(256);

        public static string Intern(this StringBuilder sb)
        {
            string text = sb.ToString();
            string interned;
            if (!s_strings.TryGetValue(text, out interned))
            {
                interned = text;
                s_strings[text] = interned;
            }
            return interned;
        }

        public static StringBuilder Get()
        {
            s_builder.Length = 0;
            return s_builder;
        }

        public static void Clear()
        {
            s_strings.Clear();
        }
    }
}
