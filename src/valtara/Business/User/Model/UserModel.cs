/*
 * Holds a signed-in reader's account profile together with local reading and sync preferences. An
 * instance is built in one of three ways: empty, keeping the property initializers as defaults;
 * from a stored UserDBTable row through the mapping constructor; or by Json.NET from a server
 * payload, using the JsonProperty names and converters. UpdateFromUserInfo then lets a freshly
 * parsed payload refresh only the account fields of an existing instance, so reader settings
 * loaded from the database survive a profile refresh.
 */
using valtara.DataAccess.Database.UserDB;
using valtara.Helper;
using Newtonsoft.Json;
using System;

namespace valtara.Business.User.Model
{
    class UserModel
    {
        /// <summary>
        /// Defaults such as this 1 apply only when the parameterless constructor or JSON parsing is
        /// used; the row constructor overwrites them with the stored columns.
        /// </summary>
        public int IsSyncReadingPage { get; set; } = 1;

        public int IsSyncAcrossDevice { get; set; } = 1;

        public string SortBookBy { get; set; } = DisplayStrings.CaptionKey;

        public string SortSeriesBy { get; set; } = StaticHelpers.Constants.NEWEST;

        public string SortMyCloud { get; set; } = DisplayStrings.CaptionKey;

        public int IsPdfFitWidthMode { get; set; } = 1;

        public string AgreementVersionList { get; set; } = string.Empty;

        public string LastSyncAgreementData { get; set; } = string.Empty;
        public string StatusAgreementList { get; set; } = string.Empty;
        public string LastSyncConsentTimeStamp { get; set; } = string.Empty;

        public bool migrateOptkey { get; set; } = true;

        public int EnableReaderTransition { get; set; } = 1;

        public string MacAddress { get; set; } = string.Empty;

        public string ipAddress { get; set; } = string.Empty;

        public bool migrateNewOptkey { get; set; } = true;

        /// <summary>
        /// Neither constructor nor UpdateFromUserInfo sets migrateDeviceId, so it stays true unless
        /// it is assigned elsewhere.
        /// </summary>
        public bool migrateDeviceId { get; set; } = true;

        public string SystemTheme { get; set; } = "System";

        public bool EnableOriginalFont { get; set; } = true;

        public int MarkAsFinishOption { get; set; } = 1;

        public string LastCloseNewsFeedBubbleDate { get; set; } = string.Empty;

        public UserModel()
        {
        }

