/*
 * Holds one tile of a book shelf: a group of books plus display flags, built on NotifyingModel so
 * bindings can be told when something changes. A tile is built either empty around a tag or around
 * a single book, whose BookID becomes the tag, and Books can grow afterwards. The thumbnail paths,
 * the opacity flag and the filter flags are computed from Books and the flags on each read, so
 * they are never stored. The setters of the path and opacity properties, and ViewLoadCover, only
 * raise change notifications so that bindings read those values again. Of the stored properties,
 * only IsSelected, IsBookDownloadFinish and IsManageBook raise notifications when set.
 */
using System;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using System.Windows;


namespace App.Views
{
    internal sealed class BookShelfItem : NotifyingModel
    {
        /// <summary>
        /// Starts true, so a tile reads as finished downloading until something sets it false.
        /// </summary>
        private bool isBookDownloadFinish = true;

        public BookShelfItem()
        {
        }

        /// <summary>
        /// Builds an empty tile keyed by tag and marked selected, with books added to Books
        /// afterwards. The parameterless constructor leaves Books null, and every computed property
        /// below reads Books, so one of these two constructors or a Books assignment must come
        /// first.
        /// </summary>
        public BookShelfItem(string shelfMode, string tag)
        {
            this.Books = new System.Collections.ObjectModel.ObservableCollection<valtara.Business.MyBook.Model.Book>();
            this.ShelfMode = shelfMode;
            this.Tag = tag;
            this.IsSelected = true;
        }

        /// <summary>
        /// Builds a one-book tile whose tag is the book's BookID, with an empty title and series
        /// and issue-number display off; FirstThumbPath then points at that book's cover.
        /// </summary>
        public BookShelfItem(valtara.Business.MyBook.Model.Book book, string shelfMode, bool isExpired, bool isSelected, bool isManageBook)
        {
            this.Books = new System.Collections.ObjectModel.ObservableCollection<valtara.Business.MyBook.Model.Book>
            {
                book
            };
            this.ShelfMode = shelfMode;
            this.IsExpired = isExpired;
            this.Title = string.Empty;
            this.IsSeries = false;
            this.IsShowIssueNumber = false;
            this.Tag = book.BookID;
            this.IsSelected = isSelected;
            this.IsManageBook = isManageBook;
        }
        private System.Collections.ObjectModel.ObservableCollection<valtara.Business.MyBook.Model.Book> books;

        public System.Collections.ObjectModel.ObservableCollection<valtara.Business.MyBook.Model.Book> Books
        {
            get
            {
                return this.books;
            }
            set
            {
                this.books = value;
            }
        }
        private string title;

        public string Title
        {
            get
            {
                return this.title;
            }
            set
            {
                this.title = value;
            }
        }
        private string tag;

        public string Tag
        {
            get
            {
                return this.tag;
            }
            set
            {
                this.tag = value;
            }
        }
        private bool isSeries;

        public bool IsSeries
        {
            get
            {
                return this.isSeries;
            }
            set
            {
                this.isSeries = value;
            }
        }
        private bool isShowIssueNumber;

        public bool IsShowIssueNumber
        {
            get
            {
                return this.isShowIssueNumber;
            }
            set
            {
                this.isShowIssueNumber = value;
            }
        }
        private bool isExpired;

        public bool IsExpired
        {
            get
            {
                return this.isExpired;
            }
            set
            {
                this.isExpired = value;
            }
        }
        private string shelfMode;

        public string ShelfMode
        {
            get
            {
                return this.shelfMode;
            }
            set
            {
                this.shelfMode = value;
            }
        }
        private bool child;

        /// <summary>
        /// Marks an entry that the cover worker passes over; false unless something sets it.
        /// </summary>
        public bool Child
        {
            get
            {
                return this.child;
            }
            set
            {
                this.child = value;
            }
        }
        /// <summary>
        /// Backs IsSelected; because the field is public, writing it directly skips the
        /// notifications the property raises.
        /// </summary>
        public bool selectedFlag;
        public bool IsSelected
        {
            get
            {
                return this.selectedFlag;
            }
            set
            {
                this.selectedFlag = value;
                // The second name is the same one IsOpacity's setter raises, so a selection change
                // also makes the dimmed state, which depends on IsSelected, be read again.
                this.RaisePropertyChanged(CallerCheck.GetString(1061100368));
                this.RaisePropertyChanged(CallerCheck.GetString(1061100367));
            }
        }
        public bool IsBookDownloadFinish
        {
            get
            {
                return this.isBookDownloadFinish;
            }
            set
            {
                this.isBookDownloadFinish = value;
                this.RaisePropertyChanged(CallerCheck.GetString(1061100415));
            }
        }
        /// <summary>
        /// Returns null for an empty tile; otherwise it gives the first book's cover file in the
        /// cache folder, named from a format string filled with BookID and ThumbnailEdition, so a
        /// new edition maps to a new file name. The setter ignores its value and only raises a
        /// notification.
        /// </summary>
        public string FirstThumbPath
        {
            get
            {
                bool flag = this.books.Count <= 0;
                string result;
                if (flag)
                {
                    result = null;
                }
                else
                {
                    result = System.IO.Path.Combine(AppPaths.GetCachePath(), string.Format(CallerCheck.GetString(1061145231), this.books[0].BookID, this.books[0].ThumbnailEdition));
                }
                return result;
            }
            set
            {
                this.RaisePropertyChanged(CallerCheck.GetString(1061100180));
            }
        }

