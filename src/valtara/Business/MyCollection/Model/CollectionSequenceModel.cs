/*
 * Pairs a collection id with its sequence number, which is read through IntStringJsonConverter.
 */
using Newtonsoft.Json;

namespace valtara.Business.MyCollection.Model;

internal class CollectionSequenceModel
{
	[JsonProperty(PropertyName = "collection_id")]
	public string CollectionID { get; set; }

	[JsonProperty(PropertyName = "sequence_no")]
	[JsonConverter(typeof(IntStringJsonConverter))]
	public int SequenceNo { get; set; }
}
