/*
 * Dapper.Contrib mapping for the appdata table, holding app-level values such as book folder path,
 * update-check data, salt, uuid and mac address, keyed by a database-generated id.
 */
using Dapper.Contrib.Extensions;

namespace valtara.DataAccess.Database.AppDataDB
{
    [Table("appdata")]
    class AppDataDbTable
    {
        public AppDataDbTable()
        {

        }
        [Key]
        public int id { get; set; }

        public string? book_folder_path { get; set; }

        public string? last_check_update_app_version_timestamp { get; set; }
        public string? win_latest_app_ver { get; set; }

        public string? salt { get; set; }

        public string? uuid { get; set; }

        public int migrate_device_id { get; set; }
        public string mac_address { get; set; }
    }
}
