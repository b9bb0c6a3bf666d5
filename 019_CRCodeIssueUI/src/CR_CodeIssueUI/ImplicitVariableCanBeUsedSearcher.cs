/*
 * Hints at explicitly typed local variable declarations that could use implicit typing.
 * GetIssueElements resolves the scope and enumerates declarations. It skips those that are already
 * implicit or not local, those whose type ResolveVariableType cannot resolve, and those
 * initialized with a null literal. It then asks the content service about the rest.
 * CheckCodeIssues places each hint on the declared type's range rather than the variable name.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace CR_CodeIssueUI {
	public class ImplicitVariableCanBeUsedSearcher : BaseCodeIssueSearcher {
		/// <summary>
		/// The scope's reference-to-declaration mapping is tried first. If that gives nothing, it
		/// falls back to resolving the type reference through the source tree resolver. It returns
		/// null when both fail or when the declaration has no type.
		/// </summary>
		static IElement ResolveVariableType(ScopeResolveResult scopeResolveResult, IVariableDeclarationStatement variable) {
			IElement declaration = null;
			if(scopeResolveResult != null) {
				ReferenceDeclarationMapping mapping = scopeResolveResult.GetReferenceDeclarationMapping();
				if(mapping != null)
					declaration = mapping[variable.Type];
			}
			if(declaration == null && variable.Type != null)
				declaration = variable.Type.Resolve(ParserServices.SourceTreeResolver);
			return declaration;
		}
		private IElementCollection GetIssueElements(CheckCodeIssuesEventArgs ea) {
			IElementCollection issueElements = new IElementCollection();
			IElement scope = ea.Scope;
			if(scope == null)
				return issueElements;
			ScopeResolveResult resolveResult = ea.ResolveScope();
			LanguageElementType[] types = new LanguageElementType[] { LanguageElementType.Field, LanguageElementType.Variable, LanguageElementType.InitializedVariable };
			foreach(IElement child in SourceModelUtils.GetElementEnumerator(scope, new ElementTypeFilter(types))) {
				IVariableDeclarationStatement variable = child as IVariableDeclarationStatement;
				if(variable == null)
					continue;
				if(variable.IsImplicit || !variable.IsLocal)
					continue;
				IElement d = ResolveVariableType(resolveResult, variable);
				if(d == null)
					continue;
				IPrimitiveExpression primitiveExpression = variable.Expression as IPrimitiveExpression;
				// An implicit type cannot be inferred from null, so "string s = null" is skipped.
				if(primitiveExpression != null && primitiveExpression.IsNullLiteral)
					continue;
				if(ParserServices.ContentService.IsAvailable("Implicit variable can be used", variable, false))
					issueElements.Add(variable);
			}
			return issueElements;
		}
		public override void CheckCodeIssues(CheckCodeIssuesEventArgs ea) {
			foreach(IElement issueElement in GetIssueElements(ea)) {
				// Elements that do not implement IHasType get no hint.
				IHasType issueVariable = issueElement as IHasType;
				if(issueVariable != null) {
					SourceRange issueRange = issueVariable.Type.FirstRange;
					if(!ea.IsSuppressed(issueElement))
						ea.AddHint(issueRange, "Implicit variable can be used");
				}
			}
		}
	}
}
