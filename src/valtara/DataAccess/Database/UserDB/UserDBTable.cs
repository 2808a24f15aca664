/*
 * Maps one user row of an SQLite table to and from a business user model for Dapper.Contrib, with
 * user_name as the key. Rows read from the database are built through the empty constructor, and
 * the property initializers supply defaults for the preference columns. Saving starts from a
 * UserModel passed to the second constructor, which copies every mapped value and turns boolean
 * model flags into 0/1 integers for storage. The preference, theme, address and news-feed date
 * defaults apply only to instances built with the empty constructor, because the model constructor
 * overwrites all of those columns.
 */
namespace valtara.DataAccess.Database.UserDB
{
    using valtara.Business.User.Model;
    using valtara.Resource.Constants;

    /// <summary>
    /// User database table for SQLite data persistence.
    /// Maps to the 'user' table in the database.
    /// Stores user profile, preferences, and session information.
    /// </summary>
    [Dapper.Contrib.Extensions.Table("user")]
    public class UserDBTable
    {
        /// <summary>
        /// Gets or sets whether sync reading page is enabled.
        /// </summary>
        public int is_sync_reading_page { get; set; } = 1;

        /// <summary>
        /// Gets or sets whether sync across device is enabled.
        /// </summary>
        public int is_sync_across_device { get; set; } = 1;

        /// <summary>
        /// Gets or sets whether reader transition is enabled.
        /// </summary>
        public int enable_reader_transition { get; set; } = 1;

        /// <summary>
        /// Gets or sets the system theme preference.
        /// </summary>
        public string system_theme { get; set; } = AppConstants.DEFAULT_THEME;

        /// <summary>
        /// Gets or sets the last known IP address.
        /// </summary>
        public string ip_address { get; set; } = string.Empty;

        /// <summary>
        /// Gets or sets whether original font is enabled.
        /// </summary>
        public int enable_original_font { get; set; } = 1;

        /// <summary>
        /// Gets or sets the mark as finish option.
        /// </summary>
        public int mark_as_finish_option { get; set; } = 1;

        /// <summary>
        /// Gets or sets the last close news feed bubble date.
        /// </summary>
        public string last_close_news_feed_bubble_date { get; set; } = string.Empty;
        /// <summary>
        /// Parameterless constructor that Dapper can use when materializing rows; any column
        /// missing from the result set keeps its initializer default or null.
        /// </summary>
        public UserDBTable()
        {
        }
        /// <summary>
        /// Accepts object and casts it, so the caller must pass a UserModel instance.
        /// </summary>
        public UserDBTable(object user)
        {
            // A non-UserModel argument throws InvalidCastException here; a null argument passes
            // the cast and then throws NullReferenceException on the first member read.
            UserModel user_model = (UserModel)user;
            this.user_name = user_model.UserName;
            this.user_id = user_model.UserID;
            this.enc_token = user_model.EncToken;
            this.firstname = user_model.FirstName;
            this.lastname = user_model.LastName;
            this.gender = user_model.Gender;
            this.userType = user_model.UserType;
            this.birthday = user_model.Birthday;
            this.email = user_model.Email;
            this.display_name = user_model.DisplayName;
            // The Facebook identifier itself is not stored, only whether one exists: an empty
            // string gives 0 and any other value gives 1, and a null value is not equal to
            // string.Empty, so it also gives 1.
            this.facebook_id = (user_model.FacebookID == string.Empty) ? 0 : 1;
            // Booleans become integers for the int column, for example IsLineMatch true gives 1
            // and false gives 0.
            this.is_line_matched = (user_model.IsLineMatch) ? 1 : 0;
            this.is_facebook_matched = (user_model.IsMatchFacebook) ? 1 : 0;
            this.is_apple_matched = (user_model.IsMatchApple) ? 1 : 0;
            this.is_google_matched = (user_model.IsMatchGoogle) ? 1 : 0;
            this.t1c_email = user_model.T1cEmail;
            this.customer_mobile_id = user_model.Phone;
            this.language_mode = user_model.LanguageMode;
            this.mybooks_version = user_model.MyBookVersion;
            this.mycollection_version = user_model.MyCollectionVersion;
            this.doublePageMode = user_model.DoublePageMode;
            this.useRightHand = user_model.UseRightHand;
            this.orientLock = user_model.OrientLock;
            this.rate_app_shown = user_model.RateAppShown;
            this.is_firsttime_login = user_model.IsFirsttimeLogin;
            this.fontSize = user_model.FontSize;
            this.sharp_mode = user_model.SharpMode;
            this.bundleType = user_model.BundleType;
            this.showFilter = user_model.ShowFilter;
            // These two overwrite the initializer default of 1 with whatever the model holds.
            this.is_sync_reading_page = user_model.IsSyncReadingPage;
            this.is_sync_across_device = user_model.IsSyncAcrossDevice;
            this.sort_my_cloud = user_model.SortMyCloud;
            this.sort_book_by = user_model.SortBookBy;
            this.sort_series_by = user_model.SortSeriesBy;
            this.shelf_mode = user_model.ShelfMode;
            this.colorMode = user_model.ColorMode;
            this.fontFamily = user_model.FontFamily;
            this.time_stamp = user_model.TimeStamp;
            this.time_diff = user_model.TimeDiff;
            this.isVerticalScroll = user_model.IsVerticalScroll;
            this.invert_backgroud_color = user_model.InvertBackgroudColor;
            this.preferred_reading_format = user_model.PreferredReadingFormat;
            this.agreement_version_list = user_model.AgreementVersionList;
            this.last_sync_agreement_date = user_model.LastSyncAgreementData;
            this.status_agreement_list = user_model.StatusAgreementList;
            this.pdf_fit_width_mode = user_model.IsPdfFitWidthMode;
            this.last_sync_consent_timestamp = user_model.LastSyncConsentTimeStamp;
            this.is_full_screen_mode = user_model.isFullScreenMode;
            // migrate_uuid takes migrateOptkey while migrate_optkey further down takes
            // migrateNewOptkey; only a true value stores 1, so keep this pairing when changing
            // either column.
            this.migrate_uuid = user_model.migrateOptkey == true ? 1 : 0;
            this.enable_reader_transition = user_model.EnableReaderTransition;
            this.timestamp_diff = user_model.TimeStampDiff;
            this.mac_address = user_model.MacAddress;
            // Overwrites the DEFAULT_THEME initializer with the model value, so a null theme in
            // the model is stored as null.
            this.system_theme = user_model.SystemTheme;
            this.anonymous_review = user_model.AnonyMousReview;
            this.ip_address = user_model.ipAddress;
            this.migrate_optkey = user_model.migrateNewOptkey == true ? 1 : 0;
            this.enable_2fa = user_model.Enable2FA ? 1 : 0;
            // Unlike the int-valued sync flags above, this column comes from a boolean and is
            // stored as 1 or 0.
            this.enable_original_font = user_model.EnableOriginalFont ? 1 : 0;
            this.mark_as_finish_option = user_model.MarkAsFinishOption;
            // A null date is replaced by an empty string, the same value the initializer gives, so
            // this column is never null after construction.
            this.last_close_news_feed_bubble_date = user_model.LastCloseNewsFeedBubbleDate ?? string.Empty;
            this.last_server_timestamp = user_model.LastServerTimeStamp;
        }
        #region Table Columns

