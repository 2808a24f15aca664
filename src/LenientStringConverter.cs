/*
 * A Newtonsoft converter for string targets that only reads JSON. A JSON null becomes an empty
 * string, and a string token is returned as it is. Any other token is loaded and returned as
 * compact JSON text: the number 5 gives "5", and {"a": 1} gives {"a":1}.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;

internal sealed class LenientStringConverter : JsonConverter
{
    #region Constructors

    public LenientStringConverter()
    {
    }

    #endregion Constructors

    #region Properties

    /// <summary>
    /// Returning false makes the serializer skip this converter when writing, so normal
    /// serialization never reaches WriteJson.
    /// </summary>
    public override bool CanWrite
    {
        get { return false; }
    }

    #endregion Properties

    #region Methods

    public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
    {
        throw new NotSupportedException();
    }

    public override object ReadJson(Newtonsoft.Json.JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
    {
        if (reader.TokenType == JsonToken.Null)
        {
            return string.Empty;
        }

        if (reader.TokenType == JsonToken.String)
        {
            return reader.Value as string ?? string.Empty;
        }

        var token = JToken.Load(reader);
        if (token == null || token.Type == JTokenType.Null)
        {
            return string.Empty;
        }

        return token.ToString(Formatting.None);
    }

    public override bool CanConvert(Type objectType)
    {
        return objectType == typeof(string);
    }

    #endregion Methods
}
