/*
 * Runs a queue of file downloads one part at a time, then finalizes the job and reports the
 * outcome through a single status event. SetEnabled loads the queue through FetchQueueAsync. Try
 * takes the next item, and sendDownloadRequest downloads it to a temporary part file, validates
 * it, moves it to its final name and calls Try again. When the queue and the active set are both
 * empty, Try runs the subclass's FinalizeAsync. Pause cancels active parts and parks them for
 * resuming, BeginUpdate restarts the chain, and Cancel or EndUpdate stops it; all of these share
 * the status, queues and flags below.
 */
using App.Views;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

internal abstract partial class DownloadJob : IEventSource
{
    /// <summary>
    /// Retries allowed in a row; the counter is shared by all items and reset by each success.
    /// </summary>
    private static readonly int RETRY_DOWNLOAD_COUNT = 3;
    private static readonly int MAX_DOWNLOAD = 5;
    /// <summary>
    /// Try starts a new part only while fewer than this many are active, so with 1 the items
    /// download one after another.
    /// </summary>
    private static readonly int MAX_PART_DOWNLOAD = 1;

    public DownloadJob(string id)
    {
        Id = id;
        DownloadStatus = ReadingState.STARTING;
    }

    public float Progress { get; private set; }

    public ReadingState DownloadStatus { get; private set; }

    public bool Resume { get; private set; }

    public string Id { get; private set; }

    public bool IsFinalizing { get; private set; }

    private event EventHandler<ValueChangedEventArgs> DownloadStatusChanged;

    /// <summary>
    /// Holds the items given to SetPendingItems and returned by GetPendingItems; the download chain
    /// itself works from mPendingQueue.
    /// </summary>
    private LinkedList<ClientSettings> mDownloadList = new();

    /// <summary>
    /// Items still to start; Try takes from the front, and retried or resumed items are pushed back
    /// to the front.
    /// </summary>
    private LinkedList<ClientSettings> mPendingQueue = new();

    /// <summary>
    /// Active parts keyed by the item's first text, which sendDownloadRequest uses to skip an item
    /// already running.
    /// </summary>
    private Dictionary<string, ResumableDownload> mDownloadingParts = [];

    /// <summary>
    /// Parts interrupted by a pause, kept so the next request for the same item resumes the
    /// existing ResumableDownload instead of creating one.
    /// </summary>
    private Dictionary<ClientSettings, ResumableDownload> mFailedParts = [];

    /// <summary>
    /// Parts cancelled by Pause; finding a part here tells sendDownloadRequest that its end was a
    /// pause rather than an error.
    /// </summary>
    private HashSet<ResumableDownload> mPausedParts = [];

    private CancellationTokenSource mCancelSrc;

    /// <summary>
    /// Finished item count; with mDownloadCount it is the base of overall progress, set by
    /// SetCounts and reset by EndUpdate.
    /// </summary>
    private int mDownloadIndex = 0;

    private int mDownloadCount = 0;

    private double mDownloadedBytes = 0;

    private double mProgressBytes = 0;

    private double mTotalBytes = 0;

    private int mRetryCount = 0;

    private bool mIsCancelled = false;

    /// <summary>
    /// Set by RaiseStateChanged on any terminal event; it stops a late LoadQueueAsync and
    /// suppresses a second error report.
    /// </summary>
    private bool mIsFiledDownloaded = false;

    /// <summary>
    /// When true, sendDownloadRequest prefers the second text as URL; each retry flips it, so
    /// attempts alternate between the two addresses.
    /// </summary>
    private bool mIs403 = false;

    /// <summary>
    /// True while FetchQueueAsync is pending; it lets Pause act before the job runs and keeps
    /// BeginUpdate from calling Try early.
    /// </summary>
    private bool mIsLoading = false;

    /// <summary>
    /// Called once the queue and the active set are empty; true reports Finished, while false or an
    /// exception reports ErrorOcurred.
    /// </summary>
    protected abstract Task<bool> FinalizeAsync();

    protected void SetProgress(float progress)
    {
        Progress = progress;
    }

    public void AddProgressHandler(EventHandler<ValueChangedEventArgs> handler)
    {
        DownloadStatusChanged += handler;
    }

    public void RemoveProgressHandler(EventHandler<ValueChangedEventArgs> handler)
    {
        DownloadStatusChanged -= handler;
    }

    public double GetCompletedBytes()
    {
        return mDownloadedBytes;
    }

