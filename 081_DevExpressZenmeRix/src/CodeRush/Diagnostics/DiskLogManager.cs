namespace DevExpress.CodeRush.Diagnostics {
	using System;
	using System.Collections.Generic;
	using System.IO;

	/// <summary>
	/// Named logs written to text files on disk (LogName.log in the temp folder's "CodeRush Logs"
	/// folder), for tracing the parser's and the loader's work. Nothing is written while Enabled is
	/// off, which it is until the host switches it on.
	/// </summary>
	public static partial class DiskLogManager {
		static readonly Dictionary<string, StreamWriter> _Writers = new Dictionary<string, StreamWriter>(StringComparer.OrdinalIgnoreCase);
		static bool _Enabled;

		/// <summary>Switching logging off closes the open log files.</summary>
		public static bool Enabled {
			get { return _Enabled; }
			set {
				lock(_Writers) {
					_Enabled = value;
					if(!value)
						CloseAll();
				}
			}
		}
		public static string LogFolder {
			get { return Path.Combine(Path.GetTempPath(), "CodeRush Logs"); }
		}

		/// <summary>Writes one line to the named log; with args, msg is a format string.</summary>
		public static void SendLine(string logName, string msg, params object[] args) {
			lock(_Writers) {
				StreamWriter writer = GetWriter(logName);
				if(writer != null)
					writer.WriteLine(args == null || args.Length == 0 ? msg : string.Format(msg, args));
			}
		}
		public static void Flush(string logName) {
			lock(_Writers) {
				StreamWriter writer;
				if(!string.IsNullOrEmpty(logName) && _Writers.TryGetValue(logName, out writer))
					writer.Flush();
			}
		}

		/// <summary>Closes the named log; a later line opens it again.</summary>
		public static void Close(string logName) {
			lock(_Writers) {
				StreamWriter writer;
				if(!string.IsNullOrEmpty(logName) && _Writers.TryGetValue(logName, out writer)) {
					_Writers.Remove(logName);
					writer.Dispose();
				}
			}
		}

		static StreamWriter GetWriter(string logName) {
			if(!_Enabled || string.IsNullOrEmpty(logName))
				return null;
			StreamWriter writer;
			if(_Writers.TryGetValue(logName, out writer))
				return writer;
			try {
				Directory.CreateDirectory(LogFolder);
				writer = new StreamWriter(Path.Combine(LogFolder, logName + ".log"), true);
			} catch(IOException) {
				return null;
			} catch(UnauthorizedAccessException) {
				return null;
			}
			_Writers[logName] = writer;
			return writer;
		}
		static void CloseAll() {
			foreach(StreamWriter writer in _Writers.Values)
				writer.Dispose();
			_Writers.Clear();
		}
	}
}
