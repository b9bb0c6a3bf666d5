/*
 * Suggests try/catch/finally templates when an added element completes such a block. CheckTCFBlock
 * looks from a try, catch or finally element to its neighbouring siblings and reports which of the
 * three parts are present. CheckCodeDifferences adds advice covering the parts found, preferring
 * all three, then try and catch, then try and finally. It stops at the first match.
 */
using DevExpress.CodeRush.StructuralParser;
using System.Collections.Generic;

namespace FeatureAdvisor {
	class TryTemplatesAdvisingRule : AdvisingRuleBase {
		/// <summary>
		/// The advice is anchored on the first element and binds the whole list as both user-code
		/// lists, so the list must not be empty.
		/// </summary>
		void AddAdvice(string name, List<IElement> elements) {
			FeatureAdvice advice = CreateAdvice(name, FeatureAdviceType.Template, elements[0]);
			InitializeUserCodeBinding(elements, elements, advice);
			AddAdvice(advice);
		}
		/// <summary>
		/// These predicates return false for null, so a missing sibling counts as no match.
		/// </summary>
		bool IsTry(IElement element) {
            if(element == null)
                return false;
            return element.ElementType == LanguageElementType.Try;
        }
		bool IsCatch(IElement element) {
            if(element == null)
                return false;
            return element.ElementType == LanguageElementType.Catch;
        }
		bool IsFinaly(IElement element) {
            if(element == null)
                return false;
            return element.ElementType == LanguageElementType.Finally;
        }
		/// <summary>
		/// Only immediate siblings are examined, so only the catch next to the try, or next to the
		/// finally, is seen. Example: try {} catch {} finally {} gives all three parts from any of
		/// them. For the second of two catches, the previous sibling is a catch, so tryElement
		/// stays null.
		/// </summary>
		void CheckTCFBlock(IElement element, out IElement tryElement, out IElement catchElement, out IElement finallyElement) {
            tryElement = catchElement = finallyElement = null;
            if(element == null)
                return;
            switch(element.ElementType) {
                case LanguageElementType.Try:
					IElement probablyCatch = element.NextSibling;
					IElement probablyFinaly = probablyCatch != null ? probablyCatch.NextSibling : null;
                    tryElement = element;
                    catchElement = IsCatch(probablyCatch) ? probablyCatch : null;
                    // Without a catch, the next sibling is tested as the finally instead.
                    if(catchElement != null)
                        finallyElement = IsFinaly(probablyFinaly) ? probablyFinaly : null;
                    else
                        finallyElement = IsFinaly(probablyCatch) ? probablyCatch : null;
                    break;
                case LanguageElementType.Catch:
					IElement probablyTry = element.PreviousSibling;
					IElement probablyFin = element.NextSibling;
                    tryElement = IsTry(probablyTry) ? probablyTry : null;
                    catchElement = element;
                    finallyElement = IsFinaly(probablyFin) ? probablyFin : null;
                    break;
                case LanguageElementType.Finally:
					probablyCatch = element.PreviousSibling;
                    probablyTry = probablyCatch != null ? probablyCatch.PreviousSibling : null;
                    finallyElement = element;
                    catchElement = IsCatch(probablyCatch) ? probablyCatch : null;
                    if(catchElement != null)
                        tryElement = IsTry(probablyTry) ? probablyTry : null;
                    else
                        tryElement = IsTry(probablyCatch) ? probablyCatch : null;
                    break;
            }
        }

		public override void CheckCodeDifferences(CodeDifferenceCollection differences) {
            // CheckTCFBlock resets all three outputs on each call, so no parts carry over between
            // differences.
            IElement tryElement = null, catchElement = null, finallyElement = null;
            foreach (CodeDifference difference in differences)
                if (difference.Difference == CodeDifferenceType.ElementAdded && AdvisingHelper.IsElementRealyNew(difference.NewElement, differences)) {
                    CheckTCFBlock(difference.NewElement, out tryElement, out catchElement, out finallyElement);
                    if(tryElement != null && catchElement != null && finallyElement != null)  {
                        AddAdvice("tcf", new List<IElement>() { tryElement, catchElement, finallyElement });
                        break;
                    }
                    else if(tryElement != null && catchElement != null) {
                        AddAdvice("tc", new List<IElement>() { tryElement, catchElement });
                        break;
                    }
					else if(tryElement != null && finallyElement != null) {
                        AddAdvice("tf", new List<IElement>() { tryElement, finallyElement });
                        break;
                    }
                }
        }
    }
}
