/*
 * Request body that sends one batch of collection changes, created, updated and deleted
 * collections plus new ordering, together with the token and list version. Item lists are built by
 * the caller, for example from CreateCollectionRequestModel and UpdateCollectionRequestModel, and
 * passed in as they are.
 */
namespace valtara.DataAccess.WebService.CollectionAPI.Request
{
    using valtara.Business.MyCollection.Model;
    using valtara.DataAccess.WebService.Base;
    using Newtonsoft.Json;
    using System;
    using System.Collections.Generic;

    internal class UpdateCollectionRequest : BaseRequest
    {
        /// <summary>
        /// The lists are stored by reference without copying or null checks; a null list is
        /// serialized as a JSON null under its key.
        /// </summary>
        public UpdateCollectionRequest(string token, string version, List<CreateCollectionRequestModel> createCollectionList, List<UpdateCollectionRequestModel> updateCollectionList, List<string> deleteCollectionList, List<CollectionSequenceModel> collectionSequenceList)
        {
            this.Token = token;
            this.Version = version;
            this.UpdateCollectionList = updateCollectionList;
            this.CreateCollectionList = createCollectionList;
            this.DeleteCollectionList = deleteCollectionList;
            this.CollectionSequenceList = collectionSequenceList;
        }

        #region Http Parameters
        /// <summary>
        /// User token
        /// </summary>
        [JsonProperty("token")]
        public string Token { get; set; }

        /// <summary>
        /// List version
        /// </summary>
        [JsonProperty("version")]
        public string Version { get; set; }

        /// <summary>
        /// Entries here carry the local numeric id, since the server id does not yet exist for
        /// them.
        /// </summary>
        [JsonProperty("create_collection_list")]
        public List<CreateCollectionRequestModel> CreateCollectionList { get; set; }

        [JsonProperty("update_collection_list")]
        public List<UpdateCollectionRequestModel> UpdateCollectionList { get; set; }

        /// <summary>
        /// Deleted collections are sent as identifier strings only.
        /// </summary>
        [JsonProperty("delete_collection_list")]
        public List<string> DeleteCollectionList { get; set; }

        /// <summary>
        /// Carries new ordering under the key collection_sequence_no_list.
        /// </summary>
        [JsonProperty("collection_sequence_no_list")]
        public List<CollectionSequenceModel> CollectionSequenceList { get; set; }
        #endregion
    }
}
