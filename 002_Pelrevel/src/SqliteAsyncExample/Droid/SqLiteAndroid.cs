/*
 * Supplies the Android parts of the SQLite base class: where the database file lives and the key
 * that unlocks it. The key is kept in a private shared preferences file, encrypted by
 * CryptoManager. DeleteDatabase clears both the file and the stored key, so the next key lookup
 * creates a fresh one.
 */
using pelrevel.mobile.droid;
using System;
using System.IO;

[assembly: Xamarin.Forms.Dependency(typeof(SqliteAsyncExample.Droid.SqLiteAndroid))]
namespace SqliteAsyncExample.Droid
{
    public class SqLiteAndroid : SqliteAsync.SqLiteBase
    {
        private static readonly string SHARED_PREFERENCES_NAME = "SharedPreferences";

        /// <summary>
        /// Gets the database encryption key from the shared preferences file, creating and storing a new one if there is none
        /// </summary>
        protected override string getPragmaKey()
        {
            var prefs = Android.App.Application.Context.GetSharedPreferences(SHARED_PREFERENCES_NAME, Android.Content.FileCreationMode.Private);

            // A null result means no key has been stored yet, which is the case on first run and
            // after DeleteDatabase.
            var encryptedPragmaKey = prefs.GetString(PRAGMA_KEY_NAME, null);
            if (encryptedPragmaKey == null)
            {
                string newPragmaKey = generatePragmaKey();
                var prefsEditor = prefs.Edit();
                prefsEditor.PutString(PRAGMA_KEY_NAME, CryptoManager.Encrypt(newPragmaKey));
                // Commit writes synchronously, so the key is saved before the plain new key is
                // returned.
                prefsEditor.Commit();
                return newPragmaKey;
            }
            else
            {
                // The stored value is encrypted, so it is decrypted before use.
                return CryptoManager.Decrypt(encryptedPragmaKey);
            }
        }

        /// <summary>
        /// Deletes the database file
        /// </summary>
        public override void DeleteDatabase()
        {	
            //Delete the database file
            String path = GetDatabasePath();
            // The delete is skipped when there is no file, so calling this twice in a row is
            // harmless.
            if (File.Exists(path))
            {
                File.Delete(path);
            }

            //Delete the pragma key
            var prefs = Android.App.Application.Context.GetSharedPreferences(SHARED_PREFERENCES_NAME, Android.Content.FileCreationMode.Private);
            var prefsEditor = prefs.Edit();
            // Removing the key after the file means the next getPragmaKey generates a new key
            // instead of reusing the old one.
            prefsEditor.Remove(PRAGMA_KEY_NAME);
            prefsEditor.Commit();
        }
        
        protected override string GetDatabasePath()
        {
            // The file sits in the app's Personal folder under a fixed name, so every instance
            // works on the same database.
            var dbFolder = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            var mDbPath = Path.Combine(dbFolder, "SelfServiceDb.db3");
            return mDbPath;
        }
    }
}
