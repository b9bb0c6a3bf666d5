/*
 * Suggests templates for added boolean or null literals and for added return statements, naming
 * the advice from a literal suffix.
 */
using DevExpress.CodeRush.StructuralParser;

namespace FeatureAdvisor {
    public class PrimitiveTemplatesAdvisingRule : AdvisingRuleBase {
		/// <summary>
		/// Gives t or f for a boolean, n for null, and an empty string for anything else, including
		/// a null argument.
		/// </summary>
		string PrimitiveAsStr(PrimitiveExpression primitive) {
            if(primitive == null)
                return string.Empty;
            if(primitive.PrimitiveType == PrimitiveType.Boolean)
                return (bool)primitive.PrimitiveValue ? "t" : "f";
			else if(primitive.PrimitiveType == PrimitiveType.Null)
                return "n";
            return string.Empty;
        }

		bool CheckNewElement(IElement newElement) {
            if(newElement == null)
                return false;
			// A literal with no suffix, such as a number, adds nothing but still returns
			// CanAdvise().
			if(newElement.ElementType == LanguageElementType.PrimitiveExpression) {
                string expression = PrimitiveAsStr(newElement as PrimitiveExpression);
                if(!string.IsNullOrEmpty(expression))
                    AddAdvice(expression, FeatureAdviceType.Template, newElement);
			}
            else {
				// Example: return true; gives rt, return null; gives rn, and return 5; or return
				// x; gives r alone.
				Return returnStatement = newElement as Return;
                if(returnStatement == null)
                    return false;
				PrimitiveExpression primitive = returnStatement.Expression as PrimitiveExpression;
                AddAdvice("r"+ PrimitiveAsStr(primitive), FeatureAdviceType.Template, newElement);
            }

			return CanAdvise();
        }

		public override void CheckCodeDifferences(CodeDifferenceCollection differences) {
            foreach (CodeDifference difference in differences)
                if (difference.Difference == CodeDifferenceType.ElementAdded && AdvisingHelper.IsElementRealyNew(difference.NewElement, differences) && CheckNewElement(difference.NewElement))
                        return;
        }
    }
}
