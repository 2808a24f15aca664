/*
 * Keeps application settings in a single-row SQLite table named appdata and exposes typed getters
 * and setters over it. Each getter re-reads the row through AppDataDbGetter. Each setter reads the
 * row, changes one field and writes the whole row back through SaveRecord, so it does nothing
 * while no row exists. CreateTable must run before the accessors have a row to work with. Writes
 * open a fresh connection from the base LocalDatabase on every call and swallow SQLiteException,
 * so a failed write leaves the old values without telling the caller.
 */
using System.Data.SQLite;
using System.Threading.Tasks;
using Dapper.Contrib.Extensions;
using valtara.DataAccess.Database.AppDataDB;

internal sealed partial class ConfigProvider : LocalDatabase
{
    /// <summary>
    /// Shared instance returned by GetInstance; the public constructor still allows callers to
    /// create separate instances.
    /// </summary>
    private static ConfigProvider? _instance;

    public ConfigProvider() { }

    public static ConfigProvider GetInstance()
    {
        // Created on the first call and reused on every later call.
        _instance ??= new ConfigProvider();

        return _instance;
    }

    /// <summary>
    /// Creates the appdata table (columns as in AppDataDbTable) and its one row, with the defaults
    /// ResetDefaults writes.
    /// </summary>
    public void CreateTable()
    {
        base.QueryFirstOrDefault("CREATE TABLE IF NOT EXISTS appdata(id INTEGER PRIMARY KEY AUTOINCREMENT, book_folder_path TEXT, " +
            "last_check_update_app_version_timestamp TEXT, win_latest_app_ver TEXT, salt TEXT, uuid TEXT, migrate_device_id INTEGER, mac_address TEXT)", null);
        // The insert is not covered by IF NOT EXISTS, so it runs on every call. The new row has
        // migrate_device_id 1, so IsDeviceMigrated is true and NeedsTokenMigration is false on a
        // fresh table; salt, uuid and mac_address stay unset.
        this.InsertRecord(new AppDataDbTable() { book_folder_path = AppPaths.GetFallbackPath(), migrate_device_id = 1 });
    }

    /// <summary>
    /// The settings row, or null when there is none.
    /// </summary>
    public AppDataDbTable AppDataDbGetter()
    {
        // Every accessor below calls this, so each read is a fresh query and nothing is cached in
        // this class.
        return base.QueryFirstOrDefault<AppDataDbTable>("SELECT * FROM appdata", null);
    }

    /// <summary>
    /// The stored MAC address that identifies this device, or null before it is registered.
    /// </summary>
    public string GetWinId()
    {
        // Reads the same column as GetMacAddress, but never fills it when it is empty.
        return this.AppDataDbGetter()?.mac_address;
    }

    public void ResetDefaults()
    {
        // The statement text comes from CallerCheck.GetString and its result is discarded; a new
        // default row is inserted afterwards.
        base.QueryFirstOrDefault(CallerCheck.GetString(1061148734), null);

        // Salt and uuid are not set here, so the new row leaves them at the model's defaults.
        var model = new AppDataDbTable()
        {
            book_folder_path = AppPaths.GetFallbackPath(),
            last_check_update_app_version_timestamp = null,
            win_latest_app_ver = null,
            migrate_device_id = 1,
            mac_address = null
        };

        this.InsertRecord(model);
    }

    public string GetBookFolderPath()
    {
        var model = this.AppDataDbGetter();

        // A missing row gives an empty string, but a row whose column is null gives null, so
        // callers can receive either value.
        return model is not null
            ? model.book_folder_path
            : string.Empty;
    }

    public string GetLastCheckUpdateTimestamp()
    {
        var model = this.AppDataDbGetter();

        return model is not null
            ? model.last_check_update_app_version_timestamp
            : string.Empty;
    }

    public void SetBookFolderPath(string value)
    {
        var model = this.AppDataDbGetter();
        // With no row the value is dropped; setters never create the row.
        if (model is null)
        {
            return;
        }

        model.book_folder_path = value;
        // Writes the whole model back, so columns changed elsewhere between the read above and
        // this write are overwritten with the values read.
        this.SaveRecord(model);
    }

    public void SetLastCheckUpdateTimestamp(string value)
    {
        var model = this.AppDataDbGetter();
        if (model is null)
        {
            return;
        }

        model.last_check_update_app_version_timestamp = value;
        this.SaveRecord(model);
    }

