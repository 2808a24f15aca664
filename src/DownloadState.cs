/// <summary>
/// The state of one row of the download queue page: waiting, downloading, done or failed.
/// </summary>
internal enum DownloadState
{
    Queued,
    Started,
    Completed,
    Failed,
}
