using System;
using System.Collections.Generic;
using System.IO;
using DevExpress.CodeRush.Common;

namespace DevExpress.CodeRush.Diagnostics
{
	/// <summary>
	/// Named text logs on disk: each name is a file, name.log, in the "Log" folder of the user
	/// path, opened for appending on its first line. Nothing is written while Enabled is false.
	/// </summary>
	public static class DiskLogManager
	{
		const string STR_LogFolder = "Log";
		static readonly Dictionary<string, StreamWriter> _Logs = new Dictionary<string, StreamWriter>(StringComparer.OrdinalIgnoreCase);
		static readonly object _SyncRoot = new object();

		public static bool Enabled { get; set; }

		static StreamWriter GetLog(string name)
		{
			StreamWriter writer;
			if (!_Logs.TryGetValue(name, out writer))
			{
				string folder = Path.Combine(ZenmeRixPaths.GetInstance().UserPath, STR_LogFolder);
				Directory.CreateDirectory(folder);
				writer = new StreamWriter(Path.Combine(folder, name + ".log"), true);
				_Logs.Add(name, writer);
			}
			return writer;
		}

		/// <summary>Writes one line to the named log; with args, msg is a format string.</summary>
		public static void SendLine(string logName, string msg, params object[] args)
		{
			if (!Enabled)
				return;
			string line = args == null || args.Length == 0 ? msg : string.Format(msg, args);
			lock (_SyncRoot)
				GetLog(logName).WriteLine(line);
		}

		public static void Flush(string logName)
		{
			StreamWriter writer;
			lock (_SyncRoot)
				if (_Logs.TryGetValue(logName, out writer))
					writer.Flush();
		}

		/// <summary>Closes the named log; a later line opens it again.</summary>
		public static void Close(string logName)
		{
			StreamWriter writer;
			lock (_SyncRoot)
				if (_Logs.TryGetValue(logName, out writer))
				{
					_Logs.Remove(logName);
					writer.Dispose();
				}
		}
	}
}
