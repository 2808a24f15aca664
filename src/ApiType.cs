/// <summary>
/// User API calls; each name is the method sent to the server.
/// </summary>
internal enum ApiType
{
    UserLoginStartAlriniaAndT1C,
    UserLoginStartWithHashPassword,
    UserRemoteLoginStart,
    UserLoginCheckConnection,
    UserInfo,
    UserRestoreDeletedBook,
    SetMyUserInfoAlrinia,
    ChangePassword,
    EditProfilePicture,
    CreateUserWithVerify,
    ValidatePassword,
    AskUsername,
    RequestNewPassword,
    UserCreateUsingAuth,
    UserGetLibPasswordStrength,
    UserGetTokenWeb,
    UserVerify2FAPasscode,
    UserEnableMFA,
    UserDisableMFA,
    UserResendPasscode
}
