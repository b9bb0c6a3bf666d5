using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeAnalysis.Debugger {
	public partial class ExpressionInfo {
		internal CurrentStatementAnalyzer Analyzer => LanguageFeatures.GetFeature<CurrentStatementAnalyzer>(Node.Language);

		/// <summary>The expression this one is a sub-expression of (null for a top expression).</summary>
		public ExpressionInfo Parent { get; private set; }
		/// <summary>
		/// For a top expression that lies inside another expression of the statement, that expression (its tree is built
		/// first and this one's hangs below it); null where the language's top expressions don't nest.
		/// </summary>
		public ExpressionInfo ExternalParentExpression { get; internal set; }
		/// <summary>The local, parameter, range variable or field the expression names, or null.</summary>
		public ISymbol ReferencedVariable { get; internal set; }
		/// <summary>The target's span when the expression is the value of an assignment or a variable's initializer, else empty.</summary>
		public TextSpan AssignedToSpan => Analyzer?.GetAssignedToSpan(Node) ?? default(TextSpan);
		/// <summary>A sub-expression that is itself assigned to a target: it has a tree of its own below its parent.</summary>
		public bool IsValidNestedTopExpression => Parent != null && !AssignedToSpan.IsEmpty;
		/// <summary>The expression changes a variable (an assignment, an increment or decrement, a ref or out argument).</summary>
		public bool CanChangeValue => Analyzer?.CanChangeValue(Node) == true;
		/// <summary>The expression is the condition of a statement or of a conditional expression.</summary>
		public bool IsCondition => Analyzer?.IsCondition(Node) == true;
		public bool IsPrimitiveLiteral => Analyzer?.IsPrimitiveLiteral(Node) == true;
		public int MaxSubExpressionsCount() => subExpressions.Count;

		/// <summary>The calls inside the expression (lambdas' bodies aside) that the debugger evaluates only with side effects allowed.</summary>
		public IEnumerable<ExpressionPurity> SideEffectCalls => Analyzer?.GetCalls(Node).Select(call => new ExpressionPurity(call.Span)) ?? Enumerable.Empty<ExpressionPurity>();

		/// <summary>The expression's part on each of its lines, white space at the ends left out.</summary>
		public IEnumerable<ExpressionLineInfo> Lines {
			get {
				SourceText text = Node.SyntaxTree.GetText();
				LinePositionSpan lines = text.Lines.GetLinePositionSpan(Node.Span);
				for(int line = lines.Start.Line; line <= lines.End.Line; line++) {
					TextSpan lineSpan = text.Lines[line].Span;
					int start = System.Math.Max(lineSpan.Start, Node.Span.Start);
					int end = System.Math.Min(lineSpan.End, Node.Span.End);
					while(start < end && char.IsWhiteSpace(text[start]))
						start++;
					while(end > start && char.IsWhiteSpace(text[end - 1]))
						end--;
					if(end <= start)
						continue;
					TextSpan span = TextSpan.FromBounds(start, end);
					yield return new ExpressionLineInfo(span, span, span);
				}
			}
		}

		/// <summary>
		/// For a logical and/or evaluated to a boolean: whether one of its operands (a false one for and, a true one for or)
		/// decided it, several did, or none did alone.
		/// </summary>
		public BooleanConclusiveness BooleanConclusive {
			get {
				bool isAnd = false;
				IEnumerable<SyntaxNode> operands = Analyzer?.GetLogicalOperands(Node, out isAnd);
				if(operands == null || !(Evaluation.IsBooleanTrueValue || Evaluation.IsBooleanFalseValue))
					return BooleanConclusiveness.None;
				bool decidingValue = !isAnd;
				if(isAnd ? Evaluation.IsBooleanTrueValue : Evaluation.IsBooleanFalseValue)
					return BooleanConclusiveness.NotConclusive;
				int deciding = operands.Select(FindExpression).Count(operand => operand != null && (decidingValue ? operand.Evaluation.IsBooleanTrueValue : operand.Evaluation.IsBooleanFalseValue));
				return deciding > 1 ? BooleanConclusiveness.MultipleConclusive : deciding == 1 ? BooleanConclusiveness.SingleConclusive : BooleanConclusiveness.NotConclusive;
			}
		}

		/// <summary>
		/// The part the evaluation skipped: a logical operator's right operand when the left one decided it, a conditional
		/// expression's branch not taken; empty when every part ran.
		/// </summary>
		public TextSpan UnevaluatedSpan => Analyzer?.GetUnevaluatedNode(Node, node => {
			IEvaluationInfo evaluation = FindExpression(node)?.Evaluation;
			return evaluation == null ? (bool?)null : evaluation.IsBooleanTrueValue ? true : evaluation.IsBooleanFalseValue ? false : (bool?)null;
		})?.Span ?? default(TextSpan);

		ExpressionInfo FindExpression(SyntaxNode node) {
			if(Node == node)
				return this;
			foreach(ExpressionInfo subExpression in subExpressions) {
				if(subExpression.Span.Contains(node.Span)) {
					ExpressionInfo found = subExpression.FindExpression(node);
					if(found != null)
						return found;
				}
			}
			return null;
		}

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
