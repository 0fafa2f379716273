/*
 * Offers fixed-key AES string encryption and a family of string hash helpers. EncryptData and
 * DecryptData each build a new BCEngine with AES, UTF-16 text encoding and PKCS7 padding, so their
 * outputs round-trip only with each other. The hash helpers all delegate to HashString, which
 * feeds the string's bytes to a BouncyCastle digest and formats the result as hex or Base64.
 */
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Digests;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;
using System;

namespace EvdaVia
{
    public class EvdaViaCryptoFunctions
    {
        /// <summary>
        /// Key text shared by EncryptData and DecryptData; changing it makes earlier ciphertext
        /// undecryptable, and its UTF-16 byte length must be a valid AES key size.
        /// </summary>
        private static string strSaul = "PLACEHOLDER_KEY!";

        public static bool IsDeveloper = false;

        public enum HashReturnType
        {
            Hex=1,
            Base64=2
        }

        public static string EncryptData(string strData)
        {
            BCEngine bcEngine = new BCEngine(new AesEngine(), System.Text.Encoding.Unicode);
            bcEngine.SetPadding(new Pkcs7Padding());
            return bcEngine.Encrypt(strData, strSaul);
        }

        public static string DecryptData(string strData)
        {
            BCEngine bcEngine = new BCEngine(new AesEngine(), System.Text.Encoding.Unicode);
            bcEngine.SetPadding(new Pkcs7Padding());
            return bcEngine.Decrypt(strData, strSaul);
        }

        public static string HashString(string strData, IDigest hashDigest, HashReturnType returnType= HashReturnType.Hex)
        {
            string strReturn = "";
            // Despite the method name, GetASCIIBytes goes through StreamWriter's default UTF-8, so
            // non-ASCII characters contribute several bytes each.
            byte[] strInput = strData.GetASCIIBytes();
            byte[] btResult = new byte[hashDigest.GetDigestSize()];
            try
            {
                hashDigest.BlockUpdate(strInput, 0, strInput.Length);
            }
            catch (Exception)
            {
            }
            finally
            {
                // DoFinal sits in finally so a digest is still produced and formatted after a
                // failed BlockUpdate whose exception is discarded.
                hashDigest.DoFinal(btResult, 0);
                // Any value other than Base64 yields lowercase hex; for example MD5's 16 bytes
                // give 32 hex or 24 Base64 characters, SHA-256's 32 bytes give 64 or 44.
                if (returnType == HashReturnType.Base64)
                    strReturn = System.Convert.ToBase64String(btResult);
                else
                    strReturn = Org.BouncyCastle.Utilities.Encoders.Hex.ToHexString(btResult);
            }
            return strReturn;
        }

        public static string MD5String(string strData, HashReturnType returnType= HashReturnType.Hex)
        {
            return HashString(strData, new MD5Digest(),returnType);
        }

        public static string SHA1String(string strData, HashReturnType returnType = HashReturnType.Hex)
        {
            return HashString(strData, new Sha1Digest(), returnType);
        }

        public static string SHA256String(string strData, HashReturnType returnType = HashReturnType.Hex)
        {
            return HashString(strData, new Sha256Digest(), returnType);
        }

        public static string SHA384String(string strData, HashReturnType returnType = HashReturnType.Hex)
        {
            return HashString(strData, new Sha384Digest(), returnType);
        }

        public static string SHA512String(string strData, HashReturnType returnType = HashReturnType.Hex)
        {
            return HashString(strData, new Sha512Digest(), returnType);
        }
    }
}
