/*
 * Prefixes unqualified references to members of the enclosing type with this, so Foo and this.Foo
 * normalize to the same form. Supports admits only element references without a Source that are
 * not type references. Execute resolves each such reference to its first declaration and rewrites
 * it only when TypeComparer finds the declaring type equal to the reference's enclosing type.
 * Nodes are visited in a single recursive post-order pass.
 */
namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Normalization {
	public class MemberQualificationRule : NormalizationRule {

		public MemberQualificationRule() : base() {
		}

		/// <summary>
		/// Builds a this-qualified element reference with the same name and logical range; null for
		/// references of other kinds.
		/// </summary>
		private IElement CreateThisQualifierForElementReference(IReferenceExpression reference) {
			var referenceExpression = reference as IElementReferenceExpression;
			if (referenceExpression == null) {
				return null;
			}
			var qualified = new QualifiedElementReference(reference.Name, NormalizationUtils.GetLogicalRange(reference));
			qualified.Qualifier = new ThisReferenceExpression();
			return qualified;
		}

		private IElement CreateThisQualifierForMethodReference(IReferenceExpression reference) {
			var referenceExpression = reference as IMethodReferenceExpression;
			if (referenceExpression == null) {
				return null;
			}
			var qualified = new MethodReferenceExpression(reference.Name, NormalizationUtils.GetLogicalRange(reference));
			qualified.Qualifier = new ThisReferenceExpression();
			return qualified;
		}

		/// <summary>
		/// Tries the element-reference form first, then the method-reference form; null when
		/// neither fits, in which case Execute keeps the original.
		/// </summary>
		private IElement CreateThisQualifier(IReferenceExpression reference) {
			IElement resultElement = CreateThisQualifierForElementReference(reference);
			if (resultElement != null) {
				return NormalizationUtils.ReduceToCommonType(reference, resultElement);
			}
			resultElement = CreateThisQualifierForMethodReference(reference);
			if (resultElement != null) {
				return NormalizationUtils.ReduceToCommonType(reference, resultElement);
			}
			return null;
		}

		public override IElement Execute(IElement element) {
			IReferenceExpression reference = element as IReferenceExpression;
			if (reference == null) {
				return element;
			}
			var resolver = new SourceTreeResolver();
			var declaration = resolver.FindFirstDeclaration(reference);
			if (declaration == null) {
				return element;
			}
			// Only declarations directly under a type are qualified; anything else, such as a
			// declaration under a method, is left unqualified.
			ITypeElement declarationParentType = declaration.Parent as ITypeElement;
			if (declarationParentType == null) {
				return element;
			}
			ITypeElement elementParentType = element.ParentType;
			if (elementParentType == null) {
				return element;
			}
			if (TypeComparer.TypesAreEqual(resolver, declarationParentType, elementParentType)) {
				IElement thisQualifiedElement = CreateThisQualifier(reference);
				if (thisQualifiedElement == null) {
					return element;
				}
				return thisQualifiedElement;
			}
			return element;
		}

		public override bool Supports(IElement element) {
			if (element == null) {
				return false;
			}
			if (!(element is IElementReferenceExpression)) {
				return false;
			}
			if (element is ITypeReferenceExpression) {
				return false;
			}
			IWithSource withSource = element as IWithSource;
			return withSource != null && withSource.Source == null;
		}

		public override SourceTreeEnumerationMode EnumerationMode {
			get {
				return SourceTreeEnumerationMode.SingleRecursivePostOrderPass;
			}
		}
	}

}