    protected void SetCompletedBytes(double value)
    {
        mDownloadedBytes = value;
    }

    public double GetProgressBytes()
    {
        return mProgressBytes;
    }

    protected void SetProgressBytes(double value)
    {
        mProgressBytes = value;
    }

    public double GetTotalBytes()
    {
        return mTotalBytes;
    }

    protected void SetTotalBytes(double value)
    {
        mTotalBytes = value;
    }

    protected void SetCounts(int completed, int total)
    {
        // A zero total is raised to 1 so the division is never by zero; SetCounts(1, 4) gives 0.25
        // and SetCounts(0, 0) gives 0.
        if (total == 0)
        {
            total = 1;
        }
        mDownloadIndex = completed;
        mDownloadCount = total;
        SetProgress((float)mDownloadIndex / mDownloadCount);
    }

    public void SetEnabled(bool isUpdate = false)
    {
        // The load is not awaited; the chain continues from LoadQueueAsync.
        LoadQueueAsync(isUpdate);
    }

    public void Refresh()
    {
        // Sets FAILED without raising an event; from FAILED, Pause, Cancel and BeginUpdate all
        // leave the job unchanged.
        DownloadStatus = ReadingState.FAILED;
    }

    public void Pause()
    {
        // While FinalizeAsync runs, the job cannot be paused.
        if (DownloadStatus == ReadingState.RUNNING && !IsFinalizing)
        {
            DownloadStatus = ReadingState.PAUSED;
            foreach (var downloadPart in mDownloadingParts.Values.ToList())
            {
                // Parking the part before cancelling it lets the ending sendDownloadRequest see a
                // pause instead of an error and keep the part for resuming.
                mPausedParts.Add(downloadPart);
                downloadPart.Cancel();
            }
            RaiseStateChanged(JobEventKind.Updated);
        }
        else if (DownloadStatus == ReadingState.STARTING && mIsLoading)
        {
            // Pausing during the queue fetch makes LoadQueueAsync store the queue but not start
            // it.
            DownloadStatus = ReadingState.PAUSED;
            RaiseStateChanged(JobEventKind.Updated);
        }
    }

    public void Cancel()
    {
        if (DownloadStatus == ReadingState.STARTING || DownloadStatus == ReadingState.RUNNING || DownloadStatus == ReadingState.PAUSED || DownloadStatus == ReadingState.RECOVERING)
        {
            DownloadStatus = ReadingState.CANCELED;
            // In-flight sendDownloadRequest calls check this flag after their awaits and stop.
            mIsCancelled = true;

            foreach (var item in mDownloadingParts.Values.ToList())
            {
                item.Cancel();
            }

            mPendingQueue.Clear();
            mDownloadingParts.Clear();
            mFailedParts.Clear();
            // Canceled also sets mIsFiledDownloaded, so a pending LoadQueueAsync will not restart
            // the chain.
            RaiseStateChanged(JobEventKind.Canceled);
        }
    }

    /// <summary>
    /// Cancels active parts and returns the job to STARTING with empty queues and zeroed counters
    /// and flags, so SetEnabled can run it again; mIs403 and the byte totals are kept.
    /// </summary>
    public void EndUpdate()
    {
        foreach (var item in mDownloadingParts.Values.ToList())
        {
            item.Cancel();
        }

        DownloadStatus = ReadingState.STARTING;
        mPendingQueue.Clear();
        mDownloadList.Clear();
        mDownloadingParts.Clear();
        mFailedParts.Clear();
        mPausedParts.Clear();
        SetProgress(0);
        mDownloadCount = 0;
        mDownloadIndex = 0;
        mRetryCount = 0;
        mIsFiledDownloaded = false;
        mIsCancelled = false;
    }

    public void BeginUpdate()
    {
        // Only a paused job resumes.
        if (DownloadStatus != ReadingState.PAUSED)
        {
            return;
        }
        DownloadStatus = ReadingState.RUNNING;
        RaiseStateChanged(JobEventKind.ProgressChanged);

        // While loading or while a cancelled part has not yet ended, LoadQueueAsync or
        // AppendDownload will call Try themselves once they see RUNNING.
        if (mIsLoading || mDownloadingParts.Count > 0)
        {
            return;
        }

        Try();
    }

