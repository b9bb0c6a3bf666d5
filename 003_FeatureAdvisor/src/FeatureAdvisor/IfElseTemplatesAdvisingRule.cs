/*
 * Suggests if, else and else-if templates for newly added conditionals. CheckNewElement first
 * checks whether the element is, or sits in, an else whose only node is an if, and if so adds
 * else-if advice bound to both. It then adds plain if or else advice as well, so one element can
 * yield two advices.
 */
using DevExpress.CodeRush.StructuralParser;

namespace FeatureAdvisor { 
    class IfElseTemplatesAdvisingRule : AdvisingRuleBase {
        public void AddAdvice(string name, IElement newElement) {
            AddAdvice(name, FeatureAdviceType.Template, newElement);
        }

		/// <summary>
		/// elseElement is the element itself when it is an Else, otherwise its parent if that is an
		/// Else, and it can be set even when the result is false. The result is true only when the
		/// else has exactly one node and that node is an If.
		/// </summary>
		bool IsElseIf(LanguageElement element, out LanguageElement elseElement, out LanguageElement childIfElement) {
            elseElement = childIfElement = null;
            if(element == null)
                return false;
            if(element.ElementType != LanguageElementType.If && element.ElementType != LanguageElementType.Else)
                return false;

			elseElement = element as Else;
            if(elseElement == null)
                elseElement = element.Parent as Else;
            if(elseElement == null)
                return false;
            if(elseElement.NodeCount == 1)
				childIfElement = elseElement.Nodes[0] as If;
			return childIfElement != null;
		}

		bool CheckNewElement(IElement newElement) {
            LanguageElement elseElement, childIfElement;
            if(IsElseIf(newElement as LanguageElement, out elseElement, out childIfElement)) {
                FeatureAdvice elseIfAdvice = CreateAdvice("lf", FeatureAdviceType.Template, elseElement);
                InitializeUserCodeBinding(new System.Collections.Generic.List<IElement>() { elseElement }, new System.Collections.Generic.List<IElement>() { childIfElement }, elseIfAdvice);
                AddAdvice(elseIfAdvice);
            }
            switch(newElement.ElementType) {
                case LanguageElementType.If:
					If ifStatement = newElement as If;
					// Any unary operator condition, such as !ready, selects ifn; a null condition
					// gives if.
					AddAdvice(ifStatement.Condition != null && ifStatement.Condition.ElementType == LanguageElementType.UnaryOperator ? "ifn": "if", newElement);
                    return true;
                case LanguageElementType.Else:
					AddAdvice("l", newElement);
					return true;
            }
            return false;
        }

		public override void CheckCodeDifferences(CodeDifferenceCollection differences) {
			foreach(CodeDifference difference in differences)
				if (difference.Difference == CodeDifferenceType.ElementAdded && AdvisingHelper.IsElementRealyNew(difference.NewElement, differences) && CheckNewElement(difference.NewElement))
						return;
		}
	}
}
