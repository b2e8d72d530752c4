/*
 * Symmetric string encryption with a built-in freshness check. Encrypt prefixes the text with the
 * current UTC time in round-trip format and a '|', then AES-CBC encrypts it and returns Base64;
 * Decrypt reverses this and rejects payloads older than ValidityMinutes. Both derive the key and
 * IV from the same secret, salt and iteration count, so both ends must be built with identical
 * constructor arguments.
 */
using System;
using System.Globalization;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace maui_welletia.helpers
{
    internal class AesEncryption
    {
        /// <summary>
        /// These initializers never survive, since the only constructor assigns every field.
        /// </summary>
        private readonly string _secretKey = "YOUR_SECRET_KEY";
        private readonly string _salt = "YOUR_SALT";
        private readonly int _iterations = 10000;
        private readonly int _keySize;

        /// <summary>
        /// Age limit that Decrypt checks against the time Encrypt stamped into the payload.
        /// </summary>
        private const int ValidityMinutes = 5;

        public AesEncryption(string secretKey,
                              string salt,
                              int iterations = 10000,
                              int keySize = 256)
        {
            _secretKey = secretKey;
            _salt = salt;
            _iterations = iterations;
            // Key size is in bits: 256 gives a 32-byte key, 128 a 16-byte one.
            _keySize = keySize;
        }

        private void GetKeyAndIV(out byte[] key, out byte[] iv)
        {
            using (var derive = new Rfc2898DeriveBytes(
                _secretKey,
                Encoding.UTF8.GetBytes(_salt),
                _iterations))
            {
                // Key and IV are read in sequence from one PBKDF2 stream, so each call with the
                // same settings yields the same pair; swapping the two reads would change both and
                // old ciphertexts would no longer decrypt.
                key = derive.GetBytes(_keySize / 8);
                iv = derive.GetBytes(16);
            }
        }

        public string Encrypt(string plainText)
        {
            // Null or empty input yields null rather than a cipher of an empty string.
            if (string.IsNullOrEmpty(plainText))
                return null;

            // Round-trip "o" format keeps the UTC kind, which Decrypt parses back with
            // RoundtripKind; a '|' inside plainText is harmless because Decrypt splits only at the
            // first one.
            string payload = DateTime.UtcNow
                                .ToString("o") + "|" + plainText;

            GetKeyAndIV(out var key, out var iv);

            using (var aes = Aes.Create())
            {
                aes.Key = key;
                aes.IV = iv;
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;

                using (var encryptor = aes.CreateEncryptor())
                using (var ms = new MemoryStream())
                using (var cs = new CryptoStream(ms, encryptor,
                                      CryptoStreamMode.Write))
                {
                    byte[] data = Encoding.UTF8.GetBytes(payload);
                    cs.Write(data, 0, data.Length);
                    // Writes the final padded block before ms is read; without it the last block
                    // would be missing from the output.
                    cs.FlushFinalBlock();
                    return Convert.ToBase64String(ms.ToArray());
                }
            }
        }

        public string Decrypt(string cipherText)
        {
            if (string.IsNullOrEmpty(cipherText))
                return null;

            GetKeyAndIV(out var key, out var iv);
            // Input that is not valid Base64 throws FormatException here, before any decryption.
            byte[] buffer = Convert.FromBase64String(cipherText);

            using (var aes = Aes.Create())
            {
                aes.Key = key;
                aes.IV = iv;
                aes.Mode = CipherMode.CBC;
                aes.Padding = PaddingMode.PKCS7;

                using (var decryptor = aes.CreateDecryptor())
                using (var ms = new MemoryStream(buffer))
                using (var cs = new CryptoStream(ms, decryptor,
                                      CryptoStreamMode.Read))
                using (var plainStream = new MemoryStream())
                {
                    // A wrong key or damaged data usually surfaces here as a
                    // CryptographicException from padding removal.
                    cs.CopyTo(plainStream);
                    string plain = Encoding.UTF8.GetString(plainStream.ToArray());

                    // At most two parts, split at the first '|': "T|a|b" gives "T" and "a|b", so
                    // separators inside the message survive.
                    string[] parts = plain.Split(new[] { '|' }, 2);

                    if (parts.Length != 2)
                        throw new System.Security
                                .SecurityException("Invalid payload format");

                    if (!DateTime.TryParseExact(
                            parts[0],
                            "o",
                            CultureInfo.InvariantCulture,
                            DateTimeStyles.RoundtripKind,
                            out DateTime sentUtc))
                        throw new System.Security
                                .SecurityException("Invalid timestamp");

                    // A timestamp in the future gives a negative diff and passes; only ages above
                    // the limit are refused.
                    TimeSpan diff =
                        DateTime.UtcNow.Subtract(sentUtc);

                    // With a 5-minute limit, a payload stamped 4 minutes 59 seconds ago passes and
                    // one 5 minutes 1 second old throws.
                    if (diff > TimeSpan.FromMinutes(ValidityMinutes))
                        throw new System.Security
                                .SecurityException("Token expired");

                    return parts[1];
                }
            }
        }
    }
}
