/*
 * A base class for platform database providers: subclasses supply the file path, the encryption
 * key and deletion. GetConnection combines these to open an encrypted, read-write connection.
 * generatePragmaKey gives subclasses a random 15-character alphanumeric key.
 */
using SQLite;
using System.Linq;
using System.Security.Cryptography;
using Xamarin.Forms.Internals;

namespace SqliteAsync
{
    [Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    public abstract class SqLiteBase : ISqLite
    {       
        protected static string generatePragmaKey()
        {
            using (var rng = RandomNumberGenerator.Create())
            {
                return new string(Enumerable.Repeat("abcdefghijklmnopqrstuvwxyzABCDEFGHIJKLMNOPQRSTUVWXYZ0123456789", 15)
                  .Select(s => s[NextIndex(rng, s.Length)]).ToArray());
            }
        }

        /// <summary>
        /// Rejection sampling avoids modulo bias. For length 62, limit is 256 - 8 = 248, so bytes
        /// 248 to 255 are drawn again, and each index from 0 to 61 maps from exactly four byte
        /// values.
        /// </summary>
        private static int NextIndex(RandomNumberGenerator rng, int length)
        {
            var buffer = new byte[1];
            var limit = 256 - (256 % length);
            do
            {
                rng.GetBytes(buffer);
            } while (buffer[0] >= limit);
            return buffer[0] % length;
        }

        protected static readonly string PRAGMA_KEY_NAME = "PragmaKey";
        
        public abstract void DeleteDatabase();

        protected abstract string GetDatabasePath();

        protected abstract string getPragmaKey();

        public SQLiteConnection GetConnection()
        {
            var sqliteFilename = GetDatabasePath();
            var pragmaKey = getPragmaKey();

            var conn = new SQLiteConnection(new SQLiteConnectionString(sqliteFilename, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create | SQLiteOpenFlags.Create | SQLiteOpenFlags.FullMutex, storeDateTimeAsTicks: true, key: pragmaKey));

            // Touches the file so that a wrong key or an unreadable database throws here rather
            // than on first use. CreateAllTables relies on this to detect failure and recreate the
            // database.
            conn.Query<int>("SELECT count(*) FROM sqlite_master");

            return conn;
        }
    }
}
