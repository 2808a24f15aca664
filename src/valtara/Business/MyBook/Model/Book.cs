/*
 * Holds one book's catalogue, purchase, reading-progress and download state, plus the wrappers
 * used to move it between the server, the local database and the UI. A Book is filled either by
 * Json.NET from server JSON through the JsonProperty mappings, or field by field from a local
 * MyBookDBTable row. Several setters do more than store a value: they derive read-direction flags,
 * raise change notifications under other names, or clear the cached chapter statistics.
 * BookDataModel wraps one server response, carrying book arrays, version data and paging flags.
 * ChapterStatItem parses the chapter_stat JSON into rows and writes per-spine character counts
 * back to that format; Book parses lazily and prefers server rows over local ones.
 */
using valtara.DataAccess.Database.MyBookDB;
using App.Views;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

using System;
namespace valtara.Business.MyBook.Model
{
    /// <summary>
    /// Raises change notifications through NotifyingModel, so UI bindings refresh on the setters
    /// that call RaisePropertyChanged; plain auto-properties raise nothing when they change.
    /// </summary>
    public class Book : NotifyingModel
    {
        #region Constructor
        /// <summary>
        /// Json.NET needs this public parameterless constructor to build books from server JSON;
        /// all state then comes from the JsonProperty-mapped setters.
        /// </summary>
        public Book() { }

        /// <summary>
        /// Copies one local database row into the model. Assignments go through the property
        /// setters, so InvertReadDirection also sets the direction flags, DownloadDate raises
        /// "Thumb", and the chapter-stat setters reset their parse caches.
        /// </summary>
        public Book(MyBookDBTable myBookDBTable)
        {
            this.BookID = myBookDBTable.book_id;
            this.BookEdition = myBookDBTable.book_edition;
            this.BookName = myBookDBTable.book_name;
            this.BookAuthor = myBookDBTable.author;
            this.PublisherID = myBookDBTable.publisher_id;
            this.PublisherName = myBookDBTable.publisher_name;
            this.CategoryID = myBookDBTable.category_id;
            this.CategoryName = myBookDBTable.category_name;
            this.IsSample = myBookDBTable.is_sample;
            this.BookFileSize = myBookDBTable.book_filesize;
            this.SampleFileSize = myBookDBTable.sample_filesize;
            this.BuyDate = myBookDBTable.buy_date;
            this.PageCount = myBookDBTable.page_count;
            this.EncOptkey = myBookDBTable.enc_optkey;
            // CurrentPagePdf and CurrentPage (further down) both come from the same current_page
            // column, so right after loading they hold the same value.
            this.CurrentPagePdf = myBookDBTable.current_page;
            this.isActive = myBookDBTable.is_active;
            this.HasNewEdition = myBookDBTable.has_new_edition;
            this.IsNew = myBookDBTable.is_new;
            this.DownloadDate = myBookDBTable.download_date;
            this.LastOpenDate =myBookDBTable.last_open_date;
            this.LocalBuyDate = myBookDBTable.local_buy_date;
            this.PackSize = myBookDBTable.pack_size;
            this.HasStruct = myBookDBTable.has_struct;
            this.FileType = myBookDBTable.file_type;
            this.CurrentPage = myBookDBTable.current_page;
            this.CurrentChapter = myBookDBTable.current_chapter;
            this.PdfBookmarks = myBookDBTable.pdf_bookmarks;
            this.EpubBookmarks = myBookDBTable.epub_bookmarks;
            this.BookRelated = myBookDBTable.related_book;
            this.BookRelatedScore = myBookDBTable.related_score;
            this.BookIDOffset = myBookDBTable.book_id_offset;
            this.SubsID = myBookDBTable.subs_id;
            this.SubsName = myBookDBTable.subs_name;
            // Goes through the custom setter, so the vertical and inverted flags are derived from
            // the stored number here as well.
            this.InvertReadDirection = myBookDBTable.invert_read_direction;
            this.BookThumbnailPath = myBookDBTable.thumbnail_path;
            this.ThumbnailEdition = myBookDBTable.thumbnail_edition;
            // The database column is valid_through_date, while JSON fills this same property from
            // borrow_expired_date.
            this.ValidThroughDate = myBookDBTable.valid_through_date;
            this.ValidThroughValidation = myBookDBTable.valid_through_validation;
            this.ExpireType = myBookDBTable.expire_type;
            this.AlterIsAvailable = myBookDBTable.alter_is_available;
            this.AlterFileType = myBookDBTable.alter_file_type;
            this.AlterBookFileSize = myBookDBTable.alter_book_file_size;
            this.AlterSampleFileSize = myBookDBTable.alter_sample_file_size;
            this.AlterBookEdition = myBookDBTable.alter_book_edition;
            this.AlterPackSize = myBookDBTable.alter_pack_size;
            this.AlterPageCount = myBookDBTable.alter_page_count;
            this.isUseAlter = myBookDBTable.is_use_alter;
            this.LastOpenDateAlter = myBookDBTable.last_open_date_alter;
            this.AlterEncOptkey = myBookDBTable.alter_enc_optkey;
            this.TocVer = myBookDBTable.toc_ver;
            this.SeriesID = myBookDBTable.series_id;
            this.SeriesName = myBookDBTable.series_name;
            this.SeriesIssueID = myBookDBTable.series_issue_id;
            this.EpubChapterCount = myBookDBTable.epub_chapter_count;
            this.ContentType = myBookDBTable.content_type;
            this.CurrentChapterAudio = myBookDBTable.current_chapter_audio;
            this.CurrentSecAudio = myBookDBTable.current_sec_audio;
            // Restores the stored capture hash into the private field, so checkAllowCapture
            // compares against it and getAllowCaptureCode returns it as is while it is non-empty.
            this.allowCaptureCode = myBookDBTable.allow_capture_code;
            this.IsFinished = myBookDBTable.is_finished;
            // The setters also turn null into an empty string; with the coalescing here, both stat
            // strings are non-null right after loading.
            this.ChapterStat = myBookDBTable.chapter_stat ?? string.Empty;
            this.LocalChapterStat = myBookDBTable.local_chapter_stat ?? string.Empty;

            // The audio chapter list is stored as a JSON string. If it is null or fails to
            // deserialize, AudioBookChapterList stays null and the rest of the row still loads.
            if (myBookDBTable.audio_book_chapter_list != null)
            {
                try
                {
                    this.AudioBookChapterList = JsonConvert.DeserializeObject<List<AudioChapter>>(myBookDBTable.audio_book_chapter_list);
                }
                catch (System.Exception)
                {
                    //Ignore
                }
            }
        }
        #endregion