        /// <summary>
        /// ExplicitKey tells Dapper.Contrib that the key is supplied by the caller and not
        /// generated by the database, so user_name must be set before Insert, and Get or Update
        /// locate the row by it.
        /// </summary>
        [Dapper.Contrib.Extensions.ExplicitKey]
        public string user_name { get; set; }
        public string user_id { get; set; }
        public string enc_token { get; set; }
        public string firstname { get; set; }
        public string lastname { get; set; }
        public int gender { get; set; }
        public int userType { get; set; }
        public string birthday { get; set; }
        public string email { get; set; }
        public string display_name { get; set; }
        /// <summary>
        /// Holds 0 or 1 as set by the constructor, not the Facebook identifier.
        /// </summary>
        public int facebook_id { get; set; }
        public int is_line_matched { get; set; }
        public int is_facebook_matched { get; set; }
        public int is_apple_matched { get; set; }
        public int is_google_matched { get; set; }
        public string t1c_email { get; set; }
        public string customer_mobile_id { get; set; }
        public int language_mode { get; set; }
        public int mybooks_version { get; set; }
        public int mycollection_version { get; set; }
        public int doublePageMode { get; set; }
        public int useRightHand { get; set; }
        public int orientLock { get; set; }
        public int rate_app_shown { get; set; }
        public int is_firsttime_login { get; set; }
        public int fontSize { get; set; }
        public int sharp_mode { get; set; }
        public int bundleType { get; set; }
        public int showFilter { get; set; }
        public string sort_my_cloud { get; set; }
        public string sort_book_by { get; set; }
        public string sort_series_by { get; set; }
        public string shelf_mode { get; set; }
        public string colorMode { get; set; }
        public string fontFamily { get; set; }
        public string time_stamp { get; set; }
        public string time_diff { get; set; }
        public int isVerticalScroll { get; set; }
        public int invert_backgroud_color { get; set; }
        public int preferred_reading_format { get; set; }
        public string agreement_version_list { get; set; }
        public string last_sync_agreement_date { get; set; }
        public string status_agreement_list { get; set; }
        public int pdf_fit_width_mode { get; set; }
        public string last_sync_consent_timestamp { get; set; }
        public int is_full_screen_mode { get; set; }
        public int migrate_uuid { get; set; }
        public int timestamp_diff { get; set; }
        public string mac_address { get; set; }
        public int anonymous_review { get; set; }
        public int migrate_optkey { get; set; }
        public int enable_2fa { get; set; }
        /// <summary>
        /// Stored as int while time_stamp and time_diff above are strings.
        /// </summary>
        public int last_server_timestamp { get; set; }
        #endregion
    }
}
