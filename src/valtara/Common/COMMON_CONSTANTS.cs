namespace valtara.Common
{
    public static class COMMON_CONSTANTS
    {
        /// <summary>The collection id of "all books", which the shelf also takes as its default collection.</summary>
        public static readonly string TAGS_FILTER_ALL = CallerCheck.anw(1061127153);
    }
}
