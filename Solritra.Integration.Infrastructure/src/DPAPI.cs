/*
 * Encrypts strings with Windows DPAPI at machine scope and decrypts them again, either as raw
 * bytes or as Base64 text. Text is turned into bytes with Encoding.Default on both sides, so a
 * round trip only gives back the same string when both sides use the same default encoding.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Solritra.Integration.Infrastructure
{
    public static class DPAPI
    {
        /// <summary>
        /// Every Protect and Unprotect call passes this array as entropy, so changing it makes all
        /// previously stored ciphertext unreadable.
        /// </summary>
        private static readonly byte[] _additionalEntropy = { 0, 0, 0, 0, 0, 0, 0 };

        public static string ProtectDataAsBase64(string data)
        {
            return Convert.ToBase64String(ProtectedData.Protect(Encoding.Default.GetBytes(data), _additionalEntropy, DataProtectionScope.LocalMachine));
        }

        public static byte[] ProtectData(string data)
        {
            return ProtectedData.Protect(Encoding.Default.GetBytes(data), _additionalEntropy, DataProtectionScope.LocalMachine);
        }

        /// <summary>
        /// Expects output of ProtectDataAsBase64 from the same machine; bad Base64 throws
        /// FormatException, and data protected elsewhere or with other entropy throws
        /// CryptographicException.
        /// </summary>
        public static string UnprotectDataFromBase64(string data)
        {
            var result = ProtectedData.Unprotect(Convert.FromBase64String(data), _additionalEntropy, DataProtectionScope.LocalMachine);

            return Encoding.Default.GetString(result);
        }

        public static string UnprotectData(byte[] data)
        {
            var result = ProtectedData.Unprotect(data, _additionalEntropy, DataProtectionScope.LocalMachine);

            return Encoding.Default.GetString(result);
        }
    }
}
