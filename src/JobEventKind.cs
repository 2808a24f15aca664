/// <summary>
/// What a download job reports to its listeners (DownloadJob.RaiseStateChanged): Updated when it
/// pauses, ProgressChanged for progress and resume, then one of Canceled, Finished, ErrorOcurred.
/// </summary>
internal enum JobEventKind
{
    Updated,
    ProgressChanged,
    Canceled,
    Finished,
    ErrorOcurred,
}
