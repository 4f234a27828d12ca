using Android.OS;
using pelrevel.mobile.droid.Crypto.Interfaces;

namespace pelrevel.mobile.droid
{
    /// <summary>
    /// Provides encryption/decryption services
    /// </summary>
    /// <remarks>
    /// Although the codeproject article below suggests that Android pre 23 would have to bundle the Bouncy Castle assemblies,
    /// we managed to get it to work without for all Android versions, which works for us as we are trying to keep the app small.
    ///  - See https://www.codeproject.com/articles/1147363/android-keystore-and-xamarin
    /// </remarks>
    public static class CryptoManager
    {
        private static ICryptoImplementation cryptoImplementation;
        static readonly object CryptoLock;

        static CryptoManager()
        {
            CryptoLock = new object();

            // Use the appropriate crpyto.
            // - For Android 23 and above, there is a simpler AES algorithm available
            // - Pre-23, we have to do something more primitive involving RSA
            if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
                cryptoImplementation = new AESCrypto();
            else
                cryptoImplementation = new AESCryptoPre23();
        }


        /// <summary>
        /// Encrypts the specified text using the Android keystore.
        /// </summary>
        /// <param name="cipherText">The text to encrypt.</param>
        public static string Encrypt(string cipherText)
        {
            lock (CryptoLock)
            {   // thread the given crptoImplementation using a lock
                return cryptoImplementation.Encrypt(cipherText);
            }
        }

        /// <summary>
        /// Decrypts the specified encrypted text using the Android keystore.
        /// </summary>
        /// <param name="encryptedBytes">The encrypted text.</param>
        public static string Decrypt(string encryptedBytes)
        {
            lock (CryptoLock)
            {   //thread the given crpytoImplementation using a lock
                return cryptoImplementation.Decrypt(encryptedBytes);
            }
        }
    }

}
