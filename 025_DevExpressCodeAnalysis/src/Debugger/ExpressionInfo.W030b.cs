using System.Collections.Generic;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeAnalysis.Debugger {
	public partial class ExpressionInfo {
		readonly List<SyntaxToken> repeatedCode = new List<SyntaxToken>();

		/// <summary>The value is an assignment's or an initializer's: it keeps to its left, next to the target.</summary>
		public bool LockLeft => !AssignedToSpan.IsEmpty;
		/// <summary>The expression is an assignment's target: its value keeps to its right, next to the value assigned.</summary>
		public bool LockRight => Evaluation.IsLeftSideOfAssignment;
		/// <summary>The code drawn again beside the value (its tokens), as the tree's builder adds it.</summary>
		public IEnumerable<SyntaxToken> RepeatedCode => repeatedCode;
		internal void AddRepeatedCode(SyntaxToken token) => repeatedCode.Add(token);

		/// <summary>
		/// The expression, or the code after it up to the end of the next line, lies in code hidden from the debugger
		/// (a #line hidden region: generated code the editor doesn't own).
		/// </summary>
		public bool AdheresToReadOnlyCode {
			get {
				SyntaxTree tree = Node.SyntaxTree;
				SourceText text = tree.GetText();
				int nextLine = System.Math.Min(text.Lines.GetLineFromPosition(Node.Span.End).LineNumber + 1, text.Lines.Count - 1);
				int end = text.Lines[nextLine].End;
				for(int line = text.Lines.GetLineFromPosition(Node.Span.Start).LineNumber; line <= nextLine; line++) {
					int position = System.Math.Max(text.Lines[line].Start, Node.Span.Start);
					if(position <= end && tree.GetLineVisibility(position) == LineVisibility.Hidden)
						return true;
				}
				return false;
			}
		}
	}
}
