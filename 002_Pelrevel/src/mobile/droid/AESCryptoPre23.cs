using Android.Content;
using Android.Security;
using Java.Security;
using Java.Security.Spec;
using Javax.Crypto;
using Javax.Crypto.Spec;
using Javax.Security.Auth.X500;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using pelrevel.mobile.droid.Crypto.Interfaces;

namespace pelrevel.mobile.droid
{
    /// <summary>
    /// Implements encryption/decryption for Android API levels lower than 23
    /// </summary>
    public class AESCryptoPre23 : ICryptoImplementation
    {
        private static readonly string ANDROID_KEYSTORE_NAME = "AndroidKeyStore";
        private static readonly string SHARED_PREFERENCES_NAME = "SharedPreferences";
        private static readonly string RSA_KEY_NAME = "RSAKey";
        private static readonly string AES_KEY_NAME = "AESKeyForAPI18";
        private static readonly string ANDROID_CIPHER_PROVIDER = "AndroidOpenSSL";
        private static readonly string BC_CIPHER_PROVIDER = "BC";
        private static readonly int RSA_KEY_EXPIRY_YEARS = 30;
        private static readonly string RSA_MODE = "RSA/ECB/PKCS1Padding";
        private readonly static string AES_MODE = "AES/ECB/PKCS7Padding";
        static KeyStore KeyStore;

        /// <summary>
        /// Instantiates a new instance and sets up the encryption key
        /// </summary>
        public AESCryptoPre23()
        {
            KeyStore = KeyStore.GetInstance(ANDROID_KEYSTORE_NAME);
            KeyStore.Load(null);

            // set up keys - and generate them if they don't already exist
            this.GenerateRSAKey();
            this.GenerateAESKey();
        }

        private void GenerateRSAKey()
        {
            if (!KeyStore.ContainsAlias(RSA_KEY_NAME))
            {
                // Create a start and end time, for the validity range of the key pair that's about to be generated.
                var start = Java.Util.Calendar.Instance;
                var end = Java.Util.Calendar.Instance;
                end.Add(Java.Util.CalendarField.Year, RSA_KEY_EXPIRY_YEARS);

                var spec = new KeyPairGeneratorSpec.Builder(Android.App.Application.Context)
                        .SetAlias(RSA_KEY_NAME)
                        .SetSubject(new X500Principal("CN=" + RSA_KEY_NAME))
                        .SetSerialNumber(Java.Math.BigInteger.Ten)
                        .SetStartDate(start.Time)
                        .SetEndDate(end.Time)
                        .Build();

                var gen = KeyPairGenerator.GetInstance("RSA", ANDROID_KEYSTORE_NAME);
                gen.Initialize(spec);
                gen.GenerateKeyPair();
            }
        }

        /// <summary>
        /// RSA encrypts the specified byte array.
        /// </summary>
        /// <param name="secret">The bytes to encrypt.</param>
        byte[] RsaEncrypt(byte[] secret)
        {
            var privateKeyEntry = (KeyStore.PrivateKeyEntry)KeyStore.GetEntry(RSA_KEY_NAME, null);
            var inCipher = Cipher.GetInstance(RSA_MODE, ANDROID_CIPHER_PROVIDER);

            // Encrypt the text
            inCipher.Init(CipherMode.EncryptMode, privateKeyEntry.Certificate.PublicKey);
            var outputStream = new MemoryStream();
            var cipherOutputStream = new CipherOutputStream(outputStream, inCipher);
            cipherOutputStream.Write(secret);
            cipherOutputStream.Close();

            var vals = outputStream.ToArray();
            return vals;
        }

        /// <summary>
        /// RSA decrypts the specified byte array.
        /// </summary>
        /// <param name="encrypted">The bytes to decrypt.</param>
        byte[] RsaDecrypt(byte[] encrypted)
        {
            var privateKeyEntry = (KeyStore.PrivateKeyEntry)KeyStore.GetEntry(RSA_KEY_NAME, null);
            var output = Cipher.GetInstance(RSA_MODE, ANDROID_CIPHER_PROVIDER);
            output.Init(CipherMode.DecryptMode, privateKeyEntry.PrivateKey);
            var cipherInputStream = new CipherInputStream(new MemoryStream(encrypted), output);
            var values = new List<Byte>();
            int nextByte;
            while ((nextByte = cipherInputStream.Read()) != -1)
            {
                values.Add((byte)nextByte);
            }

            byte[] bytes = new byte[values.Count];
            for (int i = 0; i < bytes.Length; i++)
            {
                bytes[i] = values[i];
            }
            return bytes;
        }

        private void GenerateAESKey()
        {
            // We generate a random AES key, encrypt it with the RSA key, and then store the RSA encrypted
            // AES key in shared preferences
            var prefs = Android.App.Application.Context.GetSharedPreferences(SHARED_PREFERENCES_NAME, FileCreationMode.Private);
            var base64EncodedEncryptedAESKey = prefs.GetString(AES_KEY_NAME, null);
            if (base64EncodedEncryptedAESKey == null)
            {
                var aesKeyBytes = new byte[16]; // 128 bits = 16 bytes
                var random = new SecureRandom();
                random.NextBytes(aesKeyBytes);
                var newencryptedbytes = this.RsaEncrypt(aesKeyBytes);
                base64EncodedEncryptedAESKey = Convert.ToBase64String(newencryptedbytes);

                var prefsEditor = prefs.Edit();
                prefsEditor.PutString(AES_KEY_NAME, base64EncodedEncryptedAESKey);
                prefsEditor.Commit();
            }
        }

        private SecretKeySpec GetSecretKey()
        {
            // Get the RSA encrypted key from the shared preferences file, decode it using RSA decryption
            var prefs = Android.App.Application.Context.GetSharedPreferences(SHARED_PREFERENCES_NAME, FileCreationMode.Private);
            var base64EncodedEncryptedAESKey = prefs.GetString(AES_KEY_NAME, null);
            var base64EncodedEncryptedAESBytes = Convert.FromBase64String(base64EncodedEncryptedAESKey);
            var keyBytes = this.RsaDecrypt(base64EncodedEncryptedAESBytes);
            return new SecretKeySpec(keyBytes, "AES");
        }

        /// <summary>
        /// Encrypts the specified input
        /// </summary>
        /// <param name="input">The input.</param>
        public string Encrypt(string input)
        {
            var cipher = Cipher.GetInstance(AES_MODE, BC_CIPHER_PROVIDER);
            cipher.Init(CipherMode.EncryptMode, GetSecretKey());
            var encrypted = cipher.DoFinal(Encoding.UTF8.GetBytes(input));
            var Base64EncodedEncrypted = Convert.ToBase64String(encrypted);
            return Base64EncodedEncrypted;
        }

        /// <summary>
        /// Decrypts the specified encrypted
        /// </summary>
        /// <param name="encrypted">The encrypted.</param>
        public string Decrypt(string encrypted)
        {
            var cipher = Cipher.GetInstance(AES_MODE, BC_CIPHER_PROVIDER);
            cipher.Init(CipherMode.DecryptMode, GetSecretKey());
            var sourceBytes = Convert.FromBase64String(encrypted);
            var text = cipher.DoFinal(sourceBytes);
            return System.Text.Encoding.UTF8.GetString(text);
        }
    }
}