    /// <summary>
    /// Starts the pending item whose fourth text equals fileName at once, outside the
    /// MAX_PART_DOWNLOAD limit; returning right after Remove stops the loop over the changed list.
    /// </summary>
    public void SetStatus(string fileName)
    {
        if (DownloadStatus != ReadingState.RUNNING)
        {
            return;
        }

        foreach (var target in mPendingQueue)
        {
            if (target.GetFourthText().Equals(fileName))
            {
                mPendingQueue.Remove(target);
                sendDownloadRequest(target);
                return;
            }
        }
    }

    protected ICollection<ClientSettings> GetPendingItems()
    {
        // Returns the stored list itself, not a copy and not the working queue.
        return mDownloadList;
    }

    protected void SetPendingItems(ICollection<ClientSettings> value)
    {
        // Copies the items, so later changes to value do not reach the job.
        mDownloadList = new LinkedList<ClientSettings>(value);
    }

    protected async void LoadQueueAsync(bool isUpdate)
    {
        mIsLoading = true;
        var pendingQueue = await FetchQueueAsync(isUpdate);
        mIsLoading = false;
        // A terminal event or Cancel during the fetch wins, and the fetched items are dropped.
        if (mIsFiledDownloaded || mIsCancelled)
        {
            return;
        }

        mPendingQueue = new LinkedList<ClientSettings>(pendingQueue);
        if (DownloadStatus == ReadingState.PAUSED)
        {
            return;
        }

        DownloadStatus = ReadingState.RUNNING;
        Try();
    }

    /// <summary>
    /// Starts at most one part per call; each part that ends calls Try again, which is what walks
    /// the queue.
    /// </summary>
    private async void Try()
    {
        if (DownloadStatus == ReadingState.PAUSED)
        {
            return;
        }

        if (mPendingQueue.Count > 0)
        {
            if (mDownloadingParts.Count >= MAX_PART_DOWNLOAD)
            {
                return;
            }

            var download = mPendingQueue.First.Value;
            mPendingQueue.RemoveFirst();
            sendDownloadRequest(download);
            return;
        }

        // Parts still running: the last one to end calls Try and reaches finalizing.
        if (mDownloadingParts.Count != 0)
        {
            return;
        }

        IsFinalizing = true;
        bool isFinished;
        try
        {
            try
            {
                isFinished = await FinalizeAsync();
            }
            catch (Exception)
            {
                isFinished = false;
            }
        }
        finally
        {
            // IsFinalizing is cleared even when FinalizeAsync throws; the exception itself counts
            // as a failed result.
            IsFinalizing = false;
        }

        RaiseStateChanged(isFinished ? JobEventKind.Finished : JobEventKind.ErrorOcurred);
    }

    private void postProgressMessage(float progress)
    {
        // Finished count plus the current part's fraction over the total, e.g. index 2, fraction
        // 0.5 and count 5 give 0.5; only growth above 0.01 is published, so smaller steps and
        // decreases are not reported.
        float newProgress = ((mDownloadIndex + progress) / mDownloadCount);
        if (newProgress - Progress > 0.01f)
        {
            SetProgress(newProgress);
            RaiseStateChanged(JobEventKind.ProgressChanged);
        }
    }

    private void postDownloadPartProgressMessage(ResumableDownload downloadPart)
    {
        // An unknown or zero length gives no usable fraction; otherwise the fraction is capped at
        // 1, e.g. 300 of 1200 bytes gives 0.25.
        if (downloadPart.GetKnownLength() <= 0)
        {
            return;
        }

        // Stores this part's bytes, not a running total.
        SetCompletedBytes(downloadPart.GetProgress());
        postProgressMessage(Math.Min(1f, (float)downloadPart.GetProgress() / downloadPart.GetKnownLength()));
    }

