using Microsoft.Win32;
using System;
using System.IO.Compression;
using System.Threading.Tasks;
using valtara.DataAccess.WebService.StoreAPI.Request;
using valtara.DataAccess.WebService.StoreAPI.Response;

internal sealed class LatestVersionClient : IAppUpdateChecker
{
    /// <summary>
    /// Asks the store API for the newest version and keeps it for the up-to-date check; any
    /// failure reaches the caller as the returned Result.
    /// </summary>
    public async Task<FluentResults.Result<GetLatestAutoUpdateAppVerResponse>> CheckForUpdateAsync(bool ForceRefresh)
    {
        var result = await new AppVersionService().GetLatestVersionAsync(new GetLatestAutoUpdateAppVerRequest(DeviceIdentity.GetInstance().GetMacAddress(), Environment.OSVersion.Version.ToString()));
        if (result.IsSuccess && result.Value != null)
        {
            ConfigProvider.GetInstance().SetWinLatestAppVersion(result.Value.UWPAutoUpdateAppVer);
        }
        return result;
    }
}