        #region Properties that is map to JSON

        [JsonProperty("book_id")]
        public string BookID { get; set; }

        [JsonProperty("publisher_id"), JsonConverter(typeof(IntStringJsonConverter))]
        public int PublisherID { get; set; }

        [JsonProperty("category_id"), JsonConverter(typeof(IntStringJsonConverter))]
        public int CategoryID { get; set; }

        [JsonProperty("book_name")]
        public string BookName { get; set; }

        [JsonProperty("book_author")]
        public string BookAuthor { get; set; }

        [JsonProperty("book_file_size"), JsonConverter(typeof(IntStringJsonConverter))]
        public int BookFileSize { get; set; }

        [JsonProperty("book_file_count"), JsonConverter(typeof(IntStringJsonConverter))]
        public int BookFileCount { get; set; }

        [JsonProperty("sample_file_size"), JsonConverter(typeof(IntStringJsonConverter))]
        public int SampleFileSize { get; set; }

        [JsonProperty("sample_file_count"), JsonConverter(typeof(IntStringJsonConverter))]
        public int SampleFileCount { get; set; }

        [JsonProperty("book_related")]
        public string BookRelated { get; set; }

        [JsonProperty("is_sample"), JsonConverter(typeof(BoolJsonConverter))]
        public bool IsSample { get; set; }

        [JsonProperty("pack_size"), JsonConverter(typeof(IntStringJsonConverter))]
        public int PackSize { get; set; }

        [JsonProperty("file_type")]
        public string FileType { get; set; }

        [JsonProperty("has_struct"), JsonConverter(typeof(BoolJsonConverter))]
        public bool HasStruct { get; set; }
        
        [JsonProperty("book_related_score")]
        public string BookRelatedScore { get; set; }

        [JsonProperty("subs_id"), JsonConverter(typeof(IntStringJsonConverter))]
        public int SubsID { get; set; }

