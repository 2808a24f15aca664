/// <summary>
/// Implements the collection service by passing each request object, along with a method name taken
/// from StringResources, to the inherited SendGetRequest and returning the ServerResponse it
/// produces; the endpoint given to the constructor goes to the base client.
/// </summary>
internal sealed class CollectionSyncClient : WebServiceClient, ICollectionService {
    public CollectionSyncClient(string endpoint) : base(endpoint) {
    }

    public async System.Threading.Tasks.Task<valtara.DataAccess.WebService.ServerResponse<valtara.Business.MyCollection.Model.MyCollectionDataModel>> SyncMyCollection(valtara.DataAccess.WebService.CollectionAPI.Request.UserSyncMyCollectionRequest request) {
        // The type argument sets the payload type of the returned ServerResponse, here
        // MyCollectionDataModel.
        return await SendGetRequest<valtara.Business.MyCollection.Model.MyCollectionDataModel>(StringResources.Api_Request_UserSyncCollectionReqMethodName, request);
    }

    public async System.Threading.Tasks.Task<valtara.DataAccess.WebService.ServerResponse<valtara.Business.MyCollection.Model.UpdateCollectionsData>> UpdateCollection(valtara.DataAccess.WebService.CollectionAPI.Request.UpdateCollectionRequest request) {
        return await SendGetRequest<valtara.Business.MyCollection.Model.UpdateCollectionsData>(StringResources.Api_Request_UserUpdateCollection, request);
    }
}
