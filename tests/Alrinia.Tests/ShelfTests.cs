using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using App.Views;
using valtara.Business.MyBook.Model;
using Xunit;

namespace Alrinia.Tests
{
    /// <summary>
    /// The shelf's tiles, the download queue page and the page-format download as the registries join
    /// them: the signed-in user's books (BookService) and the scheduler. BookShelfViewModel itself can't
    /// run here: every shelf rebuild makes an EmptyGridModel, which holds a WPF Visibility.
    /// </summary>
    [Collection("loopback")]
    public class ShelfTests : IAsyncLifetime
    {
        public ShelfTests()
        {
            ServiceTestDatabase.Create();
            // The language files are not in the repository (their culture names are hidden), so the
            // screens' texts are their keys.
            KeysAsText.Install();
        }

        public Task InitializeAsync() => Task.CompletedTask;

        // The next test class finds nobody signed in.
        public Task DisposeAsync() => ServiceRegistry.GetHostProvider().ClearSessionAsync();

        private static Book NewBook(string id, string name)
        {
            return new Book { BookID = id, BookName = name, FileType = "doc" };
        }

        // Signs a user in against the loopback server and gives the shelf these books.
        private static async Task<IBookRepository> ShelfOfAsync(string user, Func<LoopbackServer.Call, string> more, params Book[] books)
        {
            LoopbackServer.Serve(call => call.Method == "UserGetTokenWeb" ? LoopbackServer.Ok(new { token = "web" })
                : call.Method == "UserLoginStartAlriniaAndT1C" ? LoopbackServer.Ok(new { token = "T-" + user })
                : call.Method == "UserInfo" ? LoopbackServer.Ok(new { username = user, user_id = "8" })
                : more?.Invoke(call));
            Assert.True((await ServiceRegistry.GetHostProvider().SignInAsync(user, "pw")).IsSuccess);
            // The shelf reads the repository's book list (its SQL is hidden, so the list is filled here).
            IBookRepository repository = ServiceRegistry.GetAccountProvider();
            repository.GetBooks().Clear();
            repository.GetBooks().AddRange(books);
            return repository;
        }

        [Fact]
        public void ShelfTileFiltersFollowTheReadingDownloadAndLendingStateOfItsBooks()
        {
            Book finished = NewBook("201", "Finished");
            finished.IsFinished = 1;
            Book downloaded = NewBook("202", "Downloaded");
            downloaded.DownloadDate = "2026-01-01";
            Book lent = NewBook("203", "Lent");
            lent.ExpireType = Book.BOOK_EXPIRE_TYPE_BORROW;
            Book atTheEnd = NewBook("204", "At the end");
            atTheEnd.isUseAlter = 1;
            atTheEnd.FileType = "image";
            atTheEnd.AlterPageCount = 20;
            atTheEnd.CurrentPage = 20;
            Book sampleAtTheEnd = NewBook("205", "Sample");
            sampleAtTheEnd.IsSample = true;
            sampleAtTheEnd.isUseAlter = 1;
            sampleAtTheEnd.FileType = "image";
            sampleAtTheEnd.AlterPageCount = 20;
            sampleAtTheEnd.CurrentPage = 20;

            BookShelfItem series = new BookShelfItem("mode", "series-5");
            series.Books.Add(finished);
            series.Books.Add(NewBook("206", "Unread"));

            Assert.True(series.IsBookFinishRead);
            Assert.True(series.IsBookUnRead);
            Assert.False(new BookShelfItem(finished, "mode", false, true, false).IsBookUnRead);
            Assert.True(new BookShelfItem(downloaded, "mode", false, true, false).IsBookDownload);
            Assert.True(new BookShelfItem(lent, "mode", false, true, false).IsBookNotDownload);
            Assert.True(new BookShelfItem(lent, "mode", false, true, false).IsBookIsShare);
            Assert.False(new BookShelfItem(lent, "mode", false, true, false).IsBookIsFamiShare);
            Assert.True(new BookShelfItem(atTheEnd, "mode", false, true, false).IsLikelyFinished);
            Assert.True(new BookShelfItem(atTheEnd, "mode", false, true, false).IsBookInProgress);
            Assert.False(new BookShelfItem(sampleAtTheEnd, "mode", false, true, false).IsLikelyFinished);
        }

        [Fact]
        public async Task CollectionConflictKeepsThePickOfEachPairAndSavesAfterTheLast()
        {
            await ShelfOfAsync("conflict", call => LoopbackServer.Ok(new { version = 2, collections = new object[0] }));
            var local = new List<valtara.DataAccess.Database.CollectionDB.CollectionDBTable> { new() { collection_name = "Mine", books = "1,2,3", server_collection_id = "s1" }, new() { collection_name = "Old", books = "", server_collection_id = "s2" } };
            var server = new List<valtara.DataAccess.Database.CollectionDB.CollectionDBTable> { new() { collection_name = "Theirs", books = "1", server_collection_id = "s1" }, new() { collection_name = "New", books = "4,5", server_collection_id = "s2" } };
            TaskCompletionSource<bool> saved = new TaskCompletionSource<bool>();
            CollectionConflictViewModel conflict = new CollectionConflictViewModel(new CollectionSyncRequest(local, server, null, 1));
            conflict.AddResolvedCallback(() => saved.TrySetResult(true));

            Assert.Equal("1 / 2", conflict.ConflictCount);
            Assert.Equal("3권", conflict.LocalBookCount);
            conflict.SelectLocal(null);
            Assert.Equal("2 / 2", conflict.ConflictCount);
            Assert.Equal("0권", conflict.LocalBookCount);
            Assert.False(saved.Task.IsCompleted);
            conflict.SelectServer(null);

            Assert.True(await saved.Task.WaitAsync(TimeSpan.FromSeconds(10)));
            Assert.Equal(new[] { "Mine", "New" }, conflict.resolvedCollections.Select(table => table.collection_name));
        }

