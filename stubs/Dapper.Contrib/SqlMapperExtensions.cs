// Stands in for Dapper.Contrib (not served here): Get, GetAll, Insert, InsertAsync, Update, UpdateAsync,
// Delete, DeleteAsync, DeleteAll and the Table, Key and ExplicitKey attributes. The SQL is built from the
// attributes and run through Dapper; values always go in as parameters.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;

namespace Dapper.Contrib.Extensions
{
    [AttributeUsage(AttributeTargets.Class)]
    public class TableAttribute : Attribute
    {
        public TableAttribute(string tableName) { Name = tableName; }
        public string Name { get; set; }
    }

    /// <summary>A key the database fills in (auto-increment); left out of inserts.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class KeyAttribute : Attribute { }

    /// <summary>A key the caller sets; written on insert.</summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ExplicitKeyAttribute : Attribute { }

    public static class SqlMapperExtensions
    {
        private sealed class Map
        {
            public string Table;
            public PropertyInfo Key;
            public bool KeyIsGenerated;
            public PropertyInfo[] Columns;
        }

        private static Map GetMap(Type type)
        {
            // A list of entities maps like its item type.
            if (type != typeof(string) && typeof(IEnumerable).IsAssignableFrom(type))
                type = type.IsArray ? type.GetElementType() : type.GetGenericArguments()[0];
            var props = type.GetProperties(BindingFlags.Public | BindingFlags.Instance).Where(p => p.CanRead).ToArray();
            var map = new Map
            {
                Table = type.GetCustomAttribute<TableAttribute>()?.Name ?? type.Name + "s",
                Columns = props
            };
            map.Key = props.FirstOrDefault(p => p.IsDefined(typeof(ExplicitKeyAttribute)));
            if (map.Key == null)
            {
                map.Key = props.FirstOrDefault(p => p.IsDefined(typeof(KeyAttribute)))
                    ?? props.FirstOrDefault(p => string.Equals(p.Name, "id", StringComparison.OrdinalIgnoreCase));
                map.KeyIsGenerated = map.Key != null;
            }
            if (map.Key == null)
                throw new DataException("Entity must have at least one [Key] or [ExplicitKey] property");
            return map;
        }

        private static string Q(string name) => "\"" + name + "\"";

        private static string InsertSql(Map m)
        {
            var cols = m.Columns.Where(p => !(m.KeyIsGenerated && p == m.Key)).ToList();
            return "insert into " + Q(m.Table) + " (" + string.Join(", ", cols.Select(p => Q(p.Name))) + ") values ("
                + string.Join(", ", cols.Select(p => "@" + p.Name)) + ")";
        }

        private static string UpdateSql(Map m) =>
            "update " + Q(m.Table) + " set " + string.Join(", ", m.Columns.Where(p => p != m.Key).Select(p => Q(p.Name) + " = @" + p.Name))
            + " where " + Q(m.Key.Name) + " = @" + m.Key.Name;

        private static string DeleteSql(Map m) => "delete from " + Q(m.Table) + " where " + Q(m.Key.Name) + " = @" + m.Key.Name;

        public static T Get<T>(this IDbConnection connection, dynamic id, IDbTransaction transaction = null, int? commandTimeout = null) where T : class
        {
            var m = GetMap(typeof(T));
            var args = new DynamicParameters();
            args.Add("id", (object)id);
            return connection.Query<T>("select * from " + Q(m.Table) + " where " + Q(m.Key.Name) + " = @id", args, transaction, commandTimeout: commandTimeout).FirstOrDefault();
        }

        public static IEnumerable<T> GetAll<T>(this IDbConnection connection, IDbTransaction transaction = null, int? commandTimeout = null) where T : class
        {
            return connection.Query<T>("select * from " + Q(GetMap(typeof(T)).Table), null, transaction, commandTimeout: commandTimeout).ToList();
        }

        /// <summary>Returns the number of rows inserted (for a list, one per item).</summary>
        public static long Insert<T>(this IDbConnection connection, T entityToInsert, IDbTransaction transaction = null, int? commandTimeout = null) where T : class
        {
            return connection.Execute(InsertSql(GetMap(typeof(T))), entityToInsert, transaction, commandTimeout);
        }

        public static Task<int> InsertAsync<T>(this IDbConnection connection, T entityToInsert, IDbTransaction transaction = null, int? commandTimeout = null) where T : class
        {
            return connection.ExecuteAsync(InsertSql(GetMap(typeof(T))), entityToInsert, transaction, commandTimeout);
        }

        public static bool Update<T>(this IDbConnection connection, T entityToUpdate, IDbTransaction transaction = null, int? commandTimeout = null) where T : class
        {
            return connection.Execute(UpdateSql(GetMap(typeof(T))), entityToUpdate, transaction, commandTimeout) > 0;
        }

        public static async Task<bool> UpdateAsync<T>(this IDbConnection connection, T entityToUpdate, IDbTransaction transaction = null, int? commandTimeout = null) where T : class
        {
            return await connection.ExecuteAsync(UpdateSql(GetMap(typeof(T))), entityToUpdate, transaction, commandTimeout) > 0;
        }

        public static bool Delete<T>(this IDbConnection connection, T entityToDelete, IDbTransaction transaction = null, int? commandTimeout = null) where T : class
        {
            return connection.Execute(DeleteSql(GetMap(typeof(T))), entityToDelete, transaction, commandTimeout) > 0;
        }

        public static async Task<bool> DeleteAsync<T>(this IDbConnection connection, T entityToDelete, IDbTransaction transaction = null, int? commandTimeout = null) where T : class
        {
            return await connection.ExecuteAsync(DeleteSql(GetMap(typeof(T))), entityToDelete, transaction, commandTimeout) > 0;
        }

        public static bool DeleteAll<T>(this IDbConnection connection, IDbTransaction transaction = null, int? commandTimeout = null) where T : class
        {
            return connection.Execute("delete from " + Q(GetMap(typeof(T)).Table), null, transaction, commandTimeout) > 0;
        }
    }
}
