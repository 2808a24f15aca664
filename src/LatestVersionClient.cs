using Microsoft.Win32;
using System;
using System.IO.Compression;
using System.Threading.Tasks;
using valtara.DataAccess.WebService.StoreAPI.Response;

internal sealed class LatestVersionClient : IAppUpdateChecker
{
    /// <summary>
    /// Passes ForceRefresh through unchanged; any failure reaches the caller as the returned
    /// Result.
    /// </summary>
    public async Task<FluentResults.Result<GetLatestAutoUpdateAppVerResponse>> CheckForUpdateAsync(bool ForceRefresh)
    {
        return await _WebServiceStorageApiInstance.Instance.GetLatestAutoUpdateAppVerAsync(ForceRefresh);
    }
}