        /// <summary>
        /// Copies a stored row column by column. Integer flag columns become bools through
        /// Convert.ToBoolean, where any nonzero value is true (2 gives true, 0 gives false).
        /// NewsLetter, BorrowExpireDate and Email_available have no column here and stay null.
        /// </summary>
        public UserModel(UserDBTable userDBTable)
        {
            UserName = userDBTable.user_name;
            UserID = userDBTable.user_id;
            EncToken = userDBTable.enc_token;
            FirstName = userDBTable.firstname;
            LastName = userDBTable.lastname;
            Gender = userDBTable.gender;
            UserType = userDBTable.userType;
            Birthday = userDBTable.birthday;
            Email = userDBTable.email;
            DisplayName = userDBTable.display_name;
            // The stored facebook id is reduced to a flag string: 0 gives "0", and any other id,
            // such as 12345, gives "1", so the real id is not available from a model built this
            // way.
            if (userDBTable.facebook_id == 0)
                this.FacebookID = "0";
            else
                this.FacebookID = "1";
            IsMatchLine = Convert.ToBoolean(userDBTable.is_line_matched);
            // IsLineMatch and IsMatchLine both come from is_line_matched, so the two are equal
            // after loading from a row.
            IsLineMatch = Convert.ToBoolean(userDBTable.is_line_matched);
            IsMatchLine = Convert.ToBoolean(userDBTable.is_line_matched);
            IsMatchFacebook = Convert.ToBoolean(userDBTable.is_facebook_matched);
            IsMatchApple = Convert.ToBoolean(userDBTable.is_apple_matched);
            IsMatchGoogle = Convert.ToBoolean(userDBTable.is_google_matched);
            T1cEmail = userDBTable.t1c_email;
            Phone = userDBTable.customer_mobile_id;
            LanguageMode = userDBTable.language_mode;
            MyBookVersion = userDBTable.mybooks_version;
            MyCollectionVersion = userDBTable.mycollection_version;
            IsPdfFitWidthMode = userDBTable.pdf_fit_width_mode;
            DoublePageMode = userDBTable.doublePageMode;
            UseRightHand = userDBTable.useRightHand;
            OrientLock = userDBTable.orientLock;
            RateAppShown = userDBTable.rate_app_shown;
            IsFirsttimeLogin = userDBTable.is_firsttime_login; 
            FontSize = userDBTable.fontSize;
            SharpMode = userDBTable.sharp_mode;
            BundleType = userDBTable.bundleType;
            ShowFilter = userDBTable.showFilter;   
            IsSyncReadingPage = userDBTable.is_sync_reading_page;
            IsSyncAcrossDevice = userDBTable.is_sync_across_device;
            SortMyCloud = userDBTable.sort_my_cloud;
            SortBookBy = userDBTable.sort_book_by;
            SortSeriesBy = userDBTable.sort_series_by;
            ShelfMode = userDBTable.shelf_mode;
            ColorMode = userDBTable.colorMode;
            FontFamily = userDBTable.fontFamily;
            TimeStamp = userDBTable.time_stamp;
            TimeDiff = userDBTable.time_diff;      
            IsVerticalScroll = userDBTable.isVerticalScroll;
            InvertBackgroudColor = userDBTable.invert_backgroud_color;
            PreferredReadingFormat = userDBTable.preferred_reading_format;
            AgreementVersionList = userDBTable.agreement_version_list;
            LastSyncAgreementData = userDBTable.last_sync_agreement_date;
            StatusAgreementList = userDBTable.status_agreement_list;
            LastSyncConsentTimeStamp = userDBTable.last_sync_consent_timestamp;
            isFullScreenMode = userDBTable.is_full_screen_mode;
            // A row with migrate_uuid of 1 reads as true; any other value, 0 included, reads as
            // false.
            migrateOptkey = userDBTable.migrate_uuid == 1;
            EnableReaderTransition = userDBTable.enable_reader_transition;
            TimeStampDiff = userDBTable.timestamp_diff;
            MacAddress = userDBTable.mac_address;
            SystemTheme = userDBTable.system_theme;
            AnonyMousReview = userDBTable.anonymous_review;
            ipAddress = userDBTable.ip_address;
            // migrateNewOptkey is stored in migrate_optkey (see UserDBTable).
            migrateNewOptkey = userDBTable.migrate_optkey == 1;
            Enable2FA = Convert.ToBoolean(userDBTable.enable_2fa);
            EnableOriginalFont = Convert.ToBoolean(userDBTable.enable_original_font);
            MarkAsFinishOption = userDBTable.mark_as_finish_option;
            // Coalescing keeps this property non-null even when the column holds null, which
            // matches its empty-string default.
            LastCloseNewsFeedBubbleDate = userDBTable.last_close_news_feed_bubble_date ?? string.Empty;
            LastServerTimeStamp = userDBTable.last_server_timestamp;
        }

        /// <summary>
        /// JsonProperty names are the payload keys Json.NET uses; properties without the attribute,
        /// like EncToken or the reader settings, are matched by their own property names.
        /// </summary>
        [JsonProperty("username")]
        public string? UserName { get; set; }

        [JsonProperty("user_id")]
        public string? UserID { get; set; }
        public string? EncToken { get; set; }

        [JsonProperty("user_firstname")]
        public string? FirstName { get; set; }

        [JsonProperty("user_lastname")]
        public string? LastName { get; set; }

        /// <summary>
        /// Gender, UserType, LanguageMode and AnonyMousReview are read through
        /// IntStringJsonConverter rather than Json.NET's default int handling.
        /// </summary>
        [JsonProperty("user_gender"), JsonConverter(typeof(IntStringJsonConverter))]
        public int Gender { get; set; }

        [JsonProperty("user_type"), JsonConverter(typeof(IntStringJsonConverter))]
        public int UserType { get; set; }

        [JsonProperty("user_birthday")]
        public string? Birthday { get; set; }

        [JsonProperty("email")]
        public string? Email { get; set; }

        [JsonProperty("display_name")]
        public string? DisplayName { get; set; }

        /// <summary>
        /// Holds the "0"/"1" flag when built from a row, but whatever string the payload's
        /// facebook_id carries when parsed from JSON.
        /// </summary>
        [JsonProperty("facebook_id")]
        public string? FacebookID { get; set; }

        /// <summary>
        /// IsLineMatch reads the is_line_match key while IsMatchLine reads is_match_line;
        /// UpdateFromUserInfo copies both.
        /// </summary>
        [JsonProperty("is_line_match"), JsonConverter(typeof(BoolJsonConverter))]
        public bool IsLineMatch { get; set; }