        [JsonProperty("book_id_offset"), JsonConverter(typeof(IntStringJsonConverter))]
        public int BookIDOffset { get; set; }

        /// <summary>
        /// Backing store for InvertReadDirection, which keeps the raw number while the two bool
        /// flags hold its meaning.
        /// </summary>
        private int _InvertReadDirection { get; set; }

        [JsonProperty("invert_read_direction")]
        public int InvertReadDirection {
            get { return _InvertReadDirection; }
            // Maps the raw value onto two exclusive flags: 2 sets only IsVerticalReadDirection, 1
            // sets only IsInvertReadDirection, and 0 or any other number clears both. Setting 1
            // after 2 therefore leaves vertical false and invert true.
            set { IsVerticalReadDirection = (value == 2); IsInvertReadDirection = (value == 1); _InvertReadDirection = value; }
        }

        /// <summary>
        /// Derived by the InvertReadDirection setter. Setting this flag directly does not change
        /// the stored number.
        /// </summary>
        public bool IsVerticalReadDirection { get; set; }
        public bool IsInvertReadDirection { get; set; }

        [JsonProperty("toc_ver"), JsonConverter(typeof(IntStringJsonConverter))]
        public int TocVer { get; set; }

        [JsonProperty("series_id"), JsonConverter(typeof(IntStringJsonConverter))]
        public int SeriesID { get; set; }

        [JsonProperty("series_issue_id"), JsonConverter(typeof(IntStringJsonConverter))]
        public int SeriesIssueID { get; set; }

        [JsonProperty("parent_package_book_id")]
        public string ParentPackageBookID { get; set; }

        [JsonProperty("thumbnail_edition"), JsonConverter(typeof(IntStringJsonConverter))]
        public int ThumbnailEdition { get; set; }

        [JsonProperty("book_edition"), JsonConverter(typeof(IntStringJsonConverter))]
        public int BookEdition { get; set; }

        [JsonProperty("series_name")]
        public string SeriesName { get; set; }

        [JsonProperty("epub_chapter_count"), JsonConverter(typeof(IntStringJsonConverter))]
        public int EpubChapterCount { get; set; }

        [JsonProperty("book_thumbnail_path")]
        public string BookThumbnailPath { get; set; }

        [JsonProperty("buy_date")]
        public string BuyDate { get; set; }

        [JsonProperty("expire_type")]
        public string ExpireType { get; set; }

        [JsonProperty("current_page_pdf"), JsonConverter(typeof(IntStringJsonConverter))]
        public int CurrentPagePdf { get; set; }

        [JsonProperty("reading_pdf_date")]
        public string ReadingPdfDate { get; set; }

        [JsonProperty("current_chapter_epub"), JsonConverter(typeof(IntStringJsonConverter))]
        public int CurrentChapterEpub { get; set; }

        [JsonProperty("current_position_epub"), JsonConverter(typeof(IntStringJsonConverter))]
        public int CurrentPositionEpub { get; set; }

        [JsonProperty("reading_epub_date")]
        public string ReadingEpubDate { get; set; }

        [JsonProperty("publisher_name")]
        public string PublisherName { get; set; }

        [JsonProperty("category_name")]
        public string CategoryName { get; set; }

        [JsonProperty("subs_name")]
        public string SubsName { get; set; }

        [JsonProperty("page_count"), JsonConverter(typeof(IntStringJsonConverter))]
        public int PageCount { get; set; }

        [JsonProperty("alter_is_available"), JsonConverter(typeof(BoolJsonConverter))]
        public bool AlterIsAvailable { get; set; }

        [JsonProperty("alter_book_file_size"), JsonConverter(typeof(IntStringJsonConverter))]
        public int AlterBookFileSize { get; set; }

        [JsonProperty("alter_book_file_count"), JsonConverter(typeof(IntStringJsonConverter))]
        public int AlterBookFileCount { get; set; }

        [JsonProperty("alter_sample_file_size"), JsonConverter(typeof(IntStringJsonConverter))]
        public int AlterSampleFileSize { get; set; }

        [JsonProperty("alter_sample_file_count"), JsonConverter(typeof(IntStringJsonConverter))]
        public int AlterSampleFileCount { get; set; }

