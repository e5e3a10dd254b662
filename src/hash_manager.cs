/*
 * Turns a string into the lowercase hex SHA-256 of its UTF-8 bytes, through one shared instance.
 */
using System.Text;
using System.Security.Cryptography;

/// <summary>
/// Stable hex SHA-256 digest of a string.
/// </summary>
public class hash_manager {
	private hash_manager() {}

	private static hash_manager instance = null;
	public static hash_manager get_instance() {
		if (instance == null) {
			instance = new hash_manager();
		}
		return instance;
	}

	public string hash(string text) {
		byte[] digest = SHA256.HashData(Encoding.UTF8.GetBytes(text));
		// The 32-byte digest gives 64 lowercase hex characters.
		return System.Convert.ToHexString(digest).ToLowerInvariant();
	}
}
