/*
 * Fetches a book's table of contents from the MyBook service and turns the reply into a
 * FluentResults Result. A null reply, a server-side failure and a JSON error each become a
 * Failure.
 */
using System.Threading.Tasks;
using FluentResults;
using Newtonsoft.Json;
using valtara.Business;
using valtara.DataAccess.WebService;
using valtara.DataAccess.WebService.MyBookAPI.Request;
using valtara.DataAccess.WebService.MyBookAPI.Response;

internal sealed class BookTocService {
	private readonly IMyBookService service;

	public BookTocService() {
		service = ServiceLocator.GetConfigApi();
	}

	public async Task<Result<UserGetBookTocResponse>> GetBookTocAsync(string account, string bookId) {
		try {
			ServerResponse<UserGetBookTocResponse> result = await service.GetBookToc(new UserGetBookTocRequest(bookId));
			if (result == null) {
				return Result.Fail<UserGetBookTocResponse>(new Failure(Failure.FailureCode.RESPONSE_ERROR, CallerCheck.anw(1061144767)));
			}

			if (result.Status.success) {
				return Result.Ok(result.Data);
			}

			// On failure, the server's own status code and message pass through unchanged.
			return Result.Fail<UserGetBookTocResponse>(new Failure(result.Status.code, result.Status.message));
		}
		catch (JsonException ex) {
			return Result.Fail<UserGetBookTocResponse>(new Failure(Failure.FailureCode.RESPONSE_ERROR, ex.Message));
		}
	}
}
