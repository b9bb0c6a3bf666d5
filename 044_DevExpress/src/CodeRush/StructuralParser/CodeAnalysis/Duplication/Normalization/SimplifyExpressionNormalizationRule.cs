/*
 * Simplifies expressions through NormalizationUtils.SimplifyExpression in a recursive post-order
 * pass, so inner expressions are visited before the expressions that contain them. Supports
 * accepts every element, and anything that is not an expression comes back unchanged.
 */
namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Normalization {
	public class SimplifyExpressionNormalizationRule : NormalizationRule {
		public SimplifyExpressionNormalizationRule() { }
		public override IElement Execute(IElement element) {
			IExpression targetExpression = element as IExpression;
			if (targetExpression == null)
				return element;
			IExpression simplifiedExp = NormalizationUtils.SimplifyExpression(targetExpression, Normalizer);
			// Declarations, references and inlined expressions recorded against the old expression
			// are pointed at the simplified one, so later lookups that use the old node still find
			// the result.
			VariablesCache cache = Normalizer.RequestVariablesCache(element);
			if (cache != null) {
				cache.ReplaceDeclarations(targetExpression, simplifiedExp);
				cache.ReplaceReferences(targetExpression, simplifiedExp);
			}
			if (Normalizer.Context != null)
				Normalizer.Context.ReplaceInlinedExpression(targetExpression, simplifiedExp);
			return simplifiedExp;
		}
		public override bool Supports(IElement element) {
			return true;
		}
		public override SourceTreeEnumerationMode EnumerationMode {
			get {
				return SourceTreeEnumerationMode.SingleRecursivePostOrderPass;
			}
		}
	}
}
