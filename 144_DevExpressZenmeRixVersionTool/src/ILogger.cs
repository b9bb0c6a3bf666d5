using System;

namespace DevExpress.ZenmeRix.VersionTool
{
	/// <summary>
	/// Where the version tool writes what it does: the main window's info pane, or the log of a
	/// run started with arguments.
	/// </summary>
	public interface ILogger
	{
		void Log(string msg);
		void Log(string format, params object[] args);
		void LogLine(string msg);
		void LogLine(string format, params object[] args);
		void LogException(Exception ex);
		void Clear();
	}
}