        [JsonProperty("alter_pack_size"), JsonConverter(typeof(IntStringJsonConverter))]
        public int AlterPackSize { get; set; }

        [JsonProperty("alter_file_type")]
        public string AlterFileType { get; set; }

        [JsonProperty("alter_book_edition"), JsonConverter(typeof(IntStringJsonConverter))]
        public int AlterBookEdition { get; set; }

        [JsonProperty("alter_page_count"), JsonConverter(typeof(IntStringJsonConverter))]
        public int AlterPageCount { get; set; }

        [JsonProperty("pdf_start")]
        public string PdfStart { get; set; }

        [JsonProperty("pdf_end")]
        public string PdfEnd { get; set; }


        [JsonProperty("content_type")]
        public string ContentType { get; set; }

        #endregion

        public const string BOOK_EXPIRE_TYPE_BUNDLE = "bundle";
        public const string BOOK_EXPIRE_TYPE_PROMOTION = "promotion";
        public const string BOOK_EXPIRE_TYPE_BORROW = "borrow";

        private string _downloadDate;
        /// <summary>
        /// Changing the download date raises "Thumb", not "DownloadDate", so bindings on the
        /// thumbnail re-read their value.
        /// </summary>
        public string DownloadDate
        {
            get { return _downloadDate; }
            set { _downloadDate = value; RaisePropertyChanged("Thumb"); }
        }

        #region Other Properties
        public string LastOpenDate { get; set; }

        public string LastOpenDateAlter { get; set; }

        public string LocalBuyDate { get; set; }

        public string ValidThroughValidation { get; set; }

        [JsonProperty("borrow_expired_date")]
        public string ValidThroughDate { get; set; }

        [JsonProperty("is_use_alter"), JsonConverter(typeof(IntStringJsonConverter))]
        public int isUseAlter { get; set; }

        [JsonProperty("is_active"), JsonConverter(typeof(BoolJsonConverter))]
        public bool isActive { get; set; }

        public string AlterEncOptkey { get; set; }
        public string EncOptkey { get; set; }
        public bool HasNewEdition { get; set; }
        public bool IsNew { get; set; }

        public int CurrentPage { get; set; }
        public int CurrentChapter { get; set; }

        [JsonProperty("pdf_bookmarks")]
        public string PdfBookmarks { get; set; }

        [JsonProperty("epub_bookmarks")]
        public string EpubBookmarks { get; set; }

        public string Toc { get; set; }

        [JsonProperty("reading_audio_datetime")]
        public string ReadingAudioDateTime { get; set; }

        [JsonProperty("current_chapter_audio"), JsonConverter(typeof(IntStringJsonConverter))]
        public int CurrentChapterAudio { get; set; }

        [JsonProperty("current_sec_audio"), JsonConverter(typeof(IntStringJsonConverter))]
        public int CurrentSecAudio { get; set; }

        [JsonProperty("audio_chapter_list")]
        public List<AudioChapter> AudioBookChapterList { get; set; }

        [JsonProperty("is_finished"), JsonConverter(typeof(IntStringJsonConverter))]
        public int IsFinished { get; set; }

        /// <summary>
        /// Raw server chapter_stat JSON. LenientStringConverter handles the incoming JSON token for
        /// this property.
        /// </summary>
        private string _chapterStat = string.Empty;
        [JsonProperty("chapter_stat"), JsonConverter(typeof(LenientStringConverter))]
        public string ChapterStat
        {
            get { return _chapterStat; }
            set
            {
                // Null becomes an empty string, and both cache fields are cleared so ChapterStats
                // parses the new text on its next read.
                _chapterStat = value ?? string.Empty;
                _cachedChapterStats = null;
                _chapterStatsParsed = false;
            }
        }

        private string _localChapterStat = string.Empty;
        public string LocalChapterStat
        {
            get { return _localChapterStat; }
            set
            {
                // Same invalidation as ChapterStat, but for the locally computed snapshot that
                // LocalChapterStats parses.
                _localChapterStat = value ?? string.Empty;
                _cachedLocalChapterStats = null;
                _localChapterStatsParsed = false;
            }
        }

