using System;
using System.Threading.Tasks;
using FluentResults;
using valtara.Business;
using valtara.Business.User.Model;
using valtara.DataAccess.WebService;
using valtara.DataAccess.WebService.UserAPI.Request;
using Newtonsoft.Json;

internal sealed class UserInfoService
{
	private readonly IUserService userApi = ServiceLocator.GetUserApi();

	public UserInfoService()
	{
	}

	public async Task<Result<UserModel>> GetUserInfoAsync(GetUserInfoRequest request)
	{
		try
		{
			ServerResponse<UserModel> response = await userApi.GetUserInfo(request);
			if (response.Status.success)
			{
				return Result.Ok(response.Data);
			}
			return Result.Fail<UserModel>(new Failure(response.Status.code, response.Status.message, response.Status.description));
		}
		catch (JsonException)
		{
			return Result.Fail<UserModel>(new UnexpectedResponseFailure(GetType().Name));
		}
	}
}
