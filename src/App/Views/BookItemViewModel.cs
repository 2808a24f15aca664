/*
 * Wraps either a title list or a single book for display and reports changes through
 * INotifyPropertyChanged. The stored properties (IDs, names, date, book array, open flag) raise
 * PropertyChanged on every set. The other properties are computed from BookList on each read: two
 * or more books mark a series, and author, publisher and thumbnails come from the first entries.
 * Setters of computed properties either store nothing or write into the first Book, and then
 * notify so listeners read the getter again.
 */
using System.ComponentModel;
using valtara.Business.MyBook.Model;
using valtara.Business.MyCloud.Model;


namespace App.Views
{
    internal sealed class BookItemViewModel : INotifyPropertyChanged
    {
        private int subsId;
        private string subsName;
        private int seriesId;
        private string seriesName;
        private string createDate;
        private Book[] bookList;
        private bool isOpenSeries;

        /// <summary>
        /// Both IDs stay 0 when the source has no value, and LabelName treats 0 as absent because
        /// it tests for IDs above zero.
        /// </summary>
        public BookItemViewModel(TitleList titleList)
        {
            if (titleList.SubsID.HasValue)
            {
                SubsID = titleList.SubsID.Value;
            }
            SubsName = titleList.SubsName;
            SeriesName = titleList.SeriesName;
            if (titleList.SeriesID.HasValue)
            {
                SeriesID = titleList.SeriesID.Value;
            }
            CreateDate = titleList.CreateDate;
            BookList = titleList.BookList;
        }

        /// <summary>
        /// A one-element list makes IsSeries false and LabelName the book's own name, while the IDs
        /// and names keep their defaults.
        /// </summary>
        public BookItemViewModel(Book book)
        {
            BookList = new Book[1];
            BookList[0] = book;
        }

        /// <summary>
        /// BookList stays null, so every computed property reads as false or an empty string.
        /// </summary>
        public BookItemViewModel()
        {
            SeriesName = CallerCheck.anw(1061146385);
        }

        public int SubsID
        {
            get
            {
                return subsId;
            }
            set
            {
                subsId = value;
                RaisePropertyChanged(CallerCheck.anw(1061146371));
            }
        }

        public string SubsName
        {
            get
            {
                return subsName;
            }
            set
            {
                subsName = value;
                RaisePropertyChanged(CallerCheck.anw(1061146422));
            }
        }

        public int SeriesID
        {
            get
            {
                return seriesId;
            }
            set
            {
                seriesId = value;
                RaisePropertyChanged(CallerCheck.anw(1061146407));
            }
        }

        public string SeriesName
        {
            get
            {
                return seriesName;
            }
            set
            {
                seriesName = value;
                RaisePropertyChanged(CallerCheck.anw(1061146408));
            }
        }

        public string CreateDate
        {
            get
            {
                return createDate;
            }
            set
            {
                createDate = value;
                RaisePropertyChanged(CallerCheck.anw(1061146439));
            }
        }

