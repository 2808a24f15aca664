/*
 * Flattens a Book into a row of the mybooks table for Dapper.Contrib. The constructor copies each
 * book field into its matching snake_case column. It also builds a per-user primary key, so the
 * same book owned by two users gives two rows, and serializes the audio chapter list to JSON text.
 * The parameterless constructor leaves every column at its default for later assignment.
 */
using valtara.Business.MyBook.Model;
using Dapper.Contrib.Extensions;
using Newtonsoft.Json;
using System;

namespace valtara.DataAccess.Database.MyBookDB
{
    [Table("mybooks")]
    public class MyBookDBTable
    {
        /// <summary>
        /// Leaves every column at its type default: null strings, 0 ints and false bools.
        /// </summary>
        public MyBookDBTable() { }

        /// <summary>
        /// The book parameter is typed as Object but cast straight to Book, so passing anything
        /// else throws InvalidCastException before any column is set. The columns
        /// enc_book_filename, enc_page_loaded, is_active, is_new and collection_id are not set here
        /// and keep their defaults of null, false or 0.
        /// </summary>
        public MyBookDBTable(string userName, Object book)
        {
            Book mybook = (Book)book;
            // The key combines user and book: user "reader1" with BookID "B100" gives
            // "reader1_B100", so a given book id can appear only once per user.
            combined_primary_key = userName + "_" + mybook.BookID;
            user_name = userName;
            book_id = mybook.BookID;
            book_edition = mybook.BookEdition;
            book_name = mybook.BookName;
            author = mybook.BookAuthor;
            publisher_id = mybook.PublisherID;
            publisher_name = mybook.PublisherName;
            category_id = mybook.CategoryID;
            category_name = mybook.CategoryName;
            is_sample = mybook.IsSample;
            book_filesize = mybook.BookFileSize;
            sample_filesize = mybook.SampleFileSize;
            buy_date = mybook.BuyDate;
            page_count = mybook.PageCount;
            enc_optkey = mybook.EncOptkey;
            current_page = mybook.CurrentPage;
            has_new_edition = mybook.HasNewEdition;
            download_date = mybook.DownloadDate;
            last_open_date = mybook.LastOpenDate;
            local_buy_date = mybook.LocalBuyDate;
            pack_size = mybook.PackSize;
            has_struct = mybook.HasStruct;
            file_type = mybook.FileType;
            current_chapter = mybook.CurrentChapter;
            pdf_bookmarks = mybook.PdfBookmarks;
            epub_bookmarks = mybook.EpubBookmarks;
            related_book = mybook.BookRelated;
            related_score = mybook.BookRelatedScore;
            book_id_offset = mybook.BookIDOffset;
            subs_id = mybook.SubsID;
            subs_name = mybook.SubsName;
            invert_read_direction = mybook.InvertReadDirection;
            thumbnail_path = mybook.BookThumbnailPath;
            thumbnail_edition = mybook.ThumbnailEdition;
            valid_through_date = mybook.ValidThroughDate;
            valid_through_validation = mybook.ValidThroughValidation;
            expire_type = mybook.ExpireType;
            alter_is_available = mybook.AlterIsAvailable;
            alter_file_type = mybook.AlterFileType;
            alter_book_file_size = mybook.AlterBookFileSize;
            alter_sample_file_size = mybook.AlterSampleFileSize;
            alter_book_edition = mybook.AlterBookEdition;
            alter_pack_size = mybook.AlterPackSize;
            alter_page_count = mybook.AlterPageCount;
            is_use_alter = mybook.isUseAlter;
            last_open_date_alter = mybook.LastOpenDateAlter;
            alter_enc_optkey = mybook.AlterEncOptkey;
            toc = mybook.Toc;
            toc_ver = mybook.TocVer;
            series_id = mybook.SeriesID;
            series_name = mybook.SeriesName;
            series_issue_id = mybook.SeriesIssueID;
            epub_chapter_count = mybook.EpubChapterCount;
            content_type = mybook.ContentType;
            current_chapter_audio = mybook.CurrentChapterAudio;
            current_sec_audio = mybook.CurrentSecAudio;
            // Unlike the neighbouring columns, this value comes from the getAllowCaptureCode
            // method rather than a property.
            allow_capture_code = mybook.getAllowCaptureCode();
            is_finished = mybook.IsFinished;
            // Null chapter stats are stored as empty strings, so these two columns are never null
            // for rows built here.
            chapter_stat = mybook.ChapterStat ?? string.Empty;
            local_chapter_stat = mybook.LocalChapterStat ?? string.Empty;

            // A null chapter list leaves audio_book_chapter_list null. Otherwise the column holds
            // the list as JSON text; if serialization throws, the exception is dropped and the
            // column also stays null.
            if (mybook.AudioBookChapterList != null)
            {
                try
                {
                    // Serialization uses Json.NET default settings, so the chapter objects'
                    // property names become the JSON keys.
                    audio_book_chapter_list = JsonConvert.SerializeObject(mybook.AudioBookChapterList);
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// ExplicitKey tells Dapper.Contrib that the key value comes from the object rather than
        /// from the database, so combined_primary_key must be set before insert.
        /// </summary>
        [ExplicitKey]
        public string? combined_primary_key { get; set; }
        /// <summary>
        /// user_name and book_id separately hold the two parts that are joined into
        /// combined_primary_key.
        /// </summary>
        public string? user_name { get; set; }
        public string? book_id { get; set; }
        public int book_edition { get; set; }
        public string? book_name { get; set; }
        public string? author { get; set; }
        public int publisher_id { get; set; }
        public string? publisher_name { get; set; }
        public int category_id { get; set; }
        public string? category_name { get; set; }
        public bool is_sample { get; set; }
        public string? enc_book_filename { get; set; }
        public int book_filesize { get; set; }
        public int sample_filesize { get; set; }
        public string? buy_date { get; set; }
        public int page_count { get; set; }
        public string? enc_page_loaded { get; set; }
        /// <summary>
        /// enc_optkey and alter_enc_optkey are copied exactly as stored on the Book, with no
        /// transformation here.
        /// </summary>
        public string? enc_optkey { get; set; }
        public int current_page { get; set; }
        public bool is_active { get; set; }
        public bool has_new_edition { get; set; }
        public bool is_new { get; set; }
        public string? download_date { get; set; }
        public string? last_open_date { get; set; }
        public string? local_buy_date { get; set; }
        public int pack_size { get; set; }
        public bool has_struct { get; set; }
        public string? file_type { get; set; }
        public int current_chapter { get; set; }
        public string? pdf_bookmarks { get; set; }
        public string? epub_bookmarks { get; set; }
        public int collection_id { get; set; }
        public string? related_book { get; set; }
        public string? related_score { get; set; }
        public int book_id_offset { get; set; }
        public int subs_id { get; set; }
        public string? subs_name { get; set; }
        public int invert_read_direction { get; set; }
        public string? thumbnail_path { get; set; }
        public int thumbnail_edition { get; set; }
        public string? valid_through_date { get; set; }
        public string? expire_type { get; set; }
        public string? valid_through_validation { get; set; }
        public bool alter_is_available { get; set; }
        public string? alter_file_type { get; set; }
        public int alter_book_file_size { get; set; }
        public int alter_sample_file_size { get; set; }
        public int alter_book_edition { get; set; }
        public int alter_pack_size { get; set; }
        public int alter_page_count { get; set; }
        public int is_use_alter { get; set; }
        public string? last_open_date_alter { get; set; }
        public string? alter_enc_optkey { get; set; }
        public string? toc { get; set; }
        public int toc_ver { get; set; }
        public int series_id { get; set; }
        public string? series_name { get; set; }
        public int series_issue_id { get; set; }
        public int epub_chapter_count { get; set; }

        public string? content_type { get; set; }
        public int current_chapter_audio { get; set; }
        public int current_sec_audio { get; set; }
        public string? audio_book_chapter_list { get; set; }
        public string? allow_capture_code { get; set; }
        public int is_finished { get; set; }
        public string? chapter_stat { get; set; }
        public string? local_chapter_stat { get; set; }
    }
}
