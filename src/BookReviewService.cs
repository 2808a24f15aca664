/*
 * Calls the book service to add a review and turns the reply into a FluentResults Result: a failed
 * status becomes a Failure carrying the server's code and message, and a JSON parsing error
 * becomes a JSON_ERROR failure.
 */
using FluentResults;
using valtara.Business;
using valtara.DataAccess.WebService.MyBookAPI.Request;
using Newtonsoft.Json;
using System.Threading.Tasks;

internal sealed class BookReviewService {
    private readonly IMyBookService client = ServiceLocator.GetConfigApi();


    /// <summary>
    /// Exceptions other than JsonException are not caught here and reach the caller.
    /// </summary>
    public async Task<Result> AddBookReviewAsync(AddBookReviewRequest request) {
        try {
            var response = await this.client.AddBookReview(request);
            if (response.Status.success == false) {
                return Result.Fail(new Failure(response.Status.code, response.Status.message));
            } else {
                return Result.Ok();
            }
		} catch (JsonException ex) {
			return Result.Fail(new Failure(Failure.FailureCode.JSON_ERROR, ex.Message));
        }
    }
}
