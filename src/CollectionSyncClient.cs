/// <summary>
/// Sync client for the user's collection; behavior comes from WebServiceClient.
/// </summary>
internal sealed class CollectionSyncClient : WebServiceClient, ICollectionService {
    public CollectionSyncClient(string endpoint) : base(endpoint) {
    }
}
