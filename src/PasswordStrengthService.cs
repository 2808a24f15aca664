/*
 * Asks the user web API, taken from ServiceLocator when the instance is built, to rate a password,
 * and wraps the reply in a FluentResults result.
 */
using System;
using System.Threading.Tasks;
using FluentResults;
using valtara.Business;
using valtara.Business.User.Model;
using valtara.DataAccess.WebService;
using valtara.DataAccess.WebService.UserAPI.Request;
using Newtonsoft.Json;

internal sealed class PasswordStrengthService
{
	public PasswordStrengthService()
	{
	}

	public async Task<Result<UserGetLibPasswordStrengthResponse>> CheckPasswordStrengthAsync(UserGetLibPasswordStrengthRequest request)
	{
		Result<UserGetLibPasswordStrengthResponse> result;
		try
		{
			ServerResponse<UserGetLibPasswordStrengthResponse> serverResponse = await this.userApi.GetLibPasswordStrength(request);
			// A reply whose status reports failure becomes a Failure carrying the server's code
			// and message; otherwise the reply data is returned as success.
			result = serverResponse.Status.success ? Result.Ok<UserGetLibPasswordStrengthResponse>(serverResponse.Data) : ((Result<UserGetLibPasswordStrengthResponse>)Result.Fail(new Failure(serverResponse.Status.code, serverResponse.Status.message)));
		}
		catch (JsonException)
		{
			// A reply that cannot be read as JSON becomes an unexpected-response failure tagged
			// with this class name; other exceptions propagate.
			result = (Result<UserGetLibPasswordStrengthResponse>)Result.Fail(new UnexpectedResponseFailure(base.GetType().Name));
		}
		return result;
	}

	private readonly IUserService userApi = ServiceLocator.GetUserApi();
}
