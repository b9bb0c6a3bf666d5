/*
 * Wraps one debugger code-path handle together with the program and thread it came from, reading
 * its name once in the constructor and keeping the caller-supplied index unchanged.
 */
using Microsoft.VisualStudio.Debugger.Interop;
using DevExpress.CodeRush.Platform.CallStack;

namespace DevExpress.CodeRush.VisualStudio.Debugger
{
	internal class CodePath : ICodePath
	{
		IDebugCodePath90 codePath;
		IDebugProgram2 program;
		IDebugThread2 thread;

		public CodePath(IDebugCodePath90 codePath, IDebugProgram2 program, IDebugThread2 thread, int index)
		{
			this.codePath = codePath;
			this.program = program;
			this.thread = thread;
			string name;
			this.codePath.GetName(out name);
			Name = name;
			Index = index;
		}

		public string Name { get; }
		public int Index { get; }
	}
}
