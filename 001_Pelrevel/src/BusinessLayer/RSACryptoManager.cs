/*
 * Encrypts a string with an RSA public key given as Base64 DER in X.509 SubjectPublicKeyInfo form.
 * encrypt calls DecodeX509PublicKey, which walks the DER structure by hand using ReadASNLength for
 * each length field and builds an RSACryptoServiceProvider from the modulus and exponent. encrypt
 * then encrypts the UTF-8 bytes with PKCS#1 v1.5 padding and returns the result as Base64.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Pelrevel.BusinessLayer
{
    public static class RSACryptoManager
    {
        //Method accepts a text to encrypt and the x509 public key
        public static string encrypt(string authString, string publicKeyString)
        {

            RSACryptoServiceProvider rsaService = DecodeX509PublicKey(Convert.FromBase64String(publicKeyString));

            // A key that DecodeX509PublicKey could not parse arrives here as null, so a bad key
            // surfaces as an exception on this line.
            Console.WriteLine("Public key:" + rsaService.ToXmlString(false));

            // false selects PKCS#1 v1.5 padding rather than OAEP, so the UTF-8 input can be at
            // most the modulus length minus 11 bytes.
            string result = Convert.ToBase64String(rsaService.Encrypt(Encoding.UTF8.GetBytes(authString), false));

            return result;

        }

        /*
        references:
         http://stackoverflow.com/questions/18563838/how-to-read-x509-public-key-with-rsacryptoserviceprovider-in-net-4decodeprivate
         http://stackoverflow.com/questions/2655260/need-help-decoding-an-x509-certificate
        */

        private static RSACryptoServiceProvider DecodeX509PublicKey(Byte[] x509key)
        {
            byte[] SeqOID = { 0x2A, 0x86, 0x48, 0x86, 0xF7, 0x0D, 0x01, 0x01, 0x01 };

            MemoryStream ms = new MemoryStream(x509key);
            BinaryReader reader = new BinaryReader(ms);

            // 0x30 is the DER SEQUENCE tag. The outer sequence wraps the whole key, and only its
            // length is skipped.
            if (reader.ReadByte() == 0x30)
                ReadASNLength(reader); //skip the size
            else
                return null;

            int identifierSize = 0; //total length of Object Identifier section
            if (reader.ReadByte() == 0x30)
                identifierSize = ReadASNLength(reader);
            else
                return null;

            if (reader.ReadByte() == 0x06) //is the next element an object identifier?
            {
                int oidLength = ReadASNLength(reader);
                var oidBytes = new byte[oidLength];
                reader.Read(oidBytes, 0, oidBytes.Length);
                if (oidBytes.SequenceEqual(SeqOID) == false) //is the object identifier correct?
                    return null;

                // The 2 covers the OID tag and its one-byte length, so this skips the rest of the
                // algorithm sequence. For example, identifierSize 13 with a 9-byte OID skips 2
                // bytes.
                int remainingBytes = identifierSize - 2 - oidBytes.Length;
                reader.ReadBytes(remainingBytes);
            }


            if (reader.ReadByte() == 0x03) //is the next element a bit string?
            {
                ReadASNLength(reader); //skip the size
                reader.ReadByte(); //skip unused bits indicator
                if (reader.ReadByte() == 0x30)
                {
                    ReadASNLength(reader); //skip the size
                    if (reader.ReadByte() == 0x02) //is it an integer?
                    {
                        int modulusLength = ReadASNLength(reader);
                        byte[] modulus = new byte[modulusLength];
                        reader.Read(modulus, 0, modulus.Length);
                        // DER puts a 0x00 before an integer whose top bit is set, to keep it
                        // positive. RSAParameters wants unsigned bytes, so a 257-byte modulus that
                        // starts with 0 becomes 256 bytes.
                        if (modulus[0] == 0)
                        { //strip off any padding
                            byte[] tempModulus = new byte[modulus.Length - 1];
                            Array.Copy(modulus, 1, tempModulus, 0, modulus.Length - 1);
                            modulus = tempModulus;
                        }

                        if (reader.ReadByte() == 0x02) //is it an integer?
                        {
                            int exponentLength = ReadASNLength(reader);
                            byte[] exponent = new byte[exponentLength];
                            reader.Read(exponent, 0, exponent.Length);

                            RSACryptoServiceProvider rsa = new RSACryptoServiceProvider();
                            rsa.ImportParameters(new RSAParameters { Modulus = modulus, Exponent = exponent });

                            return rsa;
                        }
                    }

                }
            }

            return null;

        }


        /// <summary>
        /// Reads a DER length. A first byte below 0x80 is the length itself; otherwise its low bits
        /// say how many big-endian length bytes follow. For example, 0x82 0x01 0x0F puts 01 0F at
        /// the end of a 4-byte buffer, and reversing the buffer for BitConverter gives 271.
        /// </summary>
        public static int ReadASNLength(BinaryReader reader)
        {
            int length = reader.ReadByte();
            if ((length & 0x80) == 0x80) //long form?
            {
                int bytes = length & 0xf; //number of bytes storing the length, which follow
                var lengthBytes = new byte[4];
                reader.Read(lengthBytes, 4 - bytes, bytes);
                Array.Reverse(lengthBytes); //little endian
                length = BitConverter.ToInt32(lengthBytes, 0);
            }
            return length;
        }


    }
}
