/*
 * Asks the user API to enable MFA and reduces the reply to a Result that holds the returned email.
 */
using System;
using System.Threading.Tasks;
using FluentResults;
using Newtonsoft.Json;
using valtara.Business;
using valtara.DataAccess.WebService;
using valtara.DataAccess.WebService.UserAPI.Request;
using valtara.DataAccess.WebService.UserAPI.Response;

internal sealed class UserMfaService
{
	private readonly IUserService userService = ServiceLocator.GetUserApi();

	public UserMfaService()
	{
	}

	public async Task<Result<string>> EnableMfaAsync(UserEnableMFARequest request)
	{
		try
		{
			ServerResponse<UserEnableMFAResponse> response = await userService.UserEnableMFA(request);
			if (response.Status.success)
			{
				// A successful reply with no payload still succeeds, returning an empty string in
				// place of an email.
				if (response.Data == null)
				{
					return Result.Ok(string.Empty);
				}
				return Result.Ok(response.Data.email);
			}
			// Unlike the version check, this failure also carries the server's description.
			return Result.Fail<string>(new Failure(response.Status.code, response.Status.message, response.Status.description));
		}
		catch (JsonException)
		{
			// Only JSON errors become an UnexpectedResponseFailure named after this class.
			return Result.Fail<string>(new UnexpectedResponseFailure(GetType().Name));
		}
	}
}
