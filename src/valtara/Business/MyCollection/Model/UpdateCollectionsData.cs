/*
 * Models a collections update reply: matches from client to server collection ids, the new
 * version, the resulting collections and their sequence numbers, using the same JSON keys as the
 * sync payload.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace valtara.Business.MyCollection.Model;

internal class UpdateCollectionsData
{
	[JsonProperty(PropertyName = "match_create_collection")]
	public List<MatchCreateCollectionModel> MatchCreateCollection { get; set; }

	[JsonProperty(PropertyName = "version")]
	[JsonConverter(typeof(IntStringJsonConverter))]
	public int Version { get; set; }

	[JsonProperty(PropertyName = "collections")]
	public List<Collections> Collections { get; set; }

	[JsonProperty(PropertyName = "collection_sequence_no_list")]
	public List<CollectionSequenceModel> CollectionSequenceNoList { get; set; }
}
