/*
 * JSON data shape for bundle display settings, read with Newtonsoft.
 */
using Newtonsoft.Json;

namespace valtara.Business.Bundle.Model;

class BundleInformationModel {
    [JsonProperty("server_datetime")]
    public string ServerDateTime { get; set; }

    [JsonProperty("bundle_show_type")]
    [JsonConverter(typeof(IntStringJsonConverter))]
    public int BundleShowType { get; set; }

    [JsonProperty("bundle_type_default")]
    [JsonConverter(typeof(IntStringJsonConverter))]
    public int BundleTypeDefault { get; set; }

    /// <summary>
    /// Typed as object, so Newtonsoft fills it with a JToken, such as a JArray or JObject, or a
    /// primitive, and leaves the parsing to the reader.
    /// </summary>
    [JsonProperty("bundle_type_list")]
    public object BundleTypeList { get; set; }
}
