/*
 * Gathers machine identifiers from WMI and network interfaces and stores some of them in
 * ConfigProvider settings. A lazily created single instance holds a machine key, which its
 * constructor reads from WMI, along with a cached best MAC address and a checked flag. The static
 * device key is cached process-wide; when WMI keeps failing it falls back to a stored or new GUID,
 * and its MD5 hex is saved as the salt. RegisterAsync saves the MAC address only when no stored
 * identifier exists, and CheckOnceAsync runs it at most once per instance.
 */
using System;
using System.Management;
using System.Net.NetworkInformation;
using System.Threading.Tasks;

public sealed class DeviceIdentity
{
    #region Fields

    static DeviceIdentity _instance;
    string _managementId, _machineKey;
    bool _isChecked;
    private string _macAddress = string.Empty;
    private static string _deviceSerial = string.Empty;

    #endregion Fields

    #region Constructors

    private DeviceIdentity()
    {
        SetMachineKey(ReadBiosSerial());
    }

    #endregion Constructors

    #region Methods

    public static DeviceIdentity GetInstance()
    {
        if (_instance == null) _instance = new DeviceIdentity();

        return _instance;
    }

    public string GetManagementId()
    {
        return _managementId;
    }

    private void SetManagementId(string managementId)
    {
        _managementId = managementId;
    }

    public string GetMachineKey()
    {
        return _machineKey;
    }

    public void SetMachineKey(string machineKey)
    {
        _machineKey = machineKey;
    }

    /// <summary>
    /// Returns the first non-null instance of the named WMI class, or null when the class has none.
    /// </summary>
    static ManagementObject GetManagementObject(string className)
    {
        var managementClass = new ManagementClass(className);
        var managementObjectCollection = managementClass.GetInstances();

        foreach (ManagementObject managementObject in managementObjectCollection)
            if (managementObject != null)
                return managementObject;

        return null;
    }

    public static string ReadBiosSerial()
    {
        try
        {
            var board = GetManagementObject(CallerCheck.anw(1061119204));

            if (board == null)
            {
                return string.Empty;
            }

            // Any exception gives an empty string, but the result goes through "as string", so a
            // non-string property value returns null rather than empty.
            return board[CallerCheck.anw(1061119000)] as string;
        }
        catch (Exception)
        {
            return string.Empty;
        }
    }

    public static async Task<string> GetDeviceKeyAsync()
    {
        // Caching in a static field means the lookup and the salt write happen once, until
        // ResetCachedKey clears the field.
        if (string.IsNullOrEmpty(_deviceSerial))
        {
            var setting = ConfigProvider.GetInstance();
            string serial = null;
            try
            {
                short retryTimes = 0;
                // Makes up to three WMI attempts; each null or empty serial counts as one try, and
                // the first non-empty serial ends the loop.
                while (string.IsNullOrEmpty(_deviceSerial) && retryTimes < 3)
                {
                    serial = await GetBiosSerialNoAsync();
                    if (!string.IsNullOrEmpty(serial))
                    {
                        _deviceSerial = serial;
                        break;
                    }

                    retryTimes++;
                }

                if (string.IsNullOrEmpty(_deviceSerial))
                {
                    // The fallback serial is written back through SetUuid so that later runs reuse
                    // it instead of generating a new GUID.
                    serial = CreateDeviceSerial();
                    _deviceSerial = serial;
                    setting.SetUuid(serial);
                }
            }
            catch
            {
                serial = CreateDeviceSerial();
                _deviceSerial = serial;
                setting.SetUuid(serial);
            }

            // The salt comes from whichever serial won, the WMI serial or the fallback.
            setting.SetSalt(TextCrypto.ComputeMd5Hex(_deviceSerial));
        }
        return _deviceSerial;
    }

    public static void ResetCachedKey()
    {
        _deviceSerial = string.Empty;
    }

    private static string CreateDeviceSerial()
    {
        // A UUID already saved in settings wins; only a null or empty value makes a new random
        // GUID.
        string serial = ConfigProvider.GetInstance().GetUuid();
        if (serial == null || serial == string.Empty)
        {
            serial = Guid.NewGuid().ToString();
        }
        return serial;
    }

    async static Task<string> GetBiosSerialNoAsync()
    {
        try
        {
            var managementClass = new ManagementClass(CallerCheck.anw(1061119185));
            using (var instances = managementClass.GetInstances().GetEnumerator())
            {
                if (instances.MoveNext())
                {
                    // Only the first instance is read; a null property value throws on ToString,
                    // which the empty catch turns into null.
                    return ((ManagementObject)instances.Current).Properties[CallerCheck.anw(1061119231)].Value.ToString();
                }
            }
        }
        catch { }
        return null;
    }

    public async Task<bool> CheckOnceAsync()
    {
        // Once the flag is set, this returns true without rechecking, even if the first check
        // found nothing.
        if (_isChecked) return true;

        var isRegistered = await RegisterAsync();
        _isChecked = true;
        // Returns true when this call saved a MAC address or when an identifier was already
        // stored.
        return isRegistered || GetStoredIdentifier() != null;
    }

    public async Task<bool> RegisterAsync()
    {
        ServiceRegistry.GetHostProvider();

        var winId = GetInstance().GetStoredIdentifier();
        if (winId != null)
        {
            // An existing identifier means there is nothing to register, so false here does not
            // signal failure.
            return false;
        }

        winId = GetMacAddress();
        if (string.IsNullOrEmpty(winId))
        {
            return false;
        }

        await ConfigProvider.GetInstance().SetMacAddressAsync(winId);
        return true;
    }

    public string GetMacAddress()
    {
        if (string.IsNullOrEmpty(_macAddress))
        {
            string id;
            long maxSpeed = -1;

            foreach (NetworkInterface nic in NetworkInterface.GetAllNetworkInterfaces())
            {
                id = nic.GetPhysicalAddress().ToString();
                // Keeps the fastest interface whose address string has at least 12 characters. For
                // example, with adapters at speeds 100000000 and 1000000000, the second one wins;
                // on a tie the first one seen stays. If nothing qualifies, the cache stays empty
                // and the next call scans again.
                if (nic.Speed > maxSpeed && !string.IsNullOrEmpty(id) && id.Length >= 12)
                {
                    maxSpeed = nic.Speed;
                    _macAddress = id;
                }
            }
        }
        return _macAddress;
    }

    /// <summary>
    /// Clears the cache so that the next GetMacAddress call rescans the interfaces.
    /// </summary>
    public void ResetMacAddress()
    {
        _macAddress = string.Empty;
    }

    public string GetStoredIdentifier()
    {
        return ConfigProvider.GetInstance().GetWinId();
    }

    #endregion Methods
}
