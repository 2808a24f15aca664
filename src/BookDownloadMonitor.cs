using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using App.Views;
using valtara;
using valtara.Business.MyBook.Model;

/// <summary>
/// Background worker that determines for every shelf item whether its book is
/// downloaded, running on its own thread and caching the results in the view model.
/// </summary>
internal sealed class BookDownloadMonitor
{
    BackgroundWorker altzero;                        // Background worker instance
    ObservableCollection<BookShelfItem> items;       // Target collection
    BookShelfViewModel viewModel;                    // View model holding the download cache

    public BookDownloadMonitor(ObservableCollection<BookShelfItem> shelfItems, BookShelfViewModel shelfViewModel)
    {
        items = shelfItems;
        viewModel = shelfViewModel;
    }

    /// <summary>
    /// Spawn worker thread.
    /// </summary>
    public void StartDownload()
    {
        // Cancels and disposes the previous worker first; its loop stops only at its next
        // CancellationPending check, so the two may briefly overlap.
        if (altzero != null)
        {
            StopDownload();
        }
        
        // create a new background worker.
        altzero = new BackgroundWorker();

        //  hook up the event handlers
        altzero.DoWork += OnDoWork;
        altzero.ProgressChanged += OnProgressChanged;

        // tell the BGW that it can even report progress and that it supports cancellation 
        altzero.WorkerReportsProgress = true;
        altzero.WorkerSupportsCancellation = true;

        // kick off the thread
        altzero.RunWorkerAsync();
    }
    
    /// <summary>
    /// Cancel Event
    /// </summary>
    public void StopDownload()
    {
        // Throws NullReferenceException if called before StartDownload.
        altzero.CancelAsync();
        altzero.Dispose();
    }
    
    /// <summary>
    /// Iterates over the collection and sets IsBookDownloadFinish for each item,
    /// using cached results where available. Stops when cancellation is requested
    /// and sleeps 2 ms between iterations.
    /// </summary>
    private void OnDoWork(object sender, DoWorkEventArgs e)
    {
        BackgroundWorker worker = sender as BackgroundWorker;

        foreach (var item in items)
        {
            if (worker.CancellationPending)
            {
                e.Cancel = true;
                return;
            }
            
            // series are always treated as finished.
            if (item.IsSeries)
            {
                item.IsBookDownloadFinish = true;
            }
            else
            {
                // FirstOrDefault returns null for an item with no books, and reading BookID then
                // throws inside the worker thread.
                if (viewModel.BookSelectionMap.TryGetValue(item.Books.FirstOrDefault().BookID, out var IsDownloaded))
                {
                    item.IsBookDownloadFinish = IsDownloaded;
                }
                else
                {
                    item.IsBookDownloadFinish = ReadingProgress.IsBookDownloaded(item.Books.FirstOrDefault());
                    // The map is written from the worker thread with no lock; a BookID another
                    // worker has just added is overwritten, not added twice.
                    viewModel.BookSelectionMap[item.Books.FirstOrDefault().BookID] = item.IsBookDownloadFinish;
                }
            }
            
            // Runs once per item, so 1000 items take at least 2 seconds even when every result is
            // cached.
            Thread.Sleep(2);
        }
    }

    private void OnProgressChanged(object sender, ProgressChangedEventArgs e)
    {
    }
}
