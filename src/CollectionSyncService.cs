/*
 * Turns the collection service's SyncMyCollection reply into a FluentResults Result. A success
 * status yields the returned data, with the status attached, as the Ok value. Any other status
 * becomes a Failure with its code and message. A JsonException becomes an
 * UnexpectedResponseFailure named after this class, and any other exception propagates.
 */
using FluentResults;
using valtara.Business;
using valtara.Business.MyCollection.Model;
using valtara.DataAccess.WebService.CollectionAPI.Request;
using Newtonsoft.Json;
using System.Threading.Tasks;

internal sealed class CollectionSyncService
{
    #region Fields

    private readonly ICollectionService _collectionService = ServiceLocator.GetLicenseApi();

    #endregion Fields

    #region Constructors

    public CollectionSyncService()
    {
    }

    #endregion Constructors

    #region Methods

    public async Task<Result<MyCollectionDataModel>> SyncMyCollectionAsync(UserSyncMyCollectionRequest req)
    {
        try
        {
            var res = await _collectionService.SyncMyCollection(req);

            if (res.Status.success)
            {
                // Copies the status onto the data so that callers holding only the Ok value can
                // still read the code and message.
                res.Data.Status = res.Status;
                return Result.Ok(res.Data);
            }

            return Result.Fail<MyCollectionDataModel>(new Failure(res.Status.code, res.Status.message));
        }
        catch (JsonException)
        {
            return Result.Fail<MyCollectionDataModel>(new UnexpectedResponseFailure(GetType().Name));
        }
    }

    #endregion Methods
}
