/*
 * Converts a Collections object into a collection table row for Dapper.Contrib, stamping the
 * current user's name from the host provider and flattening the book id list into one delimited
 * string.
 */
using valtara.Business.MyCollection.Model;
using Dapper.Contrib.Extensions;
using valtara.Helper;

namespace valtara.DataAccess.Database.CollectionDB
{
    /// <summary>
    /// Maps one reader's collection to a row in the collection table.
    /// </summary>
    [Table("collection")]
    class CollectionDBTable
    {
        /// <summary>
        /// A field initializer runs for both constructors, so even the parameterless one asks
        /// ServiceRegistry for the host provider.
        /// </summary>
        IAsyncOperations userManager = ServiceRegistry.GetHostProvider();

        public CollectionDBTable(Collections collection)
        {
            this.collection_id = collection.CollectionID;
#pragma warning disable CS0618
            this.user_name = userManager.GetCurrentUser().UserName;
#pragma warning restore CS0618
            this.collection_name = collection.CollectionName;
            this.server_collection_id = collection.CollectionID;
            // A null list stores an empty string; ids "a" and "b" become "a" + COMMA_SPLITTER +
            // "b".
            this.books = collection.BookIDList == null ? string.Empty : string.Join(Constants.COMMA_SPLITTER, collection.BookIDList.ToArray());
            this.edit_date = collection.EditDate;
            // Deleted == 1 maps to the remove status; any other value, such as 0 or 2, maps to the
            // default status.
            this.status = (collection.Deleted == 1 ? Collections.COLLECTION_STATUS_REMOVE : Collections.COLLECTION_STATUS_DEFAULT);
            this.order_id = collection.SequenceNo;
        }

        public CollectionDBTable()
        {
        }

        [ExplicitKey]
        public string collection_id { get; }
        public string? user_name { get; set; }
        public string? collection_name { get; set; }
        public string? server_collection_id { get; set; }
        public string? books { get; set; }
        public int order_id { get; set; }
        public int status { get; set; }
        public string? edit_date { get; set; }
    }
}
