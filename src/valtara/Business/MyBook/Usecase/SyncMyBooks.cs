using System.Collections.Generic;
using valtara.Business.MyBook.Model;

namespace valtara.Business.MyBook.Usecase
{
	internal class SyncMyBooks
	{
		private const int MAX_SYNC_PAGES = 100;

		private readonly IMyBookService api = ServiceLocator.GetConfigApi();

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
