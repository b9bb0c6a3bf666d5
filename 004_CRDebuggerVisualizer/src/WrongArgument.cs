/*
 * Holds a stack-trace issue with no setters: the frame blamed for passing a bad argument, that
 * frame's index in the trace, and the argument's source range. The two-argument constructor sets
 * the range to SourceRange.Empty, used when only the frame is known. StackTraceHelper creates
 * these objects, and AnalyzeIssues reads LineInfo and Range.
 */
using System.Diagnostics.CodeAnalysis;
using DevExpress.CodeRush.Core.CallStack;
using DevExpress.CodeRush.StructuralParser;

namespace CR_DebuggerVisualizer
{
	[SuppressMessage("Microsoft.Usage", "CA2240:ImplementISerializableCorrectly", Justification = "Internal.")]
	internal class WrongArgument : IStackLineIssue
	{
		private SourceRange _ArgumentRange;
		private int _LineIndex;
		private StackLineInfo _LineInfo;

		public WrongArgument(StackLineInfo lineInfo, int lineIndex)
				: this(lineInfo, lineIndex, SourceRange.Empty)
		{
		}

		public WrongArgument(StackLineInfo lineInfo, int lineIndex, SourceRange argumentRange)
		{
			_ArgumentRange = argumentRange;
			_LineIndex = lineIndex;
			_LineInfo = lineInfo;
		}

		public StackLineInfo LineInfo
		{
			get { return _LineInfo; }
		}
		public int LineIndex
		{
			get { return _LineIndex; }
		}
		public SourceRange Range
		{
			get { return _ArgumentRange; }
		}
	}
}
