namespace App.Views
{
    /// <summary>What VerificationWindow asks for. The settings and profile pages name the same three modes by
    /// the two-factor state they start from: on means the window turns it off (TELEFON), off means it turns it
    /// on (AD_SOYAD); a one-time code for a change is FCM_G_T.</summary>
    public enum DialogMode
    {
        AD_SOYAD = 0,
        TELEFON = 1,
        FCM_G_T = 2,
        TwoFactor = FCM_G_T,
        TwoFactorOn = TELEFON,
        TwoFactorOff = AD_SOYAD,
        Confirm = FCM_G_T,
    }
}
