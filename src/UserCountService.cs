using System.Threading.Tasks;
using valtara.DataAccess.WebService;
using valtara.DataAccess.WebService.NotificationAPI.Request;
using valtara.DataAccess.WebService.NotificationAPI.Response;

/// <summary>
/// The unread-notification count of the signed-in user, from the notification API; 0 when it
/// can't be had.
/// </summary>
internal sealed class UserCountService : IPageCounter
{
    private readonly INotificationService notificationService = ServiceLocator.GetDeviceApi();

    public async Task<int> CountPagesAsync()
    {
        IAsyncOperations operations = ServiceRegistry.GetHostProvider();
        if (!operations.IsReady() || !int.TryParse(operations.GetCurrentUser().UserID, out int userId))
        {
            return 0;
        }
        ServerResponse<UserGetNotificationStatusResponse> response = await notificationService.GetNotificationStatus(new UserGetNotificationStatusRequest(valtara.Resource.Constants.AppConstants.DEFAULT_WEBSERVICE_APP_ID, userId));
        if (response?.Status == null || !response.Status.success || response.Data == null)
        {
            return 0;
        }
        return response.Data.count ?? 0;
    }
}