        /// <summary>
        /// A separate parsed flag is needed because ParseFromJsonString may return null. Without
        /// it, a null result would be parsed again on every read.
        /// </summary>
        private List<ChapterStatItem> _cachedChapterStats = null;
        private bool _chapterStatsParsed = false;
        /// <summary>
        /// Deserialized rows from the server's <c>chapter_stat</c> field.
        /// </summary>
        public List<ChapterStatItem> ChapterStats
        {
            get
            {
                // Parses once per value of _chapterStat. Setting ChapterStat clears the flag and
                // so triggers a new parse. The result can be null for empty, malformed or
                // non-array input.
                if (!_chapterStatsParsed)
                {
                    _cachedChapterStats = ChapterStatItem.ParseFromJsonString(_chapterStat);
                    _chapterStatsParsed = true;
                }
                return _cachedChapterStats;
            }
        }

        private List<ChapterStatItem> _cachedLocalChapterStats = null;
        private bool _localChapterStatsParsed = false;
        /// <summary>
        /// Server chapter stats are only usable when the array contains at least one chapter with
        /// strictly positive <c>char_count</c>.
        /// </summary>
        public bool HasUsableServerChapterStats
        {
            get
            {
                var list = ChapterStats;
                // A row counts only with ChapterNo of 0 or more and CharCount above 0. For
                // example, rows (0, 0) and (-1, 500) give false, and adding (3, 12.5) makes it
                // true. An empty or null list is never usable.
                return list != null && list.Any(i => i.ChapterNo >= 0 && i.CharCount > 0);
            }
        }

        public List<ChapterStatItem> LocalChapterStats
        {
            get
            {
                // Same lazy parse-and-cache scheme as ChapterStats, applied to LocalChapterStat.
                if (!_localChapterStatsParsed)
                {
                    _cachedLocalChapterStats = ChapterStatItem.ParseFromJsonString(_localChapterStat);
                    _localChapterStatsParsed = true;
                }
                return _cachedLocalChapterStats;
            }
        }

        /// <summary>
        /// Prefer server <c>chapter_stat</c>; fall back to the locally computed snapshot.
        /// </summary>
        public List<ChapterStatItem> EffectiveChapterStats
        {
            get
            {
                // Falls back to the local list whenever the server rows fail the usability test
                // above. The result can still be null when the local snapshot is empty or cannot
                // be parsed.
                return HasUsableServerChapterStats ? ChapterStats : LocalChapterStats;
            }
        }

        public bool CanMarkAsFinished
        {
            // Only full books can be marked finished. Sample copies, where IsSample is true,
            // always return false.
            get { return !IsSample; }
        }

        public string FinishedBadgeText
        {
            // Looked up on every read, so it follows the current translation without caching.
            get { return StringExtensions.Translate(Defines.LocString.BookFinishedBadgeText); }
        }

        [JsonProperty("allow_capture"), JsonConverter(typeof(BoolJsonConverter))]
        public bool allowCapture { get; set; }

        /// <summary>
        /// Cached MD5 hex of user ID, book ID and the allowCapture flag. It is empty until
        /// getAllowCaptureCode computes it or the database constructor restores it.
        /// </summary>
        private string allowCaptureCode = string.Empty;
        public string PercentRead
        {
            get
            {
                // The cast truncates toward zero before clamping. A raw value of 99.9 shows as
                // "99%", 134.7 as "100%", and -3 as "0%".
                var completedPercentage = (int)ReadingProgress.CalculateReadPercent(this);
                if (completedPercentage < 0)
                {
                    completedPercentage = 0;
                }
                else if (completedPercentage > 100)
                {
                    completedPercentage = 100;
                }
                return string.Format("{0}%", completedPercentage);
            }

            // The assigned value is ignored. Assigning anything only raises PercentRead, so
            // bindings re-read the recalculated percentage.
            set
            {
                RaisePropertyChanged("PercentRead");
            }
        }

        /// <summary>
        /// Starts as CANCELED. Every assignment raises a notification, even when the value does not
        /// change.
        /// </summary>
        private ReadingState _downloadState = ReadingState.CANCELED;
        public ReadingState DownloadState
        {
            get { return _downloadState; }
            set { _downloadState = value; RaisePropertyChanged(nameof(DownloadState)); }
        }

        private double _downloadPercent = 0;
        public double DownloadPercent
        {
            get { return _downloadPercent; }
            set
            {
                // Not range-checked. Whatever the caller passes is stored and announced.
                _downloadPercent = value;
                RaisePropertyChanged(nameof(DownloadPercent));
            }
        }

