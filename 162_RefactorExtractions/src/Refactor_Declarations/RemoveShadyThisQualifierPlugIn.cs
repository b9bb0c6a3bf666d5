/*
 * Offers a code action for JavaScript and HTML that, when 'this.member' is used inside an inner
 * function whose outer scope has a context declaration, declares a new local in that outer scope
 * and points the inner 'this.' references at it. Availability is decided by CheckAvailability;
 * Apply and PreparePreview both build the same edits through GetChanges. GetChanges first resolves
 * the inner and outer scopes (GetDataForChange), then picks a unique name and an insertion point,
 * and collects one insertion plus one replacement per matching reference. Apply then formats the
 * outer scope inside a single undo group.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace Refactor_Declarations {
	#region Using Directives

	using DevExpress.CodeRush.Core;
	using DevExpress.CodeRush.PlugInCore;
	using DevExpress.CodeRush.Common;
	using DevExpress.CodeRush.Core.Replacement;
	using DevExpress.CodeRush.StructuralParser;

	using DevExpress.CodeRush.Helpers;
	using DevExpress.Refactor.Core;
	using static DevExpress.Refactor.Core.UI;

	#endregion

	public partial class RemoveShadyThisQualifierPlugIn : StandardPlugIn {
		#region Constructor, plugin events
		public RemoveShadyThisQualifierPlugIn() {
			InitializeComponent();
		}

		public override void InitializePlugIn() {
			base.InitializePlugIn();
			// Runs after base initialization so the UI strings replace the text set in
			// InitializeComponent.
			LoadUserInterfaceText();
		}

		private void LoadUserInterfaceText() {
			this.rpRemoveShadyThisQualifier.Description = UI.RemoveSuspiciousThisQualifier.Description;
			this.rpRemoveShadyThisQualifier.DisplayName = UI.RemoveSuspiciousThisQualifier.Name;
			this.rpRemoveShadyThisQualifier.ActionHintText = UI.RemoveSuspiciousThisQualifier.ActionHintText;
			// Links this provider to the issue with this exact text.
			this.rpRemoveShadyThisQualifier.SolvedIssues.Add("Suspicious use of 'this' qualifier");
		}

		public override void FinalizePlugIn() {
			base.FinalizePlugIn();
		}
		#endregion

		/// <summary>
		/// Produces source text for an implicit variable whose initializer is a cloned copy of the
		/// selected expression. If the expression cannot be turned into a full Expression, the
		/// declaration is generated without an initializer.
		/// </summary>
		private string GetNewDeclaration(string localName, IExpression expression) {
			ImplicitVariable newVariable = new ImplicitVariable(localName);
			Expression expressionClone = expression.ToLanguageElement() as Expression;
			if(expressionClone != null)
				newVariable.Expression = expressionClone.Clone() as Expression;
			return CodeRush.Language.GenerateElement(newVariable);
		}
		/// <summary>
		/// Formats a candidate from the context declaration's name using the "FormatLocalName"
		/// string resource, then adjusts it so it does not clash inside the outer scope.
		/// </summary>
		private string GetNewLocalName(IElement scope, IElement declaration) {
			string result = CodeRush.Strings.Get("FormatLocalName", declaration.Name);
			result = NameCollision.GetUniqueNameInsideScope(scope, result);
			return result;
		}
		/// <summary>
		/// Returns true when first lies at or after second, and equal points count as after. For
		/// example (5,3) against (5,3) gives true, while (4,9) against (5,1) gives false on the
		/// line test alone.
		/// </summary>
		private bool StartsAfter(TextPoint first, TextPoint second) {
			if(first.Line < second.Line)
				return false;
			if(first.Line > second.Line)
				return true;
			return first.Offset >= second.Offset;
		}
		private bool IsStatementOrVariable(IElement element) {
			return element != null && (element is IStatement || element is IBaseVariable);
		}
		private IElement GetStatementOrVariable(IElement element) {
			if(element == null || IsStatementOrVariable(element))
				return element;
			element = element.Parent;
			while(element != null) { 
				if(IsStatementOrVariable(element))
					break;
				element = element.Parent;
			}
			return element as IStatement;
		}
		/// <summary>
		/// Falls back in order: the language element's range, an HTML script's CodeRange,
		/// FirstRange when it is not empty, and finally FirstNameRange.
		/// </summary>
		private SourceRange GetRange(IElement lite) {
			if(lite == null)
				return SourceRange.Empty;
			LanguageElement langElement = lite.ToLanguageElement();
			if(langElement != null)
				return langElement.Range;
			if(lite is IHtmlScriptDefinition)
				return ((IHtmlScriptDefinition)lite).CodeRange;
			SourceRange range = (SourceRange)lite.FirstRange;
			if(!range.IsEmpty)
				return range;
			return (SourceRange)lite.FirstNameRange;
		}
		/// <summary>
		/// Widens an element to its enclosing statement or variable, so an insertion lands at a
		/// whole-statement boundary and not mid-expression.
		/// </summary>
		private SourceRange GetCompleteRange(IElement element) {
			if(element == null)
				return SourceRange.Empty;
			if(element is IStatement)
				return GetRange(element);
			IElement statement = element.GetParentStatementOrVariable();
			if(statement == null)
				return GetRange(element);
			return GetRange(statement);
		}
		/// <summary>
		/// Chooses where the declaration goes. It keeps the latest element that starts before
		/// innerScope, whose scope encloses innerScope, and that is either a left-hand 'this.x'
		/// assignment or an implicit variable. The declaration goes at column 1 of the next line;
		/// if no element qualifies, it goes at the start of innerScope's statement.
		/// </summary>
		private SourcePoint GetNewDeclarationPoint(IElement outerScope, IElement innerScope) {
			if(outerScope == null && innerScope == null)
				return SourcePoint.Empty;
			if(outerScope == null)
				return GetCompleteRange(innerScope).Start;
			IEnumerable<IElement> enumerator = SourceModelUtils.GetElementEnumerator(outerScope,
				new ElementTypeFilter(typeof(IQualifiedElementReferenceExpression), typeof(IImplicitVariable)));
			IElement lastLine = null;
			foreach(IElement element in enumerator) {
				IElement usageScope = ScriptScopeModel.Instance.GetScope(element);
				if(usageScope == null || !innerScope.IsParentedBy(usageScope))
					continue;
				if(element is IQualifiedElementReferenceExpression) {
					IQualifiedElementReferenceExpression expression = (IQualifiedElementReferenceExpression)element;
					if(expression.Source == null || !(expression.Source is IThisReferenceExpression))
						continue;
					IAssignmentStatement parent = expression.Parent as IAssignmentStatement;
					// Skips assignments whose right side is, or contains, the inner function,
					// because inserting after them would place the local after the function's own
					// definition.
					if(parent == null || parent.LeftSide != expression || (parent.Expression != null
						&& (innerScope.IsParentedBy(parent.Expression) || innerScope == parent.Expression)))
						continue;
				}
				if(element is IImplicitVariable) {
					IImplicitVariable variable = (IImplicitVariable)element;
					// The same exclusion applies to variables initialized with the inner function.
					// For example, in 'var f = function(){...}' the declaration must not follow f.
					if(variable.Expression != null
						 && (innerScope.IsParentedBy(variable.Expression) || innerScope == variable.Expression))
						continue;
				}
				// Stops scanning once an element starts at or after the inner scope, so later
				// outer code is never chosen.
				if(StartsAfter(GetRange(element).Start, GetRange(innerScope).Start))
					break;
				if(lastLine == null || StartsAfter(GetRange(element).Start, GetRange(lastLine).Start))
					lastLine = element;
			}
			if(lastLine == null)
				return GetCompleteRange(innerScope).Start;
			SourcePoint insertionPoint = GetCompleteRange(lastLine).End;
			return new SourcePoint(insertionPoint.Line + 1, 1);
		}
		private void AddChangesForNewDeclaration(FileChangeCollection changes, SourcePoint insertionPoint, string file, string localName, IExpression expression) {
			string declaration = GetNewDeclaration(localName, expression);
			// Ensures the inserted declaration ends with a line break, so it occupies its own line
			// at the column-1 insertion point.
			declaration = CodeRush.StrUtil.AddLineTerminatorIfNecessery(declaration);
			FileChange declarationChange = new FileChange(file, insertionPoint, declaration);
			changes.Add(declarationChange);
		}
		/// <summary>
		/// Rewrites each 'this.&lt;name&gt;' whose name matches the old declaration's and whose
		/// scope is exactly the given scope. References in deeper nested functions have a different
		/// scope and are left alone.
		/// </summary>
		private void AddChangesForReferences(FileChangeCollection changes, IElement scope, IElement oldDeclaration, string file, string newDeclarationName) {
			foreach(IQualifiedElementReferenceExpression expression in SourceModelUtils.GetElementEnumerator(scope,
				new ElementTypeFilter(typeof(IQualifiedElementReferenceExpression)))) {
				if(expression == null || expression.Source == null || !(expression.Source is IThisReferenceExpression) ||
					!SourceModelUtils.NamesMatch(expression.Name, oldDeclaration.Name, true))
					continue;
				IElement usageScope = ScriptScopeModel.Instance.GetScope(expression);
				if(usageScope == null || usageScope == null || usageScope != scope)
					continue;
				LanguageElement oldReference = expression.ToLanguageElement();
				if(oldReference != null) {
					FileChange newReferenceChange = new FileChange(file, oldReference.Range, newDeclarationName);
					changes.Add(newReferenceChange);
				}
			}
		}
		/// <summary>
		/// All three outputs stay null unless the inner scope, the context declaration and that
		/// declaration's scope are all resolved.
		/// </summary>
		private void GetDataForChange(IQualifiedElementReferenceExpression expression,
			out IElement activeScopeElement, out IElement nearestContextUsageScopeElement, out IElement nearestContextUsageElement) {
			activeScopeElement = null;
			nearestContextUsageScopeElement = null;
			nearestContextUsageElement = null;
			IElement innerScope = ScriptScopeModel.Instance.GetScope(expression);
			IElement contextUsage = ScriptScopeModel.Instance.GetNearestContextDeclarationInOuterScope(expression);
			if(contextUsage == null || innerScope == null)
				return;
			IElement contextUsageScope = ScriptScopeModel.Instance.GetScope(contextUsage);
			if(contextUsageScope == null)
				return;
			activeScopeElement = innerScope;
			nearestContextUsageScopeElement = contextUsageScope;
			nearestContextUsageElement = contextUsage;
		}
		/// <summary>
		/// Returns an empty collection, never null, when input is missing or the scopes cannot be
		/// resolved. In that case formatRange stays empty and Apply skips formatting.
		/// </summary>
		private FileChangeCollection GetChanges(TextDocument document, IQualifiedElementReferenceExpression expression, out SourceRange formatRange) {
			formatRange = SourceRange.Empty;
			FileChangeCollection changes = new FileChangeCollection();
			if(document == null || expression == null)
				return changes;
			SourceFile file = document.FileNode as SourceFile;
			IElement activeScopeElement, nearestContextUsageScopeElement, nearestContextUsageElement;
			GetDataForChange(expression, out activeScopeElement, out nearestContextUsageScopeElement, out nearestContextUsageElement);
			if(activeScopeElement == null || nearestContextUsageElement == null || nearestContextUsageScopeElement == null)
				return changes;
			// The whole outer scope is the range that is formatted after the edits.
			formatRange = GetRange(nearestContextUsageScopeElement);
			string localName = GetNewLocalName(nearestContextUsageScopeElement, nearestContextUsageElement);
			SourcePoint insertionPoint = GetNewDeclarationPoint(nearestContextUsageScopeElement, activeScopeElement);
			// The declaration insertion and the reference replacements all target the same file
			// path.
			AddChangesForNewDeclaration(changes, insertionPoint, file.FilePath, localName, expression);
			AddChangesForReferences(changes, activeScopeElement, nearestContextUsageElement, file.FilePath, localName);
			return changes;
		}

		private void rpRemoveShadyThisQualifier_LanguageSupported(LanguageSupportedEventArgs ea) {
			// Limits the provider to HTML and JavaScript documents.
			ea.Handled = ea.LanguageID == "HTML" || ea.LanguageID == "JavaScript";
		}
		/// <summary>
		/// Available only for a suitable 'this.' qualified reference inside an inner function whose
		/// outer scope has a context declaration.
		/// </summary>
		private void rpRemoveShadyThisQualifier_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea) {
			IQualifiedElementReferenceExpression expression = ea.CodeActive as IQualifiedElementReferenceExpression;
			if(expression == null || !ScriptScopeModel.IsSuitableUsage(expression))
				return;
			if(!(expression.Source is IThisReferenceExpression))
				return;
			if(!ScriptScopeModel.Instance.InInnerFunction(expression))
				return;

			IElement contextUsage = ScriptScopeModel.Instance.GetNearestContextDeclarationInOuterScope(expression);
			ea.Available = contextUsage != null;
		}
		private void rpRemoveShadyThisQualifier_Apply(object sender, ApplyContentEventArgs ea) {
			TextDocument document = ea.TextDocument;
			SourceRange formatRange;
			FileChangeCollection changes = GetChanges(ea.TextDocument, ea.CodeActive as IQualifiedElementReferenceExpression, out formatRange);
			if(document == null || changes == null)
				return;
			// Groups every edit and the formatting into one undo step under the provider's name.
			CodeRush.UndoStack.BeginUpdate(rpRemoveShadyThisQualifier.ProviderName);
			if(!formatRange.IsEmpty)
				formatRange.BindToCode(document);
			try {
				CodeRush.File.ApplyChanges(changes, false);
			} finally {
				if(!formatRange.IsEmpty) {
					document.Format(formatRange);
					formatRange.RemoveBinding();
				}
				CodeRush.UndoStack.EndUpdate();
			}
		}
		/// <summary>
		/// Shows the same change set as Apply without modifying the document. The format range is
		/// not used here.
		/// </summary>
		private void rpRemoveShadyThisQualifier_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
			SourceRange formatRange;
			FileChangeCollection changes = GetChanges(ea.TextDocument, ea.CodeActive as IQualifiedElementReferenceExpression, out formatRange);
			if(changes != null)
				ea.AddPreviewForChanges(changes);
		}
	}
}
