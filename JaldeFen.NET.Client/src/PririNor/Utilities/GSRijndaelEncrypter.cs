/*
 * Encrypts text with AES-256 in CBC mode under a pass phrase, and reverses it. Each Encrypt draws
 * a new 16-byte salt and derives the 32-byte key from the pass phrase and that salt with PBKDF2 in
 * CreateRijndael. It then writes the salt, the IV and the cipher text one after another. Decrypt
 * splits the bytes at the same offsets and derives the same key from the stored salt, so both
 * sides must use the same salt size and iteration count.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace PririNor.Utilities
{
	/// <summary>
	/// Rijndael (AES-256, CBC) encryption of text with a pass phrase. The result is Base64 of a
	/// random salt, a random IV and the cipher text, so the same text never encrypts the same way.
	/// </summary>
	public static class GSRijndaelEncrypter
	{
		private const string CONST_S_DEFAULT_KEY = @"YOUR_DEFAULT_ENCRYPTION_KEY";
		/// <summary>
		/// Bytes 0 to 15 of every result hold the salt; Decrypt reads exactly this many, so
		/// changing the size makes older text unreadable.
		/// </summary>
		private const int CONST_I_SALT_SIZE = 16;
		private const int CONST_I_ITERATIONS = 1000;

		public static string Encrypt(string sText)
		{
			return Encrypt(sText, CONST_S_DEFAULT_KEY);
		}

		public static string Decrypt(string sText)
		{
			return Decrypt(sText, CONST_S_DEFAULT_KEY);
		}

		public static string Encrypt(string sText, string sKey)
		{
			byte[] arrSalt = new byte[CONST_I_SALT_SIZE];
			using (RandomNumberGenerator objRandom = RandomNumberGenerator.Create())
			{
				objRandom.GetBytes(arrSalt);
			}

			using (RijndaelManaged objRijndael = CreateRijndael(sKey, arrSalt))
			using (MemoryStream stmOutput = new MemoryStream())
			{
				// The IV is 16 bytes for the 128-bit block. For example, 5 bytes of UTF-8 text pad
				// to one 16-byte block, so the output is 16 + 16 + 16 = 48 bytes, or 64 Base64
				// characters.
				objRijndael.GenerateIV();
				stmOutput.Write(arrSalt, 0, arrSalt.Length);
				stmOutput.Write(objRijndael.IV, 0, objRijndael.IV.Length);

				// Closing the CryptoStream writes the last padded block, so ToArray must come
				// after this using block ends.
				using (CryptoStream stmCrypto = new CryptoStream(stmOutput, objRijndael.CreateEncryptor(), CryptoStreamMode.Write))
				{
					byte[] arrText = Encoding.UTF8.GetBytes(sText);
					stmCrypto.Write(arrText, 0, arrText.Length);
				}
				return Convert.ToBase64String(stmOutput.ToArray());
			}
		}

		/// <summary>
		/// A wrong key or a damaged text throws a CryptographicException.
		/// </summary>
		public static string Decrypt(string sText, string sKey)
		{
			byte[] arrInput = Convert.FromBase64String(sText);
			byte[] arrSalt = new byte[CONST_I_SALT_SIZE];
			Array.Copy(arrInput, arrSalt, CONST_I_SALT_SIZE);

			using (RijndaelManaged objRijndael = CreateRijndael(sKey, arrSalt))
			{
				byte[] arrIV = new byte[objRijndael.BlockSize / 8];
				Array.Copy(arrInput, CONST_I_SALT_SIZE, arrIV, 0, arrIV.Length);
				objRijndael.IV = arrIV;

				int iStart = CONST_I_SALT_SIZE + arrIV.Length;
				using (ICryptoTransform objDecryptor = objRijndael.CreateDecryptor())
				{
					byte[] arrText = objDecryptor.TransformFinalBlock(arrInput, iStart, arrInput.Length - iStart);
					return Encoding.UTF8.GetString(arrText);
				}
			}
		}

		private static RijndaelManaged CreateRijndael(string sKey, byte[] arrSalt)
		{
			RijndaelManaged objRijndael = new RijndaelManaged();
			objRijndael.Mode = CipherMode.CBC;
			objRijndael.Padding = PaddingMode.PKCS7;
			using (Rfc2898DeriveBytes objDerive = new Rfc2898DeriveBytes(sKey, arrSalt, CONST_I_ITERATIONS))
			{
				objRijndael.Key = objDerive.GetBytes(32);
			}
			return objRijndael;
		}
	}
}
