using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.Helpers {
	/// <summary>
	/// Gives each file name a number that stays the same for the session, so a file can be passed
	/// around (and activated again) by index. Names compare without regard to case.
	/// </summary>
	public static class FileIndexServices {
		static readonly object _Lock = new object();
		static readonly List<string> _Files = new List<string>();
		static readonly Dictionary<string, int> _Indexes = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// The file's index, numbering it on first use; -1 for an empty name.
		/// </summary>
		public static int IndexOf(string fileName) {
			if (string.IsNullOrEmpty(fileName))
				return -1;
			lock (_Lock) {
				int index;
				if (!_Indexes.TryGetValue(fileName, out index)) {
					index = _Files.Count;
					_Files.Add(fileName);
					_Indexes.Add(fileName, index);
				}
				return index;
			}
		}
		/// <summary>
		/// The file numbered index; null for a number never given out.
		/// </summary>
		public static string GetFileAt(int index) {
			lock (_Lock) {
				if (index < 0 || index >= _Files.Count)
					return null;
				return _Files[index];
			}
		}
	}
}
