using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// Symmetric text encryption for the promo codes: AES-256 in CBC mode, with the key and the IV
/// derived from the pass phrase (PBKDF2, a fixed salt), Base64 text out. The salt and the IV are
/// fixed on purpose: the same text and pass phrase always give the same cipher text, because
/// PromoManager finds a code by comparing the encrypted entry with the stored one.
/// </summary>
public static class StringCipher
{
	private static readonly byte[] salt = Encoding.UTF8.GetBytes("PromoCodes.Salt.v1");
	private const int iterations = 1000;
	private const int keySize = 32;
	private const int blockSize = 16;

	public static string Encrypt(string plainText, string passPhrase)
	{
		using (Aes aes = CreateAes(passPhrase))
		using (ICryptoTransform encryptor = aes.CreateEncryptor())
		{
			byte[] plainBytes = Encoding.UTF8.GetBytes(plainText);
			byte[] cipherBytes = encryptor.TransformFinalBlock(plainBytes, 0, plainBytes.Length);
			return Convert.ToBase64String(cipherBytes);
		}
	}

	/// <summary>
	/// Throws FormatException for text that is not Base64, and CryptographicException for cipher
	/// text made with another pass phrase or damaged.
	/// </summary>
	public static string Decrypt(string cipherText, string passPhrase)
	{
		byte[] cipherBytes = Convert.FromBase64String(cipherText);

		using (Aes aes = CreateAes(passPhrase))
		using (ICryptoTransform decryptor = aes.CreateDecryptor())
		{
			byte[] plainBytes = decryptor.TransformFinalBlock(cipherBytes, 0, cipherBytes.Length);
			return Encoding.UTF8.GetString(plainBytes);
		}
	}

	static Aes CreateAes(string passPhrase)
	{
		Aes aes = Aes.Create();
		aes.Mode = CipherMode.CBC;
		aes.Padding = PaddingMode.PKCS7;

		using (Rfc2898DeriveBytes derived = new Rfc2898DeriveBytes(passPhrase, salt, iterations))
		{
			aes.Key = derived.GetBytes(keySize);
			aes.IV = derived.GetBytes(blockSize);
		}

		return aes;
	}
}
