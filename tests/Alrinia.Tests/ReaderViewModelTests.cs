using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using App.Views;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using valtara.DataAccess.WebService.MyBookAPI.Response;
using valtara.Business.MyBook.Model;
using Xunit;

namespace Alrinia.Tests
{
    /// <summary>
    /// The readers' view models as the pages join them, for the parts that run without the page:
    /// saving and restoring the reading position, the end of the book. The user is signed in
    /// against the loopback server.
    /// </summary>
    [Collection("loopback")]
    public class ReaderViewModelTests : IAsyncLifetime
    {
        public ReaderViewModelTests()
        {
            ServiceTestDatabase.Create();
        }

        public Task InitializeAsync() => Task.CompletedTask;

        public Task DisposeAsync() => ServiceRegistry.GetHostProvider().ClearSessionAsync();

        private static async Task SignInAsync(Book book, Func<LoopbackServer.Call, string> more)
        {
            LoopbackServer.Serve(call => call.Method == "UserGetTokenWeb" ? LoopbackServer.Ok(new { token = "web" })
                : call.Method == "UserLoginStartAlriniaAndT1C" ? LoopbackServer.Ok(new { token = "T-reader" })
                : call.Method == "UserInfo" ? LoopbackServer.Ok(new { username = "reader", user_id = "9" })
                : more(call));
            Assert.True((await ServiceRegistry.GetHostProvider().SignInAsync("reader", "pw")).IsSuccess);
            ServiceRegistry.GetAccountProvider().GetBooks().Clear();
            ServiceRegistry.GetAccountProvider().GetBooks().Add(book);
        }

        private static async Task<JObject> SentAsync(string method)
        {
            for (int i = 0; i < 100 && !LoopbackServer.Calls.Any(call => call.Method == method); i++)
            {
                await Task.Delay(50);
            }
            return JObject.Parse(LoopbackServer.Calls.Single(call => call.Method == method).Json);
        }

