/*
 * Encoding walks the object graph through Encode, picking a form by runtime type and passing down
 * each child's declared type, so a type hint is written only where the two differ. Separate, Close
 * and Indent place commas and pretty-print layout. Decoding has two stages: Decode parses text
 * into a neutral tree, and Convert binds that tree to a target type, recursing through ConvertList
 * and NameLookup. FromJson chains both stages, and ToJson starts encoding at depth zero. Numbers,
 * dates and spans always use the invariant culture.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;

namespace common.x.tinyjson
{
    /// <summary>
    /// JSON encoding and decoding of the service DTOs. Members go on the wire under their C# names
    /// (see NameLookup); enums as their names, DateTime as ISO 8601 UTC text (or milliseconds since
    /// the Unix epoch with DateTimeAsMSSinceEpoch), TimeSpan as "c" text, dictionaries as objects
    /// with their keys as text. A value whose type differs from the declared one carries its type
    /// name under "@type" unless NoTypeHints is given. Decoding accepts either form of each value.
    /// </summary>
    public static class Json
    {
        /// <summary>
        /// On decode, this key is read only as a hint; Find returns null for it unless a member
        /// bears that exact name, so it is otherwise skipped.
        /// </summary>
        public const string TypeHintName = "@type";

        /// <summary>
        /// One epoch is used both ways, for millisecond output and millisecond input, so the two
        /// stay consistent.
        /// </summary>
        static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        public static string ToJson(object o)
        {
            return ToJson(o, EncodeOptions.None);
        }

        public static string ToJson(object o, EncodeOptions options)
        {
            StringBuilder sb = new StringBuilder();
            // The root's declared type is its own runtime type, so the root object never carries a
            // type hint; a null root writes "null".
            Encode(sb, o, o == null ? typeof(object) : o.GetType(), options, 0);
            return sb.ToString();
        }

        public static T FromJson<T>(string json)
        {
            // A JSON null asked for as a non-nullable value type comes back as that type's default
            // (Convert uses Activator), so the cast does not fail.
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            return Convert(Decode(json), type);
        }

        /// <summary>
        /// Parses JSON text into NameMap, List of object, string, long, double, bool and null.
        /// </summary>
        public static object Decode(string json)
        {
            // Whitespace after the value is allowed, but any other trailing text throws; an empty
            // string throws "unexpected end" in ParseValue.
            int pos = 0;
            object value = ParseValue(json, ref pos);
            SkipSpace(json, ref pos);
            if (pos != json.Length)
            {
                throw Error(json, pos, "unexpected text after the value");
            }
            return value;
        }

        #region Encoding

        static void Encode(StringBuilder sb, object o, Type declared, EncodeOptions options, int depth)
        {
            if (o == null)
            {
                sb.Append("null");
                return;
            }
            Type t = o.GetType();
            // Strings must be tested before the IEnumerable branch, since a string is also
            // enumerable; char and Guid go out as text too.
            if (o is string || o is char || o is Guid)
            {
                Quote(sb, o.ToString());
            }
            else if (o is bool)
            {
                sb.Append((bool)o ? "true" : "false");
            }
            else if (t.IsEnum)
            {
                // Enums go out by name; Enum.ToString gives comma-joined names for flag sets and a
                // plain number for an undefined value, and Enum.Parse in Convert reads both back.
                Quote(sb, o.ToString());
            }
            else if (o is float)
            {
                // The "R" format gives the shortest text that parses back to the same float or
                // double.
                sb.Append(((float)o).ToString("R", CultureInfo.InvariantCulture));
            }
            else if (o is double)
            {
                sb.Append(((double)o).ToString("R", CultureInfo.InvariantCulture));
            }
            else if (t.IsPrimitive || o is decimal)
            {
                // This covers the remaining integral primitives and decimal, written with the
                // invariant culture so there is never a thousands separator or comma decimal.
                sb.Append(((IConvertible)o).ToString(CultureInfo.InvariantCulture));
            }
            else if (o is DateTime)
            {
                // ToUniversalTime treats a DateTime of Unspecified kind as local time before
                // converting.
                DateTime d = ((DateTime)o).ToUniversalTime();
                if ((options & EncodeOptions.DateTimeAsMSSinceEpoch) != 0)
                {
                    // This truncates to whole milliseconds: one and a half seconds past the epoch
                    // becomes 1500.
                    sb.Append(((long)(d - Epoch).TotalMilliseconds).ToString(CultureInfo.InvariantCulture));
                }
                else
                {
                    Quote(sb, d.ToString("o", CultureInfo.InvariantCulture));
                }
            }
            else if (o is TimeSpan)
            {
                // With "c", one day, 2 hours, 3 minutes and 4 seconds reads "1.02:03:04".
                Quote(sb, ((TimeSpan)o).ToString("c", CultureInfo.InvariantCulture));
            }
            else if (o is IDictionary)
            {
                sb.Append('{');
                bool first = true;
                foreach (DictionaryEntry e in (IDictionary)o)
                {
                    Separate(sb, ref first, options, depth + 1);
                    // Keys go out as invariant text, so keys whose text matches (such as 1 and
                    // "1") become the same member name.
                    Quote(sb, System.Convert.ToString(e.Key, CultureInfo.InvariantCulture));
                    sb.Append(':');
                    // The value type from the dictionary's generic arguments is passed as
                    // declared, so values of exactly that type carry no hint.
                    Encode(sb, e.Value, ElementType(t, 1), options, depth + 1);
                }
                Close(sb, '}', first, options, depth);
            }
            else if (o is IEnumerable)
            {
                sb.Append('[');
                bool first = true;
                foreach (object e in (IEnumerable)o)
                {
                    Separate(sb, ref first, options, depth + 1);
                    Encode(sb, e, ElementType(t, 0), options, depth + 1);
                }
                Close(sb, ']', first, options, depth);
            }
            else
            {
                sb.Append('{');
                bool first = true;
                // For a Nullable<T> declared type the comparison uses T, so a struct held in a
                // nullable member gets no hint.
                Type declaredCore = Nullable.GetUnderlyingType(declared) ?? declared;
                // Example: a member declared as object holding a Foo writes
                // "@type":"<namespace>.Foo" first. Declared and runtime types that match write no
                // hint at all.
                if (t != declaredCore && (options & EncodeOptions.NoTypeHints) == 0)
                {
                    Separate(sb, ref first, options, depth + 1);
                    Quote(sb, TypeHintName);
                    sb.Append(':');
                    Quote(sb, t.FullName);
                }
                // Members are written in NameLookup order: properties first, then fields.
                foreach (MemberInfo m in NameLookup.For(t).Members)
                {
                    Separate(sb, ref first, options, depth + 1);
                    Quote(sb, m.Name);
                    sb.Append(':');
                    Encode(sb, NameLookup.GetValue(m, o), NameLookup.TypeOf(m), options, depth + 1);
                }
                Close(sb, '}', first, options, depth);
            }
        }

        /// <summary>
        /// This writes a comma before every item but the first; with PrettyPrint, each item then
        /// starts on its own line.
        /// </summary>
        static void Separate(StringBuilder sb, ref bool first, EncodeOptions options, int depth)
        {
            if (!first)
            {
                sb.Append(',');
            }
            first = false;
            Indent(sb, options, depth);
        }

        /// <summary>
        /// An empty container gets no line break, so it stays "{}" or "[]" even when
        /// pretty-printed.
        /// </summary>
        static void Close(StringBuilder sb, char c, bool empty, EncodeOptions options, int depth)
        {
            if (!empty)
            {
                Indent(sb, options, depth);
            }
            sb.Append(c);
        }

        static void Indent(StringBuilder sb, EncodeOptions options, int depth)
        {
            if ((options & EncodeOptions.PrettyPrint) != 0)
            {
                // Each depth level indents by four spaces.
                sb.Append('\n').Append(' ', depth * 4);
            }
        }

        static void Quote(StringBuilder sb, string s)
        {
            sb.Append('"');
            foreach (char c in s)
            {
                switch (c)
                {
                    case '"': sb.Append("\\\""); break;
                    case '\\': sb.Append("\\\\"); break;
                    case '\n': sb.Append("\\n"); break;
                    case '\r': sb.Append("\\r"); break;
                    case '\t': sb.Append("\\t"); break;
                    case '\b': sb.Append("\\b"); break;
                    case '\f': sb.Append("\\f"); break;
                    default:
                        if (c < ' ')
                        {
                            sb.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            sb.Append(c);
                        }
                        break;
                }
            }
            sb.Append('"');
        }

        /// <summary>
        /// The element type of an array or generic collection (index 0), or a dictionary's value
        /// type (index 1); object when it can't be told.
        /// </summary>
        static Type ElementType(Type t, int index)
        {
            // Arrays answer directly. Otherwise the base chain is searched first, so a class
            // deriving from List<Foo> yields Foo, and only then the interfaces.
            if (t.IsArray)
            {
                return t.GetElementType();
            }
            for (Type b = t; b != null; b = b.BaseType)
            {
                if (b.IsGenericType)
                {
                    Type[] args = b.GetGenericArguments();
                    // If the type has fewer arguments than the index asks for, the last one is
                    // used. So List<int> asked for index 1 still gives int.
                    return args.Length > index ? args[index] : args[args.Length - 1];
                }
            }
            foreach (Type i in t.GetInterfaces())
            {
                if (i.IsGenericType && (i.GetGenericTypeDefinition() == typeof(IEnumerable<>) || i.GetGenericTypeDefinition() == typeof(IDictionary<,>)))
                {
                    Type[] args = i.GetGenericArguments();
                    // This covers non-generic classes that implement IEnumerable<T> or
                    // IDictionary<K,V>. For the dictionary interface, index 0 is the key type and
                    // index 1 the value type.
                    return args[Math.Min(index, args.Length - 1)];
                }
            }
            return typeof(object);
        }

        #endregion

        #region Parsing

        static object ParseValue(string s, ref int pos)
        {
            SkipSpace(s, ref pos);
            if (pos >= s.Length)
            {
                throw Error(s, pos, "unexpected end");
            }
            char c = s[pos];
            if (c == '{')
            {
                NameMap map = new NameMap();
                pos++;
                SkipSpace(s, ref pos);
                // An empty object is handled before the loop, because the loop insists on a member
                // name. That same rule rejects a trailing comma such as {"a":1,}.
                if (pos < s.Length && s[pos] == '}')
                {
                    pos++;
                    return map;
                }
                while (true)
                {
                    SkipSpace(s, ref pos);
                    if (pos >= s.Length || s[pos] != '"')
                    {
                        throw Error(s, pos, "expected a member name");
                    }
                    string name = ParseString(s, ref pos);
                    SkipSpace(s, ref pos);
                    Expect(s, ref pos, ':');
                    map[name] = ParseValue(s, ref pos);
                    SkipSpace(s, ref pos);
                    if (pos < s.Length && s[pos] == ',')
                    {
                        pos++;
                        continue;
                    }
                    Expect(s, ref pos, '}');
                    return map;
                }
            }
            if (c == '[')
            {
                List<object> list = new List<object>();
                pos++;
                SkipSpace(s, ref pos);
                // A trailing comma such as [1,] is rejected: ParseValue meets ']', no word
                // matches, and ParseNumber finds empty text and throws "unexpected character".
                if (pos < s.Length && s[pos] == ']')
                {
                    pos++;
                    return list;
                }
                while (true)
                {
                    list.Add(ParseValue(s, ref pos));
                    SkipSpace(s, ref pos);
                    if (pos < s.Length && s[pos] == ',')
                    {
                        pos++;
                        continue;
                    }
                    Expect(s, ref pos, ']');
                    return list;
                }
            }
            if (c == '"')
            {
                return ParseString(s, ref pos);
            }
            // Word matches a prefix only, so "trueX" yields true here and then fails on the
            // leftover text at the next Expect or in Decode.
            if (Word(s, ref pos, "true"))
            {
                return true;
            }
            if (Word(s, ref pos, "false"))
            {
                return false;
            }
            if (Word(s, ref pos, "null"))
            {
                return null;
            }
            return ParseNumber(s, ref pos);
        }

        static string ParseString(string s, ref int pos)
        {
            StringBuilder sb = new StringBuilder();
            // pos points at the opening quote on entry and just past the closing quote on return.
            pos++;
            while (pos < s.Length)
            {
                char c = s[pos++];
                if (c == '"')
                {
                    return sb.ToString();
                }
                if (c != '\\')
                {
                    sb.Append(c);
                    continue;
                }
                if (pos >= s.Length)
                {
                    // A backslash as the last character leaves the loop and ends in the
                    // "unterminated string" error.
                    break;
                }
                char e = s[pos++];
                switch (e)
                {
                    case 'n': sb.Append('\n'); break;
                    case 'r': sb.Append('\r'); break;
                    case 't': sb.Append('\t'); break;
                    case 'b': sb.Append('\b'); break;
                    case 'f': sb.Append('\f'); break;
                    case 'u':
                        if (pos + 4 > s.Length)
                        {
                            throw Error(s, pos, "short \\u escape");
                        }
                        sb.Append((char)int.Parse(s.Substring(pos, 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
                        pos += 4;
                        break;
                    // This also covers \" \\ and \/, which stand for the character itself; any
                    // other escaped character is likewise kept as is.
                    default: sb.Append(e); break;
                }
            }
            throw Error(s, pos, "unterminated string");
        }

        static object ParseNumber(string s, ref int pos)
        {
            int start = pos;
            // The scan is greedy and does not check number shape; text like "1-2" is collected
            // whole and then fails both parses below.
            while (pos < s.Length && "+-0123456789.eE".IndexOf(s[pos]) >= 0)
            {
                pos++;
            }
            string text = s.Substring(start, pos - start);
            long l;
            double d;
            // Whole numbers that fit become long: "12" gives 12L. "1e3" is not accepted by
            // AllowLeadingSign and becomes the double 1000. A whole number too large for long also
            // falls through to double.
            if (long.TryParse(text, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out l))
            {
                return l;
            }
            if (text.Length > 0 && double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
            {
                return d;
            }
            // The error points at where the number text began, not where scanning stopped.
            throw Error(s, start, "unexpected character");
        }

        static bool Word(string s, ref int pos, string word)
        {
            // When fewer characters than the word remain, the ordinal compare still returns
            // nonzero, so the word doesn't match and nothing reads past the end.
            if (string.CompareOrdinal(s, pos, word, 0, word.Length) == 0)
            {
                pos += word.Length;
                return true;
            }
            return false;
        }

        static void SkipSpace(string s, ref int pos)
        {
            while (pos < s.Length && char.IsWhiteSpace(s[pos]))
            {
                pos++;
            }
        }

        static void Expect(string s, ref int pos, char c)
        {
            if (pos >= s.Length || s[pos] != c)
            {
                throw Error(s, pos, "expected '" + c + "'");
            }
            pos++;
        }

        static FormatException Error(string s, int pos, string what)
        {
            // The reported position is a zero-based character index into the text.
            return new FormatException("JSON: " + what + " at " + pos);
        }

        #endregion

        #region Binding

        /// <summary>
        /// Turns a decoded value (see Decode) into the given type.
        /// </summary>
        public static object Convert(object node, Type type)
        {
            Type nullable = Nullable.GetUnderlyingType(type);
            if (node == null)
            {
                // A null into a non-nullable value type gives its default, for example 0 for int;
                // into a reference type or Nullable<T> it gives null.
                return type.IsValueType && nullable == null ? Activator.CreateInstance(type) : null;
            }
            if (nullable != null)
            {
                type = nullable;
            }
            // A node already of the asked type is returned as is, so a long node for a long member
            // passes straight through. The raw NameMap and List containers are excluded and go on
            // to be bound, except when object itself is asked for: then the raw tree is returned.
            if (type == typeof(object) || type.IsInstanceOfType(node) && !(node is NameMap) && !(node is List<object>))
            {
                return node;
            }
            if (type == typeof(string))
            {
                // Scalars become text with the invariant culture, so 5L gives "5" and true gives
                // "True".
                return System.Convert.ToString(node, CultureInfo.InvariantCulture);
            }
            if (type.IsEnum)
            {
                string name = node as string;
                // Enum names match without regard to case, so "red" finds Red; numeric nodes go
                // through Enum.ToObject.
                return name != null ? Enum.Parse(type, name, true) : Enum.ToObject(type, System.Convert.ToInt64(node, CultureInfo.InvariantCulture));
            }
            if (type == typeof(DateTime))
            {
                string text = node as string;
                // Text with no zone is taken as UTC, and the result is always adjusted to UTC. A
                // number counts as milliseconds from the epoch, the form DateTimeAsMSSinceEpoch
                // writes.
                return text != null
                    ? DateTime.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal)
                    : Epoch.AddMilliseconds(System.Convert.ToDouble(node, CultureInfo.InvariantCulture));
            }
            if (type == typeof(TimeSpan))
            {
                string text = node as string;
                // The encoder always writes "c" text, but a number is also accepted here and read
                // as milliseconds.
                return text != null ? TimeSpan.Parse(text, CultureInfo.InvariantCulture) : TimeSpan.FromMilliseconds(System.Convert.ToDouble(node, CultureInfo.InvariantCulture));
            }
            if (type == typeof(Guid))
            {
                // A Guid must arrive as a string; any other node kind fails the cast.
                return new Guid((string)node);
            }
            if (type.IsPrimitive || type == typeof(decimal))
            {
                // ChangeType rounds and range-checks: the double 2.5 becomes the int 2 (half to
                // even), and a long of 300 into byte throws OverflowException.
                return System.Convert.ChangeType(node, type, CultureInfo.InvariantCulture);
            }
            List<object> list = node as List<object>;
            if (list != null)
            {
                return ConvertList(list, type);
            }
            NameMap map = node as NameMap;
            if (map == null)
            {
                // This is reached by a scalar that fits none of the kinds above, such as a number
                // asked for as a class.
                throw new FormatException("JSON: can't make a " + type.Name + " of " + node);
            }
            if (typeof(IDictionary).IsAssignableFrom(type))
            {
                // The dictionary type is created through its parameterless constructor. Keys
                // arrive as text and are converted: for Dictionary<int,string>, the key "7"
                // becomes 7 through ChangeType.
                IDictionary dict = (IDictionary)Activator.CreateInstance(type);
                Type keyType = ElementType(type, 0);
                Type valueType = ElementType(type, 1);
                foreach (KeyValuePair<string, object> e in map)
                {
                    dict[Convert(e.Key, keyType)] = Convert(e.Value, valueType);
                }
                return dict;
            }
            object hint;
            if (map.TryGetValue(TypeHintName, out hint) && hint is string)
            {
                // The hint is looked up in the declared type's assembly first, then through
                // Type.GetType. It is used only when it names the declared type or a subtype;
                // otherwise the declared type is kept.
                Type hinted = type.Assembly.GetType((string)hint) ?? Type.GetType((string)hint);
                if (hinted != null && type.IsAssignableFrom(hinted))
                {
                    type = hinted;
                }
            }
            // Passing true lets types with a non-public parameterless constructor be built.
            object target = Activator.CreateInstance(type, true);
            NameLookup lookup = NameLookup.For(type);
            // Defaults go in before the keys are read, so any key present in the text overwrites
            // its default.
            lookup.ApplyDefaults(target);
            foreach (KeyValuePair<string, object> e in map)
            {
                // Unknown keys are skipped silently. Lookup is exact first, then case-insensitive,
                // so "Name" and "name" both fill a member called Name.
                MemberInfo m = lookup.Find(e.Key);
                if (m != null)
                {
                    NameLookup.SetValue(m, target, Convert(e.Value, NameLookup.TypeOf(m)));
                }
            }
            return target;
        }

        static object ConvertList(List<object> list, Type type)
        {
            Type elementType = ElementType(type, 0);
            if (type.IsArray)
            {
                // Arrays are sized to the list and filled by index, each element converted to the
                // array's element type.
                Array array = Array.CreateInstance(elementType, list.Count);
                for (int i = 0; i < list.Count; i++)
                {
                    array.SetValue(Convert(list[i], elementType), i);
                }
                return array;
            }
            // An interface target such as IList<int> is built as List<int>. A concrete target is
            // created as itself and filled through its Add(T) method.
            Type concrete = type.IsInterface ? typeof(List<>).MakeGenericType(elementType) : type;
            object collection = Activator.CreateInstance(concrete);
            MethodInfo add = concrete.GetMethod("Add", new Type[] { elementType });
            foreach (object e in list)
            {
                add.Invoke(collection, new object[] { Convert(e, elementType) });
            }
            return collection;
        }

        #endregion
    }
}