        public string ThumbPath
        {
            // Built from the book ID and thumbnail edition inside the cache folder. For book "A1"
            // at edition 3 the file name is "A1_3.jpeg", so a new edition points to a new file.
            get { return Path.Combine(AppPaths.GetCachePath(), $"{BookID}_{ThumbnailEdition}.jpeg"); }
            // The assigned value is ignored. A set only raises "Thumb" so that thumbnail bindings
            // refresh.
            set { RaisePropertyChanged("Thumb"); }
        }

        public bool hasToc()
        {
            // A TocVer of zero or less, including the default when JSON omitted toc_ver, means
            // there is no table of contents.
            return TocVer > 0;
        }

        public string getAllowCaptureCode()
        {
            // Computes the hash only when the cached code is null or empty. Once set, it is not
            // recomputed, even if allowCapture or the current user changes.
            if (allowCaptureCode == null || allowCaptureCode.IsEmpty())
            {
                // bool.ToString() yields "True" or "False", so the hashed text is user ID, then
                // book ID, then that word, with no separators.
                string str =  ServiceRegistry.GetHostProvider().GetCurrentUser().UserID + BookID + allowCapture.ToString() ;
                this.allowCaptureCode = TextCrypto.ComputeMd5Hex(str);
            }
            return allowCaptureCode;
        }

        public bool checkAllowCapture()
        {
            // Hashes the text with "True" fixed in place of the flag. The check passes only when
            // the stored code was produced while allowCapture was true for the same user and book.
            // An empty stored code never matches.
            string str =  ServiceRegistry.GetHostProvider().GetCurrentUser().UserID + BookID + true.ToString();
            return TextCrypto.ComputeMd5Hex(str) == allowCaptureCode;
        }
        #endregion
    }

    /// <summary>
    /// One server sync or listing response. Json.NET fills it, and ShelfBooks gives callers a
    /// non-null book array whichever key the server used.
    /// </summary>
    internal class BookDataModel
    {
        public BookDataModel() { }

        /// <summary>
        /// Has no JsonProperty name, so Json.NET matches it by the property name "Update"
        /// (case-insensitively on read).
        /// </summary>
        [JsonConverter(typeof(BoolJsonConverter))]
        public bool Update { get; set; }

        [JsonProperty("latest_app_ver")]
        public string LatestAppVer { get; set; }

        [JsonProperty("max_latest_app_ver")]
        public string MaxLatestAppVer { get; set; }

        [JsonProperty("win_latest_app_ver")]
        public string WinLatestAppVer { get; set; }

        [JsonProperty("bundle_type_list")]
        public object BundleTypeList { get; set; }

        [JsonProperty("server_datetime")]
        public string ServerDateTime { get; set; }

        [JsonProperty("server_verifycode")]
        public string ServerVerifyCode { get; set; }

        [JsonProperty("version"), JsonConverter(typeof(IntStringJsonConverter))]
        public int Version { get; set; }

        [JsonProperty("version_type")]
        public string VersionType { get; set; }

        /// <summary>
        /// The total amount of specific data
        /// </summary>
        [JsonProperty("count")]
        public int Count { get; set; }

        [JsonProperty("bundle_type"), JsonConverter(typeof(IntStringJsonConverter))]
        public int BundleType { get; set; }

        [JsonProperty("books")]
        public Book[] Books { get; set; }

        [JsonProperty("books_in_shelf")]
        public Book[] BooksInShelf { get; set; }

        /// <summary>Backend flag: whether another page is available.</summary>
        [JsonProperty("has_next_page"), JsonConverter(typeof(BoolIntJsonConverter))]
        public bool HasNextPage {get; set;}

        /// <summary>Page size echoed by the server for pagination.</summary>
        [JsonProperty("result_per_page")]
        public int? ResultPerPage { get; set; }

        /// <summary>
        /// Book rows for this response: prefers <see cref="BooksInShelf"/> when present, otherwise <see cref="Books"/>.
        /// </summary>
        [JsonIgnore]
        public Book[] ShelfBooks =>
            BooksInShelf ?? Books ?? Array.Empty<Book>();