        // An EPUB reader on the given chapter of a book of four chapters.
        private static EpubReaderViewModel EpubReader(Book book, int chapter, int page, int pages)
        {
            ItemCatalog catalog = new ItemCatalog();
            catalog.SetItems(Enumerable.Range(0, 4).Select(i => new CatalogItem()).ToList());
            EpubReaderViewModel reader = new EpubReaderViewModel { CurrentBook = book, currentChapterIndex = chapter };
            typeof(EpubReaderViewModel).GetField("catalog", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(reader, catalog);
            reader.CurrentReadMode = PageDirection.Horizontal;
            reader.TotalPage = pages;
            reader.CurrentPage = page;
            return reader;
        }

        [Fact]
        public async Task EpubPositionIsSavedInTenThousandthsAndSentWithTheTimeRead()
        {
            Book book = new Book { BookID = "31", BookName = "Epub", FileType = "epub" };
            await SignInAsync(book, call => LoopbackServer.Ok(null));
            ServiceRegistry.GetHostProvider().GetCurrentUser().IsSyncReadingPage = 1;

            EpubReader(book, 1, 2, 8).RefreshProgress();

            Assert.Equal((1, 2500), (book.CurrentChapter, book.CurrentPage));
            JObject sent = await SentAsync("UserSetCurrentReadingPage");
            Assert.Equal(("31", "1", "2500"), ((string)sent["book_id"], (string)sent["current_chapter_epub"], (string)sent["current_position_epub"]));
            Assert.NotNull(sent["reading_time"]);
        }

        [Fact]
        public async Task EpubLastPageOfTheLastChapterIsSavedAsTheEndWithoutTime()
        {
            Book book = new Book { BookID = "32", BookName = "Epub", FileType = "epub" };
            await SignInAsync(book, call => LoopbackServer.Ok(null));
            ServiceRegistry.GetHostProvider().GetCurrentUser().IsSyncReadingPage = 0;

            EpubReaderViewModel reader = EpubReader(book, 3, 7, 8);
            reader.RefreshProgress();

            Assert.Equal(10000, book.CurrentPage);
            Assert.True(reader.CanOpenNextPage());
            Assert.False(EpubReader(book, 2, 7, 8).CanOpenNextPage());
            JObject sent = await SentAsync("UserSetCurrentReadingPage");
            Assert.Equal("10000", (string)sent["current_position_epub"]);
            Assert.Null(sent["reading_time"]);
        }

        [Fact]
        public async Task EpubWithNoPagesMeasuredYetSavesTheChapterStart()
        {
            Book book = new Book { BookID = "33", BookName = "Epub", FileType = "epub", CurrentPage = 4000 };
            await SignInAsync(book, call => LoopbackServer.Ok(null));

            EpubReader(book, 2, 0, 0).RefreshProgress();

            Assert.Equal((2, 0), (book.CurrentChapter, book.CurrentPage));
        }

        private static Book PdfBook(string date)
        {
            return new Book { BookID = "1042", BookIDOffset = 1000, BookName = "Pdf", FileType = "doc", PageCount = 30, PackSize = 10, CurrentPage = 5, LastOpenDate = date };
        }

        [Theory]
        [InlineData("2026-03-01T10:00:00", 11)]
        [InlineData("2025-03-01T10:00:00", 4)]
        public async Task PdfOpensAtTheServersPageOnlyWhenTheServerReadItLater(string serverDate, int page)
        {
            Book book = PdfBook("2026-01-01 10:00:00");
            await SignInAsync(book, call => call.Method == "UserOpenBook" ? LoopbackServer.Ok(new { current_page_pdf = 12, reading_pdf_date = serverDate }) : LoopbackServer.Ok(null));
            ServiceRegistry.GetHostProvider().GetCurrentUser().IsSyncReadingPage = 1;
            ReaderState2 state = new ReaderState2("1042");

            await new PageViewModel().LoadPagesAsync(state);

            Assert.Equal(page, state.CurrentPageIndex);
        }

        [Fact]
        public async Task PdfSpreadIsSavedAsItsFirstPageAndSent()
        {
            Book book = PdfBook(null);
            await SignInAsync(book, call => LoopbackServer.Ok(null));
            ServiceRegistry.GetHostProvider().GetCurrentUser().IsSyncReadingPage = 0;
            ServiceRegistry.GetAccountProvider().SetSyncOptions(() => { });
            PageViewModel reader = new PageViewModel();
            typeof(PageViewModel).GetField("readerState", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(reader, new ReaderState2("1042"));
            reader.IsDoublePageMode = true;
            reader.currentPage = 3;

            Assert.True(reader.CanNavigate(true));

            Assert.Equal(7, book.CurrentPagePdf);
            Assert.True(DateTime.TryParseExact(book.LastOpenDate, "yyyy-MM-dd HH:mm:ss", null, System.Globalization.DateTimeStyles.None, out _));
            Assert.Equal("7", (string)(await SentAsync("UserSetCurrentReadingPage"))["current_page_pdf"]);
        }

        [Fact]
        public async Task PdfBookmarksKeepOnePerPageAndPagesFallIntoTheirPacks()
        {
            Book book = PdfBook(null);
            book.PdfBookmarks = "[{\"title\":\"a\",\"pageNumber\":4}]";
            await SignInAsync(book, call => LoopbackServer.Ok(null));
            BookState session = new BookState();

            session.LoadFrom(new ReaderState2("1042"));

            Assert.False(session.AddBookmark(new BookState.BookmarkEntry { title = "b", pageNumber = 4 }));
            Assert.True(session.AddBookmark(new BookState.BookmarkEntry { title = "c", pageNumber = 25 }));
            Assert.Equal(new[] { 4, 25 }, session.Bookmarks().Select(mark => mark.pageNumber));
            Assert.Equal((2, 5), (session.RowOf(25), session.ColumnOf(25)));
        }

        [Fact]
        public async Task PdfBookmarksLoadedAgainForAnotherPageModeAreNotDoubled()
        {
            Book book = PdfBook(null);
            book.PdfBookmarks = "[{\"title\":\"a\",\"pageNumber\":4}]";
            await SignInAsync(book, call => LoopbackServer.Ok(null));
            BookState session = new BookState();

            session.LoadFrom(new ReaderState2("1042"));
            session.LoadFrom(new ReaderState2("1042"));

            Assert.Equal(new[] { 4 }, session.Bookmarks().Select(mark => mark.pageNumber));
        }

        [Fact]
        public async Task PdfPageOfADeletedBookmarkCanBeMarkedAgain()
        {
            Book book = PdfBook(null);
            book.PdfBookmarks = "[{\"title\":\"a\",\"pageNumber\":4}]";
            await SignInAsync(book, call => LoopbackServer.Ok(null));
            BookState session = new BookState();
            session.LoadFrom(new ReaderState2("1042"));

            session.RemoveBookmark(session.Bookmarks()[0]);

            Assert.True(session.AddBookmark(new BookState.BookmarkEntry { title = "b", pageNumber = 4 }));
        }

        [Fact]
        public async Task PdfContentsComeFromTheServersReply()
        {
            Book book = PdfBook(null);
            string toc = JsonConvert.SerializeObject(new[] { new { seq_id = 1, level = 0, page_no = 5, title = "One" }, new { seq_id = 2, level = 1, page_no = 9, title = "Two" } });
            await SignInAsync(book, call => call.Method == "UserGetBookToc" ? LoopbackServer.Ok(new { toc, toc_ver = 2 }) : LoopbackServer.Ok(null));

            PdfToc[] entries = JsonConvert.DeserializeObject<PdfToc[]>(await ServiceRegistry.GetAccountProvider().GetPdfTocAsync("1042"));

            Assert.Equal(new[] { ("One", 5), ("Two", 9) }, entries.Select(entry => (entry.Title, entry.PageNumber)));
        }
    }
}
