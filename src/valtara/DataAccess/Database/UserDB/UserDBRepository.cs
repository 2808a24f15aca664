/*
 * Reads and writes the user table in the local SQLite database through Dapper and Dapper.Contrib.
 * Each query method opens its own connection, catches SQLiteException, and then returns null or
 * does nothing, so callers see a missing user rather than an error. The current user is the first
 * row the table returns. The mac address and migration helpers load that row, change it, and write
 * it back through SaveUser or UpdateAll.
 */
using Dapper.Contrib.Extensions;
using System.Collections.Generic;
using System.Data.SQLite;
using Dapper;
using valtara.Helper;
using System.Windows;
using FluentResults;

namespace valtara.DataAccess.Database.UserDB
{
    partial class UserDBRepository : LocalDatabase
    {
        public UserDBRepository()
        {
        }

        /// <summary>
        /// Looks the row up by primary key through Dapper.Contrib's Get; null means there is no
        /// such row or a SQLite error occurred.
        /// </summary>
        public UserDBTable? GetUser(string user_name)
        {
            UserDBTable? userDBTable = null;
            using (SQLiteConnection sConnection = CreateConnection())
            {
                try
                {
                    sConnection.Open();
                    userDBTable = sConnection.Get<UserDBTable>(user_name);
                }
                catch (SQLiteException ex)
                {
                }
                finally
                {
                    sConnection.Close();
                }
            }

            return userDBTable;
        }

        public void DeleteAllData()
        {
            using (SQLiteConnection sConnection = CreateConnection())
            {
                try
                {
                    sConnection.Open();
                    sConnection.DeleteAll<UserDBTable>();
                }
                catch (SQLiteException ex)
                {
                }
                finally
                {
                    sConnection.Close();
                }
            }
        }



        public List<UserDBTable>? GetAllUser()
        {
            List<UserDBTable>? userTable = null;
            using (SQLiteConnection sConnection = CreateConnection())
            {
                try
                {
                    sConnection.Open();
                    userTable = (List<UserDBTable>?)sConnection.GetAll<UserDBTable>();
                }
                catch (SQLiteException ex)
                {
                }
                finally
                {
                    sConnection.Close();
                }
            }
            return userTable;
        }

        public void ClearCurrentLoggedInUser()
        {
            using (SQLiteConnection sConnection = CreateConnection())
            {
                try
                {
                    sConnection.Open();
                    SQLiteCommand executeCmd = new SQLiteCommand(Constants.CLEAR_CURRENT_LOGGED_IN_DB, sConnection);
                    executeCmd.ExecuteNonQuery();
                }
                catch (SQLiteException ex)
                {
                }
                finally
                {
                    sConnection.Close();
                }
            }
        }

        /// <summary>
        /// The stored user row (ClearCurrentLoggedInUser removes it); null when there is none.
        /// </summary>
        public UserDBTable? GetCurrentLoggedInUser()
        {
            var users = GetAllUser();
            // A null or empty table gives null; when there are several rows, the first one
            // returned by GetAll wins.
            return users == null || users.Count == 0 ? null : users[0];
        }

        public string GetCurrentUserMacAddress()
        {
            var user = GetCurrentLoggedInUser();
            if (user == null) return string.Empty;
            return user.mac_address;
        }

        public void SaveMacAddress(string macAddress)
        {
            var user = GetCurrentLoggedInUser();
            if (user != null)
            {   
                user.mac_address = macAddress;
                SaveUser(user);
            }
        }

        /// <summary>
        /// True when either migration flag is 1: migrate_uuid 1 with migrate_optkey 0 still returns
        /// true, and with no user it returns false.
        /// </summary>
        public bool IsNeedMigrateOptkey()
        {
            var user = GetCurrentLoggedInUser();
            if (user == null)
            {
                return false;
            }

            return user.migrate_uuid == 1 || user.migrate_optkey == 1;
        }

        /// <summary>
        /// Sets both migration columns on every stored row to 1 or 0 in memory, then writes them
        /// all in one UpdateAll call.
        /// </summary>
        public void SetAllUserNeedMigrate(bool needMigrate)
        {
            var users = GetAllUser();
            foreach (var user in users)
            {
                user.migrate_uuid = needMigrate ? 1 : 0 ;
                user.migrate_optkey = needMigrate ? 1 : 0;
            }

            UpdateAll(users);
        }

        public void SaveUser(UserDBTable user)
        {
            SaveUser(new List<UserDBTable> { user });
        }

        /// <summary>
        /// Each user is checked with GetUser, which opens its own connection; existing rows are
        /// then updated before new ones are inserted. A list of three users with one already stored
        /// yields one update and two inserts.
        /// </summary>
        public void SaveUser(List<UserDBTable> users)
        {
            List<UserDBTable> updateUserList = new List<UserDBTable>();
            List<UserDBTable> insertUserList = new List<UserDBTable>();

            foreach (UserDBTable user in users)
            {
                if (GetUser(user.user_name) != null)
                {
                    updateUserList.Add(user);
                    continue;
                }
                insertUserList.Add(user);
            }

            if (updateUserList.Count > 0)
            {
                UpdateAll(updateUserList);
            }

            if (insertUserList.Count > 0)
            {
                InsertAll(insertUserList);
            }
        }

        public void CreateTable()
        {
            // Runs the CREATE_USER_TABLE_KEY statement from Constants and discards any result it
            // returns.
            QueryFirstOrDefault(Constants.CREATE_USER_TABLE_KEY, null);
        }
    }
}
