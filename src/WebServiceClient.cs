internal abstract class WebServiceClient {
    private readonly ServiceClient serviceClient;
    public WebServiceClient(string serviceUrl) {
        serviceClient = new ServiceClient(serviceUrl);
    }
    private ServiceClient GetServiceClient() {
        return serviceClient;
    }
    /// <summary>
    /// Wraps the arguments in a single ServerRequest and returns the client's deserialized response
    /// text.
    /// </summary>
    public async System.Threading.Tasks.Task<string> SendRawAsync(string serviceName, string operation, object requestData, TokenRecord options) {
        valtara.DataAccess.WebService.ServerRequest request = new valtara.DataAccess.WebService.ServerRequest(serviceName, operation, requestData, options, null);
        return await GetServiceClient().SendAndDeserializeAsync(request);
    }
    /// <summary>
    /// Sends all requests in one call; the false flag is passed as given and the same options apply
    /// to the whole batch.
    /// </summary>
    public async System.Threading.Tasks.Task<valtara.DataAccess.WebService.MultipleRequestServerResponse> SendBatchAsync(System.Collections.Generic.List<valtara.DataAccess.WebService.ServerRequest> requests, TokenRecord options) {
        return await GetServiceClient().SendMultipleAsync(requests, false, options);
    }
}
