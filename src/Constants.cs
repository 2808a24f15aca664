namespace StaticHelpers
{
    /// <summary>
    /// Default choices of a new user model.
    /// </summary>
    internal static class Constants
    {
        /// <summary>
        /// Series sorted newest issue first (the descending choice of the shelf's series sort).
        /// </summary>
        public static string NEWEST = CallerCheck.anw(1061143256);
    }
}
