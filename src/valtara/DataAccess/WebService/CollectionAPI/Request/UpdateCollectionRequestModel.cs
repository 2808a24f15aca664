/*
 * Turns a locally stored collection row into the body item used to update an existing collection
 * on the server.
 */
namespace valtara.DataAccess.WebService.CollectionAPI.Request
{
    using valtara.DataAccess.Database.CollectionDB;
    using Newtonsoft.Json;
    using System.Collections.Generic;
    using System.Linq;

    internal class UpdateCollectionRequestModel
    {
        public UpdateCollectionRequestModel(CollectionDBTable collection)
        {
            // Uses the server-assigned id as a string, unlike the create model, which parses the
            // local id to int.
            this.CollectionID = collection.server_collection_id;
            this.CollectionName = collection.collection_name;
            this.SequenceNo = collection.order_id;
            // A null or empty books string leaves BookIDList null; otherwise "5,6" becomes
            // ["5","6"].
            if (!string.IsNullOrEmpty(collection.books))
                this.BookIDList = collection.books.Split(',').ToList<string>();
        }

        [JsonProperty("collection_id")]
        public string CollectionID { get; set; }

        [JsonProperty("collection_name")]
        public string CollectionName { get; set; }

        [JsonProperty("sequence_no")]
        public int SequenceNo { get; set; }

        [JsonProperty("book_id_list")]
        public List<string> BookIDList { get; set; }
    }
}
