/*
 * Manages the schema of the app's SQLite database as a whole: it creates each entity table, or
 * drops or empties every table that exists. Each method opens its own connection through the
 * ISqLite dependency service and disposes it when it is done. DropAllTables and TruncateAllTables
 * first read table names from sqlite_master through GetAllTables, which uses yet another
 * connection, and then run one statement per table.
 */
using pelrevel.mobile.BusinessLayer;
using pelrevel.mobile.BusinessLayer.Model;
using Pelrevel.BusinessLayer.Model;
using SQLite;
using SqliteAsync;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace SelfServicePCL.DataLayer
{
    [Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    public static class DatabaseLayer
    {
        public static void CreateAllTables()
        {
            SQLiteConnection conn = null;

            // GetConnection runs a test query, so a database that cannot be opened, for example
            // with the current key, throws here. In that case the file is deleted and a new
            // connection is opened; a second failure propagates to the caller.
            try
            {
                conn = DependencyService.Get<ISqLite>().GetConnection();
            }
            catch (Exception)
            {
                DependencyService.Get<ISqLite>().DeleteDatabase();
                conn = DependencyService.Get<ISqLite>().GetConnection();
            }

            // sqlite-net's CreateTable creates a missing table and adds missing columns to an
            // existing one, so data already stored is kept.
            conn.CreateTable<LoginDetails>();
            conn.CreateTable<Session>();
            conn.CreateTable<PersonalDetailsWrapper>();
            conn.CreateTable<LastRefresh>();
            conn.CreateTable<BillItemWrapper>();
            conn.CreateTable<Config>();
            conn.CreateTable<PaymentItemWrapper>();
            conn.CreateTable<SingleServiceItemWrapper>();
            conn.CreateTable<ServiceItemWrapper>();
            conn.CreateTable<OutstandingAmount>();
            conn.CreateTable<Auth>();
            conn.CreateTable<AuthServicesList>();
            conn.CreateTable<AppVersionsWrapper>();
            conn.CreateTable<PackageDetailItemWrapper>();
            conn.CreateTable<IssueWrapper>();
            conn.CreateTable<MoreAndroidApp>();
            conn.CreateTable<MoreIOSApp>();
            conn.CreateTable<ThirdPartyApp>();
            conn.CreateTable<MoreApp>();
            conn.CreateTable<NetworkSetting>();
            conn.CreateTable<IsSet>();
            conn.CreateTable<ReferenceDataTypeList>();
            conn.CreateTable<ParamDef>();
            conn.CreateTable<NetworkAction>();
            conn.CreateTable<TopLevelService>();
            conn.CreateTable<RawResponse>();
            conn.Dispose();
        }

        public static void DropAllTables()
        {
            var conn = DependencyService.Get<ISqLite>().GetConnection();
            List<TableName> getTablesQuery = GetAllTables();

            foreach (var tableName in getTablesQuery)
            {
                // IF EXISTS makes a repeated drop of the same name harmless.
                var sqlString = "DROP TABLE IF EXISTS " + QuoteIdentifier(tableName.Name);
                conn.ExecuteScalar<int>(sqlString);
            }

            conn.Dispose();
        }

        public static void TruncateAllTables()
        {
            var conn = DependencyService.Get<ISqLite>().GetConnection();
            List<TableName> getTablesQuery = GetAllTables();

            foreach (var tableName in getTablesQuery)
            {
                // A DELETE with no WHERE clause removes every row but leaves the table definitions
                // in place.
                var sqlString = "DELETE FROM " + QuoteIdentifier(tableName.Name);
                conn.ExecuteScalar<int>(sqlString);
            }

            conn.Dispose();
        }

        /// <summary>
        /// Wraps the name in double quotes and doubles any quote inside it, so my"t becomes "my""t"
        /// and a name with spaces stays one identifier; null yields an empty quoted name.
        /// </summary>
        private static string QuoteIdentifier(string name)
        {
            return "\"" + (name ?? string.Empty).Replace("\"", "\"\"") + "\"";
        }

        private static List<TableName> GetAllTables()
        {
            var conn = DependencyService.Get<ISqLite>().GetConnection();
            // Query returns a fully read List, so disposing the connection before the caller loops
            // over the names is fine.
            var getTablesQuery = conn.Query<TableName>("SELECT name FROM sqlite_master WHERE type='table'");
            conn.Dispose();
            return getTablesQuery;
        }
    }
}
