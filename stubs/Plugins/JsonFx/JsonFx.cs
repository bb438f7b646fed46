// Stand-in for JsonFx.Json, written for this project from its callers: not the library's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace JsonFx.Json
{
    /// <summary>
    /// Reads JSON text into plain values: objects become Dictionary&lt;string, object&gt;, arrays
    /// object[], numbers int, long or double (the first that holds them), and strings, booleans
    /// and null themselves.
    /// </summary>
    public class JsonReader
    {
        public static object Deserialize(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }
            using (JsonDocument document = JsonDocument.Parse(value))
            {
                return Read(document.RootElement);
            }
        }

        private static object Read(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    Dictionary<string, object> dict = new Dictionary<string, object>();
                    foreach (JsonProperty property in element.EnumerateObject())
                    {
                        dict[property.Name] = Read(property.Value);
                    }
                    return dict;
                case JsonValueKind.Array:
                    List<object> list = new List<object>();
                    foreach (JsonElement item in element.EnumerateArray())
                    {
                        list.Add(Read(item));
                    }
                    return list.ToArray();
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    int i;
                    long l;
                    if (element.TryGetInt32(out i))
                    {
                        return i;
                    }
                    if (element.TryGetInt64(out l))
                    {
                        return l;
                    }
                    return element.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }
    }

    /// <summary>
    /// How a JsonWriter writes.
    /// </summary>
    public class JsonWriterSettings
    {
    }

    /// <summary>
    /// Keeps a field or property out of the JSON a JsonWriter writes.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
    public class JsonIgnoreAttribute : Attribute
    {
    }

    /// <summary>
    /// Writes values as JSON text: dictionaries and objects (their public fields and read-write
    /// properties) as objects, other collections as arrays, enums by name, dates as ISO 8601 in
    /// UTC. Nesting deeper than 25 levels (a cycle) is refused.
    /// </summary>
    public class JsonWriter
    {
        private const int MaxDepth = 25;

        private readonly StringBuilder mOutput;

        public JsonWriter(StringBuilder output, JsonWriterSettings settings)
        {
            // This stub ignores the settings argument, unlike JsonFx, whose JsonWriter takes its
            // output options, such as pretty printing, from it.
            mOutput = output;
        }

        public static string Serialize(object value)
        {
            StringBuilder output = new StringBuilder();
            new JsonWriter(output, new JsonWriterSettings()).Write(value);
            return output.ToString();
        }

        public void Write(object value)
        {
            Write(value, 0);
        }

        private void Write(object value, int depth)
        {
            if (depth > MaxDepth)
            {
                throw new InvalidOperationException("JSON nesting deeper than " + MaxDepth + " levels.");
            }
            if (value == null)
            {
                mOutput.Append("null");
            }
            else if (value is string || value is char || value is Enum || value is Guid || value is Uri || value is TimeSpan)
            {
                WriteString(value.ToString());
            }
            else if (value is bool)
            {
                mOutput.Append((bool)value ? "true" : "false");
            }
            else if (value is DateTime)
            {
                WriteString(((DateTime)value).ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.FFFFFFF", CultureInfo.InvariantCulture) + "Z");
            }
            else if (value is float || value is double)
            {
                double d = Convert.ToDouble(value, CultureInfo.InvariantCulture);
                mOutput.Append(double.IsNaN(d) || double.IsInfinity(d) ? "null" : d.ToString("R", CultureInfo.InvariantCulture));
            }
            else if (value is IConvertible && value.GetType().IsPrimitive || value is decimal)
            {
                mOutput.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
            }
            else if (value is IDictionary)
            {
                mOutput.Append('{');
                bool first = true;
                foreach (DictionaryEntry entry in (IDictionary)value)
                {
                    WriteMember(Convert.ToString(entry.Key, CultureInfo.InvariantCulture), entry.Value, ref first, depth);
                }
                mOutput.Append('}');
            }
            else if (value is IEnumerable)
            {
                mOutput.Append('[');
                bool first = true;
                foreach (object item in (IEnumerable)value)
                {
                    if (!first)
                    {
                        mOutput.Append(',');
                    }
                    first = false;
                    Write(item, depth + 1);
                }
                mOutput.Append(']');
            }
            else
            {
                WriteObject(value, depth);
            }
        }

        private void WriteObject(object value, int depth)
        {
            mOutput.Append('{');
            bool first = true;
            Type type = value.GetType();
            foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                if (property.CanRead && property.CanWrite && property.GetIndexParameters().Length == 0 && !property.IsDefined(typeof(JsonIgnoreAttribute), true))
                {
                    WriteMember(property.Name, property.GetValue(value, null), ref first, depth);
                }
            }
            foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
            {
                if (!field.IsInitOnly && !field.IsDefined(typeof(JsonIgnoreAttribute), true))
                {
                    WriteMember(field.Name, field.GetValue(value), ref first, depth);
                }
            }
            mOutput.Append('}');
        }

        private void WriteMember(string name, object value, ref bool first, int depth)
        {
            if (!first)
            {
                mOutput.Append(',');
            }
            first = false;
            WriteString(name);
            mOutput.Append(':');
            Write(value, depth + 1);
        }

        private void WriteString(string value)
        {
            mOutput.Append('"');
            foreach (char c in value)
            {
                switch (c)
                {
                    case '"':
                        mOutput.Append("\\\"");
                        break;
                    case '\\':
                        mOutput.Append("\\\\");
                        break;
                    case '\n':
                        mOutput.Append("\\n");
                        break;
                    case '\r':
                        mOutput.Append("\\r");
                        break;
                    case '\t':
                        mOutput.Append("\\t");
                        break;
                    default:
                        if (c < ' ')
                        {
                            mOutput.Append("\\u").Append(((int)c).ToString("x4"));
                        }
                        else
                        {
                            mOutput.Append(c);
                        }
                        break;
                }
            }
            mOutput.Append('"');
        }
    }
}
