using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Hashes and Base64 of UTF-8 text.
/// </summary>
internal static class TextCrypto
{
    public static string ComputeMd5Hex(string text)
    {
        byte[] hash = MD5.HashData(Encoding.UTF8.GetBytes(text ?? string.Empty));
        return Convert.ToHexString(hash).ToLowerInvariant();
    }

    public static string HmacSha256Base64(string message, string key)
    {
        byte[] hash = HMACSHA256.HashData(Encoding.UTF8.GetBytes(key ?? string.Empty), Encoding.UTF8.GetBytes(message));
        return Convert.ToBase64String(hash);
    }

    public static string ToBase64(string text)
    {
        return Convert.ToBase64String(Encoding.UTF8.GetBytes(text));
    }

    public static string FromBase64(string text)
    {
        return Encoding.UTF8.GetString(Convert.FromBase64String(text));
    }
}
