using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using FluentResults;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using valtara.DataAccess.Database.CollectionDB;
using valtara.Business;
using valtara.Business.User.Model;
using valtara.DataAccess.WebService;
using valtara.DataAccess.WebService.UserAPI.Request;
using Xunit;

namespace Alrinia.Tests
{
    [Collection("loopback")]
    public class ServiceTests
    {
        public ServiceTests()
        {
            ServiceTestDatabase.Create();
            LoopbackServer.Start();
        }

        private static string UserReply(LoopbackServer.Call call, string token)
        {
            switch (call.Method)
            {
                case "UserGetTokenWeb": return LoopbackServer.Ok(new { token = "web-1" });
                case "UserLoginStartAlriniaAndT1C": return LoopbackServer.Ok(new { token });
                case "UserInfo": return LoopbackServer.Ok(new { username = "ann", user_id = "7", email = "ann@example.org" });
                default: return null;
            }
        }

        private static async Task<IAsyncOperations> SignInAsync(string token, Func<LoopbackServer.Call, string> more = null)
        {
            LoopbackServer.Serve(call => UserReply(call, token) ?? more?.Invoke(call));
            IAsyncOperations auth = ServiceRegistry.GetHostProvider();
            Assert.True((await auth.SignInAsync("ann", "secret")).IsSuccess);
            return auth;
        }

        [Fact]
        public async Task SignInKeepsTheAcceptedTokenAndTheUser()
        {
            IAsyncOperations auth = await SignInAsync("T1");

            Assert.Equal("T1", auth.GetAccessToken());
            Assert.Equal("ann", auth.GetCurrentUser().UserName);
            LoopbackServer.Call login = LoopbackServer.Calls.Single(call => call.Method == "UserLoginStartAlriniaAndT1C");
            Assert.Equal("web-1", login.Headers[Constant.HeaderKeys.Token]);
            Assert.DoesNotContain("secret", login.Json);
            IAsyncOperations restarted = new AuthService();
            await restarted.LoadAsync();
            Assert.Equal("T1", restarted.GetAccessToken());
        }

        [Fact]
        public async Task RefusedPasswordFailsWithTheServersCodeAndSignsNobodyIn()
        {
            await ServiceRegistry.GetHostProvider().ClearSessionAsync();
            LoopbackServer.Serve(call => call.Method == "UserLoginStartAlriniaAndT1C" ? LoopbackServer.Refused(6, "wrong password") : UserReply(call, "T1"));

            Result result = await ServiceRegistry.GetHostProvider().SignInAsync("ann", "wrong");

            PayloadFailure<UserLoginModel> failure = Assert.IsType<PayloadFailure<UserLoginModel>>(result.Errors[0]);
            Assert.Equal(6, failure.Code);
            Assert.False(ServiceRegistry.GetHostProvider().IsReady());
            Assert.DoesNotContain(LoopbackServer.Calls, call => call.Method == "UserInfo");
        }

        [Fact]
        public async Task EnablingTwoFactorCallsTheEnableEndpointAndGivesTheMail()
        {
            LoopbackServer.Serve(call => call.Method == "UserEnableMFA" ? LoopbackServer.Ok(new { user_email = "ann@example.org" }) : LoopbackServer.Refused(1, call.Method));

            Result<string> result = await ServiceRegistry.GetHostProvider().EnableTwoFactorAsync("T1", "123456");

            Assert.Equal("ann@example.org", result.Value);
            Assert.Equal("123456", (string)JObject.Parse(LoopbackServer.Calls.Single().Json)["passcode"]);
        }

        [Fact]
        public async Task ALaterCallCarriesTheTokenOfTheSignIn()
        {
            await SignInAsync("T2", call => LoopbackServer.Ok(null));

            Result result = await ServiceRegistry.GetAccountProvider().SetCurrentReadingPageAsync("12", "3", string.Empty, string.Empty);

            Assert.True(result.IsSuccess);
            LoopbackServer.Call save = LoopbackServer.Calls.Single(call => call.Method == StringResources.Api_Request_UserSetCurrentReadingPage);
            Assert.Equal("T2", (string)JObject.Parse(save.Json)["token"]);
        }

