using System.Linq;
using System.Threading.Tasks;
using FluentResults;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using valtara.Business;
using valtara.Business.User.Model;
using Xunit;

namespace Alrinia.Tests
{
    /// <summary>
    /// The settings rows, the login page's failure branches and the two-step verification, as far as they
    /// run below the views: what the pages read from the view model and the services they call.
    /// </summary>
    [Collection("loopback")]
    public class ShellTests
    {
        public ShellTests()
        {
            ServiceTestDatabase.Create();
            LoopbackServer.Start();
        }

        [Fact]
        public async Task SettingsRowsShowTheUsersLinksSwitchesAndStorage()
        {
            // The language files are not in the repository (their culture names are hidden), so the rows'
            // names are their keys.
            KeysAsText.Install();
            LoopbackServer.Serve(call => call.Method == "UserGetTokenWeb" ? LoopbackServer.Ok(new { token = "web" })
                : call.Method == "UserLoginStartAlriniaAndT1C" ? LoopbackServer.Ok(new { token = "T-sam" })
                : LoopbackServer.Ok(new { username = "sam", user_id = "9" }));
            IAsyncOperations auth = ServiceRegistry.GetHostProvider();
            Assert.True((await auth.SignInAsync("sam", "pw")).IsSuccess);
            await auth.SetVerticalScrollAsync(1);
            await auth.SetSyncReadingPageAsync(0);
            await auth.SetReaderTransitionAsync(0);
            await auth.SetOriginalFontAsync(true);
            await auth.SetEnable2FAAsync(true);
            auth.GetCurrentUser().IsMatchLine = true;

            SettingsViewModel settings = new SettingsViewModel();

            Assert.Equal(new[] { false, false, true, false, false, false, false, true, false }, settings.GetAccountItems().Select(row => row.IsConnected));
            Assert.Equal(new[] { true, false, false, true }, settings.GetToggleItems().Select(row => row.EnableSwitch));
            Assert.Equal(4, settings.GetOptionItems().Count);
            string size = await FileSizeHelper.GetTotalSizeAsync(settings.GetStoragePaths().Append(AppPaths.GetEncodedDatabasePath()).ToArray());
            for (int wait = 0; wait < 50 && settings.GetAppOptionItems()[2].Option != size; wait++)
            {
                await Task.Delay(100);
            }
            Assert.Equal(size, settings.GetAppOptionItems()[2].Option);
            await auth.ClearSessionAsync();
        }

        [Fact]
        public async Task LogOutLeavesNoTokenSoTheNextStartOpensTheLoginPage()
        {
            LoopbackServer.Serve(call => call.Method == "UserGetTokenWeb" ? LoopbackServer.Ok(new { token = "web" })
                : call.Method == "UserLoginStartAlriniaAndT1C" ? LoopbackServer.Ok(new { token = "T-ann" })
                : LoopbackServer.Ok(new { username = "ann", user_id = "7" }));
            IAsyncOperations auth = ServiceRegistry.GetHostProvider();
            Assert.True((await auth.SignInAsync("ann", "pw")).IsSuccess);

            Assert.True((await auth.ClearSessionAsync()).IsSuccess);

            IAsyncOperations restarted = new AuthService();
            await restarted.LoadAsync();
            Assert.True(string.IsNullOrEmpty(restarted.GetAccessToken()));
        }

        private static string RefusedWith(int code, object data)
        {
            return JsonConvert.SerializeObject(new { Status = new { success = false, code, message = "refused", description = "refused" }, Data = data });
        }

        [Fact]
        public async Task RefusedSignInHandsTheLoginPageThePayloadOfItsCode()
        {
            await ServiceRegistry.GetHostProvider().ClearSessionAsync();
            LoopbackServer.Serve(call => call.Method == "UserGetTokenWeb" ? LoopbackServer.Ok(new { token = "web-1" })
                : call.Method == "UserLoginStartAlriniaAndT1C" ? RefusedWith(973, new { temp_token = "TMP", user_email = "ann@example.org", server_timestamp = "1700000000" })
                : LoopbackServer.Refused(1, call.Method));

            Result result = await ServiceRegistry.GetHostProvider().SignInAsync("ann", "secret");

            PayloadFailure<UserLoginModel> failure = Assert.IsType<PayloadFailure<UserLoginModel>>(result.Errors[0]);
            Assert.Equal(973, failure.Code);
            Assert.Equal("TMP", failure.GetPayload().TempToken);
            Assert.Equal("ann@example.org", failure.GetPayload().UserEmail);
            Assert.Equal("1700000000", failure.GetPayload().ServerTimeStamp);
            Assert.False(ServiceRegistry.GetHostProvider().IsReady());
        }

        [Fact]
        public async Task TwoFactorIsTurnedOffWithTheTokenAndTheTypedPasscode()
        {
            LoopbackServer.Serve(call => LoopbackServer.Ok(null));

            Result result = await ServiceRegistry.GetHostProvider().DisableTwoFactorAsync("T1", "654321");

            Assert.True(result.IsSuccess);
            JObject sent = JObject.Parse(LoopbackServer.Calls.Single().Json);
            Assert.Equal("T1", (string)sent["token"]);
            Assert.Equal("654321", (string)sent["passcode"]);
        }

        [Fact]
        public async Task ProfilePictureIsSentAsTheEncodedImageOfTheUser()
        {
            LoopbackServer.Serve(call => LoopbackServer.Ok(null));

            Result result = await ServiceRegistry.GetHostProvider().UpdatePictureAsync("T1", "data:image/png;base64,iVBORw0K");

            Assert.True(result.IsSuccess);
            JObject sent = JObject.Parse(LoopbackServer.Calls.Single().Json);
            Assert.Equal("T1", (string)sent["token"]);
            Assert.Equal("data:image/png;base64,iVBORw0K", (string)sent["user_logo_file_base64"]);
        }

        [Fact]
        public async Task TheTemporaryTokenSetsTheNewPasswordOfTheChangePasswordDialog()
        {
            LoopbackServer.Serve(call => LoopbackServer.Ok(null));

            Result result = await ServiceRegistry.GetAccountProvider().ChangePasswordAsync("TMP", string.Empty, "n3w-secret", 0);

            Assert.True(result.IsSuccess);
            JObject sent = JObject.Parse(LoopbackServer.Calls.Single().Json);
            Assert.Equal("TMP", (string)sent["token"]);
            Assert.Equal("n3w-secret", (string)sent["new_password"]);
            Assert.Equal("n3w-secret", (string)sent["confirm_password"]);
        }

        [Fact]
        public async Task LoginPasscodeGivesTheSessionTokenOrTheServersCode()
        {
            LoopbackServer.Serve(call => JObject.Parse(call.Json)["passcode"].ToString() == "123456" ? LoopbackServer.Ok(new { token = "T9" }) : LoopbackServer.Refused(3, "expired"));

            Result<string> accepted = await ServiceRegistry.GetHostProvider().VerifyTwoFactorAsync("TMP", "123456");
            Result<string> refused = await ServiceRegistry.GetHostProvider().VerifyTwoFactorAsync("TMP", "000000");

            Assert.Equal("T9", accepted.Value);
            Assert.Equal("TMP", (string)JObject.Parse(LoopbackServer.Calls.First().Json)["temp_token"]);
            Assert.Equal(3, ((Failure)refused.Errors[0]).Code);
        }
    }
}
