// Stands in for MiniJSON (the small JSON reader/writer shipped with Unity plugins) and the Prime31
// toJson() extensions, handing the work on to System.Text.Json. Deserialize gives what MiniJSON
// gives: Dictionary<string, object> for objects, List<object> for arrays, long for whole numbers,
// double for the others, string, bool or null; text that is not JSON gives null. Serialize writes
// dictionaries, lists, strings, numbers, bools and null, and any other value as its ToString() text.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

public static class MiniJSON
{
    public static object Deserialize(string _Json)
    {
        if (_Json == null)
        {
            return null;
        }
        try
        {
            using (JsonDocument document = JsonDocument.Parse(_Json))
            {
                return ToObject(document.RootElement);
            }
        }
        catch (JsonException)
        {
            return null;
        }
    }

    public static string Serialize(object _Value)
    {
        using (MemoryStream stream = new MemoryStream())
        {
            using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, new JsonWriterOptions() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
            {
                Write(writer, _Value);
            }
            return Encoding.UTF8.GetString(stream.ToArray());
        }
    }

    private static object ToObject(JsonElement _Element)
    {
        switch (_Element.ValueKind)
        {
            case JsonValueKind.Object:
                Dictionary<string, object> dictionary = new Dictionary<string, object>();
                foreach (JsonProperty property in _Element.EnumerateObject())
                {
                    dictionary[property.Name] = ToObject(property.Value);
                }
                return dictionary;
            case JsonValueKind.Array:
                List<object> list = new List<object>();
                foreach (JsonElement item in _Element.EnumerateArray())
                {
                    list.Add(ToObject(item));
                }
                return list;
            case JsonValueKind.String:
                return _Element.GetString();
            case JsonValueKind.Number:
                // Whole numbers written without a fraction or exponent are long, as in MiniJSON.
                string raw = _Element.GetRawText();
                long whole;
                if (raw.IndexOfAny(new char[] { '.', 'e', 'E' }) < 0 && _Element.TryGetInt64(out whole))
                {
                    return whole;
                }
                return _Element.GetDouble();
            case JsonValueKind.True:
                return true;
            case JsonValueKind.False:
                return false;
            default:
                return null;
        }
    }

    private static void Write(Utf8JsonWriter _Writer, object _Value)
    {
        if (_Value == null)
        {
            _Writer.WriteNullValue();
        }
        else if (_Value is string || _Value is char)
        {
            _Writer.WriteStringValue(_Value.ToString());
        }
        else if (_Value is bool)
        {
            _Writer.WriteBooleanValue((bool)_Value);
        }
        else if (_Value is IDictionary)
        {
            _Writer.WriteStartObject();
            foreach (DictionaryEntry entry in (IDictionary)_Value)
            {
                _Writer.WritePropertyName(entry.Key.ToString());
                Write(_Writer, entry.Value);
            }
            _Writer.WriteEndObject();
        }
        else if (_Value is IEnumerable)
        {
            _Writer.WriteStartArray();
            foreach (object item in (IEnumerable)_Value)
            {
                Write(_Writer, item);
            }
            _Writer.WriteEndArray();
        }
        else if (_Value is float || _Value is double || _Value is decimal)
        {
            _Writer.WriteNumberValue(Convert.ToDouble(_Value, CultureInfo.InvariantCulture));
        }
        else if (_Value is sbyte || _Value is byte || _Value is short || _Value is ushort || _Value is int || _Value is uint || _Value is long)
        {
            _Writer.WriteNumberValue(Convert.ToInt64(_Value, CultureInfo.InvariantCulture));
        }
        else if (_Value is ulong)
        {
            _Writer.WriteNumberValue((ulong)_Value);
        }
        else
        {
            _Writer.WriteStringValue(_Value.ToString());
        }
    }
}

namespace Prime31
{
    /// <summary>
    /// toJson() on collections, as the Prime31 plugins add it.
    /// </summary>
    public static class MiniJsonExtensions
    {
        public static string toJson(this IDictionary _Dictionary)
        {
            return MiniJSON.Serialize(_Dictionary);
        }

        public static string toJson(this IList _List)
        {
            return MiniJSON.Serialize(_List);
        }
    }
}
