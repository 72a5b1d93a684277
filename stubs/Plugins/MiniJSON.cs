// Stand-in for MiniJSON (static Hashtable/ArrayList variant): JSON text to and from Hashtable, ArrayList, double, string, bool.
using System;
using System.Collections;
using System.Globalization;
using System.Text;
using System.Text.Json;

public static class MiniJSON
{
    private static bool lastDecodeSuccessful;

    // Returns null on bad input; LastDecodeSuccessful tells it apart from a JSON null.
    public static object JsonDecode(string json)
    {
        lastDecodeSuccessful = false;
        if (json == null)
        {
            return null;
        }
        try
        {
            using (JsonDocument doc = JsonDocument.Parse(json))
            {
                object value = ToObject(doc.RootElement);
                lastDecodeSuccessful = true;
                return value;
            }
        }
        catch (JsonException)
        {
            return null;
        }
    }

    public static bool LastDecodeSuccessful()
    {
        return lastDecodeSuccessful;
    }

    public static string JsonEncode(object json)
    {
        StringBuilder builder = new StringBuilder();
        Write(builder, json);
        return builder.ToString();
    }

    private static object ToObject(JsonElement e)
    {
        switch (e.ValueKind)
        {
            case JsonValueKind.Object:
                Hashtable table = new Hashtable();
                foreach (JsonProperty p in e.EnumerateObject())
                {
                    table[p.Name] = ToObject(p.Value);
                }
                return table;
            case JsonValueKind.Array:
                ArrayList list = new ArrayList();
                foreach (JsonElement item in e.EnumerateArray())
                {
                    list.Add(ToObject(item));
                }
                return list;
            case JsonValueKind.String:
                return e.GetString();
            case JsonValueKind.Number:
                return e.GetDouble();
            case JsonValueKind.True:
                return true;
            case JsonValueKind.False:
                return false;
            default:
                return null;
        }
    }

    private static void Write(StringBuilder b, object value)
    {
        if (value == null)
        {
            b.Append("null");
        }
        else if (value is string)
        {
            WriteString(b, (string)value);
        }
        else if (value is IDictionary)
        {
            b.Append('{');
            bool first = true;
            foreach (DictionaryEntry entry in (IDictionary)value)
            {
                if (!first)
                {
                    b.Append(',');
                }
                first = false;
                WriteString(b, entry.Key.ToString());
                b.Append(':');
                Write(b, entry.Value);
            }
            b.Append('}');
        }
        else if (value is IList)
        {
            b.Append('[');
            bool first = true;
            foreach (object item in (IList)value)
            {
                if (!first)
                {
                    b.Append(',');
                }
                first = false;
                Write(b, item);
            }
            b.Append(']');
        }
        else if (value is bool)
        {
            b.Append((bool)value ? "true" : "false");
        }
        else if (value is float)
        {
            b.Append(((float)value).ToString("R", CultureInfo.InvariantCulture));
        }
        else if (value is double)
        {
            b.Append(((double)value).ToString("R", CultureInfo.InvariantCulture));
        }
        else if (value is int || value is long || value is short || value is byte || value is uint || value is ulong || value is decimal)
        {
            b.Append(Convert.ToString(value, CultureInfo.InvariantCulture));
        }
        else
        {
            // Any other type is written as its quoted ToString here, while MiniJSON's JsonEncode
            // returns null for a value it cannot write.
            WriteString(b, value.ToString());
        }
    }

    private static void WriteString(StringBuilder b, string s)
    {
        b.Append('"');
        foreach (char c in s)
        {
            switch (c)
            {
                case '"': b.Append("\\\""); break;
                case '\\': b.Append("\\\\"); break;
                case '\n': b.Append("\\n"); break;
                case '\r': b.Append("\\r"); break;
                case '\t': b.Append("\\t"); break;
                case '\b': b.Append("\\b"); break;
                case '\f': b.Append("\\f"); break;
                default:
                    if (c < ' ')
                    {
                        b.Append("\\u").Append(((int)c).ToString("x4"));
                    }
                    else
                    {
                        b.Append(c);
                    }
                    break;
            }
        }
        b.Append('"');
    }
}
