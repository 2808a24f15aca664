/*
 * Calls the book service's ClearBooks with a key and values and reduces the reply to a
 * FluentResults Result with no value. A success status gives Ok; any other status becomes a
 * Failure with its code and message. A JsonException becomes an UnexpectedResponseFailure named
 * after this class.
 */
using FluentResults;
using valtara.Business;
using Newtonsoft.Json;
using System.Threading.Tasks;

internal sealed class ServerClient
{
    #region Fields

    private readonly IMyBookService _myBookService = ServiceLocator.GetConfigApi();

    #endregion Fields

    #region Constructors

    public ServerClient()
    {
    }

    #endregion Constructors

    #region Methods

    public async Task<Result> SendAsync(string key, string[] values)
    {
        try
        {
            var res = await _myBookService.ClearBooks(key, values);

            if (res.Status.success)
            {
                return Result.Ok();
            }

            return Result.Fail(new Failure(res.Status.code, res.Status.message));
        }
        catch (JsonException)
        {
            return Result.Fail(new UnexpectedResponseFailure(GetType().Name));
        }
    }

    #endregion Methods
}
