namespace App.Views
{
    /// <summary>What VerificationWindow asks for.</summary>
    public enum DialogMode
    {
        AD_SOYAD = 0,
        TELEFON = 1,
        FCM_G_T = 2,
        TwoFactor = 3,
        TwoFactorOn = 4,
        TwoFactorOff = 5,
        Confirm = 6,
    }
}
