namespace DevExpress.CodeRush.Diagnostics {
	using System.Collections.Generic;

	/// <summary>
	/// The messages of all category logs, newest last, kept up to a capacity (older ones drop out).
	/// While EnableLoggingMessages is off no log writes; with LogToDisk on, each message is also
	/// written to its category's disk log.
	/// </summary>
	public static class MasterLog {
		public const int DefaultCapacity = 1000;
		static readonly Queue<string> _Messages = new Queue<string>();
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
		public static void SetCapacity(int capacity) {
			lock (_Messages) {
				_Capacity = capacity < 0 ? 0 : capacity;
				Trim();
			}
		}
		public static string[] GetMessages() {
			lock (_Messages)
				return _Messages.ToArray();
		}
		internal static void Add(string category, string message) {
			lock (_Messages) {
				_Messages.Enqueue(category + " " + message);
				Trim();
			}
			if (_LogToDisk)
				DiskLogManager.SendLine(category, message);
		}
		/// <summary>
		/// Writes the kept messages to an XML file, one "message" element each.
		/// </summary>
		public static void SaveToXmlFile(string fileName) {
			using (System.Xml.XmlTextWriter writer = new System.Xml.XmlTextWriter(fileName, System.Text.Encoding.UTF8)) {
				writer.Formatting = System.Xml.Formatting.Indented;
				writer.WriteStartDocument();
				writer.WriteStartElement("log");
				foreach (string message in GetMessages())
					writer.WriteElementString("message", message);
				writer.WriteEndElement();
				writer.WriteEndDocument();
			}
		}
		static void Trim() {
			while (_Messages.Count > _Capacity)
				_Messages.Dequeue();
		}
	}
}
