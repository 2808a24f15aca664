/*
 * Holds several unrelated helpers. BlockCache keeps two caches, both built from ThemeMetrics sizes
 * on the first Store or PutBlock call; reads made before that return false. The first cache is a
 * fixed pool of ChunkBuffer slots, keyed by offset, that reuses the slot with the earliest
 * timestamp. The second maps keys to weakly held byte blocks, and a small ring of strong
 * references keeps recently used blocks from being collected. The remaining types are a stream
 * wrapper that refuses calls once disposed, an XML-to-pairs loader, a restore call mapped to a
 * FluentResults result, reader and bookmark state, and WPF binding helpers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Data;
using System.Xml.Linq;
using FluentResults;
using Newtonsoft.Json;
using valtara.Business;
using valtara.Business.MyBook.Model;
using valtara.DataAccess.WebService;
using valtara.DataAccess.WebService.UserAPI.Request;

internal sealed partial class BlockCache
{
    private sealed partial class CacheEntry
    {
        /// <summary>
        /// The block's bytes; TryReadBlock compares their length with the requested count.
        /// </summary>
        public byte[] Data;

        /// <summary>
        /// When true, a read asking for more bytes than Data holds returns the shorter block
        /// instead of failing.
        /// </summary>
        public bool AllowPartial;

        public CacheEntry()
        {
        }

        public CacheEntry(byte[] buffer, int offset, int count, bool allowPartial)
        {
            SetData(buffer, offset, count, allowPartial);
        }

        // Keeps its own copy of the written bytes.
        public void SetData(byte[] buffer, int offset, int count, bool allowPartial)
        {
            Data = new byte[count];
            Buffer.BlockCopy(buffer, offset, Data, 0, count);
            AllowPartial = allowPartial;
        }
    }

    /// <summary>
    /// Fixed pool of GetDepthLimit buffers, created once; eviction reuses these objects rather than
    /// replacing them.
    /// </summary>
    private ChunkBuffer[] slots;

    /// <summary>
    /// Maps a chunk offset to the slot that holds it; an evicted offset stays as a null value until
    /// RemoveEmptySlots runs, so every lookup checks for null.
    /// </summary>
    private Dictionary<int, ChunkBuffer> slotsByOffset;

    /// <summary>
    /// Volatile so the check made outside the lock sees the flag once another thread has set it.
    /// </summary>
    private volatile bool initialized;

    /// <summary>
    /// Guards initialization and every access to slots and slotsByOffset.
    /// </summary>
    private readonly object syncRoot = new object();

    private ThemeMetrics metrics;

    /// <summary>
    /// Weak references let the garbage collector reclaim blocks that recentEntries no longer holds.
    /// </summary>
    private Dictionary<int, WeakReference> blocks;

    /// <summary>
    /// A separate lock, so block calls do not wait on slot calls.
    /// </summary>
    private object blocksLock;

    /// <summary>
    /// Block count at which a PutBlock miss sweeps out dead references; it starts at GetSpacing and
    /// is then reset after each sweep.
    /// </summary>
    private int pruneThreshold;

    /// <summary>
    /// Ring of strong references, GetBorderWidth long, that keeps the most recently used blocks
    /// alive.
    /// </summary>
    private object[] recentEntries;

    /// <summary>
    /// Next ring position to overwrite; it wraps to 0 at the end.
    /// </summary>
    private int recentIndex;

    public BlockCache(ThemeMetrics themeMetrics)
    {
        metrics = themeMetrics;
    }

    /// <summary>
    /// Double-checked locking: the second check stops two racing threads from both building the
    /// fields, and initialized is set last so a thread that sees true finds every field ready.
    /// </summary>
    private void EnsureInitialized()
    {
        if (!initialized)
        {
            lock (syncRoot)
            {
                if (!initialized)
                {
                    slots = new ChunkBuffer[metrics.GetDepthLimit()];
                    for (int i = 0; i < metrics.GetDepthLimit(); i++)
                    {
                        slots[i] = new ChunkBuffer();
                    }

                    slotsByOffset = new Dictionary<int, ChunkBuffer>();
                    blocks = new Dictionary<int, WeakReference>();
                    blocksLock = new object();
                    pruneThreshold = metrics.GetSpacing();
                    recentEntries = new object[metrics.GetBorderWidth()];
                    initialized = true;
                }
            }
        }
    }

    /// <summary>
    /// On an offset already cached, only the timestamp is refreshed; otherwise the slot with the
    /// earliest createdAt is overwritten with the chunk.
    /// </summary>
    public void Store(ChunkBuffer chunk)
    {
        EnsureInitialized();
        lock (syncRoot)
        {
            // A hit does not copy the chunk's bytes, so the slot keeps whatever data it held
            // before.
            if (slotsByOffset.TryGetValue(chunk.offset, out var value) && value != null)
            {
                value.createdAt = chunk.createdAt;
                return;
            }

            // Linear scan for the oldest slot; ties keep the lower index because the comparison is
            // strict.
            int num = 0;
            DateTime oldest = slots[0].createdAt;
            for (int i = 1; i < metrics.GetDepthLimit(); i++)
            {
                if (slots[i].createdAt < oldest)
                {
                    num = i;
                    oldest = slots[i].createdAt;
                }
            }

            value = slots[num];
            // A slot gets its GetWidthLimit-sized array on first use; a slot already in use has
            // its old offset marked null instead, so lookups for that offset miss.
            if (value.data == null)
            {
                value.data = new byte[metrics.GetWidthLimit()];
            }
            else
            {
                // This has to run before CopyEntry, because CopyEntry overwrites value.offset with
                // the new chunk's offset.
                slotsByOffset[value.offset] = null;
            }

            // Copies GetWidthLimit bytes, so chunk.data must be at least that long; it also stamps
            // the chunk with the current time.
            CopyEntry(chunk, value);
            slotsByOffset[value.offset] = value;
            // Null tombstones build up with each eviction and are swept once the map exceeds twice
            // the pool size, e.g. with 8 slots at the 17th key.
            if (slotsByOffset.Count > metrics.GetDepthLimit() * 2)
            {
                RemoveEmptySlots();
            }
        }
    }

    /// <summary>
    /// Collects the keys first because removing from a Dictionary while enumerating it throws.
    /// </summary>
    private void RemoveEmptySlots()
    {
        Dictionary<int, ChunkBuffer> dictionary = slotsByOffset;
        List<int> list = new List<int>();
        foreach (KeyValuePair<int, ChunkBuffer> item in dictionary)
        {
            if (item.Value == null)
            {
                list.Add(item.Key);
            }
        }

        foreach (int item2 in list)
        {
            dictionary.Remove(item2);
        }
    }

    /// <summary>
    /// The target's data array must hold GetWidthLimit bytes; ref is never reassigned, only filled.
    /// </summary>
    public bool TryGet(int offset, ref ChunkBuffer target)
    {
        if (!initialized)
        {
            return false;
        }

        lock (syncRoot)
        {
            if (slotsByOffset.TryGetValue(offset, out var value) && value != null)
            {
                // Also restamps the cached slot, so slots that are read are evicted later.
                CopyEntry(value, target);
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Stamps source with the current UTC time before copying, and always copies the full
    /// GetWidthLimit width regardless of length.
    /// </summary>
    private void CopyEntry(ChunkBuffer source, ChunkBuffer target)
    {
        source.createdAt = DateTime.UtcNow;
        target.offset = source.offset;
        target.length = source.length;
        target.createdAt = source.createdAt;
        Buffer.BlockCopy(source.data, 0, target.data, 0, metrics.GetWidthLimit());
    }

    /// <summary>
    /// The reference check keeps one entry from taking several ring positions; otherwise the oldest
    /// position is overwritten. With a ring of 3, a fourth distinct entry replaces position 0 and
    /// drops that block's strong reference.
    /// </summary>
    private void KeepAlive(object entry)
    {
        for (int i = 0; i < recentEntries.Length; i++)
        {
            if (recentEntries[i] == entry)
            {
                return;
            }
        }

        recentEntries[recentIndex] = entry;
        recentIndex++;
        if (recentIndex == recentEntries.Length)
        {
            recentIndex = 0;
        }
    }

    /// <summary>
    /// Rebuilds the map with live references only, then resets the threshold. With 8 live entries
    /// the next sweep waits for 16 blocks; with 3 it waits for max(6, 10) = 10.
    /// </summary>
    private void PruneDeadReferences()
    {
        if (blocks.Count < pruneThreshold)
        {
            return;
        }

        Dictionary<int, WeakReference> dictionary = new Dictionary<int, WeakReference>();
        foreach (KeyValuePair<int, WeakReference> item in blocks)
        {
            if (item.Value.IsAlive)
            {
                dictionary.Add(item.Key, item.Value);
            }
        }

        blocks = dictionary;
        pruneThreshold = Math.Max(dictionary.Count * 2, 10);
    }

    /// <summary>
    /// A live entry is rewritten only when the new count is larger, so a shorter write changes
    /// neither the bytes nor AllowPartial; dead references are swept only on a miss.
    /// </summary>
    public void PutBlock(int key, byte[] buffer, int offset, int count, bool allowPartial)
    {
        EnsureInitialized();
        lock (blocksLock)
        {
            CacheEntry entry;
            if (blocks.TryGetValue(key, out var value) && (entry = value.Target as CacheEntry) != null)
            {
                if (entry.Data.Length < count)
                {
                    entry.SetData(buffer, offset, count, allowPartial);
                }
            }
            else
            {
                PruneDeadReferences();
                entry = new CacheEntry(buffer, offset, count, allowPartial);
                // Also replaces a reference whose target was collected under the same key.
                blocks[key] = new WeakReference(entry);
            }

            KeepAlive(entry);
        }
    }

    /// <summary>
    /// Fails when not initialized, when the key is absent, when the block was collected, or when it
    /// is shorter than count without AllowPartial. With 100 stored bytes, a request for 150 with
    /// AllowPartial copies 100, and a request for 60 copies the first 60.
    /// </summary>
    public bool TryReadBlock(int key, byte[] buffer, int offset, int count, out int copied)
    {
        copied = 0;
        if (!initialized)
        {
            return false;
        }

        lock (blocksLock)
        {
            if (!blocks.TryGetValue(key, out var value))
            {
                return false;
            }

            if (!(value.Target is CacheEntry entry))
            {
                return false;
            }

            byte[] array = entry.Data;
            int num = array.Length;
            copied = count;
            if (num < count)
            {
                if (!entry.AllowPartial)
                {
                    return false;
                }

                copied = num;
            }

            Buffer.BlockCopy(array, 0, buffer, offset, copied);
            KeepAlive(entry);
        }

        return true;
    }
}
/// <summary>
/// JSON shape with snake_case names; versions stay plain strings and are not parsed or compared
/// here.
/// </summary>
internal sealed class Requirement
{
    private string appId;

    private string appPlatform;

    private string minAppVersion;

    private string maxAppVersion;

    [Newtonsoft.Json.JsonProperty( "app_id")]
    public string AppId
    {
        get
        {
            return appId;
        }
        set
        {
            appId = value;
        }
    }

    [Newtonsoft.Json.JsonProperty( "app_platform")]
    public string AppPlatform
    {
        get
        {
            return appPlatform;
        }
        set
        {
            appPlatform = value;
        }
    }

    [Newtonsoft.Json.JsonProperty( "min_app_ver")]
    public string MinAppVersion
    {
        get
        {
            return minAppVersion;
        }
        set
        {
            minAppVersion = value;
        }
    }

    [Newtonsoft.Json.JsonProperty( "max_app_ver")]
    public string MaxAppVersion
    {
        get
        {
            return maxAppVersion;
        }
        set
        {
            maxAppVersion = value;
        }
    }
}
/// <summary>
/// After Dispose(true) drops the inner stream, the Can* properties return false and every other
/// member throws ObjectDisposedException with the runtime type name; the wrapped stream itself is
/// not disposed.
/// </summary>
internal sealed class GuardedStream : Stream
{
    private Stream inner;

    public override bool CanRead => inner != null && inner.CanRead;

    public override bool CanSeek => inner != null && inner.CanSeek;

    public override bool CanWrite => inner != null && inner.CanWrite;

    public override long Length
    {
        get
        {
            ThrowIfDisposed();
            return inner.Length;
        }
    }

    public override long Position
    {
        get
        {
            ThrowIfDisposed();
            return inner.Position;
        }
        set
        {
            ThrowIfDisposed();
            inner.Position = value;
        }
    }

    public GuardedStream(Stream stream)
    {
        if (stream == null)
        {
            throw new ArgumentNullException("stream");
        }

        inner = stream;
    }

    public override IAsyncResult BeginRead(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
    {
        ThrowIfDisposed();
        return inner.BeginRead(buffer, offset, count, callback, state);
    }

    public override IAsyncResult BeginWrite(byte[] buffer, int offset, int count, AsyncCallback callback, object state)
    {
        ThrowIfDisposed();
        return inner.BeginWrite(buffer, offset, count, callback, state);
    }

    public override int EndRead(IAsyncResult asyncResult)
    {
        ThrowIfDisposed();
        return inner.EndRead(asyncResult);
    }

    public override void EndWrite(IAsyncResult asyncResult)
    {
        ThrowIfDisposed();
        inner.EndWrite(asyncResult);
    }

    public override void Flush()
    {
        ThrowIfDisposed();
        inner.Flush();
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
        ThrowIfDisposed();
        return inner.Read(buffer, offset, count);
    }

    public override int ReadByte()
    {
        ThrowIfDisposed();
        return inner.ReadByte();
    }

    public override long Seek(long offset, SeekOrigin origin)
    {
        ThrowIfDisposed();
        return inner.Seek(offset, origin);
    }

    public override void SetLength(long value)
    {
        ThrowIfDisposed();
        inner.SetLength(value);
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
        ThrowIfDisposed();
        inner.Write(buffer, offset, count);
    }

    public override void WriteByte(byte value)
    {
        ThrowIfDisposed();
        inner.WriteByte(value);
    }

    /// <summary>
    /// Returns null after disposal.
    /// </summary>
    protected Stream GetInnerStream()
    {
        return inner;
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            inner = null;
        }

        base.Dispose(disposing);
    }

    private void ThrowIfDisposed()
    {
        if (inner == null)
        {
            throw new ObjectDisposedException(GetType().Name);
        }
    }
}
public sealed partial class XmlItemLoader
{
    private sealed partial class LoadContext
    {
        public XNamespace XmlNamespace;

        // One entry per book element: its name attribute and its text.
        public NameValue CreateItem(XElement book)
        {
            NameValue item = new NameValue();
            // A missing name attribute casts to null, which the filter drops; Value joins all
            // descendant text.
            item.SetName((string)book.Attribute("name"));
            item.SetValue(book.Value);
            return item;
        }
    }

    [Serializable]
    private sealed partial class PredicateCache
    {
        public static readonly PredicateCache Instance = new PredicateCache();

        /// <summary>
        /// Built on the first LoadItems call and reused after that.
        /// </summary>
        public static Func<NameValue, bool> CachedPredicate;

        // Entries without a name are left out.
        public bool Accept(NameValue item)
        {
            return !string.IsNullOrEmpty(item.GetName());
        }
    }

    /// <summary>
    /// Only direct children of the root named book in the given namespace are read; a missing file
    /// yields an empty list, while other load errors propagate.
    /// </summary>
    public List<NameValue> LoadItems(string path)
    {
        LoadContext context = new LoadContext();
        XDocument xDocument;
        try
        {
            xDocument = XDocument.Load(path);
        }
        catch (System.IO.FileNotFoundException)
        {
            return new List<NameValue>();
        }

        // The string converts implicitly to XNamespace.
        context.XmlNamespace = "http://library.example/FQ2013P/Default.aspx#/shelf/";
        return xDocument.Root.Elements(context.XmlNamespace + "book")
            .Select(new Func<XElement, NameValue>(context.CreateItem))
            .Where(PredicateCache.CachedPredicate ?? (PredicateCache.CachedPredicate = new Func<NameValue, bool>(PredicateCache.Instance.Accept)))
            .ToList();
    }
}
internal sealed class BookRestoreService
{
    /// <summary>
    /// Resolved once, when the service is constructed.
    /// </summary>
    private readonly IUserService userService = ServiceLocator.GetUserApi();

    public async Task<Result> RestoreDeletedBook(UserRestoreDeletedBookRequest request)
    {
        try
        {
            ServerResponse<object> response = await userService.RestoreDeletedBook(request);
            // A non-success status becomes a Failure that carries the server's code and message.
            return (!response.Status.success) ? Result.Fail(new Failure(response.Status.code, response.Status.message)) : Result.Ok();
        }
        catch (JsonException)
        {
            // Only JSON errors are mapped, tagged with this class name; other exceptions reach the
            // caller.
            return Result.Fail(new UnexpectedResponseFailure(GetType().Name));
        }
    }
}
internal sealed partial class BookState
{
    public sealed class LinkMarker
    {
        private string target;

        public LinkMarker(string value)
        {
            target = value;
        }
    }

    public sealed class BookDetails
    {
        private string title;

        private string author;

        private string publisher;

        private string edition;

        private string language;

        private string category;

        private string isbn;

        private string summary;
    }

    public sealed partial class PageHandle
    {
        /// <summary>
        /// Pointer-sized native value, stored as given.
        /// </summary>
        private nint handle;

        private int flags;

        public PageHandle(nint pointer, int value)
        {
            SetHandle(pointer);
            SetFlags(value);
        }

        public nint GetHandle()
        {
            return handle;
        }

        public void SetHandle(nint value)
        {
            handle = value;
        }

        /// <summary>The id of the book stream the handle reads (StreamRegistry).</summary>
        public int GetFlags()
        {
            return flags;
        }

        public void SetFlags(int value)
        {
            flags = value;
        }
    }

    public sealed class BookmarkEntry
    {
        private string titleText;

        private int page;

        public string title
        {
            get
            {
                return titleText;
            }
            set
            {
                titleText = value;
            }
        }

        public int pageNumber
        {
            get
            {
                return page;
            }
            set
            {
                page = value;
            }
        }
    }

    private Dictionary<int, PageHandle> handles;

    private string title;

    private string author;

    private string subject;

    private string isbn;

    private Book book;

    private List<BookmarkEntry> bookmarks = new List<BookmarkEntry>();

    /// <summary>
    /// Page numbers kept in step with bookmarks and used for duplicate checks by AddBookmark.
    /// </summary>
    private List<int> bookmarkPages = new List<int>();

    private bool inverted;

    public int StartPage;

    public int EndPage;

    public int CurrentPage;

    public int TotalPages;

    public int FirstRow;

    public int LastRow;

    public int Columns;

    public int Rows;

    public Dictionary<int, PageHandle> Handles()
    {
        return handles;
    }

    public void Handles(Dictionary<int, PageHandle> value)
    {
        handles = value;
    }

    public string Title()
    {
        return title;
    }

    public void Title(string value)
    {
        title = value;
    }

    public string Author()
    {
        return author;
    }

    public void Author(string value)
    {
        author = value;
    }

    public string Subject()
    {
        return subject;
    }

    public void Subject(string value)
    {
        subject = value;
    }

    public string Isbn()
    {
        return isbn;
    }

    public void Isbn(string value)
    {
        isbn = value;
    }

    public Book Book()
    {
        return book;
    }

    public void Book(Book value)
    {
        book = value;
    }

    public bool IsInverted()
    {
        return inverted;
    }

    public void IsInverted(bool value)
    {
        inverted = value;
    }

    /// <summary>
    /// Integer division by Columns, which must be nonzero, so LoadFrom has to run first. With
    /// Columns 4, index 9 is row 2 and, via ColumnOf, column 1.
    /// </summary>
    public int RowOf(int index)
    {
        return index / Columns;
    }

    public int ColumnOf(int index)
    {
        return index % Columns;
    }

    /// <summary>
    /// Book(...) must be set before LoadStoredBookmarks runs, because that method reads
    /// PdfBookmarks from this book. Each call replaces the bookmarks and their pages.
    /// </summary>
    public void LoadFrom(ReaderState2 state)
    {
        // Copies ReaderState2 values across one by one; FirstRow and LastRow both take PageCount.
        Title(state.FilePath);
        Author(state.Suffix);
        Subject(state.CacheRoot);
        Isbn(state.BookKey);
        CurrentPage = state.CurrentPageIndex;
        TotalPages = state.PageGroup;
        FirstRow = state.PageCount;
        LastRow = state.PageCount;
        IsInverted(state.CurrentBook.IsInvertReadDirection);
        Book(state.CurrentBook);
        Columns = state.PackSize;
        Rows = state.Revision;
        bookmarks.Clear();
        bookmarkPages.Clear();
        // Stored bookmarks are added without AddBookmark's page check, so any duplicate pages in
        // the stored JSON are all kept.
        bookmarks.AddRange(LoadStoredBookmarks());
        foreach (BookmarkEntry item in bookmarks)
        {
            bookmarkPages.Add(item.pageNumber);
        }
    }

    /// <summary>
    /// Duplicates are judged by page number, not by entry.
    /// </summary>
    public bool AddBookmark(BookmarkEntry entry)
    {
        if (!bookmarkPages.Contains(entry.pageNumber))
        {
            bookmarks.Add(entry);
            bookmarkPages.Add(entry.pageNumber);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Removes the bookmark and its page, so AddBookmark accepts that page again.
    /// </summary>
    public void RemoveBookmark(BookmarkEntry entry)
    {
        // Removes the entry by reference, so the caller must pass the same instance; the page list
        // drops the first matching number.
        bookmarks.Remove(entry);
        bookmarkPages.Remove(entry.pageNumber);
    }

    /// <summary>
    /// Returns the live list, so changes made through it do not update bookmarkPages.
    /// </summary>
    public List<BookmarkEntry> Bookmarks()
    {
        return bookmarks;
    }

    private List<BookmarkEntry> LoadStoredBookmarks()
    {
        if (Book().PdfBookmarks != null)
        {
            // JSON keys match the property names title and pageNumber.
            return Newtonsoft.Json.JsonConvert.DeserializeObject<List<BookmarkEntry>>(Book().PdfBookmarks);
        }

        return new List<BookmarkEntry>();
    }
}
namespace App.Views
{
    internal sealed class NamedOption : INotifyPropertyChanged
    {
        private string name = string.Empty;

        private string option = string.Empty;

        /// <summary>
        /// Name and Option store the raw text and localize it on every read.
        /// </summary>
        public string Name
        {
            get
            {
                return StringExtensions.Translate(name);
            }
            set
            {
                name = value;
                OnPropertyChanged("Name");
            }
        }

        public string Option
        {
            get
            {
                return StringExtensions.Translate(option);
            }
            set
            {
                option = value;
                OnPropertyChanged("Option");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public NamedOption(string nameValue, string optionValue)
        {
            // The setters run before any handler can attach, so these PropertyChanged raises reach
            // no listener.
            Name = nameValue;
            Option = optionValue;
        }

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    /// <summary>
    /// Null becomes int 0, any other value double 0.5; ConvertBack returns null, so the binding
    /// works one way only.
    /// </summary>
    public sealed class NullToHalfConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value == null)
            {
                return 0;
            }

            return 0.5;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    public sealed class BoolToSizeConverter2 : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a bool, or the cast throws; true gives 0 and false gives 38.
            if ((bool)value)
            {
                return 0;
            }

            return 38;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }

    public sealed class StatusToIconConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value throws on ToString; only Compass and License get their own icons, and
            // every other text gets the default.
            switch (value.ToString())
            {
                case "Geometre":
                    return "icon-default";

                case "Tube":
                    return "icon-default";

                case "Compass":
                    return "icon-compass";

                case "License":
                    return "icon-license";

                default:
                    return "icon-default";
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return null;
        }
    }
}