        /// <summary>
        /// The sync's batch reply: the first page of books and no collections.
        /// </summary>
        private static string Batch(object books)
        {
            return JsonConvert.SerializeObject(new
            {
                Status = new { success = true },
                request_count = 3,
                request_list = new object[]
                {
                    new { request_name = StringResources.Api_Request_SyncMyBooksRequestType, request_output_data = new { Status = new { success = true }, Data = books } },
                    new { request_name = StringResources.Api_Request_UserSyncCollectionReqMethodName, request_output_data = new { Status = new { success = true }, Data = new { version = 3, collections = new object[0] } } }
                }
            });
        }

        [Fact]
        public async Task SyncOfMyBooksStoresTheBooksOfTheBatchReply()
        {
            string batch = Batch(new { version = 5, books = new[] { new { book_id = "12", book_name = "Twelve" } } });
            await SignInAsync("T4", call => call.Method == null ? batch : null);

            await ServiceRegistry.GetAccountProvider().SyncAllAsync();

            Assert.Equal("Twelve", ServiceRegistry.GetAccountProvider().GetBook("12").BookName);
            IBookRepository reloaded = new BookService();
            reloaded.Initialize();
            Assert.Equal("Twelve", reloaded.GetBook("12").BookName);
            Assert.Equal(5, ServiceRegistry.GetHostProvider().GetCurrentUser().MyBookVersion);
            JObject books = (JObject)JObject.Parse(LoopbackServer.Calls.Last().Json)["request_list"][0]["request_input_data"];
            Assert.Equal("T4", (string)books["token"]);
        }

        [Fact]
        public async Task SyncAsksForTheNextPageOfBooksWithItsNumber()
        {
            string batch = Batch(new { version = 6, has_next_page = 1, books = new[] { new { book_id = "21", book_name = "One" } } });
            await SignInAsync("T7", call => call.Method == null ? batch
                : call.Method == StringResources.Api_Request_SyncMyBooksRequestMethodName ? LoopbackServer.Ok(new { version = 6, has_next_page = 0, books = new[] { new { book_id = "21", book_name = "One, page two" } } }) : null);

            await ServiceRegistry.GetAccountProvider().SyncAllAsync();

            JObject page = JObject.Parse(LoopbackServer.Calls.Single(call => call.Method == StringResources.Api_Request_SyncMyBooksRequestMethodName).Json);
            Assert.Equal("2", (string)page["page_no"]);
            Assert.Equal("T7", (string)page["token"]);
            // One book in all: saving two or more stops at the hidden statement (README).
            Assert.Equal("One, page two", ServiceRegistry.GetAccountProvider().GetBook("21").BookName);
        }

        [Fact]
        public async Task ARestartWithASavedSessionSyncsTheSavedShelf()
        {
            string batch = Batch(new { version = 0 });
            await SignInAsync("T8", call => call.Method == null ? batch : null);
            new BookService().SaveBook(new valtara.Business.MyBook.Model.Book { BookID = "31", BookName = "Kept" });

            IBookRepository restarted = new BookService();
            await restarted.SyncAllAsync();

            Assert.Equal("Kept", restarted.GetBook("31").BookName);
        }

        [Fact]
        public async Task TheEditModeRowButtonRemovesItsCollection()
        {
            await SignInAsync("T9");
            ICollectionStore store = ServiceRegistry.GetNetworkClient();
            await store.AddCollectionAsync("Old");
            string id = store.GetUserCollections().Single(table => table.collection_name == "Old").collection_id;

            await store.UpdateCollectionFilterAsync(id);

            Assert.DoesNotContain(store.GetUserCollections(), table => table.collection_id == id);
        }

