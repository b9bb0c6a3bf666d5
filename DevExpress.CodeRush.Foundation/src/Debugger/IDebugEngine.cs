using System.Collections.Generic;

namespace DevExpress.CodeRush.Foundation {
	/// <summary>The IDE's debug engine a program is started under or attached with.</summary>
	public enum DebugEngineType {
		Managed,
		Native,
		ManagedCoreClr,
		Core
	}

	/// <summary>
	/// Starts a program under the IDE's debugger, or attaches the debugger to a running process (implemented over the
	/// IDE's debugger by 052's DebugEngine). Each call tells whether the IDE took it.
	/// </summary>
	public interface IDebugEngine {
		bool StartDebug(string executorPath, string args, bool native, out int processId);
		bool StartDebug(string executorPath, string args, bool native, IDictionary<string, string> environment, out int processId);
		bool StartDebug(string executorPath, string args, DebugEngineType type, string workingFolder, out int processId);
		bool StartDebug(string executorPath, string args, DebugEngineType type, string workingFolder, IDictionary<string, string> environment, out int processId);
		bool AttachToProcess(int processId, bool native);
		bool AttachToProcess(int processId, DebugEngineType type);
	}
}
