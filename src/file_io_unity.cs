/*
 * Reads, writes and checks text files through one shared instance, with each path taken relative
 * to Application.persistentDataPath.
 */
using System.IO;
using UnityEngine;

/// <summary>
/// Text files under Application.persistentDataPath.
/// </summary>
public class file_io_unity {
	private file_io_unity() {}

	private static file_io_unity instance = null;
	public static file_io_unity get_instance() {
		if (instance == null) {
			instance = new file_io_unity();
		}
		return instance;
	}

	string full_path(string path) {
		return Path.Combine(Application.persistentDataPath, path);
	}

	public void WriteText(string path, string contents) {
		// The data folder is created first, so the first write succeeds when the folder does not
		// exist yet.
		Directory.CreateDirectory(Application.persistentDataPath);
		File.WriteAllText(full_path(path), contents);
	}

	public string ReadText(string path) {
		return File.ReadAllText(full_path(path));
	}

	public bool Exists(string path) {
		return File.Exists(full_path(path));
	}
}