        [Fact]
        public async Task CollectionSyncPushesANewCollectionAndTakesTheServersList()
        {
            await SignInAsync("T5", call => call.Method == StringResources.Api_Request_UserUpdateCollection
                ? LoopbackServer.Ok(new { version = 4, match_create_collection = new[] { new { client_collection_id = (string)JObject.Parse(call.Json)["create_collection_list"][0]["client_collection_id"], collection_id = "900" } } })
                : LoopbackServer.Ok(new { version = 4, collections = new[] { new { collection_id = "900", collection_name = "Best", book_id_list = new[] { "12" } } } }));
            ICollectionStore store = ServiceRegistry.GetNetworkClient();

            await store.AddCollectionAsync("Fav");
            await store.RenameCollection(store.GetUserCollections()[0].collection_id, "Best");
            await store.SyncAllUserCollectionAsync();
            await store.SyncAllUserCollectionAsync();

            Assert.Equal("Best", (string)JObject.Parse(LoopbackServer.Calls.First(call => call.Method == StringResources.Api_Request_UserUpdateCollection).Json)["create_collection_list"][0]["collection_name"]);
            CollectionDBTable fav = Assert.Single(store.GetUserCollections());
            Assert.Equal("900", fav.collection_id);
            Assert.Equal("900", fav.server_collection_id);
            Assert.Equal(new List<string> { "12" }, store.LoadCollection("900"));
            IAsyncOperations restarted = new AuthService();
            await restarted.LoadAsync();
            Assert.Equal(4, restarted.GetCurrentUser().MyCollectionVersion);
        }

        [Fact]
        public async Task UpdateCheckGivesTheNewestVersion()
        {
            LoopbackServer.Serve(call => LoopbackServer.Ok(new { uwp_auto_update_app_ver = "9.1.0.0", uwp_need_update_app = 1 }));

            var result = await ServiceRegistry.GetFileStore().CheckForUpdateAsync(true);

            Assert.Equal("9.1.0.0", result.Value.UWPAutoUpdateAppVer);
            Assert.Equal(StringResources.Api_Request_GetLatestAutoUpdateAppVer, LoopbackServer.Calls.Single().Method);
        }

        [Fact]
        public async Task NotificationCountIsTheServersCountForTheSignedInUser()
        {
            await SignInAsync("T3", call => LoopbackServer.Ok(new { count = 4 }));

            int count = await ServiceRegistry.GetPrintService().CountPagesAsync();

            Assert.Equal(4, count);
            Assert.Equal(7, (int)JObject.Parse(LoopbackServer.Calls.Last().Json)["user_id"]);
        }

        [Theory]
        [InlineData("{\"Status\":{\"success\":false,\"code\":97,\"message\":\"m\",\"description\":\"d\"}}", 97, "d")]
        [InlineData("", -1, "")]
        [InlineData("<html>busy</html>", -1, "")]
        public async Task ARefusedEmptyOrNonJsonReplyBecomesAFailure(string reply, int code, string description)
        {
            LoopbackServer.Serve(call => reply);

            Result<UserModel> result = await new UserInfoService().GetUserInfoAsync(new GetUserInfoRequest("T1"));

            Failure failure = Assert.IsAssignableFrom<Failure>(result.Errors[0]);
            Assert.Equal(code == -1 ? Failure.FailureCode.FailProgramData : code, failure.Code);
            Assert.Equal(description, failure.Description);
        }

        [Fact]
        public async Task ASignedRequestCarriesTheHmacOfTheExactBody()
        {
            LoopbackServer.Serve(call => LoopbackServer.Ok(null));
            TokenRecord token = new TokenRecord("key-1", "1700000000");

            await new ServiceClient(AppPaths.ServerHost).SendAsync(new ServerRequest("Api", "M", new { a = 1 }, token));

            LoopbackServer.Call call = LoopbackServer.Calls.Single();
            string message = "1700000000" + token.Prefix + Convert.ToBase64String(Encoding.UTF8.GetBytes(call.Form));
            string expected = Convert.ToBase64String(HMACSHA256.HashData(Encoding.UTF8.GetBytes("key-1"), Encoding.UTF8.GetBytes(message)));
            Assert.Equal(expected, call.Headers["X-Signature"]);
            Assert.Equal("1700000000", call.Headers["X-Timestamp"]);
        }
    }
}
