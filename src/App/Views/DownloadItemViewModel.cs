using System;
using valtara.Business;
using valtara.Business.MyBook.Model;

namespace App.Views;

/// <summary>
/// Download queue item view model.
/// </summary>
internal sealed class DownloadItemViewModel : NotifyingModel {
    private readonly string bookId;
    private readonly string bookName;
    private readonly string thumbPath;
    private readonly string fileTypeText;
    private readonly string fileSizeText;
    private readonly bool isEpub;
    private IEventSource task;
    private readonly string errorMessage = StringExtensions.Translate("SSA5BC7kAQsvJgt2XA==");
    private DownloadState state = DownloadState.Queued;
    private int progress;

    /// <summary>
    /// Create download queue item view model.
    /// </summary>
    /// <param name="book">Book model.</param>
    /// <param name="isEpub">Whether to download ePUB or PDF.</param>
    public DownloadItemViewModel(Book book, bool isEpub) {
        bookId = book.BookID;
        bookName = book.BookName;
        thumbPath = book.ThumbPath;
        this.isEpub = isEpub;
        fileTypeText = isEpub ? "ePUB" : "ePDF";
        // The alternate file's size is used only when an alternate is available and its type
        // matches the requested format ("epub" or "doc", the file types as the books carry them).
        // Otherwise the main book or sample size is used.
        int fileSize = book.AlterIsAvailable && book.AlterFileType != null && book.AlterFileType.Equals(isEpub ? "epub" : "doc")
            ? (book.IsSample ? book.AlterSampleFileSize : book.AlterBookFileSize)
            : (book.IsSample ? book.SampleFileSize : book.BookFileSize);
        // Sizes are stored in bytes and shown in MiB with one decimal, e.g. 5242880 bytes gives
        // "5.0 MB". A size of zero or less gives an empty string instead of "0.0 MB".
        fileSizeText = fileSize > 0 ? string.Format("{0:F1} MB", fileSize / 1048576.0) : string.Empty;
    }

    /// <summary>
    /// Book id.
    /// </summary>
    public string BookId {
        get { return bookId; }
    }

    /// <summary>
    /// Book name.
    /// </summary>
    public string BookName {
        get { return bookName; }
    }

    /// <summary>
    /// Thumbnail path.
    /// </summary>
    public string ThumbPath {
        get { return thumbPath; }
    }

    /// <summary>
    /// File type display text.
    /// </summary>
    public string FileTypeText {
        get { return fileTypeText; }
    }

    /// <summary>
    /// File size display text.
    /// </summary>
    public string FileSizeText {
        get { return fileSizeText; }
    }

    /// <summary>
    /// Error message.
    /// </summary>
    public string ErrorMessage {
        get { return errorMessage; }
    }

    internal IEventSource GetTask() {
        return task;
    }

    private void SetTask(IEventSource download) {
        task = download;
    }

    /// <summary>
    /// Whether this item downloads ePUB.
    /// </summary>
    public bool IsEpub {
        get { return isEpub; }
    }

    /// <summary>
    /// Current state.
    /// </summary>
    public DownloadState State {
        get { return state; }
        // Every property derived from the state has to be notified here, or bindings to it go
        // stale.
        private set {
            state = value;
            RaisePropertyChanged("State");
            RaisePropertyChanged("IsStarted");
            RaisePropertyChanged("IsQueued");
            RaisePropertyChanged("IsCompleted");
            RaisePropertyChanged("IsFailed");
            RaisePropertyChanged("IsActive");
            RaisePropertyChanged("ShowProgressText");
            RaisePropertyChanged("StatusText");
        }
    }

    /// <summary>
    /// Whether it is started.
    /// </summary>
    public bool IsStarted {
        get { return state == DownloadState.Started; }
    }

    /// <summary>
    /// Whether it is queued.
    /// </summary>
    public bool IsQueued {
        get { return state == DownloadState.Queued; }
    }

    /// <summary>
    /// Whether it is completed.
    /// </summary>
    public bool IsCompleted {
        get { return state == DownloadState.Completed; }
    }

    /// <summary>
    /// Whether it failed.
    /// </summary>
    public bool IsFailed {
        get { return state == DownloadState.Failed; }
    }

    /// <summary>
    /// Whether it is active.
    /// </summary>
    public bool IsActive {
        // Queued counts as active, so progress text is shown before the download starts.
        get { return IsStarted || IsQueued; }
    }

    /// <summary>
    /// Whether to show progress text.
    /// </summary>
    public bool ShowProgressText {
        get { return IsActive; }
    }

    /// <summary>
    /// Status text.
    /// </summary>
    public string StatusText {
        get {
            switch(state) {
                case DownloadState.Started:
                    return StringExtensions.Translate("SSQEUS5EAQsvJgt2XA==");
                case DownloadState.Completed:
                    return StringExtensions.Translate("SSQEUSFxAQsvJgt2XA==");
                case DownloadState.Failed:
                    return StringExtensions.Translate("SSQEUSFLAQsvJgt2XA==");
                default:
                    return StringExtensions.Translate("SSA5BCVWAQsvJgt2XA==");
            }
        }
    }

    /// <summary>
    /// Current progress.
    /// </summary>
    public int Progress {
        get { return progress; }
        set {
            // The early return skips notifications when the value is unchanged, which happens on
            // repeated progress callbacks.
            if(progress == value) {
                return;
            }

            progress = value;
            RaisePropertyChanged("Progress");
            RaisePropertyChanged("ProgressPercentage");
            RaisePropertyChanged("ProgressText");
        }
    }

    /// <summary>
    /// Progress as a percentage value.
    /// </summary>
    public double ProgressPercentage {
        get { return progress; }
    }

    /// <summary>
    /// Progress text.
    /// </summary>
    public string ProgressText {
        get { return string.Format("{0}%", progress); }
    }

    internal void UpdateTask(IEventSource download, DownloadState newState) {
        SetTask(download);
        // A Failed update leaves the last progress value as it was. A null download also leaves
        // progress unchanged unless the state is Completed.
        if(newState == DownloadState.Completed) {
            Progress = 100;
        }
        else if(download != null && newState != DownloadState.Failed) {
            // The download's fraction (0..1) is scaled to a whole percent and truncated, e.g.
            // 0.457 gives 45.
            int percent = (int)(download.Progress * 100f);
            // A running task is capped at 99 so that 100% appears only once the state is
            // Completed.
            Progress = percent >= 100 ? 99 : percent;
        }

        // State is assigned only when it changes, because every assignment raises eight property
        // notifications.
        if(state != newState) {
            State = newState;
        }
    }
}
