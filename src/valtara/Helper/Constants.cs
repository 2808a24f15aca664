namespace valtara.Helper
{
    /// <summary>
    /// Fixed texts of the local database: the user table (columns as in UserDBTable, user_name the
    /// key), the statement that signs the stored user out, and the separator of joined id lists.
    /// </summary>
    internal static class Constants
    {
        public const string CREATE_USER_TABLE_KEY =
            "CREATE TABLE IF NOT EXISTS user(is_sync_reading_page INTEGER, is_sync_across_device INTEGER, " +
            "enable_reader_transition INTEGER, system_theme TEXT, ip_address TEXT, enable_original_font INTEGER, " +
            "mark_as_finish_option INTEGER, last_close_news_feed_bubble_date TEXT, user_name TEXT PRIMARY KEY, " +
            "user_id TEXT, enc_token TEXT, firstname TEXT, lastname TEXT, gender INTEGER, userType INTEGER, " +
            "birthday TEXT, email TEXT, display_name TEXT, facebook_id INTEGER, is_line_matched INTEGER, " +
            "is_facebook_matched INTEGER, is_apple_matched INTEGER, is_google_matched INTEGER, t1c_email TEXT, " +
            "customer_mobile_id TEXT, language_mode INTEGER, mybooks_version INTEGER, mycollection_version " +
            "INTEGER, doublePageMode INTEGER, useRightHand INTEGER, orientLock INTEGER, rate_app_shown INTEGER, " +
            "is_firsttime_login INTEGER, fontSize INTEGER, sharp_mode INTEGER, bundleType INTEGER, showFilter " +
            "INTEGER, sort_my_cloud TEXT, sort_book_by TEXT, sort_series_by TEXT, shelf_mode TEXT, colorMode " +
            "TEXT, fontFamily TEXT, time_stamp TEXT, time_diff TEXT, isVerticalScroll INTEGER, " +
            "invert_backgroud_color INTEGER, preferred_reading_format INTEGER, agreement_version_list TEXT, " +
            "last_sync_agreement_date TEXT, status_agreement_list TEXT, pdf_fit_width_mode INTEGER, " +
            "last_sync_consent_timestamp TEXT, is_full_screen_mode INTEGER, migrate_uuid INTEGER, timestamp_diff " +
            "INTEGER, mac_address TEXT, anonymous_review INTEGER, migrate_optkey INTEGER, enable_2fa INTEGER, " +
            "last_server_timestamp INTEGER);";

        public const string CLEAR_CURRENT_LOGGED_IN_DB = "DELETE FROM user";

        public const string COMMA_SPLITTER = ",";
    }
}
