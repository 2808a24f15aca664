namespace valtara.Common.Enum.SelectableOption
{
    public static class SearchOptionsExtensions
    {
        /// <summary>
        /// The shown title of a menu entry: the same localized texts MainPage compares a clicked
        /// entry's title with to open its page (shelf, collections, cloud list, store, notifications).
        /// </summary>
        public static string Title(this SearchOptions option)
        {
            switch (option)
            {
                case SearchOptions.HOME:
                    return StringExtensions.Translate(CallerCheck.GetString(1061140887));
                case SearchOptions.TAGS:
                    return StringExtensions.Translate(CallerCheck.GetString(1061135173));
                case SearchOptions.EBOOK_STORE:
                    return StringExtensions.Translate(CallerCheck.GetString(1061141042));
                case SearchOptions.CART:
                    return StringExtensions.Translate(CallerCheck.GetString(1061140911));
                default:
                    return StringExtensions.Translate(CallerCheck.GetString(1061140761));
            }
        }
    }
}
