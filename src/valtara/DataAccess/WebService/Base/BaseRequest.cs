/*
 * Fields that the web-service request models inherit, filled by initializers from app constants
 * and paths when any derived request is created.
 */
namespace valtara.DataAccess.WebService.Base
{
    using valtara.Resource.Constants;

    internal class BaseRequest
    {
        public string app_id = AppConstants.DEFAULT_WEBSERVICE_APP_ID;
        public string app_platform = AppConstants.DEFAULT_WEBSERVICE_APP_PLATFORM;
        public string app_ver = AppPaths.AppVersion;
        /// <summary>
        /// Fills the app type template with the current schema version via string.Format.
        /// </summary>
        public string app_type_id = string.Format(AppConstants.DEFAULT_WEBSERVICE_APP_TYPE_ID, AppPaths.GetSchemaVersion());

        public BaseRequest()
        {

        }
    }
}
