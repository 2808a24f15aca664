/*
 * Writes bool and bool? values to JSON as 1 or 0, and reads them back leniently from booleans,
 * true/false text or numbers, falling back to a default when the input can't be read.
 */
using Newtonsoft.Json;
using System;
using System.Globalization;

internal sealed class BoolIntJsonConverter : JsonConverter
{
    public BoolIntJsonConverter() { }
    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        writer.WriteValue((bool)value ? 1 : 0);
    }
    public override object ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        // Trả về giá trị default an toàn (false hoặc null) thay vì ném Exception
        object fallbackValue = (objectType == typeof(bool?)) ? (object)null : false;

        // A null token reads as false for bool and as null for bool?.
        if (reader.Value == null)
        {
            return fallbackValue;
        }

        if (reader.Value is bool)
        {
            return (bool)reader.Value;
        }

        string str = reader.Value.ToString().Trim();
        if (str.Length == 0)
        {
            return fallbackValue;
        }

        // Text such as "True" or "false" is matched here, in any letter case.
        if (bool.TryParse(str, out bool parsedBool))
        {
            return parsedBool;
        }

        // A number counts as true unless it is zero: "2.5" gives true, while "0" and "0.0" give
        // false. NumberStyles.Any with the invariant culture also accepts forms such as "1,000".
        if (double.TryParse(str, NumberStyles.Any, CultureInfo.InvariantCulture, out double parsedDouble))
        {
            return parsedDouble != 0.0;
        }

        return false; // fallback khi giá trị non-bool
    }
    public override bool CanConvert(Type objectType)
    {
        return objectType == typeof(bool) || objectType == typeof(bool?);
    }
}
