namespace DevExpress.CodeRush.Diagnostics {
	using System;
	using DevExpress.CodeRush.Diagnostics.UserInterface;

	/// <summary>
	/// The messages of all category logs, newest last, kept up to a capacity (older ones drop out).
	/// While EnableLoggingMessages is off no log writes; with LogToDisk on, each message is also
	/// written to its category's disk log.
	/// </summary>
	public static class MasterLog {
		public const int DefaultCapacity = 1000;
		static readonly LogItemList _Items = new LogItemList();
		static int _Capacity = DefaultCapacity;
		static bool _EnableLoggingMessages = true;
		static bool _LogToDisk;

		public static bool EnableLoggingMessages {
			get { return _EnableLoggingMessages; }
			set { _EnableLoggingMessages = value; }
		}
		public static bool LogToDisk {
			get { return _LogToDisk; }
			set { _LogToDisk = value; }
		}
		/// <summary>The kept messages; the message window binds to them.</summary>
		public static LogItemList Items {
			get { return _Items; }
		}
		public static void SetCapacity(int capacity) {
			lock (_Items) {
				_Capacity = capacity < 0 ? 0 : capacity;
				Trim();
			}
		}
		public static string[] GetMessages() {
			lock (_Items) {
				string[] result = new string[_Items.Count];
				for (int i = 0; i < result.Length; i++)
					result[i] = _Items[i].Category + " " + _Items[i].ImageType + ": " + _Items[i].Message;
				return result;
			}
		}
		/// <summary>
		/// Keeps a message of the given kind ("Error", "Warning", an image name...; any other is a
		/// note); its lines after the first are its data.
		/// </summary>
		internal static void Add(string category, string kind, string text) {
			ImageType imageType;
			if (!Enum.TryParse(kind, out imageType))
				imageType = ImageType.Note;
			lock (_Items) {
				_Items.Add(new LogItem(category, imageType, text));
				Trim();
			}
			if (_LogToDisk)
				DiskLogManager.SendLine(category, kind + ": " + text);
		}
		/// <summary>
		/// Writes the kept messages to an XML log file.
		/// </summary>
		public static void SaveToXmlFile(string fileName) {
			_Items.SaveToXmlFile(fileName);
		}
		static void Trim() {
			while (_Items.Count > _Capacity)
				_Items.RemoveAt(0);
		}
	}
}
