using System;
using System.IO;
using System.Windows.Forms;

namespace DevExpress.ZenmeRix.VersionTool
{
	/// <summary>
	/// Without arguments the tool opens its window. The platform's installer starts it with
	/// [/u] /InstallerPath="..." /Version="..." to install (with /u: uninstall) that version's
	/// installers; the installer lies in the SETUP folder under the platform's Bin folder, where
	/// the installers are looked for. The run's log is saved beside the tool.
	/// </summary>
	static class Program
	{
		[STAThread]
		static int Main(string[] args)
		{
			if (args.Length == 0)
			{
				Application.EnableVisualStyles();
				Application.Run(new frmMain());
				return 0;
			}
			bool uninstall = false;
			string installerPath = null;
			string version = null;
			foreach (string arg in args)
			{
				string name = arg.TrimStart('/', '-');
				string value = null;
				int index = name.IndexOf('=');
				if (index >= 0)
				{
					value = name.Substring(index + 1).Trim('"');
					name = name.Substring(0, index);
				}
				if (string.Equals(name, "u", StringComparison.OrdinalIgnoreCase))
					uninstall = true;
				else if (string.Equals(name, "InstallerPath", StringComparison.OrdinalIgnoreCase))
					installerPath = value;
				else if (string.Equals(name, "Version", StringComparison.OrdinalIgnoreCase))
					version = value;
			}
			TextLogger logger = new TextLogger();
			bool result = false;
			if (string.IsNullOrEmpty(installerPath) || string.IsNullOrEmpty(version))
				logger.LogLine("Usage: [/u] /InstallerPath=<installer> /Version=<version>");
			else
			{
				string installDir = Path.GetDirectoryName(Path.GetDirectoryName(Path.GetFullPath(installerPath)));
				ZenmeRixVersionInfo info = new ZenmeRixVersionTool().GetVersionInfo(version, installDir);
				if (info == null)
					logger.LogLine("Install path not found: {0}", installDir);
				else if (uninstall)
					result = info.Uninstall(logger, logger);
				else
					result = info.Install(logger, logger);
			}
			Log.Save();
			return result ? 0 : 1;
		}

		/// <summary>
		/// The logger of a run without the window: writes to the console and to the saved log.
		/// Progress has nothing to show it.
		/// </summary>
		class TextLogger : ILogger, IProgress
		{
			public void Log(string msg)
			{
				Console.Write(msg);
				VersionTool.Log.Write(msg);
			}
			public void Log(string format, params object[] args)
			{
				Log(string.Format(format, args));
			}
			public void LogLine(string msg)
			{
				Log(msg + VersionTool.Log.LineBreak);
			}
			public void LogLine(string format, params object[] args)
			{
				LogLine(string.Format(format, args));
			}
			public void LogException(Exception ex)
			{
				if (ex == null) return;
				LogLine(ex.ToString());
			}
			public void Clear()
			{
			}
			public void Step()
			{
			}
			public void SetStep(int step)
			{
			}
			public void SetMinimum(int min)
			{
			}
			public void SetMaximum(int max)
			{
			}
		}
	}
}