        [JsonProperty("books_deleted")]
        public string[] BooksDeleted { get; set; }

        [JsonProperty("books_moved_to_cloud")]
        public string[] BooksMoveToCloud { get; set; }

        [JsonProperty("server_timestamp")]
        public string ServerTimeStamp { get; set; }
    }

    /// <summary>
    /// One row of the server <c>chapter_stat</c> array
    /// </summary>
    public class ChapterStatItem
    {
        /// <summary>
        /// Parameterless constructor used by Json.NET and by the object initializers in the helpers
        /// below.
        /// </summary>
        public ChapterStatItem() { }

        [JsonProperty("chapter_no")]
        public int ChapterNo { get; set; }

        /// <summary>
        /// Held as a double so fractional counts from the server keep their value through parsing.
        /// </summary>
        [JsonProperty("char_count")]
        public double CharCount { get; set; }

        /// <summary>
        /// Parse the backend <c>chapter_stat</c> JSON into structured rows.
        /// </summary>
        public static List<ChapterStatItem> ParseFromJsonString(string json)
        {
            // Null, empty and whitespace-only input return null, not an empty list, which callers
            // treat as "no stats".
            if (string.IsNullOrWhiteSpace(json))
            {
                return null;
            }
            try
            {
                // A root that is valid JSON but not an array, such as an object or a number,
                // returns null. Malformed text throws and is turned into null by the outer catch.
                var array = Newtonsoft.Json.Linq.JToken.Parse(json) as Newtonsoft.Json.Linq.JArray;
                if (array == null)
                {
                    return null;
                }
                // An empty JSON array returns an empty list, not null. An empty list still fails
                // HasUsableServerChapterStats because it has no rows.
                var list = new List<ChapterStatItem>();
                foreach (var token in array)
                {
                    // Elements that are not objects are skipped, so a stray number or string in
                    // the array does not stop the rest from being read.
                    var obj = token as Newtonsoft.Json.Linq.JObject;
                    if (obj == null)
                    {
                        continue;
                    }
                    // Keys are read through AlriniaConstant constants, not the JsonProperty names
                    // declared above on this class.
                    var chapterNo = obj[AlriniaConstant.BOOK_EXPIRE_KEY_CHAPTER_NO];
                    var charCount = obj[AlriniaConstant.BOOK_EXPIRE_KEY_CHAR_COUNT];
                    // A row missing either key, or holding JSON null in either, is dropped. For
                    // [good, missing count, 5], only the first element becomes an item.
                    if (chapterNo == null || charCount == null || chapterNo.Type == Newtonsoft.Json.Linq.JTokenType.Null || charCount.Type == Newtonsoft.Json.Linq.JTokenType.Null)
                    {
                        continue;
                    }
                    // The inner catch drops only the row whose values will not convert to int or
                    // double, such as a non-numeric string, and keeps the rows already parsed.
                    try
                    {
                        list.Add(new ChapterStatItem
                        {
                            ChapterNo = chapterNo.Value<int>(),
                            CharCount = charCount.Value<double>()
                        });
                    }
                    catch (Exception)
                    {
                    }
                }
                return list;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Serialize the character counts per spine index into a JSON array string suitable for
        /// the server's <c>chapter_stat</c> field. The array is keyed by spine index.
        /// </summary>
        public static string ToJsonString(IList<double> charCountsBySpineIndex)
        {
            // Null or empty input gives an empty string, and storing that in ChapterStat or
            // LocalChapterStat leads back to a null parse.
            if (charCountsBySpineIndex == null || charCountsBySpineIndex.Count == 0)
            {
                return string.Empty;
            }
            var items = new List<ChapterStatItem>();
            // Each list index becomes the chapter number. For [1200, 0, 850.5] the rows are (0,
            // 1200), (1, 0) and (2, 850.5), and zero counts are kept.
            for (int i = 0; i < charCountsBySpineIndex.Count; i++)
            {
                items.Add(new ChapterStatItem
                {
                    ChapterNo = i,
                    CharCount = charCountsBySpineIndex[i]
                });
            }
            try
            {
                // Serialized with this class's JsonProperty names. A serialization failure gives
                // an empty string, not an exception.
                return JsonConvert.SerializeObject(items);
            }
            catch (Exception)
            {
                return string.Empty;
            }
        }
    }

}
