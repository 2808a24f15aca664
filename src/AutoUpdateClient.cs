using valtara.DataAccess.WebService;

internal sealed partial class AutoUpdateClient : WebServiceClient, IStoreService
{
	public AutoUpdateClient(string address)
		: base(address)
	{
	}

	public async System.Threading.Tasks.Task<ServerResponse<valtara.DataAccess.WebService.StoreAPI.Response.GetLatestAutoUpdateAppVerResponse>> GetLatestAppVersion(valtara.DataAccess.WebService.StoreAPI.Request.GetLatestAutoUpdateAppVerRequest request)
	{
		return await SendGetRequest<valtara.DataAccess.WebService.StoreAPI.Response.GetLatestAutoUpdateAppVerResponse>(StringResources.Api_Request_GetLatestAutoUpdateAppVer, request);
	}
}
