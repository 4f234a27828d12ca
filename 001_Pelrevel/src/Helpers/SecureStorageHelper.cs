using Xamarin.Essentials;

namespace Pelrevel.Helpers
{
    public static class SecureStorageHelper
    { 
        public static bool GetAsBool(string keyValue)
        {
            // .Result blocks the calling thread until the secure storage read completes.
            var storedItem = SecureStorage.GetAsync(keyValue).Result;
            return ConvertStringToBool(storedItem);          
        }

        public static string GetAsString(string keyValue)
        {
            var storedItem = SecureStorage.GetAsync(keyValue)?.Result?.ToString();

            return storedItem;
        }

        /// <summary>
        /// This returns before the write finishes. Callers can neither await it nor catch its
        /// failure.
        /// </summary>
        public static async void SetAsync(string Key, string Value)
        {
            await SecureStorage.SetAsync(Key, Value);
        }

        public static void Remove(string Key)
        {
            SecureStorage.Remove(Key);
        }

        /// <summary>
        /// bool.TryParse ignores case and surrounding spaces, so only text such as "True" gives
        /// true. Null, "yes" and "1" all give false.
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
