using System.Diagnostics;

namespace DevExpress.CodeRush.Package.Restorer {
	/// <summary>Starts a process as the package asks (the package checker's run).</summary>
	public interface IProcessExecutor {
		void Execute(ProcessStartInfo startInfo);
	}

	/// <summary>Starts the process through the system and lets it run on its own.</summary>
	public class NativeProcessExecutor : IProcessExecutor {
		public void Execute(ProcessStartInfo startInfo) {
			using (Process.Start(startInfo)) {
			}
		}
	}
}
