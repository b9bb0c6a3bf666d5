/*
 * Contract for a debug scope: an id, a name, a text span, and start and end trace positions in a
 * document, plus its call stack and a sentinel flag. Extending IEquatable lets scopes be compared
 * directly.
 */
using DevExpress.CodeRush.TextEditor;
using Microsoft.CodeAnalysis.Text;
using System;
using DevExpress.CodeRush.Platform.CallStack;

namespace DevExpress.CodeRush.DebugVisualizer.Core
{
	public interface IDebugScope : IEquatable<IDebugScope>
	{
		int Id { get; }
		string Name { get; }
		TextSpan Span { get; }
		int StartTraceLine { get; }
		int StartTraceColumn { get; }
		int EndTraceLine { get; }
		int EndTraceColumn { get; }
		ITextDocument TextDocument { get; }
		bool IsSentinel { get; }
		ICallStack CallStack { get; }
	}
}
