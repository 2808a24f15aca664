/*
 * Turns a locally stored collection row into the body item used to create that collection on the
 * server.
 */
namespace valtara.DataAccess.WebService.CollectionAPI.Request
{
    using valtara.DataAccess.Database.CollectionDB;
    using Newtonsoft.Json;
    using System.Collections.Generic;
    using System.Linq;

    internal class CreateCollectionRequestModel
    {
        public CreateCollectionRequestModel(CollectionDBTable collection)
        {
            // The local collection id string is parsed to int; a non-numeric or empty value throws
            // FormatException or OverflowException, and null throws ArgumentNullException.
            this.ClientCollectionID = int.Parse(collection.collection_id);
            this.CollectionName = collection.collection_name;
            this.SequenceNo = collection.order_id;
            // Books are stored as a comma-separated string, for example "12,34" becomes
            // ["12","34"]; when empty or null, BookIDList stays null.
            if (!string.IsNullOrEmpty(collection.books))
                this.BookIDList = collection.books.Split(',').ToList<string>();
        }

        [JsonProperty("client_collection_id")]
        public int ClientCollectionID { get; set; }

        [JsonProperty("collection_name")]
        public string CollectionName { get; set; }

        [JsonProperty("sequence_no")]
        public int SequenceNo { get; set; }

        [JsonProperty("book_id_list")]
        public List<string> BookIDList { get; set; }
    }
}
