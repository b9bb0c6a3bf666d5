using System.IO;

namespace DevExpress.ZenmeRix.IO {
	/// <summary>
	/// Whole-file reads and writes for the caches and settings files.
	/// </summary>
	public static class FileUtilities {
		/// <summary>
		/// Creates the directory, or for a file path the directory that holds the file, when it
		/// does not exist yet.
		/// </summary>
		public static void CreateDirectoryIfNecessary(string path) {
			if (string.IsNullOrEmpty(path))
				return;
			string directory = File.Exists(path) || Path.HasExtension(path) ? Path.GetDirectoryName(path) : path;
			if (!string.IsNullOrEmpty(directory) && !Directory.Exists(directory))
				Directory.CreateDirectory(directory);
		}
		public static byte[] ReadFile(string path) {
			return File.ReadAllBytes(path);
		}
		/// <summary>
		/// Copies the file into the stream and rewinds the stream to its start.
		/// </summary>
		public static void ReadFile(string path, Stream stream) {
			byte[] bytes = ReadFile(path);
			stream.Write(bytes, 0, bytes.Length);
			if (stream.CanSeek)
				stream.Position = 0;
		}
		/// <summary>
		/// Writes the whole content of the stream, from its start, to the file, creating its
		/// directory if needed.
		/// </summary>
		public static void WriteFile(string path, Stream stream) {
			CreateDirectoryIfNecessary(Path.GetDirectoryName(Path.GetFullPath(path)));
			MemoryStream memory = stream as MemoryStream;
			if (memory != null) {
				File.WriteAllBytes(path, memory.ToArray());
				return;
			}
			if (stream.CanSeek)
				stream.Position = 0;
			using (FileStream file = new FileStream(path, FileMode.Create, FileAccess.Write))
				stream.CopyTo(file);
		}
	}
}
