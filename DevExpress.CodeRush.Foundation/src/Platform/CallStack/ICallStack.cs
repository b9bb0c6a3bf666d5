using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.Platform.CallStack {
	/// <summary>The call stack of a thread of the debugged program, its innermost frame first.</summary>
	public interface ICallStack : IEnumerable<IStackFrame>, IDisposable {
		IStackFrame FirstFrame { get; }
		IStackFrame this[int index] { get; }
		int FrameCount { get; }
		/// <summary>The stack with the frames 1 to frameNumber dropped (the first frame stays).</summary>
		ICallStack UnwindTo(int frameNumber);
	}
}
