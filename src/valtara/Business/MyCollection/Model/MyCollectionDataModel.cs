/*
 * Carries a collections payload: the sequence list, an update flag, a count, the collections
 * themselves and a version. Its int and bool fields are read through custom converters.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using valtara.DataAccess.WebService;

namespace valtara.Business.MyCollection.Model;

internal class MyCollectionDataModel
{
	[JsonProperty(PropertyName = "collection_sequence_no_list")]
	public List<CollectionSequenceModel> CollectionSequenceNoList { get; set; }

	[JsonProperty(PropertyName = "is_update")]
	[JsonConverter(typeof(BoolJsonConverter))]
	public bool IsUpdate { get; set; }

	[JsonProperty(PropertyName = "count")]
	[JsonConverter(typeof(IntStringJsonConverter))]
	public int Count { get; set; }

	[JsonProperty(PropertyName = "collections")]
	public List<Collections> Collections { get; set; }

	[JsonProperty(PropertyName = "version")]
	[JsonConverter(typeof(IntStringJsonConverter))]
	public int Version { get; set; }

	/// <summary>
	/// No JsonProperty name is given, so Newtonsoft matches this property by its own name.
	/// </summary>
	public ResponseStatus Status { get; set; }
}
