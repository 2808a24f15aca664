using System;
using System.IO;
using System.Net;
using System.Threading.Tasks;

public sealed class ResumableDownload
{
    /// <summary>
    /// Added to a file's name while it is still being downloaded.
    /// </summary>
    public const string UNCONFIRM_FILE_NAME = ".unconfirm";

    private volatile bool _isDownloading;
    private string _url;
    private string _destinationFilePath;
    private int _bufferSize;
    private Lazy<int> _contentLength;
    private volatile HttpWebRequest _httpWebRequest;
    
    private int _receivedBytes;
    private bool _isDownloadingCompleted;
    private Action<ResumableDownload> _downloading;

    private long _contentLengthIfServerAllows = -1;

    public ResumableDownload(string url, string destinationFilePath, int bufferSize)
    {
        _isDownloading = true;
        _url = url;
        _destinationFilePath = destinationFilePath;
        _bufferSize = bufferSize;
        _contentLength = new Lazy<int>(FetchContentLength);
        SetReceivedBytes(0);
    }

    /// <summary>
    /// Gets the total number of bytes already received including a previous session.
    /// </summary>
    public int GetProgress()
    {
        return _receivedBytes;
    }

    private void SetReceivedBytes(int value)
    {
        _receivedBytes = value;
    }

    /// <summary>
    /// Gets the total number of bytes of the file to download, i.e. the file size.
    /// </summary>
    public int GetLength()
    {
        return _contentLength.Value;
    }

    /// <summary>
    /// Gets a value indicating whether this <see cref="ResumableDownload"/>
    /// received the total number of bytes specified by the content length.
    /// </summary>
    public bool IsLengthReached()
    {
        return GetLength() == GetProgress();
    }

    /// <summary>
    /// Gets a value indicating whether a previous download has completed.
    /// This is true when the file on the <see cref="_destinationFilePath"/>
    /// exists and the download has not been cancelled.
    /// </summary>
    public bool IsComplete()
    {
        return _isDownloadingCompleted;
    }
    
    private void SetDownloadingCompleted(bool value)
    {
        _isDownloadingCompleted = value;
    }

    /// <summary>
    /// Gets the total file size reported by the server for the latest request,
    /// including the bytes received before that request, or -1 if it is unknown.
    /// </summary>
    public long GetKnownLength()
    {
        return _contentLengthIfServerAllows;
    }

    private void SetContentLengthFromServer(long value)
    {
        _contentLengthIfServerAllows = value;
    }

    /// <summary>
    /// Registers a subscriber to the download event which is fired when a certain number of 
    /// bytes has been downloaded from the server.
    /// </summary>
    /// <param name="downloading">The handler to invoke events on.</param>
    public void AddProgressHandler(Action<ResumableDownload> downloading)
    {
        Action<ResumableDownload> previousHandler;
        var currentHandler = _downloading;
        do
        {
            previousHandler = currentHandler;
            var newHandler = (Action<ResumableDownload>)Delegate.Combine(previousHandler, downloading);
            currentHandler = System.Threading.Interlocked.CompareExchange(ref _downloading, newHandler, previousHandler);
        } while (currentHandler != previousHandler);
    }

    public void RemoveProgressHandler(Action<ResumableDownload> downloading)
    {
        Action<ResumableDownload> previousHandler;
        var currentHandler = _downloading;
        do
        {
            previousHandler = currentHandler;
            var newHandler = (Action<ResumableDownload>)Delegate.Remove(previousHandler, downloading);
            currentHandler = System.Threading.Interlocked.CompareExchange(ref _downloading, newHandler, previousHandler);
        } while (currentHandler != previousHandler);
    }

    private long RequestContentLength() {
        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(_url);
        {
            request.Method = "HEAD";
            using (WebResponse response = request.GetResponse()) {
                return response.ContentLength;
            }
        }
    }

    private async Task StartDownloadingAsync(int startPos)
    {
        if (!_isDownloading)
            throw new InvalidOperationException();

        if (startPos > 0)
        {
            var fileInfo = new FileInfo(_destinationFilePath);
            if (!fileInfo.Exists || fileInfo.Length != startPos)
            {
                SetReceivedBytes(0);
                SetContentLengthFromServer(-1);
                startPos = 0;
            }
        }

        if (startPos > 0 && GetKnownLength() > 0 && startPos >= GetKnownLength())
        {
            SetDownloadingCompleted(true);
            return;
        }

        SetDownloadingCompleted(false);

        HttpWebRequest req = (HttpWebRequest)WebRequest.Create(_url);
        req.Method = "GET";
        req.AddRange(startPos);
        _httpWebRequest = req;

        using (WebResponse res = await req.GetResponseAsync()) {
            long contentLength = res.ContentLength;
            long sessionBytes = 0;
            bool complete = false;

            bool large = false;

            if (startPos > 0)
            {
                var httpRes = res as HttpWebResponse;
                large = httpRes == null || httpRes.StatusCode != HttpStatusCode.PartialContent;
            }

            if (large) {
                SetReceivedBytes(0);
            }

            SetContentLengthFromServer(contentLength < 0 ? -1 : GetProgress() + contentLength);

            using (var stream = res.GetResponseStream())
            {
                FileMode fileMode = ((large || startPos == 0) ? FileMode.Create : FileMode.Append);
                using (var fs = new FileStream(_destinationFilePath, fileMode, 
                    FileAccess.Write, FileShare.ReadWrite)) {
                    byte[] buffer;
                    int bread = 0;
                    while (_isDownloading) {
                        buffer = new byte[_bufferSize];
                        bread = await stream.ReadAsync(buffer, 0, buffer.Length);
                        if (bread == 0) {
                            complete = true;
                            break;
                        }
                        await fs.WriteAsync(buffer, 0, bread);
                        
                        SetReceivedBytes(GetProgress() + bread);
                        sessionBytes += bread;

                        _downloading?.Invoke(this);

                        buffer = null;
                    }
                    await fs.FlushAsync();
                }
            }
            SetDownloadingCompleted(complete && _isDownloading && 
                (contentLength < 0 || sessionBytes == contentLength));
        }
    }

    /// <summary>
    /// Either continues an ongoing file download or a previously paused download.
    /// </summary>
    /// <returns>Task that is finished when the download has ended or was cancelled.</returns>
    public Task DownloadAsync()
    {
        _isDownloading = true;
        return StartDownloadingAsync(GetProgress());
    }

    /// <summary>
    /// Pauses an ongoing download.
    /// </summary>
    public void Cancel()
    {
        _isDownloading = false;
        _httpWebRequest?.Abort();
    }

    private int FetchContentLength()
    {
        return Convert.ToInt32(RequestContentLength());
    }
}
