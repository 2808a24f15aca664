/*
 * Serializes booleans as the integers 1 and 0, and reads them back, treating a null token as
 * false.
 */
using Newtonsoft.Json;
using System;

internal sealed class BoolJsonConverter : Newtonsoft.Json.JsonConverter
{
    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        writer.WriteValue(((bool)value) == true ? 1 : 0);
    }

    public override object ReadJson(Newtonsoft.Json.JsonReader reader, System.Type objectType, object existingValue, JsonSerializer serializer)
    {
        if (reader.Value is null)
        {
            return false;
        }

        // Only a value whose string form is "1" gives true: integer 1 does, while 0, 2 or other
        // text give false.
        return reader.Value.ToString() == "1" ? true : false;
    }

    public override bool CanConvert(System.Type objectType)
    {
        return objectType == typeof(bool);
    }
}
