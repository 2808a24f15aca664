/*
 * Preloads cover images for the books of the selected shelf categories on a background task and
 * asks each category's view to load a cover when one of its first books is ready. Start cancels
 * any earlier run, records the start time and launches PreloadBookCoversAsync. That method copies
 * the category list on the UI dispatcher thread and then makes two passes over the copy. Each pass
 * fills one shared queue that up to six concurrent workers drain. Cancellation and any other
 * exception end the run silently.
 */
using App.Views;
using valtara.Business.MyBook.Model;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

sealed class BookSyncWorker
{
    readonly BookPathResolver _pathResolver = ServiceRegistry.GetSessionCache();
    readonly IAsyncOperations _operations = ServiceRegistry.GetHostProvider();

    readonly BookShelfViewModel _catalogue;
    CancellationTokenSource _cts;
    /// <summary>
    /// Set by Start; a cover already on disk counts as recent if it was written no earlier than
    /// this time minus FreshCoverWindow.
    /// </summary>
    DateTime _staleAfterUtc;

    /// <summary>
    /// Assigned by book position: the book at index i in each category gets the entry at index i,
    /// so only the first three books carry a content type that triggers a view refresh.
    /// </summary>
    static readonly string[] PrefetchCoverContentTypes =
    {
        CallerCheck.anw(1061100180),
        CallerCheck.anw(1061100175),
        CallerCheck.anw(1061100217)
    };
    static readonly TimeSpan FreshCoverWindow = TimeSpan.FromSeconds(2);
    
    public BookSyncWorker(BookShelfViewModel _catalogue)
    {
        this._catalogue = _catalogue;
    }

    public void Stop()
    {
        var oldCts = _cts;
        _cts = null;

        if (oldCts is not null)
        {
            // Exceptions thrown by Cancel are ignored, so Stop never throws.
            try { oldCts.Cancel(); } catch { }
        }
    }
    #region BOOK COVERS

    public void Start()
    {
        Stop();

        // Example: if Start runs at 12:00:10 UTC, covers written at or after 12:00:08 UTC are
        // treated as fresh.
        _staleAfterUtc = DateTime.UtcNow;
        var cts = new CancellationTokenSource();
        _cts = cts;
        var token = cts.Token;

        // The token is also passed to Task.Run, so a run cancelled before it is scheduled never
        // starts.
        _ = Task.Run(() => PreloadBookCoversAsync(token), token);
    }

    async Task PreloadBookCoversAsync(CancellationToken cancellationToken)
    {
        try
        {
            var standardCoverLibraries = SnapshotStandardCoverLibraries(cancellationToken);
            // The first pass finishes completely before the second begins, so the first three
            // covers of every category come before any of the rest.
            await PrefetchAccBookCoversAsync(standardCoverLibraries, true, cancellationToken).ConfigureAwait(false);
            await PrefetchAccBookCoversAsync(standardCoverLibraries, false, cancellationToken).ConfigureAwait(false);
        }
        catch (OperationCanceledException)
        {
        }
        catch
        {
        }
    }

    List<BookBatch> SnapshotStandardCoverLibraries(CancellationToken cancellationToken)
    {
        var standardCoverLibraries = new List<BookBatch>();
        void Capture()
        {
            foreach (var library in _catalogue.SelectedBookCategories ?? Enumerable.Empty<BookShelfItem>())
            {
                cancellationToken.ThrowIfCancellationRequested();
                // Child entries and entries without a book list are skipped.
                if (library.Child || library.Books is null)
                {
                    continue;
                }

                // Books are copied to an array, so later changes to the category do not affect
                // this run.
                standardCoverLibraries.Add(new BookBatch(library, library.Books.ToArray()));
            }
        }
        
        // Capture reads view-model state, so it runs on the dispatcher thread; Invoke blocks until
        // it finishes, and it runs inline when there is no application or the caller is already on
        // that thread.
        var dispatcher = System.Windows.Application.Current?.Dispatcher;
        if (dispatcher is null || dispatcher.CheckAccess())
        {
            Capture();
        }
        else
        {
            dispatcher.Invoke(Capture);
        }
        
        return standardCoverLibraries;
    }

    async Task PrefetchAccBookCoversAsync(
        List<BookBatch> standardCoverLibraries,
        bool acc,
        CancellationToken cancellationToken)
    {
        var downloads = new ConcurrentQueue<QueueItem>();
        foreach (var item in standardCoverLibraries)
        {
            for (int i = 0; i < item.Books.Length; i++)
            {
                // Example: with five books, the true pass queues indices 0–2 with content types
                // and the false pass queues indices 3 and 4 with null.
                if (acc != (i < PrefetchCoverContentTypes.Length)) continue;
                var content_type = i < PrefetchCoverContentTypes.Length
                    ? PrefetchCoverContentTypes[i]
                    : null;

                downloads.Enqueue(new QueueItem(item.GetNotifier(), item.Books[i], content_type));
            }
        }

        if (downloads.IsEmpty)
            return;

        // Example: 4 queued items start 4 workers, and 20 items start 6.
        var workerCount = Math.Min(6, downloads.Count);
        var tasks = new Task[workerCount];
        for (int i = 0; i < workerCount; i++)
        {
            tasks[i] = DownloadQueuedCoversAsync(downloads, cancellationToken);
        }

        await Task.WhenAll(tasks).ConfigureAwait(false);
    }

    async Task DownloadQueuedCoversAsync(ConcurrentQueue<QueueItem> queue, CancellationToken cancellationToken)
    {
        // A worker stops on cancellation, when _operations reports unavailable, or when the queue
        // is empty; items still queued are not downloaded.
        while (!cancellationToken.IsCancellationRequested && _operations.IsAvailable()
               && queue.TryDequeue(out var item))
        {
            if (_pathResolver.CoverExists(item.Path))
            {
                // An existing cover triggers a refresh only if it was written recently.
                if (item.ContentType is not null && IsRecentlyWritten(item.Path))
                {
                    ViewLoadCover(item.Library, item.ContentType);
                }

                continue;
            }

            // A failed download is not retried.
            var result = await _pathResolver.DownloadCoverAsync(item.Path).ConfigureAwait(false);
            if (result.IsSuccess && item.ContentType is not null)
            {
                ViewLoadCover(item.Library, item.ContentType);
            }
        }
    }

    bool IsRecentlyWritten(Book book)
    {
        try
        {
            // Any error reading the file time counts as not recent.
            return System.IO.File.GetLastWriteTimeUtc(_pathResolver.GetCoverPath(book)) >= _staleAfterUtc - FreshCoverWindow;
        }
        catch
        {
            return false;
        }
    }

    static void ViewLoadCover(BookShelfItem library, string content_type)
    {
        var dispatcher = System.Windows.Application.Current?.Dispatcher;
        if (dispatcher is null)
            return;

        // BeginInvoke queues the refresh without waiting, so the worker goes straight on to the
        // next download.
        dispatcher.BeginInvoke(
            System.Windows.Threading.DispatcherPriority.Normal,
            new Action(() => library.ViewLoadCover(content_type)));
    }
    #endregion

    sealed record BookBatch(BookShelfItem Library, Book[] Books)
    {
        public BookShelfItem GetNotifier() => Library;
    }

    sealed record QueueItem(BookShelfItem Library, Book Path, string ContentType);
}
