/*
 * A lazily created singleton that wraps one SQLite connection for storing and reading business
 * entities. The add methods empty the whole table of the entity type before inserting, so each
 * table holds only the most recently saved item or set. LastRefresh records are handled
 * separately: they are upserted, deleted, or looked up by refresh type without clearing the table.
 */
using pelrevel.mobile.BusinessLayer;
using pelrevel.mobile.BusinessLayer.Contracts;
using SelfServicePCL;
using SQLite;
using SQLiteNetExtensions.Extensions;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Essentials;
using Xamarin.Forms.Internals;
using Xamarin.Forms;

namespace SqliteAsync.Services
{
    [Xamarin.Forms.Internals.Preserve(AllMembers = true)]
    public class DatabaseService
    {
        private static DatabaseService _instance;

        private DatabaseService()
        {
        }

        public static DatabaseService Instance => _instance ?? (_instance = new DatabaseService());

        /// <summary>
        /// The connection is opened once, when the singleton is first built, and is kept for the
        /// life of the instance.
        /// </summary>
        private SQLiteConnection Database { get; } = DependencyService.Get<ISqLite>().GetConnection();

        /// <summary>
        /// Clearing first leaves exactly this one item in the table; InsertWithChildren from
        /// SQLiteNetExtensions also writes related child entities.
        /// </summary>
        public void AddItem<T>(T item) where T : BusinessEntityBase, new()
        {
            Database.DeleteAll<T>();

            Database.InsertWithChildren(item);
        }

        public void DeleteAll<T>(T item) where T : BusinessEntityBase, new()
        {
            Database.DeleteAll<T>();
        }

        public void DeleteAll<T>() where T : BusinessEntityBase, new()
        {
            Database.DeleteAll<T>();
        }

        public void AddItems<T>(IList<T> items) where T : BusinessEntityBase, new()
        {
            Database.DeleteAll<T>();

            // recursive: false writes only the direct children of each item, not their
            // descendants.
            Database.InsertAllWithChildren(items, recursive: false);
        }

        public List<T> GetAllItems<T>() where T : BusinessEntityBase, new()
        {
            return Database.GetAllWithChildren<T>().ToList();
        }

        public void AddRefreshDetails(LastRefresh details)
        {
            Database.InsertOrReplace(details);
        }

        public void RemoveRefreshDetails(LastRefresh details)
        {
            Database.Delete(details);
        }

        public void RemoveRefreshDetails(StateInformation.RefreshType refreshType)
        {
            Database.Delete(new LastRefresh { Type = refreshType });
        }

        public LastRefresh GetRefreshDetails(StateInformation.RefreshType type)
        {
            // Loads the whole table into memory before filtering. SingleOrDefault returns null
            // when no row has the type and throws when more than one does.
            return Database.Table<LastRefresh>().AsEnumerable().SingleOrDefault(x => x.Type == type);
        }

        public void DeleteVersionDetails()
        {
            Database.DeleteAll<Pelrevel.BusinessLayer.Model.AppVersionsWrapper>();
        }
    }
}
