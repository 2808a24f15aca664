/*
 * Fetches the latest auto-update app version through the store client that ServiceLocator supplies
 * when the object is built. It turns the server envelope into a FluentResults Result: a successful
 * status returns the payload, and an unsuccessful one returns a Failure with the server's code and
 * message.
 */
using System;
using System.Threading.Tasks;
using FluentResults;
using Newtonsoft.Json;
using valtara.Business;
using valtara.DataAccess.WebService;
using valtara.DataAccess.WebService.StoreAPI.Request;
using valtara.DataAccess.WebService.StoreAPI.Response;

internal sealed class AppVersionService
{
	private readonly IStoreService storeService = ServiceLocator.GetStoreApi();

	public AppVersionService()
	{
	}

	public async Task<Result<GetLatestAutoUpdateAppVerResponse>> GetLatestVersionAsync(GetLatestAutoUpdateAppVerRequest request)
	{
		try
		{
			ServerResponse<GetLatestAutoUpdateAppVerResponse> response = await storeService.GetLatestAppVersion(request);
			// A response with no status is reported as a failure before success is read.
			if (response.Status == null)
			{
				return Result.Fail<GetLatestAutoUpdateAppVerResponse>(CallerCheck.anw(1061145720));
			}
			if (response.Status.success)
			{
				return Result.Ok(response.Data);
			}
			return Result.Fail<GetLatestAutoUpdateAppVerResponse>(new Failure(response.Status.code, response.Status.message));
		}
		catch (JsonException)
		{
			// Only JSON errors are caught here, and they become an UnexpectedResponseFailure named
			// after this class; other exceptions reach the caller.
			return Result.Fail<GetLatestAutoUpdateAppVerResponse>(new UnexpectedResponseFailure(GetType().Name));
		}
	}

	/// <summary>
	/// These abstract bases fix code -1 and a Turkish message, so a subclass supplies only its own
	/// type.
	/// </summary>
	public abstract class DefaultFailure : Failure
	{
		protected DefaultFailure() : base(-1, "Sunucu ile iletişim kurulamadı.")
		{
		}
	}

	public abstract class FallbackFailure : Failure
	{
		protected FallbackFailure() : base(-1, "Sunucu tarafından beklenmedik bir yanıt döndürüldü.")
		{
		}
	}
}
