using System;
using DevExpress.CodeRush.StructuralParser;

namespace FensaRia {
	/// <summary>
	/// Decides whether "this."/"Me." can be dropped. Each early false guards a case where removal
	/// would change meaning or break code.
	/// </summary>
	public class RemoveRedundantThisQualifierHelper : ContentAvailabilityHelperBase {
		public override bool IsAvailable(ScopeResolveResult resolveResult, IElement element) {
			IThisReferenceExpression refExpr = element as IThisReferenceExpression;
			if (refExpr == null)
				return false;
			IElement parent = refExpr.Parent;
			if (parent == null)
				return false;

			// Bug Fix: T120055 — Indexer: Resharper suggests to remove clothing indexer qualifier

			if (parent is IIndexerExpression)
				return false;

			IWithSource withSource = parent as IWithSource;
			if (withSource == null)
				return false;

			// Only applies when "this" is the qualifier of the parent member access, not an
			// argument inside it.
			if (withSource.Source != refExpr)
				return false;

			// Bug Fix: T120053 — Web: Resharper suggests to replace 'to this.to' with 'to'
			// Bug Fix: T120035 — JavaScript: Resharper suggest to remove 'this.' again
			if (LiteModelUtils.InJavaScript(element)) {
				// In JavaScript at global scope the qualifier is offered for removal before any of
				// the later checks run.
				IElement statementOrVariable = element.GetParentStatementOrVariable();
				if (statementOrVariable != null)
					if (ScriptScopeModel.InGlobalContext(statementOrVariable))
						return true;
			}

			if (IsInitializeComponent(refExpr.ParentMethod))
				return false;

			IElement declaration = null;
			if (resolveResult != null) {
				// Prefers the precomputed mapping from the resolve result, and resolves directly
				// only when none is given.
				ReferenceDeclarationMapping mapping = resolveResult.GetReferenceDeclarationMapping();
				if (mapping != null)
					declaration = mapping[parent];
			} else
				declaration = parent.GetDeclaration();

			if (declaration == null)
				return false;

			IMemberElement parentMember = refExpr.ParentMember;
			if (parentMember == null)
				return false;

			if (parentMember is IMethodElement) {
				// Bug Fix: T119290 — DX replaces resource accesser
				// Can't remove "this" from handles CompoenentResourceManager in InitializeComponent
				IExpressionCollection handlesExpressions = (parentMember as IMethodElement).HandlesExpressions;
				// A Handles clause that uses this reference as its source must keep the qualifier.
				if (handlesExpressions != null)
					foreach (IExpression handlesExpression in handlesExpressions)
						if (handlesExpression is IWithSource && ((IWithSource)handlesExpression).Source == refExpr)
							return false;
			}

			// Bug Fix: T83558 — Should not suggest to remove this qualifier on an Extension Method call
			// Bug Fix: T100125 — Should not remove private accesser Ext. Method call
			if (declaration is IMethodElement && (declaration as IMethodElement).IsExtensionMethod())
				return false;

			// Bug Fix: T83657 — Should not suggest to remove this qualifier on an constructor call
			if (declaration is IMethodElement && (declaration as IMethodElement).IsConstructor)
				return false;

			// Bug Fix: A18762 — Should not suggest remove this. when member name conflicts
			if (ParserServices.SourceTreeResolver.FindLocalDeclaration(parent, parent.Name) != null)
				return false;

			// Bug Fix 131047: RR12: The Object.GetType() method should not be considered as redundant in VB.NET
			if (ParserServices.LanguageService.IsBasic)
				if (declaration.FullName == "System.Object.GetType")  // Don't use enum ISystemTypes.Object_GetType - backwards compatibility issue.
					return false;

			// Bug Fix 161829: RR12 18957: error at Me.Item, should not be suggested to be removed
			if (ParserServices.LanguageService.IsKeyword(parent.Name))
				return false;

			return true;
		}
	}
}
