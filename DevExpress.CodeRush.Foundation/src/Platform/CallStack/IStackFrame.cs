using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Platform.Debugger;

namespace DevExpress.CodeRush.Platform.CallStack {
	/// <summary>
	/// A frame of the debugged program's call stack: its method (parsed from the debugger's frame name), arguments,
	/// source location and language; expressions are evaluated in it.
	/// </summary>
	public partial interface IStackFrame : IExpressionEvaluator, IDisposable {
		string Name { get; }
		StackLineInfo StackLineInfo { get; }
		IList<ParameterInfo> Arguments { get; }
		string SourceFileName { get; }
		int StartLine { get; }
		int StartColumn { get; }
		int EndLine { get; }
		int EndColumn { get; }
		bool IsSame(IStackFrame otherFrame, bool compareArguments);
		IProgram GetProgram();
	}
}
