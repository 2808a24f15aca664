/*
 * Reads typed values from a Newtonsoft JObject by key, returning a default instead of letting
 * casts fail. Instance methods and alias names forward to static overloads. Each static reader
 * returns the default when IsEmpty accepts the token; otherwise it tries a cast and returns the
 * default if that throws. Arrays and objects fall back to a new empty container.
 */
using System;
using Newtonsoft.Json.Linq;

internal sealed class JsonReader
{
    private JObject json;

    /// <summary>
    /// The JObject is held by reference, so later edits to it are visible to every instance getter.
    /// </summary>
    public JsonReader(JObject json)
    {
        this.json = json;
    }

    public string GetString(string key)
    {
        return GetString(json, key);
    }

    public string GetText(string key)
    {
        return GetString(json, key);
    }

    public string GetString(string key, string defaultValue)
    {
        return GetString(json, key, defaultValue);
    }

    /// <summary>
    /// Defaults to the empty string, so a missing key, JSON null and an empty string all read as
    /// empty.
    /// </summary>
    public static string GetString(JObject obj, string key)
    {
        return GetString(obj, key, string.Empty);
    }

    public static string GetText(JObject obj, string key)
    {
        return GetString(obj, key);
    }

    public static string GetString(JObject obj, string key, string defaultValue)
    {
        JToken value = obj.GetValue(key);
        if (IsEmpty(value))
        {
            return defaultValue;
        }

        try
        {
            // The explicit cast turns scalar tokens such as numbers into their text, while an
            // array or object token throws and reaches the catch.
            return (string)value;
        }
        catch (Exception)
        {
            return defaultValue;
        }
    }

    public bool GetBool(string key)
    {
        return GetBool(json, key, false);
    }

    public bool GetFlag(string key)
    {
        return GetBool(json, key, false);
    }

    public bool GetBool(string key, bool defaultValue)
    {
        return GetBool(json, key, defaultValue);
    }

    public static bool GetBool(JObject obj, string key)
    {
        return GetBool(obj, key, false);
    }

    public static bool GetFlag(JObject obj, string key)
    {
        return GetBool(obj, key, false);
    }

    public static bool GetBool(JObject obj, string key, bool defaultValue)
    {
        JToken value = obj.GetValue(key);
        if (IsEmpty(value))
        {
            return defaultValue;
        }

        // When a value is not numeric the int cast throws, so the 1 and 0 checks are skipped and
        // the text and bool checks run next.
        try
        {
            // Null marks a token that is not an integer; for example, a token of 1 returns true, 0
            // returns false, and 2 moves on to the text checks.
            int? num = null;
            try
            {
                num = (int)value;
            }
            catch (Exception)
            {
            }

            if (num == 1)
            {
                return true;
            }

            if (num == 0)
            {
                return false;
            }

            string text = (string)value;
            if ((text.ToLower().Equals(CallerCheck.anw(1061148914)) || ((object)value).Equals(CallerCheck.anw(1061145199))))
            {
                return true;
            }

            if (text.ToLower().Equals(CallerCheck.anw(1061155680)) || ((object)value).Equals(CallerCheck.anw(1061127153)))
            {
                return false;
            }

            // When no text check matches, the bool cast decides, and a token it cannot convert
            // lands in the outer catch and yields the default.
            return (bool)value;
        }
        catch (Exception)
        {
            return defaultValue;
        }
    }

    public int GetInt(string key)
    {
        return GetInt(json, key, 0);
    }

    public int GetInteger(string key)
    {
        return GetInt(json, key, 0);
    }

    public int GetInt(string key, int defaultValue)
    {
        return GetInt(json, key, defaultValue);
    }

    public static int GetInt(JObject obj, string key)
    {
        return GetInt(obj, key, 0);
    }

    public static int GetInteger(JObject obj, string key)
    {
        return GetInt(obj, key, 0);
    }

    public static int GetInt(JObject obj, string key, int defaultValue)
    {
        JToken value = obj.GetValue(key);
        if (IsEmpty(value))
        {
            return defaultValue;
        }

        try
        {
            return (int)value;
        }
        catch (Exception)
        {
            // On a failed int cast the value is read as a double and the cast drops its fraction;
            // if that also fails, GetDouble returns defaultValue, so a default of 5 comes back as
            // 5.0 and leaves as 5.
            return (int)GetDouble(obj, key, defaultValue);
        }
    }

    public double GetDouble(string key)
    {
        return GetDouble(json, key, 0.0);
    }

    public double GetDoubleValue(string key)
    {
        return GetDouble(json, key, 0.0);
    }

    public double GetDouble(string key, double defaultValue)
    {
        return GetDouble(json, key, defaultValue);
    }

    public static double GetDouble(JObject obj, string key)
    {
        return GetDouble(obj, key, 0.0);
    }

    public static double GetDoubleValue(JObject obj, string key)
    {
        return GetDouble(obj, key, 0.0);
    }

    public static double GetDouble(JObject obj, string key, double defaultValue)
    {
        JToken value = obj.GetValue(key);
        if (IsEmpty(value))
        {
            return defaultValue;
        }

        try
        {
            return (double)value;
        }
        catch (Exception)
        {
            return defaultValue;
        }
    }

    public JArray GetArray(string key)
    {
        return GetArrayOrEmpty(json, key);
    }

    public JArray GetArrayValue(string key)
    {
        return GetArrayOrEmpty(json, key);
    }

    public static JArray GetArray(JObject obj, string key)
    {
        return GetArrayOrEmpty(obj, key);
    }

    public static JArray GetArrayOrEmpty(JObject obj, string key)
    {
        // A new container per call means a missing, empty or wrong-typed value still yields an
        // array, never null, and no caller shares another's empty result.
        JArray jArray = new JArray();
        JToken value = obj.GetValue(key);
        if (IsEmpty(value))
        {
            return jArray;
        }

        try
        {
            // This is a plain reference cast, so a token that is not an array throws
            // InvalidCastException and the empty array is returned.
            return (JArray)value;
        }
        catch (Exception)
        {
            return jArray;
        }
    }

    public JObject GetObject(string key)
    {
        return GetObjectOrEmpty(json, key);
    }

    public JObject GetObjectValue(string key)
    {
        return GetObjectOrEmpty(json, key);
    }

    public static JObject GetObject(JObject obj, string key)
    {
        return GetObjectOrEmpty(obj, key);
    }

    public static JObject GetObjectOrEmpty(JObject obj, string key)
    {
        JObject jObject = new JObject();
        JToken value = obj.GetValue(key);
        if (IsEmpty(value))
        {
            return jObject;
        }

        try
        {
            return (JObject)value;
        }
        catch (Exception)
        {
            return jObject;
        }
    }

    /// <summary>
    /// Tests the whole held object; one with no properties prints as "{}", so it is not empty by
    /// the empty-string test.
    /// </summary>
    public bool IsEmpty()
    {
        return IsEmpty(json);
    }

    public static bool IsEmpty(JToken token)
    {
        if (token == null)
        {
            return true;
        }

        // A JValue holding null prints as an empty string, so JSON null counts as empty here, as
        // does an empty string or text equal to the fixed marker.
        return CallerCheck.anw(1061155476).Equals(((object)token).ToString()) || string.Empty.Equals(((object)token).ToString());
    }

    public override string ToString()
    {
        return ((object)json).ToString();
    }
}
