using System;
using System.IO;

namespace DevExpress.CodeRush.Platform.Diagnostics {
	/// <summary>
	/// Appends each message, with its time and level, to &lt;local application data&gt;/CodeRush/Logs/&lt;name&gt;.log.
	/// </summary>
	public class FileLogger : ILogger {
		readonly object sync = new object();

		public FileLogger(string name) {
			string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "CodeRush", "Logs");
			Directory.CreateDirectory(folder);
			FileName = Path.Combine(folder, name + ".log");
		}

		public string FileName { get; }

		protected virtual string Format(LogLevel level, string message) {
			return String.Format("{0:yyyy-MM-dd HH:mm:ss.fff} {1}: {2}", DateTime.Now, level, message);
		}

		public void Send(LogLevel level, string message, params object[] args) {
			string text = args != null && args.Length > 0 ? String.Format(message, args) : message;
			lock (sync)
				File.AppendAllText(FileName, Format(level, text) + Environment.NewLine);
		}

		public void SendException(string message, Exception exception) {
			ILoggerExt.WriteException(this, message, exception);
		}
	}
}
