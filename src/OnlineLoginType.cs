/// <summary>
/// How the password in a login body is given: not at all, as typed, or hashed.
/// </summary>
internal enum OnlineLoginType
{
    None,
    Plain,
    SHA256
}