        // A job the queue page can list without a network: it starts, fails or finishes when told.
        private sealed class QueuedJob : IEventSource
        {
            private EventHandler<ValueChangedEventArgs> handlers;
            public QueuedJob(string id) { Id = id; }
            public string Id { get; }
            public ReadingState DownloadStatus { get; private set; } = ReadingState.STARTING;
            public float Progress { get; set; }
            public void AddProgressHandler(EventHandler<ValueChangedEventArgs> handler) => handlers += handler;
            public void RemoveProgressHandler(EventHandler<ValueChangedEventArgs> handler) => handlers -= handler;
            public void SetEnabled(bool enabled) => DownloadStatus = ReadingState.RUNNING;
            public void BeginUpdate() => DownloadStatus = ReadingState.RUNNING;
            public void EndUpdate() { }
            public void Refresh() => DownloadStatus = ReadingState.FAILED;
            public void SetStatus(string status) { }
            public void Pause() => DownloadStatus = ReadingState.PAUSED;
            public void Cancel() => DownloadStatus = ReadingState.CANCELED;
            public void Raise(JobEventKind kind) => handlers?.Invoke(this, new ValueChangedEventArgs(kind));
        }

        [Fact]
        public async Task QueuePageListsTheRunningBookFirstThenTheQueueThenTheFailedAndReorders()
        {
            await ShelfOfAsync("queue", null, NewBook("701", "A"), NewBook("702", "B"), NewBook("703", "C"), NewBook("704", "D"));
            TaskScheduler2 scheduler = TaskScheduler2.GetInstance();
            QueuedJob failing = new QueuedJob("704"), running = new QueuedJob("701") { Progress = 1f };
            scheduler.EnqueueTask(failing, false);
            failing.Raise(JobEventKind.ErrorOcurred);
            scheduler.EnqueueTask(running, false);
            scheduler.EnqueueTask(new QueuedJob("702"), false);
            scheduler.EnqueueTask(new QueuedJob("703"), false);
            DownloadQueueViewModel queue = new DownloadQueueViewModel();

            queue.RebuildItems();

            Assert.Equal(new[] { "701", "702", "703", "704" }, queue.Items.Select(item => item.BookId));
            Assert.True(queue.Items[0].IsStarted);
            Assert.Equal("99%", queue.Items[0].ProgressText);
            Assert.True(queue.Items[1].IsQueued);
            Assert.True(queue.Items[3].IsFailed);
            Assert.Equal(3, queue.UnfinishedCount);
            Assert.True(queue.HasFailed);
            Assert.False(queue.CanReorder(queue.Items[0], queue.Items[1]));

            queue.ReorderItem(queue.Items[2], queue.Items[1]);
            queue.RebuildItems();
            Assert.Equal(new[] { "701", "703", "702", "704" }, queue.Items.Select(item => item.BookId));

            queue.RetryFailedItems();
            IEventSource retried = scheduler.GetPendingTasks().Last();
            Assert.Equal("704", retried.Id);
            Assert.IsType<BookPageLoader>(retried);
            scheduler.RemoveAllTasks();
        }

        [Fact]
        public async Task PageFormatDownloadFetchesEveryPackOfTheBookAndFinishes()
        {
            string packPath = LoopbackServerUrl() + "packs/";
            Book book = NewBook("1500", "Packs");
            book.BookIDOffset = 1000;
            book.PageCount = 250;
            book.PackSize = 100;
            await ShelfOfAsync("packs", call => call.Method != null ? Newtonsoft.Json.JsonConvert.SerializeObject(new { Status = new { success = true }, opt_key = "key", book_path = packPath, page_count = 250 })
                : call.Form.Length == 0 ? "pack" : null, book);
            string folder = Path.Combine(Path.GetTempPath(), "alrinia-packs-" + Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            TaskScheduler2 scheduler = new TaskScheduler2();
            TaskCompletionSource<bool> done = new TaskCompletionSource<bool>();
            scheduler.AddTaskCompleted((sender, job) => done.TrySetResult(true));
            scheduler.AddTaskStopped((sender, job) => done.TrySetResult(false));

            scheduler.EnqueueTask(new BookPageLoader("1500", ServiceRegistry.GetAccountProvider(), folder), false);

            Assert.True(await done.Task.WaitAsync(TimeSpan.FromSeconds(30)));
            Assert.Equal(new[] { "00000005000.apk", "00000005001.apk", "00000005002.apk" }, Directory.GetFiles(folder + "1500").Select(Path.GetFileName).OrderBy(name => name));
            Assert.Equal(3, LoopbackServer.Calls.Count(call => call.Form.Length == 0));
        }

        private static string LoopbackServerUrl()
        {
            return AppPaths.ServerHost;
        }
    }
}
