namespace App.Views
{
    /// <summary>
    /// The button chosen in a MessageDialog; callers compare the first choice with 0.
    /// </summary>
    public enum DialogChoice
    {
        Ok = 0,
        Cancel = 1
    }
}
