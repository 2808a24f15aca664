using System.Threading.Tasks;

namespace valtara.DataAccess.Common.LoginHelpers
{
    /// <summary>
    /// Keeps the last accepted sign-in: the user name and the MD5 of the password, never the password.
    /// </summary>
    internal sealed class LoginSafeStorageHelper
    {
        public static string SavedUsername { get; private set; }
        public static string SavedPasswordHash { get; private set; }

        private readonly string username;
        private readonly string password;

        public LoginSafeStorageHelper(string username, string password)
        {
            this.username = username;
            this.password = password;
        }

        public Task SaveLoginInfoToSafeStorage()
        {
            SavedUsername = username;
            SavedPasswordHash = TextCrypto.ComputeMd5Hex(password);
            return Task.CompletedTask;
        }
    }
}
