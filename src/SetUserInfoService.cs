/*
 * Sends a user-info update through the user API taken from the service locator and turns the reply
 * into a FluentResults result: the reply's data on success, or a Failure carrying the server's
 * code and message otherwise.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;
using FluentResults;
using valtara.Business;
using valtara.DataAccess.WebService;
using valtara.DataAccess.WebService.UserAPI.Request;


sealed class SetUserInfoService
{
    private readonly IUserService userApi = ServiceLocator.GetUserApi();


    public async System.Threading.Tasks.Task<Result<object>> SetUserInfoAsync(SetUserInfoAlriniaRequest req)
    {
        // Init
        ServerResponse<object> resp;


        try
        {
            resp = await this.userApi.SetUserInfo(req);
            if (resp.Status.success)
                return Result.Ok(resp.Data);
            else                                                                    //** Server issue
                return Result.Fail(new Failure(resp.Status.code, resp.Status.message));
        }


        // Server issue
        catch (JsonException)
        {
            // A reply that throws a JsonException becomes an UnexpectedResponseFailure tagged with
            // this class's name; other exceptions reach the caller.
            return Result.Fail(new UnexpectedResponseFailure(this.GetType().Name)); //** Exception: JsonException
        }
    }
}
