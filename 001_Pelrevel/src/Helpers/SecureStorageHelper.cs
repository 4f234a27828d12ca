/*
 * Gives blocking, synchronous wrappers over Xamarin.Essentials SecureStorage. Reads wait on
 * .Result, so calling them from the UI thread blocks it until the read finishes.
 */
using Xamarin.Essentials;

namespace Pelrevel.Helpers
{
    public static class SecureStorageHelper
    { 
        public static bool GetAsBool(string keyValue)
        {
            var storedItem = SecureStorage.GetAsync(keyValue).Result;
            return ConvertStringToBool(storedItem);          
        }

        public static string GetAsString(string keyValue)
        {
            // A missing key gives a null result, which the null-conditional chain passes back as
            // null.
            var storedItem = SecureStorage.GetAsync(keyValue)?.Result?.ToString();

            return storedItem;
        }

        /// <summary>
        /// This blocks the calling thread until the write finishes; a failure is thrown to the caller.
        /// </summary>
        public static void Set(string Key, string Value)
        {
            SecureStorage.SetAsync(Key, Value).GetAwaiter().GetResult();
        }

        public static void Remove(string Key)
        {
            SecureStorage.Remove(Key);
        }

        /// <summary>
        /// Only text that bool.TryParse accepts as true gives true. For example, "True" gives true,
        /// while "yes", "1", null or bad text give false.
        /// </summary>
        public static bool ConvertStringToBool(string input)
        {
            if (input == null)
            {
                return false;
            }

            bool isBoolConvertable = bool.TryParse(input, out var result);
            return isBoolConvertable && result;
        }
    }
}
