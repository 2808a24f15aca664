/*
 * Describes one user collection as exchanged in JSON: dates, edition, deleted flag, member book
 * ids, owner, name and order. It can also be built from a local database row. Integer fields are
 * read through IntStringJsonConverter.
 */
using System.Collections.Generic;
using System.Linq;
using valtara.DataAccess.Database.CollectionDB;
using Newtonsoft.Json;

namespace valtara.Business.MyCollection.Model;

internal class Collections
{
	/// <summary>
	/// Status codes run from -2 (default) to 2 (move); nothing in this class reads them.
	/// </summary>
	public static int COLLECTION_STATUS_DEFAULT = -2;

	public static int COLLECTION_STATUS_NEW = -1;

	public static int COLLECTION_STATUS_UPDATE = 0;

	public static int COLLECTION_STATUS_REMOVE = 1;

	public static int COLLECTION_STATUS_MOVE = 2;

	[JsonProperty(PropertyName = "edit_date")]
	public string EditDate { get; set; }

	[JsonProperty(PropertyName = "create_date")]
	public string? CreateDate { get; set; }

	[JsonProperty(PropertyName = "collection_id")]
	public string CollectionID { get; set; }

	[JsonProperty(PropertyName = "edition")]
	[JsonConverter(typeof(IntStringJsonConverter))]
	public int Edition { get; set; }

	[JsonProperty(PropertyName = "deleted")]
	[JsonConverter(typeof(IntStringJsonConverter))]
	public int Deleted { get; set; }

	[JsonProperty(PropertyName = "book_id_list")]
	public List<string> BookIDList { get; set; }

	[JsonProperty(PropertyName = "user_id")]
	public string UserID { get; set; }

	[JsonProperty(PropertyName = "collection_name")]
	public string CollectionName { get; set; }

	[JsonProperty(PropertyName = "sequence_no")]
	[JsonConverter(typeof(IntStringJsonConverter))]
	public int SequenceNo { get; set; }

	public Collections()
	{
	}

	/// <summary>
	/// Copies only the id, name, edit date, order and books from the row; CreateDate, Edition,
	/// Deleted and UserID keep their defaults.
	/// </summary>
	public Collections(CollectionDBTable collection)
	{
		CollectionID = collection.collection_id;
		CollectionName = collection.collection_name;
		EditDate = collection.edit_date;
		SequenceNo = collection.order_id;
		// A null or empty books column leaves BookIDList null rather than empty. Otherwise "a,,b"
		// becomes a, an empty string and b, because Split keeps empty entries.
		if (!string.IsNullOrEmpty(collection.books))
		{
			BookIDList = (from x in collection.books.Split(new char[1] { ',' })
				select x).ToList();
		}
	}
}
