/*
 * Low-level text helpers for the XML reader: converting text to a member's primitive type,
 * splitting file text into control and value tokens, and locating and drawing error positions.
 * ReadControlToken and ReadValueToken advance a shared offset into the text and leave each token
 * in a StringBuilder owned by the caller, which the read loop inspects by its first character.
 * GetLineNumber, GetCharacterNumber, RewindLines, GetLines and GetIndented together produce the
 * source excerpt and caret that ReportFileError prints.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace Rules
{
    partial class XMLReader
    {
        /// <summary>
        /// Converts s by primitive kind. Float and double parse with the invariant culture, uint,
        /// long and ulong with the current culture, and bool with bool.Parse; these parsers throw
        /// on malformed text rather than returning null. Kinds with no case here return null, and
        /// callers report that.
        /// </summary>
        private static object GetPrimitiveValue(ReflectionCache.PrimitiveType primitiveType, System.Type t, string s)
        {
            switch (primitiveType)
            {
                case ReflectionCache.PrimitiveType.INT: return FastParse.parseInt(s);
                case ReflectionCache.PrimitiveType.BOOL: return bool.Parse(s);
                case ReflectionCache.PrimitiveType.FLOAT: return float.Parse(s, CultureInfo.InvariantCulture);
                case ReflectionCache.PrimitiveType.DOUBLE: return double.Parse(s, CultureInfo.InvariantCulture);
                case ReflectionCache.PrimitiveType.STRING: return s;
                case ReflectionCache.PrimitiveType.ENUM: return ReflectionCache.Instance.StringToEnum(t, s);
                case ReflectionCache.PrimitiveType.UINT32: return uint.Parse(s);
                case ReflectionCache.PrimitiveType.INT64: return long.Parse(s);
                case ReflectionCache.PrimitiveType.UINT64: return ulong.Parse(s);
                default: break;
            }
            return null;
        }

        /// <summary>
        /// Reads one control token at offset into sb. On illegal text it returns false, with sb
        /// holding the raw text from previousOffset for the message. Possible tokens are "&lt;" for
        /// an opening, "&lt;!...--&gt;" for a comment, "=", "/name" or "/" for a close tag or
        /// "/&gt;", the text between '&gt;' and the next '&lt;', or a name made of letters, digits
        /// and '_'. True with sb empty means only whitespace was left.
        /// </summary>
        private static bool ReadControlToken(string stream, out int previousOffset, ref int offset, StringBuilder sb)
        {
            previousOffset = offset;
            sb.Length = 0;
            int len = stream.Length;

            // skip whitespace, record offset of first non-whitespace character.  this serves as the beginning of the ReadControlToken.
            while (offset < len)
            {
                if (stream[offset] != ' ' &&
                    stream[offset] != '\r' &&
                    stream[offset] != '\n' &&
                    stream[offset] != '\t')
                    break;

                offset++;
            }

            if (offset >= len)
                return true;

            // '<' followed by a name returns just "<" and leaves offset on the name, so the next
            // call reads it.
            if (stream[offset] == '<')
            {
                sb.Append(stream[offset]);
                offset++;
                if (offset >= len)
                    return false; // a lone '<' at the end of the text; sb holds it as the error text

                if (stream[offset] == '/')
                {
                    // "</" drops the '<' and falls through to the '/' case below, so an explicit
                    // close tag and the end of "/>" both come back as "/name" or "/".
                    sb.Length = 0; // must be an open scope followed by a close tag, dont make a new record
                }
                else
                {
                    if (stream[offset] == '!')
                    {
                        for (; offset < len; offset++)
                        {
                            sb.Append(stream[offset]);
                            // A comment ends at the first "-->" at least six characters past
                            // previousOffset; with no leading whitespace the shortest comment
                            // accepted is "<!---->".
                            if ((offset - previousOffset) >= 6 &&
                                stream[offset] == '>' &&
                                stream[offset - 1] == '-' &&
                                stream[offset - 2] == '-')
                            {
                                offset++;
                                return true; // found comment token and matched terminator
                            }
                        }

                        // comment failure - didnt find terminator
                        sb.Length = 0;
                        // Unterminated comment: offset is left at the end of the text, so the file
                        // ends after this error.
                        for (int i = previousOffset; i < offset; i++)
                            sb.Append(stream[i]);
                        return false;
                    }

                    return true;
                }
            }

            if (stream[offset] == '=')
            {
                sb.Append(stream[offset]);
                offset++;
                return true;
            }

            // Close token: '/' plus an optional name, which must end at '>'; the '>' and any
            // whitespace after it are consumed.
            if (stream[offset] == '/')
            {
                char ch = stream[offset];
                sb.Append(ch);
                offset++;

                while (offset < len)
                {
                    ch = stream[offset];

                    if (ch >= 'a' && ch <= 'z') sb.Append(ch);
                    else if (ch >= '0' && ch <= '9') sb.Append(ch);
                    else if (ch >= 'A' && ch <= 'Z') sb.Append(ch);
                    else if (ch == '_') sb.Append(ch);
                    else break;

                    offset++;
                }

                if (ch == '>')
                {
                    offset++;
                    while (offset < len)
                    {
                        ch = stream[offset];

                        if (ch == ' ' || ch == '\r' || ch == '\n' || ch == '\t') { }
                        else break;

                        offset++;
                    }

                    return true;
                }

                // No '>' after the name: the raw text up to and including the stopping character
                // is returned for the message, with offset left on that character.
                sb.Length = 0;
                for (int i = previousOffset; i <= offset && i < len; i++)
                    sb.Append(stream[i]);
                return false;
            }

            // ignore whitespace between open/close scope and following record.
            if (stream[offset] == '>')
            {
                // Everything after '>' up to the next '<' is returned, whitespace included; the
                // read loop keeps it as a primitive value or drops it when a child opens.
                offset++;
                while (offset < len)
                {
                    if (stream[offset] == '<') // only interested in ignoring the whitespace between contiguous open/close scope records.
                        break;

                    sb.Append(stream[offset]);
                    offset++;
                }

                return true;
            }

            // a control for an element (read until first whitespace or element termination => (eg. a-zA-z0-9_ until /, ), =, or whitespace
            while (offset < len)
            {
                // Names stop before '>', '=' or '/' without consuming them, so those are read as
                // the next token; one whitespace character after a name is consumed. Example: in
                // id="3" this returns "id" with offset left on '='.
                char ch = stream[offset];

                if (ch >= 'a' && ch <= 'z') sb.Append(ch);
                else if (ch >= '0' && ch <= '9') sb.Append(ch);
                else if (ch >= 'A' && ch <= 'Z') sb.Append(ch);
                else if (ch == '_') sb.Append(ch);
                else if (ch == '>') break;
                else if (ch == '=') break;
                else if (ch == '/') break;
                else if (ch == ' ') { offset++; break; }
                else if (ch == '\t') { offset++; break; }
                else if (ch == '\r') { offset++; break; }
                else if (ch == '\n') { offset++; break; }
                else
                {
                    // Any other character, such as '-' or '.', makes the token illegal; it is
                    // consumed, and the text from previousOffset through it becomes the error
                    // text.
                    offset++;
                    sb.Length = 0;
                    for (int i = previousOffset; i < offset; i++)
                        sb.Append(stream[i]);
                    return false;
                }

                offset++;
            }

            return true;
        }

        /// <summary>
        /// Reads the value after '='. A value in double or single quotes runs to the matching
        /// unescaped quote, and a missing closing quote reads to the end of the text. A backslash
        /// is kept together with the character after it, so an escaped quote does not end the value
        /// and still appears with its backslash. An unquoted value runs over the printable ASCII
        /// characters '!' through '~'.
        /// </summary>
        private static bool ReadValueToken(string stream, ref int offset, StringBuilder sb)
        {
            sb.Length = 0;
            int len = stream.Length;

            // skip whitespace
            while (offset < len)
            {
                if (stream[offset] != ' ' &&
                    stream[offset] != '\r' &&
                    stream[offset] != '\n' &&
                    stream[offset] != '\t') break;

                offset++;
            }

            // Only whitespace remained, so the value is empty.
            if (offset >= len)
                return true;

            char ch = ' ';
            if (stream[offset] == '\"' || stream[offset] == '\'')
            {
                // quoted value
                char quote = stream[offset];
                offset++;

                bool escape = false;
                while (offset < len)
                {
                    ch = stream[offset];
                    if (ch == '\\' && !escape)
                    {
                        escape = true;
                    }
                    else
                    {
                        if (ch == quote && !escape)
                        {
                            offset++;
                            break;
                        }

                        if (escape)
                        {
                            sb.Append('\\');
                            escape = false;
                        }

                        sb.Append(ch);
                    }

                    offset++;
                }

                // skip whitespace after value
                while (offset < len)
                {
                    ch = stream[offset];
                    if (ch != ' ' && ch != '\r' && ch != '\n' && ch != '\t')
                        break;

                    offset++;
                }

                // A '/' here is not consumed, so the "/>" after an attribute is read next as a
                // close token.
                if (ch == '>') offset++; // was a primitive field list tag as part of a single value for an open/close scope
            }
            else
            {
                while (offset < len)
                {
                    ch = stream[offset];

                    // '>', '/' and '<' fall inside this range, so an unquoted value runs on
                    // through them until whitespace or another non-printable character.
                    if (ch >= '!' && ch <= '~')
                        sb.Append(ch);
                    else
                        break;

                    offset++;
                }

                if (ch == '>') offset++; // was a primitive field list tag as part of a single value for an open/close scope
            }

            return true;
        }

        /// <summary>
        /// Returns the 1-based line of offset. It counts '\n' and '\r' separately and takes the
        /// larger count, so LF-only, CR-only and CRLF text each advance one line per break.
        /// Example: in "a\r\nb" at offset 3 both counts give 2.
        /// </summary>
        private static int GetLineNumber(string stream, int offset)
        {
            int numCR = 1; // 1 based
            int numLF = 1; // 1 based
            int len = stream.Length;
            for (int i = 0; i < offset && i < len; i++)
            {
                char ch = stream[i];
                if (ch == '\n') numLF++;
                if (ch == '\r') numCR++;
            }

            if (numCR > numLF)
                return numCR;

            return numLF;
        }

        /// <summary>
        /// Column of offset, counted back to the previous line break, with a tab counting as 4.
        /// This matches GetLines, which expands tabs to four spaces, so the caret from GetIndented
        /// lands under the right character. Example: "\tab" at offset 3 gives 1 + 1 + 4 = 6.
        /// </summary>
        private static int GetCharacterNumber(string stream, int offset)
        {
            int numCharacters = 0;
            int len = stream.Length;
            
            // find first <CR> or <LF> to the left of offset.
            for (int i = (offset - 1); i >= 0 && i < len; i--)
            {
                char ch = stream[i];
                if (ch == '\n') break;
                if (ch == '\r') break;
                if (ch == '\t') numCharacters += 4; // assuming 4 spaces per tab
                else numCharacters++;
            }

            return numCharacters;
        }

        /// <summary>
        /// Walks left from offset - 1 until numLines '\n' or numLines '\r' characters have been
        /// passed. It returns the index of the break that reached the count, or 0 at the start of
        /// the text; offset 0 returns -1, which GetLines treats as 0.
        /// </summary>
        static int RewindLines(string stream, int offset, int numLines)
        {
            // returns the beginning of the numlines to the left of offset.
            int countCR = 0;
            int countLF = 0;
            int top = offset;

            if (offset > stream.Length) offset = stream.Length;

            top = offset - 1;
            for (; top >= 0; top--)
            {
                char ch = stream[top];
                if (ch == '\n') countLF++;
                if (ch == '\r') countCR++;

                if (countCR >= numLines || countLF >= numLines)
                    break;

                if (top == 0)
                    break;
            }

            return top;
        }

        /// <summary>
        /// Splits text from offset into lines at each '\n' or '\r', expanding tabs to four spaces,
        /// and stops once numLines of either character have been counted. A CRLF pair counts as two
        /// breaks, so the empty text between them comes back as its own line, and starting on a
        /// break gives an empty first line. A partial line after the last break is not returned.
        /// </summary>
        static List<string> GetLines(string stream, int offset, int numLines)
        {
            List<string> result = new List<string>();
            int len = stream.Length;
            StringBuilder sb = new StringBuilder();
            int countCR = 0;
            int countLF = 0;

            if (offset < 0) offset = 0;
            for (int i = offset; i < len; i++)
            {
                char ch = stream[i];
                if (ch == '\n') countLF++;
                if (ch == '\r') countCR++;

                if (ch == '\n' || stream[i] == '\r')
                {
                    result.Add(sb.ToString());
                    sb.Length = 0;
                    if (countCR >= numLines || countLF >= numLines)
                        break;
                }
                else if (i == 0)
                    break;
                else
                {
                    if (ch == '\t')
                        sb.Append("    ");
                    else
                        sb.Append(ch);
                }
            }

            return result;
        }

        /// <summary>
        /// Prefixes s with indent spaces; ReportFileError uses it to draw the caret lines under the
        /// error column.
        /// </summary>
        static string GetIndented(string s, int indent)
        {
            StringBuilder sb = new StringBuilder();

            for (int i = 0; i < indent; i++)
                sb.Append(' ');
            sb.Append(s);
            return sb.ToString();
        }
    }
}
