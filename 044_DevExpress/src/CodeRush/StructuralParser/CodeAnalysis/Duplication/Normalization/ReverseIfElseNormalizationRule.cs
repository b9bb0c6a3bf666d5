/*
 * Swaps the branches of an if/else whose condition is a logical inversion and replaces the
 * condition with its simplified inverse. Supports admits only if statements that have an else and
 * a condition accepted by IsLogicalInversion. Execute returns the rewritten if statement, or the
 * original element when any step fails. The rule runs as a recursive post-order pass.
 */
namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Normalization {
	public class ReverseIfElseNormalizationRule : NormalizationRule {
		public ReverseIfElseNormalizationRule() { }
		public override IElement Execute(IElement element) {
			IIfStatement targetIfStatement = element as IIfStatement;
			if (targetIfStatement == null)
				return element;
			IElement result = ReverseIfElse(targetIfStatement);
			if (result == null)
				return element;
			return result;
		}
		private IElement ReverseIfElse(IIfStatement ifStmt) {
			if (ifStmt == null)
				return null;
			IElseStatement elseStmt = ifStmt.ElseStatement as IElseStatement;
			if (elseStmt == null)
				return null;
			// A null result aborts the whole reversal before anything is changed.
			IExpression newExpression = NormalizationUtils.SimplifyAndInvertExpression(ifStmt.Condition, this.Normalizer);
			if (newExpression == null)
				return null;
			// The cache and the context are updated while ifStmt.Condition still refers to the old
			// node. After ReplaceChildElement that node is out of the tree, so these steps must
			// come first.
			VariablesCache cache = this.Normalizer.RequestVariablesCache(ifStmt);
			if (cache != null)
				cache.ReplaceReferences(ifStmt.Condition, newExpression);
			if (this.Normalizer.Context != null)
				this.Normalizer.Context.ReplaceInlinedExpression(ifStmt.Condition, newExpression);
			NormalizationUtils.ReplaceChildElement(ifStmt.Condition, newExpression);
			// Inverting the condition keeps the meaning only together with this swap of the if and
			// else pair.
			NormalizationUtils.SwapElementNodes(ifStmt, elseStmt);
			return ifStmt;
		}
		/// <summary>
		/// Accepts only if statements that have an else branch and a condition that
		/// IsLogicalInversion approves.
		/// </summary>
		public override bool Supports(IElement element) {
			IIfStatement ifStmt = element as IIfStatement;
			if (ifStmt == null)
				return false;
			if (!ifStmt.HasElseStatement)
				return false;
			return NormalizationUtils.IsLogicalInversion(ifStmt.Condition);
		}
		public override SourceTreeEnumerationMode EnumerationMode {
			get {
				return SourceTreeEnumerationMode.SingleRecursivePostOrderPass;
			}
		}
	}
}
