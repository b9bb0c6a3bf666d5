using System.ComponentModel.Composition;
using System.Diagnostics;

namespace DevExpress.CodeRush.Platform {
	/// <summary>Starts a program, a document or a web address by the shell, as if the user opened it.</summary>
	public interface IProcessLauncher {
		void StartProcess(string fileNameOrUrl);
	}

	[Export(typeof(IProcessLauncher))]
	public class ProcessLauncher : IProcessLauncher {
		public void StartProcess(string fileNameOrUrl) {
			if (string.IsNullOrEmpty(fileNameOrUrl))
				return;
			using (Process.Start(new ProcessStartInfo(fileNameOrUrl) { UseShellExecute = true })) { }
		}
	}
}
