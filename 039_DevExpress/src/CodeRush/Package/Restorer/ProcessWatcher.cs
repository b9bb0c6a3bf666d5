using System;
using System.Diagnostics;
using System.IO;

namespace DevExpress.CodeRush.Package.Restorer {
	/// <summary>Tells whether other processes run the same program.</summary>
	public static class ProcessWatcher {
		/// <summary>
		/// True when a process other than this one runs the program at applicationPath; a process
		/// whose program can't be read (another user's, one that ended) doesn't count.
		/// </summary>
		public static bool HasAnotherProcesses(string applicationPath) {
			int currentId = Process.GetCurrentProcess().Id;
			foreach (Process process in Process.GetProcessesByName(Path.GetFileNameWithoutExtension(applicationPath)))
				using (process) {
					if (process.Id == currentId)
						continue;
					try {
						if (string.Equals(process.MainModule.FileName, applicationPath, StringComparison.OrdinalIgnoreCase))
							return true;
					}
					catch (Exception) {
					}
				}
			return false;
		}
	}
}