        [JsonProperty("t1c_email")]
        public string? T1cEmail { get; set; }

        [JsonProperty("phone")]
        public string? Phone { get; set; }

        [JsonProperty("language_mode"), JsonConverter(typeof(IntStringJsonConverter))]
        public int LanguageMode { get; set; }

        [JsonProperty("news_letter")]
        public string? NewsLetter { get; set; }

        [JsonProperty("borrow_expire_date")]
        public string? BorrowExpireDate { get; set; }

        [JsonProperty("email_available")]
        public string? Email_available { get; set; }

        [JsonProperty("is_match_apple"), JsonConverter(typeof(BoolJsonConverter))]
        public bool IsMatchApple { get; set; }

        [JsonProperty("is_match_facebook"), JsonConverter(typeof(BoolJsonConverter))]
        public bool IsMatchFacebook { get; set; }

        [JsonProperty("is_match_line"), JsonConverter(typeof(BoolJsonConverter))]
        public bool IsMatchLine { get; set; }

        [JsonProperty("is_match_google"), JsonConverter(typeof(BoolJsonConverter))]
        public bool IsMatchGoogle { get; set; }

        /// <summary>
        /// These version counters come from the mybooks_version and mycollection_version columns;
        /// they have no JSON mapping, and UpdateFromUserInfo leaves them alone.
        /// </summary>
        public int MyBookVersion { get; set; }
        public int MyCollectionVersion { get; set; }

        public int DoublePageMode { get; set; }

        public int UseRightHand { get; set; }

        public int OrientLock { get; set; }

        public int RateAppShown { get; set; }

        public int IsFirsttimeLogin { get; set; }

        public int FontSize { get; set; }

        public int SharpMode { get; set; }

        public int BundleType { get; set; }

        public int ShowFilter { get; set; }

        public string? ShelfMode { get; set; }

        public string? ColorMode { get; set; }

        public string? FontFamily { get; set; }

        /// <summary>
        /// TimeStamp and TimeDiff are strings from time_stamp and time_diff, separate from the int
        /// properties TimeStampDiff and LastServerTimeStamp.
        /// </summary>
        public string? TimeStamp { get; set; }
        public string? TimeDiff { get; set; }

        public int IsVerticalScroll { get; set; }

        public int InvertBackgroudColor { get; set; }

        public int PreferredReadingFormat { get; set; }
        public int isFullScreenMode { get; set; }
        public int TimeStampDiff { get; set; }

        [JsonProperty("anonymous_review"), JsonConverter(typeof(IntStringJsonConverter))]
        public int AnonyMousReview { get; set; }

        [JsonProperty("enable_2fa"), JsonConverter(typeof(BoolJsonConverter))]
        public bool Enable2FA { get; set; }

        /// <summary>
        /// Read from last_server_timestamp and left untouched by UpdateFromUserInfo.
        /// </summary>
        public int LastServerTimeStamp { get; set; }

        /// <summary>
        /// Overwrites this instance's account and link fields with those of userModel. Token,
        /// versions, reader preferences, LanguageMode and the agreement fields are not copied, so a
        /// user loaded from the database keeps them; for example, FontSize 18 stays 18 even if
        /// userModel.FontSize is 0. Null strings in userModel do overwrite existing values.
        /// </summary>
        public void UpdateFromUserInfo(UserModel userModel)
        {
            UserName = userModel.UserName;
            UserID = userModel.UserID;
            FirstName = userModel.FirstName;
            LastName = userModel.LastName;
            Gender = userModel.Gender;
            UserType = userModel.UserType;
            Birthday = userModel.Birthday;
            Email = userModel.Email;
            DisplayName = userModel.DisplayName;
            FacebookID = userModel.FacebookID;
            IsLineMatch = userModel.IsLineMatch;
            T1cEmail = userModel.T1cEmail;
            Phone = userModel.Phone;
            NewsLetter = userModel.NewsLetter;
            BorrowExpireDate = userModel.BorrowExpireDate;
            Email_available = userModel.Email_available;
            IsMatchApple = userModel.IsMatchApple;
            IsMatchFacebook = userModel.IsMatchFacebook;
            IsMatchLine = userModel.IsMatchLine;
            IsMatchGoogle = userModel.IsMatchGoogle;
            AnonyMousReview = userModel.AnonyMousReview;
            Enable2FA = userModel.Enable2FA;
        }
    }
}