        /// <summary>
        /// Works like FirstThumbPath for the second book, and returns null when the tile has fewer
        /// than two books.
        /// </summary>
        public string SecondThumbPath
        {
            get
            {
                bool flag = this.books.Count <= 1;
                string result;
                if (flag)
                {
                    result = null;
                }
                else
                {
                    result = System.IO.Path.Combine(AppPaths.GetCachePath(), string.Format(CallerCheck.GetString(1061145231), this.books[1].BookID, this.books[1].ThumbnailEdition));
                }
                return result;
            }
            set
            {
                this.RaisePropertyChanged(CallerCheck.GetString(1061100175));
            }
        }

        /// <summary>
        /// Gives the third book's cover, or null below three books, so a tile yields at most three
        /// cover paths.
        /// </summary>
        public string ThirdThumbPath
        {
            get
            {
                bool flag = this.books.Count <= 2;
                string result;
                if (flag)
                {
                    result = null;
                }
                else
                {
                    result = System.IO.Path.Combine(AppPaths.GetCachePath(), string.Format(CallerCheck.GetString(1061145231), this.books[2].BookID, this.books[2].ThumbnailEdition));
                }
                return result;
            }
            set
            {
                this.RaisePropertyChanged(CallerCheck.GetString(1061100217));
            }
        }

        /// <summary>
        /// A tile is dimmed when it is expired or not selected. An expired tile gives true whatever
        /// the selection; a tile that is not expired and is selected gives false. Setting this
        /// property only raises the notification.
        /// </summary>
        public bool IsOpacity
        {
            get
            {
                return this.IsExpired || !this.IsSelected;
            }
            set
            {
                this.RaisePropertyChanged(CallerCheck.GetString(1061100367));
            }
        }
        // The filters of the shelf (BookShelfViewModel.ApplyFilterKey). A tile matches when one of its books does.
        public bool IsBookUnRead => this.Books.Any(b => b.IsFinished != 1 && ReadingProgress.CalculateReadPercent(b) <= 0);

        /// <summary>
        /// Unread and in-progress split unfinished books by read percent: 0 or less counts as
        /// unread, above 0 as in progress, and IsFinished equal to 1 excludes a book from both. A
        /// tile with one book at 0 percent and one at 40 matches both filters.
        /// </summary>
        public bool IsBookInProgress => this.Books.Any(b => b.IsFinished != 1 && ReadingProgress.CalculateReadPercent(b) > 0);

        public bool IsBookFinishRead => this.Books.Any(b => b.IsFinished == 1);

        /// <summary>
        /// A book counts as downloaded when its DownloadDate is non-empty. IsBookNotDownload is the
        /// exact negation, so an empty tile reads as not downloaded.
        /// </summary>
        public bool IsBookDownload => this.Books.Any(b => !string.IsNullOrEmpty(b.DownloadDate));

        public bool IsBookNotDownload => !this.IsBookDownload;

        /// <summary>
        /// Each sharing filter compares ExpireType with one Book constant, so a single book matches
        /// at most one of the two.
        /// </summary>
        public bool IsBookIsFamiShare => this.Books.Any(b => b.ExpireType == valtara.Business.MyBook.Model.Book.BOOK_EXPIRE_TYPE_BUNDLE);

        public bool IsBookIsShare => this.Books.Any(b => b.ExpireType == valtara.Business.MyBook.Model.Book.BOOK_EXPIRE_TYPE_BORROW);

        /// <summary>Read to the end but not yet marked finished.</summary>
        public bool IsLikelyFinished => this.Books.Any(b => b.CanMarkAsFinished && b.IsFinished != 1 && ReadingProgress.CalculateReadPercent(b) >= 100);

        /// <summary>Tells the view that a cover file has arrived (name: First/Second/ThirdThumbPath).</summary>
        public void ViewLoadCover(string propertyName)
        {
            // Raising one of the thumbnail property names makes bindings call that getter again,
            // which recomputes the path.
            this.RaisePropertyChanged(propertyName);
        }

        public bool manageFlag;
        public bool IsManageBook
        {
            get
            {
                return this.manageFlag;
            }
            set
            {
                this.manageFlag = value;
                // Only this one name is raised, since none of the computed properties depends on
                // the manage flag.
                this.RaisePropertyChanged(CallerCheck.GetString(1061100244));
            }
        }
    }
}
