using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.Refactor.Core {
	/// <summary>
	/// One outcome of a condition: which branch it is, the condition, and the single statement
	/// or expression that branch holds.
	/// </summary>
	internal class ConditionBranch {
		public ConditionBranch(ConditionBranchKind kind, Expression expression, LanguageElement element) {
			Kind = kind;
			Expression = expression;
			Element = element;
		}
		public ConditionBranchKind Kind { get; private set; }
		public Expression Expression { get; private set; }
		public LanguageElement Element { get; private set; }
	}
}
