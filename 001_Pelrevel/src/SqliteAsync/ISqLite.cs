/*
 * Hands out the SQLite connection and deletes the database; Preserve keeps all members through
 * linking.
 */
using pelrevel.mobile.BusinessLayer.Model;
using Xamarin.Forms.Internals;

namespace SqliteAsync
{
    [Preserve(AllMembers = true)]
    public interface ISqLite
    {
        SQLite.SQLiteConnection GetConnection();

        void DeleteDatabase();
    }
}
