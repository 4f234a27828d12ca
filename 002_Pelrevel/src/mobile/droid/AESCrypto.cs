using Android.Security.Keystore;
using Java.Security;
using Java.Security.Spec;
using Java.Text;
using Java.Util;
using Javax.Crypto;
using Javax.Crypto.Spec;
using System;
using System.Text;
using pelrevel.mobile.droid.Crypto.Interfaces;

namespace pelrevel.mobile.droid
{
    /// <summary>
    /// Implements AES/GCM based encryption/decryption for Android
    /// </summary>
    public class AESCrypto : ICryptoImplementation
    {
        private static readonly String KEYSTORE_NAME = "AndroidKeyStore";
        private static readonly String KEY_NAME = "DBKey";
        private static readonly String FIXED_IV = "";
        private static readonly String AES_MODE = "AES/GCM/NoPadding";

        private static KeyStore KeyStore;

        /// <summary>
        /// Instantiates a new instance and sets up the encryption key
        /// </summary>
        public AESCrypto()
        {
            KeyStore = KeyStore.GetInstance(KEYSTORE_NAME);
            KeyStore.Load(null);

            // Generate a key and save it in keystore if it doesn't exist
            GenerateAESPrivateKey();
        }

        private void GenerateAESPrivateKey()
        {
            // generate the key (or re-use existing one) - we store it in the keystore rather than in a shared preferences file
            if (!KeyStore.ContainsAlias(KEY_NAME))
            {
                var keyGenerator = KeyGenerator.GetInstance(KeyProperties.KeyAlgorithmAes, KEYSTORE_NAME);
                var keyGenParameterSpec = new KeyGenParameterSpec.Builder(KEY_NAME, KeyStorePurpose.Encrypt | KeyStorePurpose.Decrypt)
                    .SetBlockModes(KeyProperties.BlockModeGcm)
                    .SetEncryptionPaddings(KeyProperties.EncryptionPaddingNone)
                    .SetRandomizedEncryptionRequired(false)
                    .Build();
                keyGenerator.Init(keyGenParameterSpec);
                keyGenerator.GenerateKey();
            }
        }

        /// <summary>
        /// Encrypts the specified text using the Android keystore.
        /// </summary>
        /// <param name="cipherText">The text to encrypt.</param>
        public string Encrypt(string cipherText)
        {
            var secretKeyEntry = (KeyStore.SecretKeyEntry)KeyStore.GetEntry(KEY_NAME, null);
            var cipher = Cipher.GetInstance(AES_MODE);
            cipher.Init(CipherMode.EncryptMode, secretKeyEntry.SecretKey, new GCMParameterSpec(128, Encoding.UTF8.GetBytes(FIXED_IV)));
            var encryptedBytes = cipher.DoFinal(Encoding.UTF8.GetBytes(cipherText));

            return Convert.ToBase64String(encryptedBytes);
        }

        /// <summary>
        /// Decrypts the specified encrypted text using the Android keystore.
        /// </summary>
        /// <param name="encryptedString">The encrypted text.</param>
        public string Decrypt(string encryptedString)
        {
            var secretKeyEntry = (KeyStore.SecretKeyEntry)KeyStore.GetEntry(KEY_NAME, null);
            var cipher = Cipher.GetInstance(AES_MODE);
            cipher.Init(CipherMode.DecryptMode, secretKeyEntry.SecretKey, new GCMParameterSpec(128, Encoding.UTF8.GetBytes(FIXED_IV)));
            var encryptedBytes = cipher.DoFinal(Convert.FromBase64String(encryptedString));
            var originalText = Encoding.UTF8.GetString(encryptedBytes);

            return originalText;
        }
    }
}
