/*
 * Encrypts and decrypts strings and byte arrays with AES, using a key derived from a password.
 * Each public method asks CreateTransform for an encryptor or a decryptor and runs a single
 * TransformFinalBlock over the whole input. The string variants add UTF-16 encoding and Base64 on
 * top. Data encrypted by one method decrypts only through its counterpart, using the same
 * password.
 */
using System;
using System.Security.Cryptography;
using System.Text;

namespace Simulator.ServiceClasses
{
    public class AesCipher
    {
        public static string EncryptString(string text, string password)
        {
			// Encoding.Unicode (UTF-16) here must match the GetString in DecryptString, or the
			// decrypted text comes back garbled.
			byte[] plainBytes = Encoding.Unicode.GetBytes(text);
			using (ICryptoTransform transform = CreateTransform(password, false))
			{
                byte[] output = transform.TransformFinalBlock(plainBytes, 0, plainBytes.Length);
				return Convert.ToBase64String(output);
			}
		}
		
		public static byte[] EncryptBytes(byte[] data, string password)
		{
			using (ICryptoTransform transform = CreateTransform(password, false))
			{
                return transform.TransformFinalBlock(data, 0, data.Length);
            }
		}

        public static byte[] DecryptBytes(byte[] data, string password)
        {
            using (ICryptoTransform transform = CreateTransform(password, true))
            {
                byte[] output = transform.TransformFinalBlock(data, 0, data.Length);
                return output;
            }
        }
		
        public static string DecryptString(string text, string password)
        {
			//Deserializa de Base64String a la secuencia binaria cifrada
			byte[] cipherBytes = Convert.FromBase64String(text);
			using (ICryptoTransform transform = CreateTransform(password, true))
			{
				// With a wrong password or altered data, removing the padding normally throws a
				// CryptographicException here, which callers must handle.
				byte[] output = transform.TransformFinalBlock(cipherBytes, 0, cipherBytes.Length);
				return Encoding.Unicode.GetString(output);
			}
		}
		
        /// <summary>
        /// The key is the first 16 bytes of the SHA-256 hash of the UTF-16 password. The IV array
        /// is never written, so an encryptor and a decryptor built from the same password match
        /// without any IV being stored.
        /// </summary>
        private static ICryptoTransform CreateTransform(string passwordString, bool isDecryptor)
        {
			SHA256CryptoServiceProvider sha256 = new SHA256CryptoServiceProvider();
			byte[] hash = sha256.ComputeHash(Encoding.Unicode.GetBytes(passwordString));
			byte[] IV = new byte[16], Key = new byte[16];
			//La clave son los primeros 16 bytes del hash del password
			Buffer.BlockCopy(hash, 0, Key, 0, 16);
            if (isDecryptor)
            {
                AesCryptoServiceProvider aes = new AesCryptoServiceProvider();
                ICryptoTransform decryptor = aes.CreateDecryptor(Key, IV);
                return decryptor;
            }
            else
            {
                AesCryptoServiceProvider aes = new AesCryptoServiceProvider();
                ICryptoTransform encryptor = aes.CreateEncryptor(Key, IV);
                return encryptor;
            }
        }
    }
}
