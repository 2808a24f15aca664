namespace App.Views
{
    /// <summary>How the user confirms a profile change in VerificationChoiceDialog.</summary>
    public enum VerificationMethod
    {
        Password = 0,
        Facebook = 1,
        Line = 2,
        Apple = 3,
        Google = 4,
    }
}
