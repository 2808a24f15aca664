using System.Collections.Generic;
using System.Threading.Tasks;
using valtara.Business.Bundle.Model;
using valtara.Business.MyCollection.Model;
using valtara.DataAccess.WebService;
using valtara.DataAccess.WebService.MyBookAPI.Request;
using valtara.Business.MyBook.Model;

namespace valtara.Business.MyBook.Usecase
{
	internal class SyncMyBooks
	{
		private const int MAX_SYNC_PAGES = 100;

		private readonly IMyBookService api = ServiceLocator.GetConfigApi();

		/// <summary>
		/// What one sync brought: the books (deduped over the pages), the ids deleted on the
		/// server, the new book version and the user's collections.
		/// </summary>
		internal sealed class Result
		{
			public ResponseStatus Status;
			public List<Book> Books = new List<Book>();
			public List<string> DeletedBookIds = new List<string>();
			public int BookVersion;
			public MyCollectionDataModel Collections;
		}

		/// <summary>
		/// Fetches the first page of books together with the active bundle and the collections in
		/// one batch, then the further pages of books, at most MAX_SYNC_PAGES in all.
		/// </summary>
		public async Task<Result> RunAsync(string token, int bookVersion, int collectionVersion)
		{
			Result result = new Result();
			var (status, myBooks, bundle, collections) = await api.FetchBatch<BookDataModel, BundleInformationModel, MyCollectionDataModel>(token, bookVersion, collectionVersion, null);
			result.Status = status ?? new ResponseStatus(false, string.Empty, valtara.Business.Failure.FailureCode.FailProgramData, string.Empty);
			if (!result.Status.success)
			{
				return result;
			}
			if (myBooks?.Status != null && !myBooks.Status.success)
			{
				result.Status = myBooks.Status;
				return result;
			}
			if (collections?.Status != null && collections.Status.success)
			{
				result.Collections = collections.Data;
			}
			Dictionary<string, int> indexByBookId = new Dictionary<string, int>();
			BookDataModel page = myBooks?.Data;
			result.BookVersion = page?.Version ?? bookVersion;
			for (int pageNo = 1; page != null; pageNo++)
			{
				AddBooksDeduped(result.Books, indexByBookId, page.ShelfBooks);
				if (page.BooksDeleted != null)
				{
					result.DeletedBookIds.AddRange(page.BooksDeleted);
				}
				if (!page.HasNextPage || pageNo >= MAX_SYNC_PAGES)
				{
					break;
				}
				ServerResponse<BookDataModel> next = await api.SyncMyBooks(new SyncMyBooksRequest(token, string.Format(StringResources.Api_Request_RequestUrlParams3Format, bookVersion), new string[] { StringResources.Api_Request_IsOfflinePropertyName, StringResources.Api_Request_BookActivationCodePropertyName }, pageNo + 1));
				page = next?.Status != null && next.Status.success ? next.Data : null;
			}
			return result;
		}

		// Dedupes repeated ids across pages; in-place overwrite preserves
		// first-encounter order.
		private static void AddBooksDeduped(
			List<Book> collected,
			IDictionary<string, int> indexByBookId,
			Book[] books
		)
		{
			if (books == null)
			{
				return;
			}

			// Null or empty-id entries are skipped, so they never reach the list or the index map.
			foreach (Book book in books)
			{
				if (book == null || string.IsNullOrEmpty(book.BookID))
				{
					continue;
				}

				// A repeated id replaces the earlier entry at its first slot: the later page's
				// copy wins, and the order stays as first seen.
				if (indexByBookId.TryGetValue(book.BookID, out int existing))
				{
					collected[existing] = book;
					continue;
				}

				// The index map and list must grow together; the stored value is the slot the book
				// is about to take.
				indexByBookId[book.BookID] = collected.Count;
				collected.Add(book);
			}
		}
	}
}
