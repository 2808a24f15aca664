using static valtara.Business.Failure;
using valtara.DataAccess.WebService;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

/// <summary>
/// Client for the web service at one fixed endpoint. Each call builds a new HttpClient, so signing
/// headers added to one request never carry over to the next.
/// </summary>
public sealed class ServiceClient
{
    private readonly string url;

    public ServiceClient(string url)
    {
        this.url = url;
    }

    /// <summary>
    /// Signs the exact form body that is sent: HMAC-SHA256 over stamp + prefix + Base64(UTF-8
    /// body), keyed with token.Token. Any change to the body after signing breaks the match on the
    /// server side.
    /// </summary>
    private void SignAppHeadersToHttpClient(HttpClient client, string content, TokenRecord token)
    {
        string stamp = token.Stamp;
        string encodedContent = Convert.ToBase64String(Encoding.UTF8.GetBytes(content));
        string secret = token.Token;
        string signature = TextCrypto.HmacSha256Base64(stamp + token.Prefix + encodedContent, secret);
        client.DefaultRequestHeaders.Add("X-Signature", signature);
        client.DefaultRequestHeaders.Add("X-Timestamp", stamp);
        client.DefaultRequestHeaders.Add("X-Prefix", token.Prefix);
    }

    /// <summary>
    /// Sends the form-encoded request and returns the raw reply text, or null on any exception; the
    /// HTTP status is not checked.
    /// </summary>
    async public Task<string> SendAsync(ServerRequest srAsync, System.Collections.Specialized.NameValueCollection headers = null, int timeout = 0)
    {
        string json = JsonConvert.SerializeObject(srAsync.GetBody());
        try
        {
            HttpClient serverworker = GetHttpClient();
            foreach (string key in headers?.AllKeys ?? new string[0])
                serverworker.DefaultRequestHeaders.TryAddWithoutValidation(key, headers[key]);
            if (timeout > 0)
                serverworker.Timeout = TimeSpan.FromMilliseconds(timeout);

            string kullaniciAdi = srAsync.GetPath();
            string sifre = srAsync.GetHost();
            // Path and host go into the KullaniciAdi and Sifre form fields and are also repeated
            // as the key and value query parameters.
            string post = CreateRequestString(kullaniciAdi, sifre, json);

            HttpContent httpContent = new StringContent(post, System.Text.Encoding.UTF8, "application/x-www-form-urlencoded");
            // Signing must follow building the post string, because the signature covers that
            // exact string.
            if (srAsync.GetOptions() != null)
                SignAppHeadersToHttpClient(serverworker, post, srAsync.GetOptions());
            string queryUrl = string.Format("{0}?key={1}&value={2}", url, srAsync.GetPath(), srAsync.GetHost());

            var response = await serverworker.PostAsync(queryUrl, httpContent);
            string responseString = await response.Content.ReadAsStringAsync();

            return responseString;
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Despite its name, this goes through PostJsonAsync (JSON body). An empty or failed reply
    /// becomes a failed ServerResponse with a default payload rather than an exception.
    /// </summary>
    async public Task<ServerResponse<T>> SendAsync<T>(ServerRequest srAsync)
    {
        ServerResponse<T> deserializedProduct;
        try
        {
            var js = await PostJsonAsync(srAsync);

            if (js == null || js.Length == 0)
            {
                ResponseStatus rs = new ResponseStatus(false, "Veri boş geldi", FailureCode.FailProgramData, string.Empty);
                deserializedProduct = new ServerResponse<T>(rs, default(T));
            }
            else
            {
                deserializedProduct = JsonConvert.DeserializeObject<ServerResponse<T>>(js);
            }
        }
        catch (Exception ex)
        {
            ResponseStatus rs = new ResponseStatus(false, ex.Message, FailureCode.FailProgramData, string.Empty);
            deserializedProduct = new ServerResponse<T>(rs, default(T));
        }

        return deserializedProduct;
    }

    /// <summary>
    /// Wraps path, host and body in one JSON CallTuple and posts it to the base url. Returns null
    /// on any exception.
    /// </summary>
    async public Task<string> PostJsonAsync(ServerRequest srAsync)
    {
        try
        {
            HttpClient serverworker = GetHttpClient();
            var dataModel = new CallTuple<string, string, object>(srAsync.GetPath(), srAsync.GetHost(), srAsync.GetBody());
            string jsonWithModel = JsonConvert.SerializeObject(dataModel);
            HttpContent httpContent = new StringContent(jsonWithModel, Encoding.UTF8, "application/json");
            string queryUrl = url ?? string.Empty;
            var response = await serverworker.PostAsync(queryUrl, httpContent);
            return await response.Content.ReadAsStringAsync();
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Despite its name, this goes through the form-encoded SendAsync, so a request's options token
    /// is used for signing here.
    /// </summary>
    async public Task<ServerResponse<T>> PostJsonAsync<T>(ServerRequest srAsync, System.Collections.Specialized.NameValueCollection headers = null, int timeout = 0)
    {
        ServerResponse<T> deserializedProduct;
        try
        {
            var js = await SendAsync(srAsync, headers, timeout);

            if (js == null || js.Length == 0)
            {
                ResponseStatus rs = new ResponseStatus(false, "Veri boş geldi", FailureCode.FailProgramData, string.Empty);
                deserializedProduct = new ServerResponse<T>(rs, default(T));
            }
            else
            {
                deserializedProduct = JsonConvert.DeserializeObject<ServerResponse<T>>(js);
            }
        }
        catch (Exception ex)
        {
            ResponseStatus rs = new ResponseStatus(false, ex.Message, FailureCode.FailProgramData, string.Empty);
            deserializedProduct = new ServerResponse<T>(rs, default(T));
        }

        return deserializedProduct;
    }

    /// <summary>
    /// On failure this returns default(T). The ResponseStatus that gets built is discarded, so
    /// callers cannot tell an empty reply from an error.
    /// </summary>
    async public Task<T> SendAndDeserializeAsync<T>(ServerRequest srAsync)
    {
        try
        {
            var js = await SendAsync(srAsync);

            if (js == null || js.Length == 0)
            {
                ResponseStatus rs = new ResponseStatus(false, "Veri boş geldi", FailureCode.FailProgramData, string.Empty);

                return default(T);
            }
            else
            {
                return JsonConvert.DeserializeObject<T>(js);
            }
        }
        catch (Exception ex)
        {
            ResponseStatus rs = new ResponseStatus(false, ex.Message, FailureCode.FailProgramData, string.Empty);

            return default(T);
        }
    }

    async public Task<string> SendAndDeserializeAsync(ServerRequest srAsync)
    {
        try
        {
            var js = await SendAsync(srAsync);

            if (js == null || js.Length == 0)
            {
                ResponseStatus rs = new ResponseStatus(false, "Veri boş geldi", FailureCode.FailProgramData, string.Empty);

                return null;
            }
            else
            {
                return js;
            }
        }
        catch (Exception ex)
        {
            ResponseStatus rs = new ResponseStatus(false, ex.Message, FailureCode.FailProgramData, string.Empty);

            return null;
        }
    }

    /// <summary>
    /// Sends all requests as one batch. Compress asks the server for a compressed reply and changes
    /// how that reply is read.
    /// </summary>
    async public Task<MultipleRequestServerResponse> SendMultipleAsync(List<ServerRequest> srAsyncs, bool compress, TokenRecord hp)
    {
        var lst = new MultipleRequestServerRequest("0", compress ? 1 : 0, srAsyncs.Count(), srAsyncs);
        var json = JsonConvert.SerializeObject(lst);
        try
        {
            HttpClient serverworker = GetHttpClient();
            string post = CreateRequestString(json);

            // Signed after building the post string for the same reason as in SendAsync. A null hp
            // sends the batch unsigned.
            if (hp != null)
                SignAppHeadersToHttpClient(serverworker, post, hp);

            HttpContent httpContent = new StringContent(post, Encoding.UTF8, "application/x-www-form-urlencoded");

            var response = await serverworker.PostAsync(url, httpContent);

            var result = string.Empty;

            if (compress)
            {
                using (var outputStream = await response.Content.ReadAsStreamAsync())
                {
                    // Skips the 2-byte zlib header, because DeflateStream reads only the raw
                    // deflate data that follows it.
                    outputStream.ReadByte();
                    outputStream.ReadByte();
                    using (var gzOutStream = new System.IO.Compression.DeflateStream(outputStream, System.IO.Compression.CompressionMode.Decompress))
                    using (var sr = new StreamReader(gzOutStream))
                    {
                        result = sr.ReadToEnd();
                    }
                }
            }
            else
            {
                result = await response.Content.ReadAsStringAsync();
            }

            if (result == null || result.Length == 0)
            {
                ResponseStatus rs = new ResponseStatus(false, "Veri boş geldi", FailureCode.FailProgramData, string.Empty);
                // Empty replies get a failed status, a count of 0 and a null list, never an
                // exception.
                return new MultipleRequestServerResponse(rs, 0, null);
            }

            return JsonConvert.DeserializeObject<MultipleRequestServerResponse>(result);
        }
        catch (Exception ex)
        {
            ResponseStatus rs = new ResponseStatus(false, ex.Message, FailureCode.FailProgramData, string.Empty);
            return new MultipleRequestServerResponse(rs, 0, null);
        }
    }

    /// <summary>
    /// Builds a form body with a trailing '&amp;'. Each value is URL-encoded, so JSON characters
    /// like '&amp;' and '=' survive.
    /// </summary>
    private string CreateRequestString(string kullaniciAdi, string sifre, string jsonDeger)
    {
        StringBuilder sb = new StringBuilder();

        sb.AppendFormat("{0}={1}&", "KullaniciAdi", System.Net.WebUtility.UrlEncode(kullaniciAdi));
        sb.AppendFormat("{0}={1}&", "Sifre", System.Net.WebUtility.UrlEncode(sifre));
        sb.AppendFormat("{0}={1}&", "JsonDeger", System.Net.WebUtility.UrlEncode(jsonDeger));

        return sb.ToString();
    }
    private string CreateRequestString(string jsonDeger)
    {
        StringBuilder sb = new StringBuilder();
        sb.AppendFormat("{0}={1}&", "JsonDeger", System.Net.WebUtility.UrlEncode(jsonDeger));
        return sb.ToString();
    }

    /// <summary>
    /// The user agent is the application's base folder name.
    /// </summary>
    private HttpClient GetHttpClient()
    {
        string agent = AppPaths.BaseFolderName;

        HttpClientHandler handler = new HttpClientHandler();
        HttpClient client = new HttpClient(handler);

        client.DefaultRequestHeaders.UserAgent.ParseAdd(agent);

        return client;
    }
}
