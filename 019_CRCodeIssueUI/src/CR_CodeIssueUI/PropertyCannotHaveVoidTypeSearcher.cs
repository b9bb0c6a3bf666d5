/*
 * Flags a property whose declared type resolves to System.Void; a property whose type is missing
 * or does not resolve to a type element is not flagged.
 */
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;

namespace CR_CodeIssueUI {
	public class PropertyCannotHaveVoidTypeSearcher : BasePropertiesCodeIssueSearcher {
		protected override bool PropertyHasIssue(IPropertyElement property) {
			ITypeReferenceExpression propertyType = property.Type;
			if(propertyType == null)
				return false;
			ITypeElement typeElement = propertyType.GetDeclaration(false) as ITypeElement;
			return typeElement != null && typeElement.Is("System.Void");
		}
		protected override string IssueMessage {
			get { return "Property cannot have void type"; }
		}
	}
}
