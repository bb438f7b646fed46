using System.Text;

namespace TalviNia
{
    /// <summary>
    /// Turns the escapes written in data text into the characters they stand for: \n a new line,
    /// \t a tab, \\ a backslash and \" a quote. Any other backslash is kept as written.
    /// </summary>
    public static class ConvertEscapeChars
    {
        public static string Substitute(string text)
        {
            if (string.IsNullOrEmpty(text) || text.IndexOf('\\') < 0)
            {
                return text;
            }
            StringBuilder sb = new StringBuilder(text.Length);
            for (int i = 0; i < text.Length; i++)
            {
                char escaped = text[i] == '\\' && i + 1 < text.Length ? Unescape(text[i + 1]) : '\0';
                if (escaped != '\0')
                {
                    sb.Append(escaped);
                    i++;
                }
                else
                {
                    sb.Append(text[i]);
                }
            }
            return sb.ToString();
        }

        private static char Unescape(char code)
        {
            switch (code)
            {
                case 'n':
                    return '\n';
                case 't':
                    return '\t';
                case '\\':
                case '"':
                    return code;
                default:
                    return '\0';
            }
        }
    }
}
