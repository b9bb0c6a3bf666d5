/*
 * Suggests a template when added code reads Empty through a type name found in a lookup table.
 * CheckCodeDifferences hands each added, really-new element to CheckNewElement, which checks a
 * qualified reference directly or checks the qualified references inside an expression statement
 * in turn. The advice name is the table's prefix followed by ".e".
 */
using DevExpress.CodeRush.StructuralParser;

namespace FeatureAdvisor {
    class EmptyTemplatesAdvisingRule : AdvisingRuleBase {
		System.Collections.Hashtable _ValidTypes;
		System.Collections.Hashtable ValidTypes {
            get {
				if (_ValidTypes == null)
					InitValidTypes();
                return _ValidTypes;
            }
        }
        void InitValidTypes() {
			_ValidTypes = new System.Collections.Hashtable();
			_ValidTypes.Add("System.String", "s");
        }

		/// <summary>
		/// Returns false unless the element is a reference named Empty whose qualifier resolves to
		/// a type element; past that point the result is CanAdvise() whether or not the lookup
		/// matched. Example: the key System.String gives the advice name s.e.
		/// </summary>
		bool CheckQualifiedElementReference(IElement newElement) {
            QualifiedElementReference element = newElement as QualifiedElementReference;
        if (element == null || element.Name != "Empty")
            return false;
        TypeReferenceExpression expression = element.Qualifier as TypeReferenceExpression;
        if (expression == null)
            return false;
        ITypeElement type = expression.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
        if (type == null)
            return false;
        if (ValidTypes.ContainsKey(type.RootNamespaceFullName))
                            AddAdvice(string.Format("{0}.e", ValidTypes[type.RootNamespaceFullName] as string), FeatureAdviceType.Template, newElement);

			return CanAdvise();
		}

		/// <summary>
		/// Walks depth-first over Children and stops descending at a qualified reference, so
		/// references nested inside one are not collected; an element with none yields an empty
		/// list.
		/// </summary>
		private System.Collections.Generic.List<IElement> GetAllQualifiedReferences(IElement element) {
			if(element is QualifiedElementReference)
				return new System.Collections.Generic.List<IElement>() { element };
		System.Collections.Generic.List<IElement> result = new System.Collections.Generic.List<IElement>();
            foreach(IElement child in element.Children) {
				System.Collections.Generic.List<IElement> childRefs = GetAllQualifiedReferences(child);
                result.AddRange(childRefs);
            }
		return result;
		}

		bool CheckNewElement(IElement newElement) {
            if(newElement == null)
                return false;

			if (newElement is QualifiedElementReference)
				return CheckQualifiedElementReference(newElement);
            else if (newElement.ElementType == LanguageElementType.ExpressionStatement) {
				System.Collections.Generic.List<IElement> refs = GetAllQualifiedReferences(newElement);
                // Checking stops at the first reference whose check returns true.
                foreach (IElement element in refs)
                    if (CheckQualifiedElementReference(element))
                        break;
            }
			return CanAdvise();

        }

		/// <summary>
		/// Short-circuit order runs CheckNewElement only for added, really-new elements, and the
		/// first true result ends the loop.
		/// </summary>
		public override void CheckCodeDifferences(CodeDifferenceCollection differences) {
            foreach (CodeDifference difference in differences)
                if (difference.Difference == CodeDifferenceType.ElementAdded && AdvisingHelper.IsElementRealyNew(difference.NewElement, differences) && CheckNewElement(difference.NewElement))
                        return;
        }
    }
}