    private async void sendDownloadRequest(ClientSettings download)
    {
        try
        {
            ItemPaths paths = new ItemPaths();
            ResumableDownload downloadPart;

            // One request per item key; a second call for an active item does nothing.
            if (mDownloadingParts.ContainsKey(download.GetFirstText()))
            {
                return;
            }

            // The part is written under the fourth text plus the temporary suffix in the folder
            // named by the third text, and renamed to the plain name once complete.
            string partFileName = download.GetFourthText() + ResumableDownload.UNCONFIRM_FILE_NAME;
            paths.DownloadPath = System.IO.Path.Combine(download.GetThirdText(), partFileName);
            paths.FinalPath = System.IO.Path.Combine(download.GetThirdText(), download.GetFourthText());

            // A part parked by a pause resumes here and skips URL selection and folder creation.
            if (mFailedParts.TryGetValue(download, out downloadPart))
            {
                mFailedParts.Remove(download);
            }
            else
            {
                string requestUrl;
                // mIs403 picks which text is tried first and an empty preferred text falls back to
                // the other; after one failure mIs403 is true and the second text is requested.
                if (mIs403)
                {
                    if (download.GetSecondText() != null && download.GetSecondText().Length > 0)
                    {
                        requestUrl = download.GetSecondText();
                    }
                    else
                    {
                        requestUrl = download.GetFirstText();
                    }
                }
                else
                {
                    if (download.GetFirstText() != null && download.GetFirstText().Length > 0)
                    {
                        requestUrl = download.GetFirstText();
                    }
                    else
                    {
                        requestUrl = download.GetSecondText();
                    }
                }

                Uri requestUri;
                try
                {
                    requestUri = new Uri(requestUrl, UriKind.Absolute);
                }
                catch (UriFormatException)
                {
                    // A malformed URL ends the job at once with ErrorOcurred, without retries.
                    RaiseStateChanged(JobEventKind.ErrorOcurred);
                    return;
                }

                downloadPart = new ResumableDownload(requestUri.AbsoluteUri, paths.DownloadPath, 1024);
                downloadPart.AddProgressHandler(postDownloadPartProgressMessage);
                // Registered before the awaited folder creation so a Pause in that gap finds and
                // parks it.
                mDownloadingParts[download.GetFirstText()] = downloadPart;

                // Folder creation is retried until it succeeds or the job is cancelled.
                await FileUtils.RetryAsync(paths.PrepareDownload, $"FileCheck:{paths.DownloadPath}", () => mIsCancelled);

                if (mIsCancelled)
                {
                    return;
                }

                // Paused during folder creation: park the part without starting it.
                if (mPausedParts.Remove(downloadPart))
                {
                    AppendDownload(download, downloadPart);
                    return;
                }
            }

            mCancelSrc = new CancellationTokenSource();
            // Re-registers the part, which AppendDownload removed when it was parked.
            mDownloadingParts[download.GetFirstText()] = downloadPart;

            try
            {
                await downloadPart.DownloadAsync();

                // A pause cancels DownloadAsync; an incomplete part found in mPausedParts is
                // parked rather than treated as an error.
                if (mPausedParts.Remove(downloadPart) && !downloadPart.IsComplete())
                {
                    AppendDownload(download, downloadPart);
                    return;
                }

                // Any other incomplete result goes to the retry path in the catch below.
                if (!downloadPart.IsComplete())
                {
                    throw new System.IO.IOException($"{downloadPart.GetProgress()} != {download.GetFourthText()}");
                }

                // A non-null message from the subclass fails validation and is retried like a
                // download error.
                string result = await ValidateDownloadAsync(download, paths.DownloadPath);
                if (result != null)
                {
                    throw new System.IO.InvalidDataException($"{download.GetFourthText()} {(mIs403 ? "Url" : "DownloadLink")} validation failed.\n{result}");
                }

                await FileUtils.RetryAsync(paths.CompleteDownload, $"isdownloadPartExist:{paths.DownloadPath}", () => mIsCancelled);

                // Cancelled during the move: the final file is deleted so no finished item stays
                // behind.
                if (mIsCancelled)
                {
                    await CleanupPathAsync(paths.FinalPath);
                    return;
                }

                // When flagged, the resource named by the fifth text is copied next to the final
                // file.
                if (download.GetFlag())
                {
                    var copyContext = new ItemCopyContext();
                    copyContext.Paths = paths;
                    copyContext.SourcePath = PageRenderer.ResolvePath(ServiceRegistry.GetAccountProvider().GetResourcePath(download.GetFifthText()));
                    await FileUtils.RetryAsync(copyContext.CopyResource, $"CreateDirectory:{copyContext.Paths.FinalPath}", null);
                }

                // On success the item leaves the active set, the finished count grows and the
                // shared retry counter restarts.
                mDownloadingParts.Remove(download.GetFirstText());
                mDownloadIndex++;
                mRetryCount = 0;
                postProgressMessage(0f);
            }
            catch (Exception)
            {
                mDownloadingParts.Remove(download.GetFirstText());
                if (mPausedParts.Remove(downloadPart))
                {
                    AppendDownload(download, downloadPart);
                    return;
                }

                // Failures with counts 0, 1 and 2 requeue the item at the front with the URL
                // preference flipped; the next failure gives up.
                if (mRetryCount < RETRY_DOWNLOAD_COUNT)
                {
                    mRetryCount++;
                    mIs403 = !mIs403;
                    mPendingQueue.AddFirst(download);
                }
                else
                {
                    try
                    {
                        // The part file is removed and a failure to delete is ignored.
                        System.IO.File.Delete(paths.DownloadPath);
                    }
                    catch { }

                    mDownloadingParts.Remove(download.GetFirstText());
                    // Giving up reports Canceled if the job was already cancelled, otherwise
                    // ErrorOcurred, and sets mIsCancelled so the chain stops.
                    if (mIsCancelled)
                    {
                        RaiseStateChanged(JobEventKind.Canceled);
                    }
                    else
                    {
                        RaiseStateChanged(JobEventKind.ErrorOcurred);
                        mIsCancelled = true;
                    }
                }
            }

            // Unless stopped, the part's bytes are added to the running total and Try starts the
            // next item, including a requeued one.
            if (!mIsCancelled)
            {
                SetProgressBytes(GetProgressBytes() + downloadPart.GetProgress());
                Try();
            }
        }
        catch (Exception)
        {
            // An error outside the download steps ends the job once; a job already finished or
            // cancelled stays silent.
            mDownloadingParts.Remove(download.GetFirstText());
            if (!mIsCancelled && !mIsFiledDownloaded)
            {
                mIsCancelled = true;
                RaiseStateChanged(JobEventKind.ErrorOcurred);
            }
        }
    }

