using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

internal sealed class ActionInfo
{
    private string actionType;
    private JToken actionValue;
    private bool? isRequireToken;

    public ActionInfo()
    {
    }

    [JsonProperty("action_type")]
    public string ActionType
    {
        get { return actionType; }
        set { actionType = value; }
    }

    [JsonProperty("action_value")]
    public JToken ActionValue
    {
        get { return actionValue; }
        set { actionValue = value; }
    }

    /// <summary>
    /// The converter maps the integer form of this flag to a bool; null means the field was absent.
    /// </summary>
    [JsonProperty("is_require_token")]
    [JsonConverter(typeof(BoolIntJsonConverter))]
    public bool? IsRequireToken
    {
        get { return isRequireToken; }
        set { isRequireToken = value; }
    }

    /// <summary>
    /// Returns the value under key only when ActionValue is a JSON object. A missing key, a JSON
    /// null or a non-object value all give an empty string, so callers cannot tell these apart.
    /// </summary>
    public string GetActionValueByKey(string key)
    {
        JToken token = (ActionValue as JObject)?[key];
        if (token != null && token.Type != JTokenType.Null)
        {
            // For a string token, ToString gives the raw text without quotes; nested objects or
            // arrays come back as JSON text.
            return token.ToString();
        }
        return string.Empty;
    }
}
