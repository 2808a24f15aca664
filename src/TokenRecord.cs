/*
 * Builds TokenRecord pairs, each an MD5 hex token and a formatted time stamp. RequestTokenAsync
 * requires both the device check and the session check, and hashes the remote value, the user ID
 * and a fixed suffix. CreateFallbackTokenAsync needs only the session check and uses a number
 * derived from the time in place of the user ID. Both return null when a check fails.
 */
using System;
using System.Threading.Tasks;

public sealed class TokenRecord
{
    public string Token = string.Empty;

    public string Stamp = string.Empty;

    public string Prefix = CallerCheck.GetString(1061097179);

    public TokenRecord(string token, string stamp)
    {
        this.Token = token;
        this.Stamp = stamp;
    }

    public static async Task<TokenRecord> RequestTokenAsync()
    {
        if (!await DeviceIdentity.GetInstance().CheckOnceAsync())
        {
            return null;
        }
        if (!await AppUtilities.CheckSessionAsync())
        {
            return null;
        }
        string remote = AppUtilities.CallRemote(null);
        string suffix = CallerCheck.GetString(1061097124);
        string userId = ServiceRegistry.GetHostProvider().GetCurrentUser().UserID;
        string token = TextCrypto.ComputeMd5Hex(string.Concat(remote, userId, suffix));
        string stamp = string.Format(CallerCheck.GetString(1061137877), Clock.CurrentTime());
        return new TokenRecord(token, stamp);
    }

    public static async Task<TokenRecord> CreateFallbackTokenAsync()
    {
        if (!await AppUtilities.CheckSessionAsync())
        {
            return null;
        }
        string remote = AppUtilities.CallRemote(null);
        string suffix = CallerCheck.GetString(1061097124);
        int time = Clock.CurrentTime();
        // The integer division runs before the cast to double, so Math.Floor changes nothing. For
        // time 100: 100%3 is 1 and 100%7 is 2, so the divisor is 1+2+9=12, 100/12 is 8, and
        // 8%1000000 is 8. Even for a negative time the divisor is at least 1, so it can never be
        // zero.
        int num = (int)Math.Floor((double)(time / (time % 3 + time % 7 + 9) % 1000000));
        return new TokenRecord(TextCrypto.ComputeMd5Hex(remote + num.ToString() + suffix), string.Format(CallerCheck.GetString(1061137877), time));
    }
}