    /// <summary>
    /// Null means valid; subclasses return a message to reject the file.
    /// </summary>
    protected virtual Task<string> ValidateDownloadAsync(ClientSettings download, string downloadPartPath)
    {
        return Task.FromResult<string>(null);
    }

    protected bool IsJobCanceled()
    {
        return mIsCancelled;
    }

    /// <summary>
    /// Deletes the file with retries and ignores a final failure.
    /// </summary>
    protected static async Task CleanupPathAsync(string path)
    {
        var context = new ResourceContext();
        context.ResourceName = path;
        try
        {
            await FileUtils.RetryAsync(context.Cleanup, "DeleteFile:" + context.ResourceName, null);
        }
        catch { }
    }

    /// <summary>
    /// Parks an interrupted part and puts its item at the front so it resumes next; a cancelled job
    /// drops it, and Try runs only if the job is RUNNING again.
    /// </summary>
    private void AppendDownload(ClientSettings download, ResumableDownload downloadPart)
    {
        mDownloadingParts.Remove(download.GetFirstText());
        if (DownloadStatus == ReadingState.CANCELED)
        {
            return;
        }

        mFailedParts[download] = downloadPart;
        mPendingQueue.AddFirst(download);
        if (DownloadStatus == ReadingState.RUNNING)
        {
            Try();
        }
    }

    protected void RaiseStateChanged(JobEventKind status)
    {
        // Terminal kinds mark the job finished before handlers run.
        if (status == JobEventKind.Finished || status == JobEventKind.ErrorOcurred || status == JobEventKind.Canceled)
        {
            mIsFiledDownloaded = true;
        }
        DownloadStatusChanged?.Invoke(this, new(status));
    }

    /// <summary>
    /// The default queue is empty, so the job goes straight to FinalizeAsync.
    /// </summary>
    protected virtual async Task<LinkedList<ClientSettings>> FetchQueueAsync(bool isUpdate)
    {
        return new LinkedList<ClientSettings>();
    }

    private sealed partial class ItemCopyContext
    {
        public string SourcePath;
        public ItemPaths Paths;

        /// <summary>Copies the resource file into the folder of the downloaded file.</summary>
        public void CopyResource()
        {
            // Overwrites a file of the same name in that folder.
            System.IO.File.Copy(SourcePath, System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Paths.FinalPath), System.IO.Path.GetFileName(SourcePath)), true);
        }
    }

    private sealed partial class ResourceContext
    {
        public string ResourceName;

        public void Cleanup()
        {
            System.IO.File.Delete(ResourceName);
        }
    }

    private sealed partial class ItemPaths
    {
        public string DownloadPath;
        public string FinalPath;

        /// <summary>Makes the folder the part file is written to.</summary>
        public void PrepareDownload()
        {
            System.IO.Directory.CreateDirectory(System.IO.Path.GetDirectoryName(DownloadPath));
        }

        /// <summary>Gives the finished part file its final name.</summary>
        public void CompleteDownload()
        {
            // Overwrites an existing file at the final path.
            System.IO.File.Move(DownloadPath, FinalPath, true);
        }
    }
}
