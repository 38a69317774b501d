using System;
using System.Security.Cryptography;
using System.Text;

namespace VMConnect
{
    /// <summary>
    /// Turns a connection file's accVMConnectPassword value back into the password. The value is the
    /// Base64 text of the UTF-8 password encrypted with AES-256 in CBC mode with PKCS7 padding, the key
    /// and IV being the ASCII bytes of the two strings below.
    /// </summary>
    static class CipherEncryptionHelper
    {
        private const string Key = "WelnetorEdcSoftClientVMConnect01";
        private const string IV = "EdcVMLauncher328";

        public static string Decrypt(string cipherText)
        {
            byte[] cipherBytes = Convert.FromBase64String(cipherText);
            using (Aes aes = Aes.Create())
            using (ICryptoTransform decryptor = aes.CreateDecryptor(Encoding.ASCII.GetBytes(Key), Encoding.ASCII.GetBytes(IV)))
            {
                return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipherBytes, 0, cipherBytes.Length));
            }
        }
    }
}
