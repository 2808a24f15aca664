/*
 * Starts a book download through the configured book service and wraps the outcome in a
 * FluentResults Result. A token is fetched first. A missing token, a null response, an
 * unsuccessful status or a JSON parse error each become a Failure, and only a response whose
 * status reports success is returned as Ok.
 */
using System.Threading.Tasks;
using FluentResults;
using valtara.Business;
using valtara.DataAccess.WebService.MyBookAPI.Request;
using valtara.DataAccess.WebService.MyBookAPI.Response;
using Newtonsoft.Json;

internal sealed class BookDownloadService
{
    private readonly IMyBookService myBookService = ServiceLocator.GetConfigApi();

    public async Task<Result<BookDownloadStartResponse>> StartBookDownload(BookDownloadStartRequest request)
    {
        try
        {
            TokenRecord token = await TokenRecord.RequestTokenAsync();
            if (token == null)
            {
                return Result.Fail(new Failure(Failure.FailureCode.NO_TOKEN, string.Empty));
            }

            BookDownloadStartResponse response = await myBookService.StartBookDownload(request, token);
            if (response == null)
            {
                return Result.Fail(new Failure(Failure.FailureCode.RESPONSE_ERROR, CallerCheck.anw(1061144767)));
            }

            if (response.status.success)
            {
                return Result.Ok(response);
            }

            // The server's own status code and message pass unchanged into the Failure.
            return Result.Fail(new Failure(response.status.code, response.status.message));
        }
        catch (JsonException ex)
        {
            return Result.Fail(new Failure(Failure.FailureCode.RESPONSE_ERROR, ex.Message));
        }
    }
}
