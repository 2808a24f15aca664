using valtara.DataAccess.WebService;

internal sealed partial class AutoUpdateClient : WebServiceClient, IStoreService
{
	public AutoUpdateClient(string address)
		: base(address)
	{
	}
}
