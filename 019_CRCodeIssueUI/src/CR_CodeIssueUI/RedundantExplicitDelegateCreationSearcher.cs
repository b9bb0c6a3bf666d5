/*
 * Reports object creation expressions that the content service identifies as redundant delegate
 * creation, adding a hint on the first name range of each unsuppressed one. CheckCodeIssues
 * resolves the scope once and passes that result into GetIssueElements, so every candidate is
 * checked against the same resolution.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI {
	public class RedundantExplicitDelegateCreationSearcher : BaseCodeIssueSearcher {
		IElementCollection GetIssueElements(ScopeResolveResult resolveResult, IElement scope) {
			IElementCollection list = new IElementCollection();
			if (scope == null)
				return list;
			// The filter selects by language element type rather than by interface type.
			IEnumerator<IElement> enumerator = SourceModelUtils.GetElementEnumerator(scope, new ElementTypeFilter((LanguageElementType)LanguageElementType.ObjectCreationExpression)).GetEnumerator();
			while (enumerator.MoveNext()) {
				IObjectCreationExpression objectCreationExpression = enumerator.Current as IObjectCreationExpression;
				// This overload of IsAvailable also receives the resolve result that the caller
				// computed.
				if (objectCreationExpression != null && ParserServices.ContentService.IsAvailable("Redundant delegate creation", resolveResult, objectCreationExpression, false)) {
					list.Add(objectCreationExpression);
				}
			}
			return list;
		}
		public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea) {
			ScopeResolveResult resolveResult = ea.ResolveScope();
			foreach (IElement element in GetIssueElements(resolveResult, ea.Scope)) {
				if (ea.IsSuppressed(element))
					continue;
				ea.AddHint(element.FirstNameRange, "Redundant delegate creation");
			}
		}
	}
}
