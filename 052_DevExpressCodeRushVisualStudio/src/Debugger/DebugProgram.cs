/*
 * Adapts a Visual Studio debug program and thread to the platform's program interface. Each
 * stepping call passes the stored thread at statement granularity. GetCodePaths goes through the
 * enhanced-step interface when the program supports it, and walks a chain of COM calls from frame
 * to code context to enumerator. It returns an empty array at the first failed HRESULT, null
 * output or zero count. Dispose releases both COM references and clears the fields, so no member
 * should be called after it.
 */
using DevExpress.CodeRush.Platform.CallStack;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Debugger.Interop;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace DevExpress.CodeRush.VisualStudio.Debugger
{
	internal class DebugProgram : IProgram, IDisposable
	{
		IDebugProgram2 program;
		IDebugThread2 thread;

		public DebugProgram(IDebugProgram2 program, IDebugThread2 thread)
		{
			this.program = program;
			this.thread = thread;
		}

		public void StepInto()
		{
			program.Step(thread, enum_STEPKIND.STEP_INTO, enum_STEPUNIT.STEP_STATEMENT);
		}

		public void StepOut()
		{
			program.Step(thread, enum_STEPKIND.STEP_OUT, enum_STEPUNIT.STEP_STATEMENT);
		}

		public void StepOver()
		{
			program.Step(thread, enum_STEPKIND.STEP_OVER, enum_STEPUNIT.STEP_STATEMENT);
		}

		public void Continue()
		{
			program.Continue(thread);
		}

		public IEnumerable<ICodePath> GetCodePaths(DevExpress.CodeRush.Platform.CallStack.IStackFrame frame)
		{
			var enhanceStep = program as IDebugProgramEnhancedStep90;
			if (enhanceStep == null)
				return Array.Empty<ICodePath>();

			// Only this assembly's StackFrame carries the Visual Studio frame needed for a code
			// context; any other frame implementation yields no paths.
			var stackFrame = frame as StackFrame;
			if (stackFrame == null)
				return Array.Empty<ICodePath>();

			if (stackFrame.VisualStudioStackFrame.GetCodeContext(out var codeContext) != VSConstants.S_OK || codeContext == null)
				return Array.Empty<ICodePath>();

			if (enhanceStep.EnumCodePaths(thread, codeContext, 0, out var codePathsEnumerator) != VSConstants.S_OK || codePathsEnumerator == null)
				return Array.Empty<ICodePath>();

			if (codePathsEnumerator.GetCount(out var count) != VSConstants.S_OK || count == 0)
				return Array.Empty<ICodePath>();

			uint actualCount = 0;
			IDebugCodePath90[] codePaths = new IDebugCodePath90[count];
			if (codePathsEnumerator.Next(count, codePaths, ref actualCount) != VSConstants.S_OK)
				return Array.Empty<ICodePath>();

			var result = new List<ICodePath>((int)count);
			for (int i = 0; i < count; i++)
			{
				var codePath = codePaths[i];
				// Paths whose name can't be read or is empty are skipped, but each kept path
				// records its position in the enumerated array, so indexes can have gaps: with
				// three paths where the second has no name, the result holds indexes 0 and 2.
				if (codePath.GetName(out string name) == VSConstants.S_OK && !string.IsNullOrEmpty(name))
					result.Add(new CodePath(codePath, program, thread, i));
			}
			return result;
		}

		public void Dispose()
		{
			if (program != null && Marshal.IsComObject(program))
				Marshal.ReleaseComObject(program);
			if (thread != null && Marshal.IsComObject(thread))
				Marshal.ReleaseComObject(thread);
			program = null;
			thread = null;
		}
	}
}
