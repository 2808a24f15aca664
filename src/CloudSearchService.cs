/*
 * Calls the my-cloud search endpoint and turns its response into a FluentResults Result. A
 * successful status returns the data, a failed status returns a Failure with the server's code and
 * message, and a JsonException becomes an UnexpectedResponseFailure named after this class.
 */
using System.Threading.Tasks;
using FluentResults;
using valtara.Business;
using valtara.Business.MyCloud.Model;
using valtara.DataAccess.WebService;
using valtara.DataAccess.WebService.MyBookAPI.Request;
using Newtonsoft.Json;

internal sealed class CloudSearchService
{
    readonly IMyBookService myBookService = ServiceLocator.GetConfigApi();


    // [마이클라우드(전체) 도서 목록 조회]
    public async Task<Result<CloudResult>> SearchCloudAsync(UserSearchMyCloudRequest userSearchMycloudRequest)
    {
        try
        {
            ServerResponse<CloudResult> getMyCloudBooksResponse = await myBookService.SearchMyCloud(userSearchMycloudRequest);
            // Success is judged by Status.success alone; Data is returned as received, even if it
            // is null.
            if (true == getMyCloudBooksResponse.Status.success)
                return Result.Ok(getMyCloudBooksResponse.Data);
            else
                return Result.Fail(new Failure(getMyCloudBooksResponse.Status.code, getMyCloudBooksResponse.Status.message));
        }
        catch (JsonException)
        {
            // Only JsonException is caught here.
            return Result.Fail(new UnexpectedResponseFailure(GetType().Name));
        }
    }
}