        public Book[] BookList
        {
            get
            {
                return bookList;
            }
            set
            {
                bookList = value;
                RaisePropertyChanged(CallerCheck.anw(1061146486));
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Nothing happens when no handler is attached.
        /// </summary>
        public void RaisePropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged((object)this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// True only for two or more books; a null or single-book list gives false.
        /// </summary>
        public bool IsSeries
        {
            get
            {
                if (BookList == null)
                {
                    return false;
                }
                if (BookList.Length > 1)
                {
                    return true;
                }
                return false;
            }
            // Stores nothing: it raises a notification only when the assigned value differs from
            // the computed one, so listeners read the getter again.
            set
            {
                if (value != IsSeries)
                {
                    RaisePropertyChanged(CallerCheck.anw(1061146471));
                }
            }
        }

        /// <summary>
        /// For two or more books it returns SeriesName if seriesId is above 0, else SubsName if
        /// subsId is above 0, else empty. Exactly one book gives its BookName, and a null or empty
        /// list gives an empty string. Example: three books with seriesId 0 and subsId 7 give
        /// SubsName.
        /// </summary>
        public string LabelName
        {
            get
            {
                if (BookList == null)
                {
                    return string.Empty;
                }
                if (BookList.Length > 1)
                {
                    if (seriesId > 0)
                    {
                        return SeriesName;
                    }
                    if (subsId > 0)
                    {
                        return SubsName;
                    }
                    return string.Empty;
                }
                if (BookList.Length == 1)
                {
                    return BookList[0].BookName;
                }
                return string.Empty;
            }
            // Writes the new name into the first book, so BookList must hold at least one entry
            // here.
            set
            {
                if (value != LabelName)
                {
                    BookList[0].BookName = value;
                    RaisePropertyChanged(CallerCheck.anw(1061146472));
                }
            }
        }

        /// <summary>
        /// Reads the first book, so a non-null BookList needs at least one entry or the index
        /// throws.
        /// </summary>
        public string AuthorName
        {
            get
            {
                if (BookList == null)
                {
                    return string.Empty;
                }
                return BookList[0].BookAuthor;
            }
            set
            {
                if (value != AuthorName)
                {
                    BookList[0].BookAuthor = value;
                    RaisePropertyChanged(CallerCheck.anw(1061146264));
                }
            }
        }

        /// <summary>
        /// Follows the same rules as AuthorName, using the first book's publisher.
        /// </summary>
        public string PublisherName
        {
            get
            {
                if (BookList == null)
                {
                    return string.Empty;
                }
                return BookList[0].PublisherName;
            }
            set
            {
                if (value != PublisherName)
                {
                    BookList[0].PublisherName = value;
                    RaisePropertyChanged(CallerCheck.anw(1061146295));
                }
            }
        }

        public string ThumbPath
        {
            get
            {
                if (BookList == null)
                {
                    return string.Empty;
                }
                return BookList[0].ThumbPath;
            }
            // Stores nothing and only notifies when the value differs from the first book's
            // thumbnail path.
            set
            {
                if (value != ThumbPath)
                {
                    RaisePropertyChanged(CallerCheck.anw(1061145277));
                }
            }
        }

        /// <summary>
        /// With two books ThumbPathTwo reads book 1, while ThumbPathThree falls back to book 0.
        /// </summary>
        public string ThumbPathTwo
        {
            get
            {
                if (BookList == null)
                {
                    return string.Empty;
                }
                if (BookList.Length > 1)
                {
                    return BookList[1].ThumbPath;
                }
                return BookList[0].ThumbPath;
            }
            set
            {
                if (value != ThumbPathTwo)
                {
                    RaisePropertyChanged(CallerCheck.anw(1061146275));
                }
            }
        }

        /// <summary>
        /// Falls back to the first book's path unless there are at least three books.
        /// </summary>
        public string ThumbPathThree
        {
            get
            {
                if (BookList == null)
                {
                    return string.Empty;
                }
                if (BookList.Length > 2)
                {
                    return BookList[2].ThumbPath;
                }
                return BookList[0].ThumbPath;
            }
            set
            {
                if (value != ThumbPathThree)
                {
                    RaisePropertyChanged(CallerCheck.anw(1061146320));
                }
            }
        }

        /// <summary>
        /// Plain stored flag, not derived from BookList; every set notifies, even with an unchanged
        /// value.
        /// </summary>
        public bool IsOpenSeries
        {
            get
            {
                return isOpenSeries;
            }
            set
            {
                isOpenSeries = value;
                RaisePropertyChanged(CallerCheck.anw(1061146315));
            }
        }

        /// <summary>
        /// Text comes from StringExtensions.Translate on each read; the setter ignores its value
        /// and only raises a notification.
        /// </summary>
        public string RestoreLabel
        {
            get
            {
                return StringExtensions.Translate(CallerCheck.anw(1061141696));
            }
            set
            {
                RaisePropertyChanged(CallerCheck.anw(1061146360));
            }
        }

        /// <summary>
        /// Same pattern as RestoreLabel, with a different argument to Translate.
        /// </summary>
        public string DeleteLabel
        {
            get
            {
                return StringExtensions.Translate(CallerCheck.anw(1061134689));
            }
            set
            {
                RaisePropertyChanged(CallerCheck.anw(1061146133));
            }
        }
    }
}
