/*
 * Encrypts and decrypts strings with a caller-supplied block cipher in ECB mode, turning text into
 * bytes with the encoding chosen at construction and carrying ciphertext as Base64. Encrypt and
 * Decrypt both funnel into BouncyCastleCrypto, which builds a fresh buffered cipher on every call,
 * so a padding set beforehand through SetPadding applies to all later calls.
 */
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;
using EvdaVia;
using System;
using System.Text;

namespace EvdaVia
{
    public class BCEngine
    {
        private Encoding _encoding;
        private IBlockCipher _blockCipher;
        private IBufferedCipher _cipher;
        private IBlockCipherPadding _padding;

        public BCEngine(IBlockCipher blockCipher, Encoding encoding)
        {
            _blockCipher = blockCipher;
            _encoding = encoding;
        }

        public void SetPadding(IBlockCipherPadding padding)
        {
            // A null padding is ignored, so once set the padding cannot be cleared.
            if (padding == null)
                return;
            _padding = padding;
        }

        public string Encrypt(string plain, string key)
        {
            byte[] input = _encoding.GetBytes(plain);
            // Example with AES and PKCS7: "abc" in UTF-16 is 6 bytes, padded to one 16-byte block,
            // which gives 24 Base64 characters.
            byte[] cipherBytes = BouncyCastleCrypto(true, input, key);
            return Convert.ToBase64String(cipherBytes);
        }

        public string Decrypt(string cipher, string key)
        {
            byte[] input = Convert.FromBase64String(cipher);
            byte[] plainBytes = BouncyCastleCrypto(false, input, key);
            return _encoding.GetString(plainBytes, 0, plainBytes.Length);
        }

        private byte[] BouncyCastleCrypto(bool forEncrypt, byte[] input, string key)
        {
            try
            {
                // Without an explicit padding, PaddedBufferedBlockCipher falls back to PKCS7.
                _cipher = _padding == null ?
                    new PaddedBufferedBlockCipher(new EcbBlockCipher(_blockCipher)) :
                    new PaddedBufferedBlockCipher(new EcbBlockCipher(_blockCipher), _padding);

                // The key bytes are the key string in the engine's encoding; for AES their count
                // must be 16, 24 or 32, which is 8, 12 or 16 characters under UTF-16.
                byte[] keyBytes = _encoding.GetBytes(key);
                _cipher.Init(forEncrypt, new KeyParameter(keyBytes));

                return _cipher.DoFinal(input);
            }
            catch (CryptoException cx)
            {
                // Bad padding on decrypt surfaces here, since InvalidCipherTextException derives
                // from CryptoException; the rethrow keeps only the message.
                throw new CryptoException(cx.Message);
            }
        }
    }
}
