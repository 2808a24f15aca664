/*
 * Handles one book's archive download as a DownloadJob. FetchQueueAsync checks the book folder and
 * repository, asks for download URLs when needed, and queues at most one item for a missing
 * archive. After the download, FinalizeAsync checks the ZIP by reading its MANIFEST.json entry,
 * unpacks it, runs post-processing calls on the unpacked folder, repacks it to a temp file and
 * swaps that in for the archive. The two halves are linked through the file system: FinalizeAsync
 * writes a marker file after a successful swap, and FetchQueueAsync treats that marker as a ready
 * book and queues nothing.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using App.Views;
using valtara.Business;
using valtara.Business.MyBook.Model;
using FluentResults;

internal sealed class BookArchiveHandler(string id, IBookRepository repository, string basePath) : DownloadJob(id)
{
    private readonly string _bookId = id;
    private readonly IBookRepository _repository = repository;
    private readonly string _basePath = basePath;

    /// <summary>
    /// Checks the downloaded archive; null means it is valid.
    /// </summary>
    protected override Task<string> ValidateDownloadAsync(ClientSettings _, string content) =>
        Task.Run(() => ValidateArchive(content));

    /// <summary>
    /// 파일을 ZIP archive 로 열어 MANIFEST.json entry 를 끝까지 읽어 본다.
    /// 정상이거나 OS 가 잠깐 잠근 경우 null, 그 외에는 오류 설명을 반환.
    /// </summary>
    internal static string? ValidateArchive(string p)
    {
        try
        {
            // FileShare.ReadWrite | Delete lets the check open a file that another handle still
            // has open for writing or deleting.
            using var fs = new FileStream(p, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete);
            using var z  = new ZipArchive(fs, ZipArchiveMode.Read, leaveOpen: false, System.Text.Encoding.UTF8);
            // Exact, case-sensitive FullName match, so a MANIFEST.json inside a subfolder or with
            // different casing counts as missing.
            var first = z.Entries.FirstOrDefault(e => e.FullName == "MANIFEST.json");
            // For an archive with no entries this reports "ZipArchive.Entries = 0, …".
            if (first == null)
                return string.Format("{0}.Entries = {1}, MANIFEST.json 미존재", "ZipArchive", z.Entries.Count);
            using var s = first.Open();
            // Reading the whole entry into Stream.Null forces decompression, so a truncated or
            // damaged entry throws here instead of passing the check.
            s.CopyTo(Stream.Null);
            return null;
        }
        catch (Exception ex) when (FileUtils.IsTransientIoException(ex))
        {
            // OS 가 잠깐 잠금 — 에러로 보지 않음.
            return null;
        }
        catch (Exception ex)
        {
            // DumpHdrHex opens the file again to add its first bytes to the message.
            return $"{ex.GetType().Name}: {ex.Message} | hex={DumpHdrHex(p)}";
        }
    }

    /// <summary>파일 앞 16 바이트를 hex 와 ASCII 로 분석용으로 캡처한다.</summary>
    private static string DumpHdrHex(string p)
    {
        try
        {
            // A single Read may return fewer than 16 bytes, and n is 0 for an empty file, so only
            // the first n bytes are used below.
            var buf = new byte[16];
            int n;
            using (var fs = new FileStream(p, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
                n = fs.Read(buf, 0, buf.Length);
            // Encoding.ASCII turns bytes above 0x7F into '?', so only 0x00–0x1F and 0x7F end up as
            // '.'.
            var ascii = new string(System.Text.Encoding.ASCII.GetString(buf, 0, n).Select(c => c < 0x20 || c > 0x7e ? '.' : c).ToArray());
            // For the bytes 0x41 0x0A this gives "41-0A | ascii=A. |".
            return BitConverter.ToString(buf, 0, n) + " | ascii=" + ascii + " |";
        }
        catch (Exception ex) { return $"hdr-err {ex.GetType().Name}"; }
    }

    /// <summary>책 폴더 상태를 보고 내려받을 항목이 있으면 큐에 넣는다.</summary>
    protected override async Task<LinkedList<ClientSettings>> FetchQueueAsync(bool refresh)
    {
        var list         = new LinkedList<ClientSettings>();
        var book         = _repository.GetBook(_bookId);
        var primaryUrl   = string.Empty;
        var secondaryUrl = string.Empty;
        // Anything other than the fixed file type counts as the alternate format, which selects
        // the alternate key and the alternate URLs.
        var isAlter      = !book.FileType.Equals(CallerCheck.GetString(1061145003));
        var encKey       = isAlter ? book.AlterEncOptkey : book.EncOptkey;

        const int minPageCount = 1;
        // This is plain concatenation, so _basePath must already end with a separator.
        var rootPath  = string.Concat(_basePath, _bookId);
        var pageCount = 0;

        await Task.Run(() =>
        {
            // Only top-level files whose name equals the marker name are counted, so the count is
            // 0 or 1 and minPageCount 1 means "marker present".
            pageCount = Directory.Exists(rootPath)
                ? Directory.GetFiles(rootPath).Count(f => Path.GetFileName(f) == CallerCheck.GetString(1061145040))
                : 0;
        });

        // URLs are requested when the key is missing, the marker is absent, or the book is flagged
        // new or as having a new edition.
        if (encKey == null || encKey.Length == 0 || pageCount < minPageCount || book.HasNewEdition || book.IsNew)
        {
            var result = await _repository.GetDownloadUrlsAsync(_bookId, isAlter);

            if (result.IsSuccess)
            {
                var urls = result.Value;
                // The book is read again after the request, so encKey reflects what the repository
                // holds afterwards.
                book   = _repository.GetBook(_bookId);
                encKey = isAlter ? book.AlterEncOptkey : book.EncOptkey;
                primaryUrl   = urls.GetFirstValue();
                secondaryUrl = urls.GetSecondValue();
            }
            else
            {
                // Only the first error is inspected, and it is cast to Failure.
                var failure = (Failure)result.Errors[0];
                var window  = (MainWindow2)Application.Current.MainWindow;
                if (failure.Code == Failure.FailureCode.UpdateRequired)
                    window.CheckForUpdates(true);
                else if (failure.Code == Failure.FailureCode.LoginRequired || failure.Code == Failure.FailureCode.SessionExpired)
                    window.NavigateAndShowDialog();
                else
                    window.ShowMessage(failure.Message);

                // Returning an empty list means nothing is downloaded.
                RaiseStateChanged(JobEventKind.ErrorOcurred);
                return list;
            }
        }

        // 이미 준비된 책
        if (pageCount >= minPageCount)
        {
            // The marker decides this even after a successful URL request, for example when the
            // request was made only because HasNewEdition was set.
            RaiseStateChanged(JobEventKind.Finished);
            return list;
        }

        // Without a key the archive cannot be used, so no item is queued.
        if (encKey == null || encKey.Length == 0)
        {
            RaiseStateChanged(JobEventKind.ErrorOcurred);
            return list;
        }

        // Example: id "1234" with BookIDOffset 1000 gives "234".
        var number   = (Convert.ToInt32(_bookId) - book.BookIDOffset).ToString();
        var padded   = string.Concat(CallerCheck.GetString(1061144940), number);
        // Keeps the last 10 characters, so the prefix acts as left padding; if padded is shorter
        // than 10, Substring throws.
        var fileName = string.Concat(padded.Substring(padded.Length - 10, 10), CallerCheck.GetString(1061144731));

        // An archive already on disk is not queued again; FinalizeAsync deletes bad archives so
        // they are fetched next time.
        if (!File.Exists(string.Concat(rootPath, CallerCheck.GetString(1061127968), fileName)))
        {
            var item = new ClientSettings();
            // A null URL, or one equal to the fixed sentinel string, leaves that source empty.
            item.SetFirstText(primaryUrl != null && !CallerCheck.GetString(1061094047).Equals(primaryUrl) ? string.Concat(primaryUrl, fileName) : string.Empty);
            item.SetSecondText(secondaryUrl != null && !CallerCheck.GetString(1061094047).Equals(secondaryUrl) ? string.Concat(secondaryUrl, fileName) : string.Empty);
            item.SetThirdText(rootPath);
            item.SetFourthText(fileName);
            item.SetFifthText(_bookId);
            item.SetFlag(false);
            list.AddLast(item);
        }

        SetCounts(0, 1);
        // Sizes come from the alternate fields only when an alternate is available and has the
        // fixed file type; sample or full size follows IsSample.
        if (book.AlterIsAvailable && book.AlterFileType.Equals(CallerCheck.GetString(1061145003)))
            SetTotalBytes(book.IsSample ? book.AlterSampleFileSize : book.AlterBookFileSize);
        else
            SetTotalBytes(book.IsSample ? book.SampleFileSize : book.BookFileSize);
        SetProgressBytes(GetProgressBytes());

        return list;
    }

    /// <summary>내려받은 archive 를 검증·해제·후처리한 뒤 다시 묶어 원본과 교체한다.</summary>
    protected override async Task<bool> FinalizeAsync()
    {
        var rootPath = string.Concat(_basePath, _bookId);
        // File order from GetFiles is not defined, so with several matching archives First picks
        // any one of them.
        var archives = Directory.GetFiles(rootPath)
            .Where(f => f.EndsWith(CallerCheck.GetString(1061144731), StringComparison.OrdinalIgnoreCase))
            .ToArray();
        if (archives.Length == 0)
            return false;

        var archivePath = archives.First();
        var name        = Path.GetFileNameWithoutExtension(Path.GetFileName(archivePath));
        // The unpacked folder sits inside the book folder and is named after the archive without
        // its extension.
        var extractDir  = string.Concat(_basePath, _bookId, CallerCheck.GetString(1061127968), name);

        // Clears leftovers from an earlier run before validating and unpacking.
        await DeleteDirectoryAsync(extractDir);

        try
        {
            // Cancellation returns false and a transient IO error returns true, both without
            // unpacking. Any other validation failure deletes the archive and returns false.
            await FileUtils.RetryAsync(() =>
                {
                    // Throwing turns a validation message into an exception, so RetryAsync can
                    // retry it.
                    var error = ValidateArchive(archivePath);
                    if (error != null)
                        throw new InvalidDataException(error);
                },
                string.Concat(CallerCheck.GetString(1061094168), _bookId, CallerCheck.GetString(1061094156)),
                IsCanceled);
        }
        catch (OperationCanceledException)
        {
            return false;
        }
        catch (Exception ex) when (FileUtils.IsTransientIoException(ex))
        {
            return true;
        }
        catch (Exception)
        {
            // Deleting the archive makes the next FetchQueueAsync queue it again.
            await DeleteFileAsync(archivePath);
            return false;
        }

        var extractor = new ZipExtractor(archivePath);
        // A failed unpack removes both the archive and the partial folder.
        if (!await extractor.ExtractArchiveAsync(extractDir, archivePath))
        {
            await DeleteFileAsync(archivePath);
            await DeleteDirectoryAsync(extractDir);
            return false;
        }

        // The temp name is the archive path plus a fixed suffix.
        var tempPath = string.Concat(archivePath, CallerCheck.GetString(1061094178));

        try
        {
            // The post-processing calls run in this order on the unpacked folder; any exception
            // skips repacking and reaches the catch below.
            await ScriptBridge.InvokeAsync(extractDir, _bookId);
            await RemoteCalls.SendAsync(extractDir, _bookId);
            await RemoteCalls.SendInternalAsync(extractDir, _bookId);
            await RemoteCalls.NotifyAsync(extractDir);
            await DeleteFileAsync(Path.Combine(extractDir, CallerCheck.GetString(1061145086)));
            // Removes a temp file left by an earlier run so the repack starts clean.
            await DeleteFileAsync(tempPath);

            var packed = await extractor.CopyPathAsync(extractDir, tempPath);
            // The unpacked folder is removed whatever the packing result.
            await DeleteDirectoryAsync(extractDir);

            if (!packed)
            {
                // The original archive stays, so the result below can be true even though no
                // marker was written.
                await DeleteFileAsync(tempPath);
            }
            else if (IsJobCanceled())
            {
                await DeleteFileAsync(tempPath);
                return false;
            }
            else if (await ReplaceArchiveAsync(archivePath, tempPath))
            {
                // The marker is an empty file. Its presence is what FetchQueueAsync counts as a
                // ready book.
                File.WriteAllText(Path.Combine(rootPath, CallerCheck.GetString(1061145040)), string.Empty);
            }
        }
        catch (Exception)
        {
            // The original archive is kept in this case; only the work files are removed.
            await DeleteDirectoryAsync(extractDir);
            await DeleteFileAsync(tempPath);
        }

        // The result shows whether the archive still exists, not whether post-processing finished.
        return File.Exists(archivePath);
    }

    /// <summary>다시 묶은 임시 파일로 원본 archive 를 교체한다.</summary>
    private async Task<bool> ReplaceArchiveAsync(string filePath, string tempPath)
    {
        try
        {
            // File.Replace moves the temp file's contents over the archive without a backup,
            // retrying until the job is canceled.
            await FileUtils.RetryAsync(() => File.Replace(tempPath, filePath, null),
                string.Concat(CallerCheck.GetString(1061094168), _bookId, CallerCheck.GetString(1061094226)),
                () => IsJobCanceled());
            return true;
        }
        catch (Exception)
        {
        }

        if (IsJobCanceled())
        {
            await DeleteFileAsync(tempPath);
            return false;
        }

        // If the original is still there, it is kept and the repacked copy is dropped.
        if (File.Exists(filePath))
        {
            await DeleteFileAsync(tempPath);
            return false;
        }

        try
        {
            // The original is gone, so the temp file is moved into its place.
            await FileUtils.RetryAsync(() => File.Move(tempPath, filePath),
                string.Concat(CallerCheck.GetString(1061094168), _bookId, CallerCheck.GetString(1061094262)),
                () => IsJobCanceled());
            // After a successful Move the temp path no longer exists, so this call just returns
            // false.
            await DeleteFileAsync(tempPath);
            return true;
        }
        catch (Exception)
        {
            // Both files are deleted, so the next fetch downloads the archive again.
            await DeleteFileAsync(filePath);
            await DeleteFileAsync(tempPath);
            return false;
        }
    }

    public async Task<bool> DeleteFileAsync(string path)
    {
        try
        {
            // Returns false when the file is absent or deletion fails, and true only after a
            // successful delete; errors are never thrown.
            path = path.Replace('/', '\\');
            if (!File.Exists(path))
                return false;
            await FileUtils.RetryAsync(() => File.Delete(path), CallerCheck.GetString(1061096528) + path, null);
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    public async Task<bool> DeleteDirectoryAsync(string path)
    {
        try
        {
            path = path.Replace('/', '\\');
            if (!Directory.Exists(path))
                return false;
            // Deletes recursively; like DeleteFileAsync it returns false instead of throwing.
            await FileUtils.RetryAsync(() => Directory.Delete(path, true), CallerCheck.GetString(1061096528) + path, null);
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Passed as a method group to RetryAsync as the cancellation check during validation.
    /// </summary>
    private bool IsCanceled()
    {
        return IsJobCanceled();
    }
}
