using System.Collections.Generic;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeAnalysis.Debugger {
	/// <summary>
	/// Code of the current statement that won't run this time: the statement whose condition decided it (an if, a loop)
	/// and the spans of the branches its condition's value leaves out, which the debug visualizer fades.
	/// </summary>
	public class DeadCodeInfo {
		public DeadCodeInfo(SyntaxNode node, IEnumerable<TextSpan> spans) {
			Node = node;
			Spans = spans;
		}

		public SyntaxNode Node { get; }
		public IEnumerable<TextSpan> Spans { get; }
	}
}
