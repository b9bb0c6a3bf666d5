using System.Collections.Generic;

namespace DevExpress.CodeRush.Platform.CallStack {
	/// <summary>The debugged program at a break, stepped or continued on the thread it stopped in.</summary>
	public interface IProgram {
		void StepInto();
		void StepOut();
		void StepOver();
		void Continue();
		/// <summary>The calls a step into can enter from the frame's statement.</summary>
		IEnumerable<ICodePath> GetCodePaths(IStackFrame frame);
	}
}
