using System.Collections.Generic;
using System.Linq;
using System.Net;
using Newtonsoft.Json;

/// <summary>
/// Helpers that build the form fields of the my-book API calls.
/// </summary>
internal static class AlriniaApiUtils
{
    public static string GetSerializedText(object value)
    {
        return JsonConvert.SerializeObject(value);
    }

    public static string GetMultiFormDataToFormUrlEncode(Dictionary<string, string> parameters)
    {
        return string.Join("&", parameters.Select(p => WebUtility.UrlEncode(p.Key) + "=" + WebUtility.UrlEncode(p.Value)));
    }
}