    public string GetWinLatestAppVersion()
    {
        var model = this.AppDataDbGetter();

        return model is not null
            ? model.win_latest_app_ver
            : string.Empty;
    }


    public void SetWinLatestAppVersion(string value)
    {
        var model = this.AppDataDbGetter();
        if (model is null)
        {
            return;
        }

        model.win_latest_app_ver = value;
        this.SaveRecord(model);
    }

    public string GetSalt()
    {
        var model = this.AppDataDbGetter();

        return model is not null
            ? model.salt
            : string.Empty;
    }

    public void SetSalt(string value)
    {
        var model = this.AppDataDbGetter();
        if (model is null)
        {
            return;
        }

        model.salt = value;
        this.SaveRecord(model);
    }

    public string GetUuid()
    {
        var model = this.AppDataDbGetter();

        return model is not null ? model.uuid : string.Empty;
    }

    public void SetUuid(string value)
    {
        var model = this.AppDataDbGetter();
        if (model is not null)
        {
            model.uuid = value;
            this.SaveRecord(model);
        }
    }

    public bool IsDeviceMigrated()
    {
        var model = this.AppDataDbGetter();

        // Only a stored 1 counts as migrated; 0, any other number and a missing row all read as
        // not migrated.
        return model is not null && model.migrate_device_id == 1;
    }

    public void SetDeviceMigrated(bool migrateDeviceId)
    {
        var model = this.AppDataDbGetter();
        if (model is not null)
        {
            // Stored as the integer 1 or 0, matching the ==1 test in IsDeviceMigrated.
            model.migrate_device_id = migrateDeviceId ? 1 : 0;
            this.SaveRecord(model);
        }
    }

    /// <summary>
    /// The stored token still needs migrating while the row is not marked as migrated.
    /// </summary>
    public bool NeedsTokenMigration()
    {
        // A missing row makes IsDeviceMigrated false, so this returns true.
        return !IsDeviceMigrated();
    }

    public void SetNeedsTokenMigration(bool value)
    {
        // Inverted mapping: true stores 0 and false stores 1.
        SetDeviceMigrated(!value);
    }

    public void SaveRecord(AppDataDbTable model)
    {
        using var connection = this.CreateConnection();
        try
        {
            connection.Open();
            // GetAwaiter().GetResult() blocks and rethrows the original exception rather than an
            // AggregateException, so the SQLiteException catch below can match it.
            connection.UpdateAsync(model).GetAwaiter().GetResult();
        }
        catch (SQLiteException)
        {
            // Skip error because this is handleable.
        }
        finally
        {
            connection.Close();
        }
    }

    public async Task UpdateRecordAsync(AppDataDbTable model)
    {
        using var connection = this.CreateConnection();
        try
        {
            connection.Open();
            // The bool that reports whether a row was updated is discarded.
            _ = await connection.UpdateAsync(model);
        }
        catch (SQLiteException)
        {
            // Skip error because this is handleable.
        }
        finally
        {
            connection.Close();
        }
    }

    private void InsertRecord(AppDataDbTable model)
    {
        using var connection = this.CreateConnection();
        try
        {
            connection.Open();
            // Blocks on the async insert in the same way as SaveRecord, so the catch sees the
            // original SQLiteException.
            connection.InsertAsync(model).GetAwaiter().GetResult();
        }
        catch (SQLiteException)
        {
            // Skip error because this is handleable.
        }
        finally
        {
            connection.Close();
        }
    }

    public string GetMacAddress()
    {
        var address = this.AppDataDbGetter()?.mac_address;

        if (address is null)
        {
            // When no address is stored, the host provider supplies one.
            address = ServiceRegistry.GetHostProvider().GetMacAddress();

            // The returned task is not awaited, so this method returns the host value at once
            // while the write continues. With no row nothing is stored, and the next call asks the
            // host again.
            this.SetMacAddressAsync(address);
        }

        return address;
    }

    /// <summary>
    /// A missing row makes this a no-op.
    /// </summary>
    public async Task SetMacAddressAsync(string value)
    {
        var model = this.AppDataDbGetter();
        if (model is not null)
        {
            model.mac_address = value;
            await this.UpdateRecordAsync(model);
        }
    }
}
