/*
 * Adds a hint to each property in the scope for which the content service reports the refactoring
 * named Property can be auto-implemented as available, skipping suppressed properties.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI {
	public class PropertyCanBeAutoImplementedSearcher : BaseCodeIssueSearcher {
		/// <summary>
		/// Walks every property element under the scope; a null scope gives an empty collection, so
		/// CheckCodeIssues then adds nothing.
		/// </summary>
		IElementCollection GetIssueElements(IElement scope) {
			IElementCollection properties = new IElementCollection();
			if(scope == null)
				return properties;
			foreach(IElement element in SourceModelUtils.GetElementEnumerator(scope, new ElementTypeFilter(LanguageElementType.Property))) {
				IPropertyElement property = element as IPropertyElement;
				if(property == null)
					continue;
				if(ParserServices.ContentService.IsAvailable("Property can be auto-implemented", property, false))
					properties.Add(property);
			}
			return properties;
		}
		/// <summary>
		/// Each hint is placed at the property's first name range.
		/// </summary>
		public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea) {
			foreach(IElement element in GetIssueElements(ea.Scope)) {
				if(ea.IsSuppressed(element))
					continue;
				ea.AddHint(element.FirstNameRange, "Property can be auto-implemented");
			}
		}
	}
}
