using System;
using System.Security.Cryptography;
using System.Text;

namespace LORVOTIA.Extensions
{
	public static class SecurityExtensions
	{
		/// <summary>
		/// Key text used when none is given.
		/// </summary>
		private const string DefaultKey = "LORVOTIA.Extensions.SecurityExtensions";

		/// <summary>
		/// Encrypts the text with AES under a key derived from the key text (the built-in key when
		/// null) and returns it as Base64. The same text and key always give the same result, so
		/// stored values can be compared with a freshly encrypted one.
		/// </summary>
		public static string Encrypt(this string text, string key)
		{
			if (string.IsNullOrEmpty(text))
				return text;

			using (Aes aes = CreateAes(key))
			using (ICryptoTransform encryptor = aes.CreateEncryptor())
			{
				byte[] plain = Encoding.UTF8.GetBytes(text);
				return Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length));
			}
		}

		/// <summary>
		/// Reverses Encrypt with the same key text (the built-in key when null).
		/// </summary>
		public static string Decrypt(this string text, string key = null)
		{
			if (string.IsNullOrEmpty(text))
				return text;

			using (Aes aes = CreateAes(key))
			using (ICryptoTransform decryptor = aes.CreateDecryptor())
			{
				byte[] cipher = Convert.FromBase64String(text);
				return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(cipher, 0, cipher.Length));
			}
		}

		/// <summary>
		/// AES-256 (CBC, PKCS7) with key and IV derived from the key text by PBKDF2.
		/// </summary>
		private static Aes CreateAes(string key)
		{
			Aes aes = Aes.Create();
			using (Rfc2898DeriveBytes derived = new Rfc2898DeriveBytes(key ?? DefaultKey, Encoding.UTF8.GetBytes(DefaultKey), 1000))
			{
				aes.Key = derived.GetBytes(32);
				aes.IV = derived.GetBytes(16);
			}
			return aes;
		}
	}
}
