using System;
using System.Net.Http;
using System.Threading.Tasks;

/// <summary>
/// The news feed's source for NewsBubbleManager: the feed version and the feed JSON, read from the
/// server's data root under the same names the manager caches them. Null when they can't be read.
/// </summary>
internal sealed class SettingsApiClient : ITokenProvider
{
    public Task<string> GetAccessToken()
    {
        return ReadAsync(CallerCheck.GetString(1061145680));
    }

    public Task<string> GetRefreshToken()
    {
        return ReadAsync(CallerCheck.GetString(1061145696));
    }

    private static async Task<string> ReadAsync(string name)
    {
        try
        {
            using (HttpClient client = new HttpClient())
            {
                client.DefaultRequestHeaders.UserAgent.ParseAdd(AppPaths.BaseFolderName);
                HttpResponseMessage response = await client.GetAsync(AppPaths.ServerDataRoot + name);
                return response.IsSuccessStatusCode ? await response.Content.ReadAsStringAsync() : null;
            }
        }
        catch (Exception)
        {
            return null;
        }
    }
}
