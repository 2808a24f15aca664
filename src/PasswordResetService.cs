/*
 * Wraps the user API's new-password request in a FluentResults Result. A success status gives Ok
 * with the response data, and any other status gives a Fail with its code and message. A
 * JsonException becomes a failure named after this class.
 */
using FluentResults;
using valtara.Business.User.Model;
using valtara.DataAccess.WebService.UserAPI.Request;
using Newtonsoft.Json;
using System;
using System.Threading.Tasks;

internal sealed class PasswordResetService
{
	private readonly IUserService _userApi = ServiceLocator.GetUserApi();

	public async Task<Result<AskUsernameResponse>> RequestNewPassword(RequestNewPasswordRequest request)
	{
		try
		{
			var response = await _userApi.RequestNewPassword(request);
			return response.Status.success
			   ? Result.Ok<AskUsernameResponse>(response.Data)
			   : Result.Fail<AskUsernameResponse>(new valtara.Business.Failure(response.Status.code, response.Status.message));
		}
		catch (JsonException)
		{
			return Result.Fail<AskUsernameResponse>(new UnexpectedResponseFailure(this.GetType().Name));
		}
	}
}
