/// <summary>
/// Header names and values of the user API calls.
/// </summary>
internal static class Constant
{
    public static class HeaderKeys
    {
        public const string Token = "Token";
        public const string IsOfflineLogin = "IsOfflineLogin";
        public const string IsVpatch = "IsVpatch";
        public const string UniqueId = "UniqueId";
        public const string OnlineLoginType = "OnlineLoginType";
    }

    public static class HeaderValues
    {
        public const string IsOfflineLoginFalse = "false";
        public const string IsVpatchTrue = "true";
    }
}
