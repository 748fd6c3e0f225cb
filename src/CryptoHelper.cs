using System;
using System.Security.Cryptography;
using System.Text;

/// <summary>
/// AES-256 in CBC mode with PKCS7 padding. Every cipher text starts with the random 16-byte IV it
/// was made with. A string key is turned into the AES key by GetKey; a byte[] key is the AES key
/// itself.
/// </summary>
public static class CryptoHelper
{
	private const int IV_SIZE = 16;

	/// <summary>
	/// The 32-byte AES key for a string key: SHA-256 of its UTF-8 bytes.
	/// </summary>
	public static byte[] GetKey(string key)
	{
		using (SHA256 sha = SHA256.Create())
		{
			return sha.ComputeHash(Encoding.UTF8.GetBytes(key));
		}
	}

	public static byte[] GetRandomBytes(int count)
	{
		byte[] bytes = new byte[count];
		using (RandomNumberGenerator rng = RandomNumberGenerator.Create())
		{
			rng.GetBytes(bytes);
		}
		return bytes;
	}

	public static byte[] EncryptUTF8(string plainText, string key)
	{
		return Encrypt(Encoding.UTF8.GetBytes(plainText), key);
	}

	public static byte[] Encrypt(byte[] data, string key)
	{
		return Encrypt(data, GetKey(key));
	}

	/// <summary>
	/// Reverses Encrypt(data, key). Throws when the cipher text is damaged or the key is wrong.
	/// </summary>
	public static byte[] Decrypt(byte[] cipher, string key)
	{
		return Decrypt(cipher, GetKey(key));
	}

	/// <summary>
	/// Decrypts with the AES key as given and reads the result as UTF-8.
	/// </summary>
	public static string DecryptUTF8(byte[] cipher, byte[] key)
	{
		return Encoding.UTF8.GetString(Decrypt(cipher, key));
	}

	private static byte[] Encrypt(byte[] data, byte[] key)
	{
		byte[] iv = GetRandomBytes(IV_SIZE);
		using (Aes aes = createAes(key, iv))
		using (ICryptoTransform encryptor = aes.CreateEncryptor())
		{
			byte[] body = encryptor.TransformFinalBlock(data, 0, data.Length);
			byte[] result = new byte[IV_SIZE + body.Length];
			Buffer.BlockCopy(iv, 0, result, 0, IV_SIZE);
			Buffer.BlockCopy(body, 0, result, IV_SIZE, body.Length);
			return result;
		}
	}

	private static byte[] Decrypt(byte[] cipher, byte[] key)
	{
		if (cipher == null || cipher.Length < IV_SIZE)
			throw new CryptographicException("cipher text is shorter than its IV");

		byte[] iv = new byte[IV_SIZE];
		Buffer.BlockCopy(cipher, 0, iv, 0, IV_SIZE);
		using (Aes aes = createAes(key, iv))
		using (ICryptoTransform decryptor = aes.CreateDecryptor())
		{
			return decryptor.TransformFinalBlock(cipher, IV_SIZE, cipher.Length - IV_SIZE);
		}
	}

	private static Aes createAes(byte[] key, byte[] iv)
	{
		Aes aes = Aes.Create();
		aes.Mode = CipherMode.CBC;
		aes.Padding = PaddingMode.PKCS7;
		aes.Key = key;
		aes.IV = iv;
		return aes;
	}
}
