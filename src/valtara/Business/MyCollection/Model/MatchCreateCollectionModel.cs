/*
 * Pairs a client-side collection id with a server collection id, as read from
 * match_create_collection lists.
 */
using Newtonsoft.Json;

namespace valtara.Business.MyCollection.Model;

internal class MatchCreateCollectionModel
{
	[JsonProperty(PropertyName = "client_collection_id")]
	public string ClientCollectionID { get; set; }

	[JsonProperty(PropertyName = "collection_id")]
	public string CollectionID { get; set; }
}
