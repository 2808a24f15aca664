namespace App.Views
{
    /// <summary>
    /// What a WebViewPage was opened for; each mode has its own access-request message.
    /// </summary>
    public enum PageMode
    {
        tab_allocation_one,
        tab_allocation_two
    }
}
