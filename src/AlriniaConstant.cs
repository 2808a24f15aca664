/// <summary>
/// Keys of a book's chapter statistics JSON.
/// </summary>
internal static class AlriniaConstant
{
    public const string BOOK_EXPIRE_KEY_CHAPTER_NO = "chapter_no";
    public const string BOOK_EXPIRE_KEY_CHAR_COUNT = "char_count";
}
