using System;
using System.Text;
using System.Security.Cryptography;

/// <summary>
/// Encrypts the user file with AES-GCM under the key held here; text it did not make fails to decrypt.
/// </summary>
public class encrypt_manager {
	private byte[] key = Encoding.ASCII.GetBytes("pm-backbone-user-file-key-256bit");

	private encrypt_manager() {}

	private static encrypt_manager instance = null;
	public static encrypt_manager get_instance() {
		if (instance == null) {
			instance = new encrypt_manager();
		}
		return instance;
	}

	/// <summary>
	/// Base64 of nonce, tag and cipher text.
	/// </summary>
	public string encrypt(string text) {
		byte[] plain = Encoding.UTF8.GetBytes(text);
		byte[] result = new byte[12 + 16 + plain.Length];
		RandomNumberGenerator.Fill(new Span<byte>(result, 0, 12));
		using (AesGcm aes = new AesGcm(key, 16)) {
			aes.Encrypt(new ReadOnlySpan<byte>(result, 0, 12), plain, new Span<byte>(result, 28, plain.Length), new Span<byte>(result, 12, 16));
		}
		return Convert.ToBase64String(result);
	}

	public string decrypt(string text) {
		byte[] data = Convert.FromBase64String(text);
		byte[] plain = new byte[data.Length - 28];
		using (AesGcm aes = new AesGcm(key, 16)) {
			aes.Decrypt(new ReadOnlySpan<byte>(data, 0, 12), new ReadOnlySpan<byte>(data, 28, plain.Length), new ReadOnlySpan<byte>(data, 12, 16), plain);
		}
		return Encoding.UTF8.GetString(plain);
	}
}
