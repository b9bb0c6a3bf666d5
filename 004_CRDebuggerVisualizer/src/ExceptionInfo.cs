/*
 * Builds a record of an exception (its type, message, stack frames and inner exception) from a
 * live Exception, from pasted text or from a debugger call stack. It also lets a later stack trace
 * fill in type details on an already stored one. FromString tries three parsers in turn and keeps
 * the first non-null result, timing the attempt when profiling asks for it. Merge first finds
 * where the new frames line up with the stored ones, then merges types frame by frame. Equality
 * compares every text field with null read as empty, then the inner exception, then each frame in
 * order.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.CallStack;

namespace CR_DebuggerVisualizer
{
	class ExceptionInfo : IEquatable<ExceptionInfo>
	{
		public string Type {get; set;}
		public CallStackInfo StackTrace {get; set;}
		public string Message {get; set;}
		public string ParameterName { get; set; }
		public string Source { get; set; }
		public string HResult { get; set; }
		public bool Unhandled { get; set; }
		public ExceptionInfo Inner { get; set; }
		public bool StackTraceIssuesAnalysisComplete { get; set; }

		public static ExceptionInfo FromException(Exception ex)
		{
			return ex.ToExceptionInfo();
		}

		public static ExceptionInfo FromString(string input)
		{
			// task stays null unless profiling wants this visualizer measured; the finally block
			// ends it even if a parser throws.
			var task = (CodeRush.Profiling != null && CodeRush.Profiling.NeedProfileDebugVisualizer
				? CodeRush.Profiling.Task("Parsing call stack string")
				: null);
			try
			{
				// The first parser that returns non-null wins, so the order of these calls decides
				// which format takes priority; if all three fail, the input is logged and null is
				// returned.
				ExceptionInfo result = (StringParser.ParseCallStackString(input)
				                        ?? StringParser.ParseExceptionDetailsString(input)
				                        ?? StringParser.ParseCodeRushExceptionDetailsString(input));
				if (result == null)
					DevExpress.CodeRush.Diagnostics.ToolWindows.Log.SendError("CS&E: Could not parse {0}{1}", Environment.NewLine, input);
				return result;
			}
			finally
			{
				if (task != null) CodeRush.Profiling.EndTask(task);
			}
		}

		public static ExceptionInfo FromCallStack(ICallStack callStack)
		{
			var stackTrace = new List<StackLineInfo>();
			foreach (IStackFrame crFrame in callStack)
			{
				StackLineInfo stackLineInfo = crFrame.StackLineInfo;
				if (stackLineInfo == null)
					continue;
				
				// The frame's own StackLineInfo object is changed in place with the debugger
				// frame's file, line, module and arguments.
				stackLineInfo.FileName = crFrame.FileName;
				stackLineInfo.LineNumber = crFrame.StatementRange.Start.Line;
				stackLineInfo.Module = crFrame.Module;
				stackLineInfo.Parameters = crFrame.Arguments;

				stackTrace.Add(stackLineInfo);
			}

			// Trailing frames that may be Visual Studio debugger calls are dropped from the end
			// until the last frame no longer matches; for example, [A, B, D1, D2] with D1 and D2
			// matching becomes [A, B].
			while (stackTrace.Count > 0 &&
					stackTrace[stackTrace.Count - 1].CanBeVisualStudioDebugCall())
				stackTrace.RemoveAt(stackTrace.Count - 1);

			return new ExceptionInfo { StackTrace = new CallStackInfo(stackTrace) };
		}

		public void Merge(CallStackInfo newStackTrace)
		{
			// An empty new trace leaves the stored state alone, and an empty stored trace is
			// simply replaced by the new one.
			if (newStackTrace == null || newStackTrace.Count == 0)
				return;

			if (StackTrace == null || StackTrace.Count == 0)
			{
				StackTrace = newStackTrace;
				return;
			}

			int startIndexOfMerge = CalculateStartIndexOfMerge(newStackTrace);
			if (startIndexOfMerge == -1)
				return;

			// Only the overlap is walked; for example, with 5 stored frames, a start of 3 and 4
			// new frames, the pairs are (3,0) and (4,1).
			for (int i = startIndexOfMerge, j = 0; i < StackTrace.Count && j < newStackTrace.Count; i++, j++)
			{
				var existingLine = StackTrace[i];
				var mergableLine = newStackTrace[j];
				if (existingLine.Type != null)
					existingLine.Type.Merge(mergableLine.Type);
				if (existingLine.MemberIsGeneric)
				{
					for (int k = 0; k < existingLine.MemberGenericArguments.Count; k++)
						existingLine.MemberGenericArguments[k].Merge(mergableLine.MemberGenericArguments[k]);
				}
				if (existingLine.MemberHasParameters)
				{
					for (int k = 0; k < existingLine.Parameters.Count; k++)
						existingLine.Parameters[k].Type.Merge(mergableLine.Parameters[k].Type);
				}
			}
		}

		/// <summary>
		/// Returns the first stored index whose frame can merge with new frame 0 and whose
		/// following frames can merge pairwise up to the end of the stored stack, or -1 if there is
		/// none. For example, stored [A,B,C] and new [B,C,D] gives i=1 with n=2, checks C against
		/// C, and returns 1.
		/// </summary>
		private int CalculateStartIndexOfMerge(CallStackInfo newStackTrace)
		{
			for (int i = 0; i < StackTrace.Count; i++)
			{
				bool canMerge = true;
				if (StackTrace[i].CanMerge(newStackTrace[0]))
				{
					for (int j = 1, n = Math.Min(newStackTrace.Count, StackTrace.Count - i); j < n; j++)
					{
						if (!StackTrace[i + j].CanMerge(newStackTrace[j]))
							canMerge = false;
					}
					if (canMerge)
						return i;
				}
			}
			return -1;
		}

		public bool Equals(ExceptionInfo other)
		{
			if (other == null)
				return false;

			if ((HResult ?? string.Empty) != (other.HResult ?? string.Empty)
				|| (Message ?? string.Empty) != (other.Message ?? string.Empty)
				|| (ParameterName ?? string.Empty) != (other.ParameterName ?? string.Empty)
				|| (Source ?? string.Empty) != (other.Source ?? string.Empty)
				|| (Type ?? string.Empty) != (other.Type ?? string.Empty)
				|| this.Unhandled != other.Unhandled
				|| !object.Equals(this.Inner, other.Inner))
				return false;

			// Two stacks that are each null or empty count as equal.
			if ((StackTrace == null || StackTrace.Count == 0) && (other.StackTrace == null || other.StackTrace.Count == 0)) return true;

			if (StackTrace == null || other.StackTrace == null || StackTrace.Count != other.StackTrace.Count) return false;

			for (int i = 0; i < StackTrace.Count; i++)
			{
				if (!StackTrace[i].Equals(other.StackTrace[i])) return false;
			}

			return true;
		}

		public override bool Equals(object obj)
		{
			return this.Equals(obj as ExceptionInfo);
		}

		public override int GetHashCode()
		{
			// Hashing only Message agrees with Equals, because equal objects have equal messages
			// and null and empty hash the same.
			return (Message ?? string.Empty).GetHashCode();
		}
	}
}
