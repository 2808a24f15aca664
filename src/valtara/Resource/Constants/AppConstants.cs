namespace valtara.Resource.Constants
{
    /// <summary>
    /// Fixed values sent with every web service request (BaseRequest) and the default theme of a new
    /// user row (UserDBTable). The type id is a format that takes the schema version.
    /// </summary>
    internal static class AppConstants
    {
        public const string DEFAULT_WEBSERVICE_APP_ID = "Alrinia";
        public const string DEFAULT_WEBSERVICE_APP_PLATFORM = "Windows";
        public const string DEFAULT_WEBSERVICE_APP_TYPE_ID = "{0}";
        public const string DEFAULT_THEME = "System";
    }
}
