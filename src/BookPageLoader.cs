using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using App.Views;
using valtara.Business;
using FluentResults;

/// <summary>
/// Downloads a book in page format (the PDF reader's packs) into its book folder: one pack file per
/// PackSize pages, named from the book's ten-digit number and the pack index, as ReadingProgress
/// counts them and the reader opens them.
/// </summary>
internal sealed class BookPageLoader(string id, IBookRepository repository, string basePath) : DownloadJob(id)
{
    private readonly string _bookId = id;
    private readonly IBookRepository _repository = repository;
    private readonly string _basePath = basePath;

    protected override async Task<LinkedList<ClientSettings>> FetchQueueAsync(bool refresh)
    {
        var list = new LinkedList<ClientSettings>();
        var book = _repository.GetBook(_bookId);
        // The page format is the alternate file when the book's own file is the EPUB archive.
        var isAlter   = book.FileType.Equals(CallerCheck.GetString(1061145003));
        var encKey    = isAlter ? book.AlterEncOptkey : book.EncOptkey;
        var pageCount = isAlter ? book.AlterPageCount : book.PageCount;
        var packSize  = isAlter ? book.AlterPackSize : book.PackSize;
        var rootPath  = string.Concat(_basePath, _bookId);
        var fileNames = GetPackFileNames(book, pageCount, packSize);
        var missing   = await Task.Run(() => fileNames.Where(f => !File.Exists(Path.Combine(rootPath, f))).ToList());

        if (encKey == null || encKey.Length == 0 || missing.Count > 0 || book.HasNewEdition || book.IsNew)
        {
            var result = await _repository.GetDownloadUrlsAsync(_bookId, isAlter);
            if (result.IsFailed)
            {
                var failure = (Failure)result.Errors[0];
                var window  = (MainWindow2)Application.Current.MainWindow;
                if (failure.Code == Failure.FailureCode.UpdateRequired)
                    window.CheckForUpdates(true);
                else if (failure.Code == Failure.FailureCode.LoginRequired || failure.Code == Failure.FailureCode.SessionExpired)
                    window.NavigateAndShowDialog();
                else
                    window.ShowMessage(failure.Message);

                RaiseStateChanged(JobEventKind.ErrorOcurred);
                return list;
            }

            book   = _repository.GetBook(_bookId);
            encKey = isAlter ? book.AlterEncOptkey : book.EncOptkey;
            var primaryUrl   = result.Value.GetFirstValue();
            var secondaryUrl = result.Value.GetSecondValue();
            foreach (var fileName in missing)
            {
                var item = new ClientSettings();
                item.SetFirstText(primaryUrl != null && !CallerCheck.GetString(1061094047).Equals(primaryUrl) ? string.Concat(primaryUrl, fileName) : string.Empty);
                item.SetSecondText(secondaryUrl != null && !CallerCheck.GetString(1061094047).Equals(secondaryUrl) ? string.Concat(secondaryUrl, fileName) : string.Empty);
                item.SetThirdText(rootPath);
                item.SetFourthText(fileName);
                item.SetFifthText(_bookId);
                item.SetFlag(false);
                list.AddLast(item);
            }
        }

        if (encKey == null || encKey.Length == 0)
        {
            RaiseStateChanged(JobEventKind.ErrorOcurred);
            return new LinkedList<ClientSettings>();
        }

        SetCounts(fileNames.Count - list.Count, fileNames.Count);
        if (isAlter)
            SetTotalBytes(book.IsSample ? book.AlterSampleFileSize : book.AlterBookFileSize);
        else
            SetTotalBytes(book.IsSample ? book.SampleFileSize : book.BookFileSize);
        return list;
    }

    /// <summary>Done when every pack of the book is in its folder.</summary>
    protected override Task<bool> FinalizeAsync()
    {
        var book      = _repository.GetBook(_bookId);
        var isAlter   = book.FileType.Equals(CallerCheck.GetString(1061145003));
        var rootPath  = string.Concat(_basePath, _bookId);
        var fileNames = GetPackFileNames(book, isAlter ? book.AlterPageCount : book.PageCount, isAlter ? book.AlterPackSize : book.PackSize);
        return Task.Run(() => fileNames.All(f => File.Exists(Path.Combine(rootPath, f))));
    }

    /// <summary>
    /// Pack i (0-based, pages i*packSize+1 ...) is the last ten digits of (id - BookIDOffset) followed
    /// by i and ".apk". For example book 1500 with offset 1000 and 250 pages in packs of 100 gives
    /// 00000005000.apk, 00000005001.apk and 00000005002.apk.
    /// </summary>
    internal static List<string> GetPackFileNames(valtara.Business.MyBook.Model.Book book, int pageCount, int packSize)
    {
        var names  = new List<string>();
        if (packSize <= 0)
            return names;
        var number = (Convert.ToInt32(book.BookID) - book.BookIDOffset).ToString();
        var padded = string.Concat("0000000000", number);
        var prefix = padded.Substring(padded.Length - 10, 10);
        var count  = (int)Math.Ceiling((double)pageCount / packSize);
        for (int i = 0; i < count; i++)
            names.Add(string.Concat(prefix, i, ".apk"));
        return names;
    }
}
