internal abstract class WebServiceClient {
    private readonly ServiceClient serviceClient;
    public WebServiceClient(string serviceUrl) {
        serviceClient = new ServiceClient(serviceUrl);
    }
    protected ServiceClient GetServiceClient() {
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

    /// <summary>
    /// When set, PostRequest signs its call with a fresh request token.
    /// </summary>
    public bool IsRefreshTokenControl { get; set; }

    /// <summary>
    /// Posts one user API call: data is the JSON body, headers, unique id and login type go along
    /// as headers, timeout in milliseconds (0 keeps the default).
    /// </summary>
    protected async System.Threading.Tasks.Task<valtara.DataAccess.WebService.ServerResponse<T>> GetDataFromServer<T>(ApiType apiType, string data, TokenRecord cancellationTokenSource = null, System.Collections.Specialized.NameValueCollection headers = null, string uniqueId = null, OnlineLoginType onlineLoginType = OnlineLoginType.None, int timeout = 0) {
        System.Collections.Specialized.NameValueCollection allHeaders = new System.Collections.Specialized.NameValueCollection(headers ?? new System.Collections.Specialized.NameValueCollection());
        if (uniqueId != null) {
            allHeaders.Add(Constant.HeaderKeys.UniqueId, uniqueId);
        }
        if (onlineLoginType != OnlineLoginType.None) {
            allHeaders.Add(Constant.HeaderKeys.OnlineLoginType, onlineLoginType.ToString());
        }
        valtara.DataAccess.WebService.ServerRequest request = new valtara.DataAccess.WebService.ServerRequest(StringResources.Api_Request_Controller_, apiType.ToString(), new Newtonsoft.Json.Linq.JRaw(data), cancellationTokenSource, uniqueId);
        return await GetServiceClient().PostJsonAsync<T>(request, allHeaders, timeout);
    }

    /// <summary>
    /// Sends a request object to the named method of the API controller and reads the reply envelope.
    /// </summary>
    protected async System.Threading.Tasks.Task<valtara.DataAccess.WebService.ServerResponse<T>> SendGetRequest<T>(string methodName, object request, TokenRecord token = null) {
        return await GetServiceClient().PostJsonAsync<T>(new valtara.DataAccess.WebService.ServerRequest(StringResources.Api_Request_Controller_, methodName, request, token));
    }

    /// <summary>
    /// Asks a controller for one page: the url parameters followed by the page number.
    /// </summary>
    protected async System.Threading.Tasks.Task<valtara.DataAccess.WebService.ServerResponse<T>> SendRequest<T>(string controller, string urlParams, int page, TokenRecord token) {
        return await GetServiceClient().PostJsonAsync<T>(new valtara.DataAccess.WebService.ServerRequest(controller, urlParams + page, null, token));
    }

    /// <summary>
    /// Posts one form field to a controller.
    /// </summary>
    protected async System.Threading.Tasks.Task<valtara.DataAccess.WebService.ServerResponse<T>> PostRequest<T>(string controller, System.Collections.Generic.KeyValuePair<string, string> field) {
        TokenRecord token = IsRefreshTokenControl ? await TokenRecord.RequestTokenAsync() : null;
        return await GetServiceClient().PostJsonAsync<T>(new valtara.DataAccess.WebService.ServerRequest(controller, field.Key, field.Value, token));
    }
}
