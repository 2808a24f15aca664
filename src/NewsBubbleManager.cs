/*
 * Keeps a single promotional news bubble for the UI, chosen from a JSON list that is fetched
 * remotely or read from a local cache. NotifyAsync loads the list through LoadBubblesAsync, keeps
 * the first entry whose dates and app-version requirements match, and schedules the next refresh.
 * UpdateActiveBubble then decides on the dispatcher thread whether that bubble is shown, wrapping
 * it in a UrlBuilder and raising the changed event when the shown instance changes. Network
 * changes and a midnight timer call back into RefreshIfDueAsync. GetTargetUrlAsync turns the shown
 * bubble's action into a URL.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using Newtonsoft.Json;

internal sealed class NewsBubbleManager : IEventSubscriber
{
    /// <summary>
    /// Exact formats tried in order by ParseDate. The second entry is also the format used to write
    /// and compare the per-user close date.
    /// </summary>
    private static readonly string[] DateFormats = new string[2]
    {
        CallerCheck.GetString(1061145337),
        CallerCheck.GetString(1061146218)
    };

    /// <summary>
    /// Time until the next check after a successful load.
    /// </summary>
    private static readonly TimeSpan RefreshInterval = TimeSpan.FromHours(1.0);

    /// <summary>
    /// Set as the next check time before every load attempt, so a load that fails or throws is
    /// retried after this delay.
    /// </summary>
    private static readonly TimeSpan RetryInterval = TimeSpan.FromMinutes(5.0);

    private EventHandler changed;

    private PromoBubble currentBubble;

    private UrlBuilder activeBubble;

    private bool isLoading;

    private bool reloadPending;

    private DateTime? nextRefreshTime;

    private DispatcherTimer midnightTimer;

    private readonly IAsyncOperations operations = ServiceRegistry.GetHostProvider();

    private readonly ITokenProvider tokenProvider = ServiceLocator.GetSettingsApi();

    /// <summary>
    /// Lock-free add: the loop retries Delegate.Combine until no other thread has replaced the
    /// delegate between the read and the CompareExchange.
    /// </summary>
    public void AddChanged(EventHandler handler)
    {
        EventHandler eventHandler = changed;
        EventHandler eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            EventHandler value = (EventHandler)Delegate.Combine(eventHandler2, handler);
            eventHandler = Interlocked.CompareExchange(ref changed, value, eventHandler2);
        }
        while (eventHandler != eventHandler2);
    }

    public void RemoveChanged(EventHandler handler)
    {
        EventHandler eventHandler = changed;
        EventHandler eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            EventHandler value = (EventHandler)Delegate.Remove(eventHandler2, handler);
            eventHandler = Interlocked.CompareExchange(ref changed, value, eventHandler2);
        }
        while (eventHandler != eventHandler2);
    }

    public NewsBubbleManager()
    {
        NetworkChange.NetworkAvailabilityChanged += OnNetworkAvailabilityChanged;
    }

    public UrlBuilder GetActiveBubble()
    {
        return activeBubble;
    }

    /// <summary>
    /// A request made while a load is running is not run in parallel. If it is forced, it is
    /// remembered and replayed once after the current load; otherwise it is dropped.
    /// </summary>
    public async Task NotifyAsync(bool force = false)
    {
        if (!operations.IsNewsFeedEnabled())
        {
            return;
        }

        if (isLoading)
        {
            // Uses OR so that one forced request among several concurrent ones is still kept.
            reloadPending |= force;
            return;
        }

        isLoading = true;
        nextRefreshTime = DateTime.Now.Add(RetryInterval);
        try
        {
            List<PromoBubble> list = await LoadBubblesAsync(force);
            // A null list, meaning nothing parsed remotely or from cache, keeps the previous
            // bubble. An empty list clears it, because FirstOrDefault then returns null.
            if (list != null)
            {
                DateTime date = Clock.GetNow();
                currentBubble = list.FirstOrDefault((PromoBubble item) => IsActive(item, date));
            }
        }
        catch (Exception)
        {
        }
        finally
        {
            isLoading = false;
        }

        // Runs even after a swallowed exception, so the displayed state is always recomputed.
        UpdateActiveBubble();

        if (reloadPending)
        {
            reloadPending = false;
            await NotifyAsync(true);
        }
    }

    public async Task RefreshIfDueAsync()
    {
        // Runs a full load when no time is scheduled, as after Reset or before the first load, or
        // when the time has passed. Otherwise it only re-evaluates the cached bubble against the
        // current time.
        if (!nextRefreshTime.HasValue || DateTime.Now >= nextRefreshTime.Value)
        {
            await NotifyAsync(false);
            return;
        }

        UpdateActiveBubble();
    }

    private async Task<List<PromoBubble>> LoadBubblesAsync(bool force)
    {
        // The first provider value is treated as a version stamp. If it is null, the remote side
        // is skipped and the cache is used.
        string remoteVersion = await tokenProvider.GetAccessToken();
        if (remoteVersion == null)
        {
            return await LoadCachedBubblesAsync();
        }

        string storedVersion = await Task.Run(() => ReadDataFile(CallerCheck.GetString(1061145680)));
        // The remote data is downloaded only when forced, when the remote stamp is newer, or when
        // the cache is missing or unparseable, in which case control falls through.
        if (!force && !IsNewer(remoteVersion, storedVersion))
        {
            List<PromoBubble> list = await LoadCachedBubblesAsync();
            if (list != null)
            {
                nextRefreshTime = DateTime.Now.Add(RefreshInterval);
                return list;
            }
        }

        // The second provider value is the JSON body. It is written to the cache only when it
        // parses, so bad content never replaces a good cache.
        string content = await tokenProvider.GetRefreshToken();
        List<PromoBubble> list2 = await Task.Run(() => ParseBubbles(content));
        if (list2 == null)
        {
            return await LoadCachedBubblesAsync();
        }

        await Task.Run(delegate
        {
            WriteDataFile(CallerCheck.GetString(1061145696), content);
            WriteDataFile(CallerCheck.GetString(1061145680), remoteVersion);
        });
        nextRefreshTime = DateTime.Now.Add(RefreshInterval);
        return list2;
    }

    /// <summary>
    /// Returns true when either stamp is not a whole number, which forces a download. Example:
    /// stored "5" and remote "7" give 7 &gt; 5, so true; stored "7" and remote "7" give false.
    /// </summary>
    private static bool IsNewer(string remoteVersion, string storedVersion)
    {
        if (!long.TryParse(storedVersion, out var result))
        {
            return true;
        }

        if (!long.TryParse(remoteVersion, out var result2))
        {
            return true;
        }

        return result2 > result;
    }

    private Task<List<PromoBubble>> LoadCachedBubblesAsync()
    {
        return Task.Run(() => ParseBubbles(ReadDataFile(CallerCheck.GetString(1061145696))));
    }

    private static List<PromoBubble> ParseBubbles(string json)
    {
        if (string.IsNullOrWhiteSpace(json))
        {
            return null;
        }

        try
        {
            return JsonConvert.DeserializeObject<List<PromoBubble>>(json);
        }
        catch (JsonException)
        {
            return null;
        }
    }

    /// <summary>
    /// Any IO error or a missing file yields null, which callers treat like an empty cache.
    /// </summary>
    private static string ReadDataFile(string fileName)
    {
        try
        {
            string path = Path.Combine(AppPaths.GetDataPath(), fileName);
            if (File.Exists(path))
            {
                return File.ReadAllText(path);
            }

            return null;
        }
        catch (Exception)
        {
            return null;
        }
    }

    /// <summary>
    /// Failures are ignored, so a failed write leaves the old cache in place without an error.
    /// </summary>
    private static void WriteDataFile(string fileName, string content)
    {
        try
        {
            Directory.CreateDirectory(AppPaths.GetDataPath());
            File.WriteAllText(Path.Combine(AppPaths.GetDataPath(), fileName), content);
        }
        catch (Exception)
        {
        }
    }

    private static bool IsActive(PromoBubble bubble, DateTime now)
    {
        // The datetime field wins over the date-only field. If neither parses, the start is
        // MinValue, so there is no lower bound.
        DateTime startTime = ParseDate(bubble.DatetimeBegin) ?? ParseDate(bubble.DateBegin) ?? DateTime.MinValue;
        // A date-only end is moved to the next midnight so the whole end day counts. If no end
        // parses, MinValue makes the bubble inactive for any real current time.
        DateTime endTime = ParseDate(bubble.DatetimeEnd) ?? ParseDate(bubble.DateEnd)?.AddDays(1.0) ?? DateTime.MinValue;
        if (now < startTime || now > endTime)
        {
            return false;
        }

        Version appVersion = ParseVersion(AppPaths.AppVersion);
        // A bubble with no requirement list, or an app version that does not parse, is never
        // shown.
        if (appVersion == null || bubble.RequirementList == null)
        {
            return false;
        }

        return bubble.RequirementList.Any((Requirement requirement) => MatchesVersion(requirement, appVersion));
    }

    private static bool MatchesVersion(Requirement requirement, Version appVersion)
    {
        Version min = ParseVersion(requirement.MinAppVersion);
        Version max = ParseVersion(requirement.MaxAppVersion);
        return (min != null || max != null) && (min == null || appVersion >= min) && (max == null || appVersion <= max);
    }

    private static DateTime? ParseDate(string text)
    {
        if (!string.IsNullOrWhiteSpace(text) && DateTime.TryParseExact(text.Trim(), DateFormats, CultureInfo.InvariantCulture, DateTimeStyles.None, out var result))
        {
            return result;
        }

        return null;
    }

    /// <summary>
    /// Missing parts become zero, so "1.2" gives 1.2.0.0. More than four parts, or any part with a
    /// sign, spaces or non-digits (NumberStyles.None), gives null.
    /// </summary>
    private static Version ParseVersion(string text)
    {
        if (string.IsNullOrWhiteSpace(text))
        {
            return null;
        }

        string[] array = text.Trim().Split('.');
        if (array.Length > 4)
        {
            return null;
        }

        int[] array2 = new int[4];
        for (int i = 0; i < array.Length; i++)
        {
            if (!int.TryParse(array[i], NumberStyles.None, CultureInfo.InvariantCulture, out array2[i]))
            {
                return null;
            }
        }

        return new Version(array2[0], array2[1], array2[2], array2[3]);
    }

    /// <summary>
    /// Must run on the dispatcher thread because it changes UI-facing state and raises the event.
    /// Calls from other threads are re-posted, and without an application dispatcher it does
    /// nothing.
    /// </summary>
    public void UpdateActiveBubble()
    {
        Dispatcher dispatcher = Application.Current?.Dispatcher;
        if (dispatcher == null)
        {
            return;
        }

        if (!dispatcher.CheckAccess())
        {
            dispatcher.BeginInvoke(new Action(UpdateActiveBubble));
            return;
        }

        UrlBuilder bubble = null;
        DateTime dateTime = Clock.GetNow();
        if (currentBubble != null && operations.IsNewsFeedEnabled() && AppUtilities.IsUpToDate() && IsActive(currentBubble, dateTime))
        {
            // When the user closed the bubble today, it stays hidden and a timer rechecks just
            // after midnight.
            if (IsClosedToday(dateTime))
            {
                ScheduleMidnightRefresh(dateTime);
            }
            else if (activeBubble != null || ConnectionChecker.IsConnected())
            {
                // Reuses the existing wrapper when it already wraps the current bubble, so
                // listeners are not notified without a real change.
                bubble = ((activeBubble?.GetSettings() != currentBubble) ? new UrlBuilder(currentBubble) : activeBubble);
            }
        }

        // Compares by reference, so the event fires only when a different wrapper, or null, is
        // set.
        if (bubble != activeBubble)
        {
            activeBubble = bubble;
            changed?.Invoke(this, EventArgs.Empty);
        }
    }

    private bool IsClosedToday(DateTime now)
    {
        string lastCloseNewsFeedBubbleDate = operations.GetCurrentUser().LastCloseNewsFeedBubbleDate;
        string aText = now.ToString(CallerCheck.GetString(1061146218), CultureInfo.InvariantCulture);
        if (!string.IsNullOrEmpty(lastCloseNewsFeedBubbleDate))
        {
            // Ordinal string comparison: a stored value that sorts at or after today's formatted
            // string counts as closed today.
            return string.CompareOrdinal(lastCloseNewsFeedBubbleDate, aText) >= 0;
        }

        return false;
    }

    private void ScheduleMidnightRefresh(DateTime now)
    {
        StopMidnightTimer();
        // Fires three seconds after the next midnight. Example: at 23:00:00 the interval is 1h
        // plus 3s.
        TimeSpan timeSpan = now.Date.AddDays(1.0) - now + TimeSpan.FromSeconds(3.0);
        midnightTimer = new DispatcherTimer
        {
            Interval = timeSpan
        };
        midnightTimer.Tick += OnMidnightTimerTick;
        midnightTimer.Start();
    }

    private void StopMidnightTimer()
    {
        midnightTimer?.Stop();
        midnightTimer = null;
    }

    /// <summary>
    /// The save is started before the update and awaited afterwards, so UpdateActiveBubble runs
    /// without waiting for the save to finish.
    /// </summary>
    public async Task CloseBubbleAsync()
    {
        string today = Clock.GetNow().ToString(CallerCheck.GetString(1061146218), CultureInfo.InvariantCulture);
        Task saveTask = operations.SetLastCloseNewsFeedBubbleDateAsync(today);
        UpdateActiveBubble();
        await saveTask;
    }

    /// <summary>
    /// Clears the schedule so the next RefreshIfDueAsync does a full load, and re-posts itself to
    /// the dispatcher when called from another thread.
    /// </summary>
    public void Reset()
    {
        Dispatcher dispatcher = Application.Current?.Dispatcher;
        if (dispatcher != null && !dispatcher.CheckAccess())
        {
            dispatcher.BeginInvoke(new Action(Reset));
            return;
        }

        StopMidnightTimer();
        currentBubble = null;
        nextRefreshTime = null;
        reloadPending = false;
        UpdateActiveBubble();
    }

    public async Task<string> GetTargetUrlAsync()
    {
        // Without a shown bubble or an action there is no target.
        ActionInfo action = activeBubble?.GetSettings().BubbleAction;
        if (action == null)
        {
            return null;
        }

        string actionType = action.ActionType;
        if (actionType == CallerCheck.GetString(1061146009))
        {
            return null;
        }

        // These two action types build their URL from a link value in BuildLinkUrlAsync.
        if (actionType == CallerCheck.GetString(1061145998) || actionType == CallerCheck.GetString(1061146042))
        {
            return await BuildLinkUrlAsync(action);
        }

        // Each keyed branch escapes its value, appends it to a fixed prefix and adds the access
        // token at the end. An empty value falls through to the default news URL.
        if (actionType == CallerCheck.GetString(1061146055) || actionType == CallerCheck.GetString(1061146071) || actionType == CallerCheck.GetString(1061146100))
        {
            string value = action.GetActionValueByKey(CallerCheck.GetString(1061145911));
            if (value.Length != 0)
            {
                string escaped = Uri.EscapeDataString(value);
                string token = await operations.GetAccessTokenAsync();
                return CallerCheck.GetString(1061145913) + escaped + CallerCheck.GetString(1061145980) + token;
            }
        }
        else if (actionType == CallerCheck.GetString(1061146091))
        {
            string value2 = action.GetActionValueByKey(CallerCheck.GetString(1061145966));
            if (value2.Length != 0)
            {
                string escaped2 = Uri.EscapeDataString(value2);
                string token2 = await operations.GetAccessTokenAsync();
                return CallerCheck.GetString(1061145756) + escaped2 + CallerCheck.GetString(1061145980) + token2;
            }
        }
        else if (actionType == CallerCheck.GetString(1061145881))
        {
            string value3 = action.GetActionValueByKey(CallerCheck.GetString(1061145799));
            if (value3.Length != 0)
            {
                string escaped3 = Uri.EscapeDataString(value3);
                string token3 = await operations.GetAccessTokenAsync();
                return CallerCheck.GetString(1061145845) + escaped3 + CallerCheck.GetString(1061145980) + token3;
            }
        }

        // Reached by action types not matched above and by keyed actions whose value is empty.
        return await operations.GetDefaultNewsUrlAsync();
    }

    private async Task<string> BuildLinkUrlAsync(ActionInfo action)
    {
        string text = action.GetActionValueByKey(CallerCheck.GetString(1061145656)).Trim();
        if (text.Length == 0)
        {
            return null;
        }

        // A link without either recognized prefix gets the second prefix added before it is
        // validated.
        if (!text.StartsWith(CallerCheck.GetString(1061136910), StringComparison.OrdinalIgnoreCase) && !text.StartsWith(CallerCheck.GetString(1061136944), StringComparison.OrdinalIgnoreCase))
        {
            text = CallerCheck.GetString(1061136944) + text;
        }

        // Only absolute http or https URLs are accepted; anything else yields no target.
        if (!Uri.TryCreate(text, UriKind.Absolute, out Uri uri) || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
        {
            return null;
        }

        // An explicit flag wins. Otherwise only the first of the two link action types requires a
        // token.
        bool requireToken = action.IsRequireToken ?? (action.ActionType == CallerCheck.GetString(1061145998));
        string host = uri.Host.ToLowerInvariant();
        // The link is returned unchanged unless a token is required and the host equals the exact
        // name or ends with the suffix.
        if (!requireToken || !(host == CallerCheck.GetString(1061145646)) && !host.EndsWith(CallerCheck.GetString(1061145690)))
        {
            return text;
        }

        // The token parameter is inserted before any fragment, which is reattached last so the
        // token stays in the query part.
        int hashIndex = text.IndexOf('#');
        string fragment = (hashIndex >= 0) ? text.Substring(hashIndex) : string.Empty;
        string baseUrl = (hashIndex >= 0) ? text.Substring(0, hashIndex) : text;
        string separator = baseUrl.Contains(CallerCheck.GetString(1061146121)) ? CallerCheck.GetString(1061126710) : CallerCheck.GetString(1061146121);
        string token = await operations.GetAccessTokenAsync();
        return baseUrl + separator + CallerCheck.GetString(1061145717) + token + fragment;
    }

    private void OnNetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
    {
        // Fire-and-forget. Whether it loads or only re-evaluates depends on the scheduled time.
        _ = RefreshIfDueAsync();
    }

    private void OnMidnightTimerTick(object sender, EventArgs e)
    {
        // The timer is one-shot; it is stopped before refreshing so a later
        // ScheduleMidnightRefresh can start a new one.
        StopMidnightTimer();
        _ = RefreshIfDueAsync();
    }
}
