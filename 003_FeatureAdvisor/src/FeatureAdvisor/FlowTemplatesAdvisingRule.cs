/*
 * Maps a newly added statement to a template name by its element type and adds it as Template
 * advice. CheckCodeDifferences stops at the first added, really-new element for which
 * CheckNewElement returns true. For and throw statements need extra checks and can return false,
 * which lets the loop go on.
 */
using DevExpress.CodeRush.StructuralParser;

namespace FeatureAdvisor {
    class FlowTemplatesAdvisingRule : AdvisingRuleBase {
		void AddAdvice(string name, IElement element) {
			AddAdvice(name, FeatureAdviceType.Template, element);
		}

		/// <summary>
		/// Needs exactly one initializer that is an initialized variable, so for (int i = 0, j = 0;
		/// ...) gives no advice. The variable's name picks the template, and any unlisted name
		/// falls back to for.
		/// </summary>
		private bool OfferFromFor(For forStatement) {
			if(forStatement == null)
				return false;

			if(forStatement.Initializers.Count != 1)
				return false;

			InitializedVariable variable = forStatement.Initializers[0] as InitializedVariable;
			if(variable == null)
				return false;

			switch(variable.Name) {
				case "i": AddAdvice("fri", forStatement); break;
				case "j": AddAdvice("frj", forStatement); break;
				case "k": AddAdvice("frk", forStatement); break;
				case "index": AddAdvice("frx", forStatement); break;
				case "counter": AddAdvice("frc", forStatement); break;
				default: AddAdvice("for", forStatement); break;
			}
			return true;
		}

		/// <summary>
		/// Only a thrown object creation such as throw new X() qualifies; throwing a variable gives
		/// no advice.
		/// </summary>
		private bool OfferFromThrow(Throw throwStatement) {
			if(throwStatement == null)
				return false;

			if(!(throwStatement.Expression is ObjectCreationExpression))
				return false;

			AddAdvice("tne", throwStatement);
			return true;
		}

		bool CheckNewElement(IElement newElement) {
            if(newElement == null)
                return false;
            switch(newElement.ElementType) {
                case LanguageElementType.For:
					return OfferFromFor(newElement as For);
				case LanguageElementType.ForEach:
					AddAdvice("fe", newElement);
                    return true;
                case LanguageElementType.While:
					AddAdvice("w", newElement);
                    return true;
                case LanguageElementType.DoWhile:
					AddAdvice("dw", newElement);
					return true;
				case LanguageElementType.Switch:
					AddAdvice("sw", newElement);
					return true;
				case LanguageElementType.SwitchExpression:
					AddAdvice("se", newElement);
					return true;
                case LanguageElementType.Throw:
					return OfferFromThrow(newElement as Throw);
				case LanguageElementType.Using:
					AddAdvice("u", newElement);
					return true;
				case LanguageElementType.Block:
					AddAdvice("b", newElement);
					return true;
            }
            // Element types not listed above give false, so the caller keeps looking.
            return false;
        }

		public override void CheckCodeDifferences(CodeDifferenceCollection differences) {
            foreach (CodeDifference difference in differences)
                if (difference.Difference == CodeDifferenceType.ElementAdded && AdvisingHelper.IsElementRealyNew(difference.NewElement, differences) && CheckNewElement(difference.NewElement))
                        return;
        }
    }
}
