using System.Collections.Generic;
using System.Text;

/// <summary>
/// Expands variables in display text. A variable is written ${NAME} or ${NAME:argument}; the
/// delegate registered under NAME gets the argument and its answer replaces the variable (a
/// delegate may also act, as the onboarding sparkles do, and answer an empty string). Variables
/// with no delegate are left as written.
/// </summary>
public static class StringVariableDecoder
{
    public delegate string VariableDelegate(string argument);

    private static Dictionary<string, VariableDelegate> s_delegates = new Dictionary<string, VariableDelegate>();

    public static void RegisterVariableDelegate(string name, VariableDelegate variableDelegate)
    {
        s_delegates[name] = variableDelegate;
    }

    public static string Substitute(this string text)
    {
        if (string.IsNullOrEmpty(text) || text.IndexOf("${") < 0)
        {
            return text;
        }

        StringBuilder sb = new StringBuilder(text.Length);
        int pos = 0;
        while (pos < text.Length)
        {
            int start = text.IndexOf("${", pos);
            int end = start < 0 ? -1 : text.IndexOf('}', start + 2);
            if (end < 0)
            {
                sb.Append(text, pos, text.Length - pos);
                break;
            }

            sb.Append(text, pos, start - pos);
            string variable = text.Substring(start + 2, end - start - 2);
            int colon = variable.IndexOf(':');
            string name = colon < 0 ? variable : variable.Substring(0, colon);
            string argument = colon < 0 ? string.Empty : variable.Substring(colon + 1);
            VariableDelegate variableDelegate;
            if (s_delegates.TryGetValue(name, out variableDelegate))
            {
                sb.Append(variableDelegate(argument));
            }
            else
            {
                sb.Append(text, start, end + 1 - start);
            }
            pos = end + 1;
        }
        return sb.ToString();
    }
}
