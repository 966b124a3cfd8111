using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;

/// <summary>
/// Keeps the client's data in a file under persistentDataPath named after its type. Saves come
/// from worker threads, so file access is serialised and each save replaces the file whole.
/// </summary>
public static class ClientCrypto {
	private static readonly object fileLock = new object();

	static string FilePath<T>() {
		return Path.Combine(Application.persistentDataPath, typeof(T).Name + ".dat");
	}

	public static void Save<T>(T data) {
		lock (fileLock) {
			string path = FilePath<T>();
			string temp = path + ".tmp";
			using (FileStream stream = File.Create(temp)) {
				new BinaryFormatter().Serialize(stream, data);
			}
			File.Move(temp, path, true);
		}
	}

	/// <summary>
	/// The saved data, or null when nothing was saved yet.
	/// </summary>
	public static T Load<T>() where T : class {
		lock (fileLock) {
			string path = FilePath<T>();
			if (!File.Exists(path)) {
				return null;
			}
			using (FileStream stream = File.OpenRead(path)) {
				return (T)new BinaryFormatter().Deserialize(stream);
			}
		}
	}
}
