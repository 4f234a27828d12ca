/*
 * Contract for encrypting a string and decrypting an encrypted string.
 */
namespace pelrevel.mobile.droid.Crypto.Interfaces
{
    public interface ICryptoImplementation
    {
        string Encrypt(string input);
        string Decrypt(string encrypted);
    }
}
