/*
 * Offers a refactoring for a method, property accessor or unit test that has two or more return
 * statements: it declares one result variable and ends the body with a single return of it, while
 * the preview shows each other return replaced by an assignment. The availability handler first
 * resets the cached document and element builder, then checks the caret position, the scope, the
 * last return and any null checks in if conditions. Apply works on a clone of the scope, rewrites
 * its returns, inserts the declaration and final return, then regenerates the code over the
 * original text. The preview handlers store the return statements in fields, draw the planned
 * edits, and clear those fields on hide.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Extensions;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.Refactor.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;
using DevExpress.ZenmeRix.Constants;

namespace Refactor_InlineResult {
	public partial class IntroduceResultVariablePlugIn : StandardPlugIn {

		/// <summary>
		/// Base name for the new variable; GetResultVariableName makes it unique within the scope
		/// before use.
		/// </summary>
		private const string STR_Result = "result";

		/// <summary>
		/// Created in InitializeComponent, so LoadUserInterfaceText can only run after it.
		/// </summary>
		private DevExpress.Refactor.Core.RefactoringProvider rpIntroduceResult;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Lazily filled by the TextDocument property and reset by InitializeFields on each
		/// availability check; Apply reuses whatever the last check cached.
		/// </summary>
		private TextDocument _TextDocument;
		private ElementBuilder _ElementBuilder;
		/// <summary>
		/// Preview only: every return in the scope except the last, filled by PreparePreview and
		/// cleared by HidePreview.
		/// </summary>
		private LanguageElementCollection _ReturnStatements;
		/// <summary>
		/// Returns built during Apply, such as the final return of the variable;
		/// ReplaceReturnStatementsInNodes skips them so they are not turned into assignments again.
		/// </summary>
		private LanguageElementCollection _NewReturnStatements;
		/// <summary>
		/// Preview only: the last top-level return of the scope, or null when there is none.
		/// </summary>
		private Return _LastReturn;
		private SourcePoint _LastStatementStart;

		/// <summary>
		/// InitializeComponent must run first because it creates the provider whose texts
		/// LoadUserInterfaceText overwrites.
		/// </summary>
		public IntroduceResultVariablePlugIn() {
			InitializeComponent();
			LoadUserInterfaceText();
		}

		/// <summary>
		/// Replaces the designer's placeholder texts (those starting with "$") with the strings
		/// from the UI resources.
		/// </summary>
		public void LoadUserInterfaceText () {
			rpIntroduceResult.ActionHintText = DevExpress.Refactor.Core.UI.IntroduceResultVariable.ActionHintText;
			rpIntroduceResult.Description = DevExpress.Refactor.Core.UI.IntroduceResultVariable.Description;
			rpIntroduceResult.DisplayName = DevExpress.Refactor.Core.UI.IntroduceResultVariable.Name;
		}

		public override void InitializePlugIn() {
			base.InitializePlugIn();
		}

		public override void FinalizePlugIn() {
			base.FinalizePlugIn();
		}
		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IntroduceResultVariablePlugIn));
			// 
			// rpIntroduceResult
			//
			this.rpIntroduceResult = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpIntroduceResult)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.rpIntroduceResult.ActionHintText = "$Introduce Variable";
			this.rpIntroduceResult.ApplicationSphere.CodeMoving = true;
			this.rpIntroduceResult.ApplicationSphere.CodeSimplification = false;
			this.rpIntroduceResult.ApplicationSphere.MemberSignature = false;
			this.rpIntroduceResult.AutoActivate = true;
			this.rpIntroduceResult.AutoUndo = true;
			this.rpIntroduceResult.CodeIssueMessage = null;
			this.rpIntroduceResult.Description = "$Introduces a result variable.";
			this.rpIntroduceResult.NeedsSelection = false;
			this.rpIntroduceResult.ParentMenu = null;
			this.rpIntroduceResult.ProviderName = "Introduce Result Variable";
			this.rpIntroduceResult.Register = true;
			this.rpIntroduceResult.RequiresSubMenuChoice = false;
			this.rpIntroduceResult.SupportsAsyncMode = false;
			this.rpIntroduceResult.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpIntroduceResult_CheckAvailability);
			this.rpIntroduceResult.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpIntroduceResult_Apply);
			this.rpIntroduceResult.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpIntroduceResult_PreparePreview);
			this.rpIntroduceResult.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpIntroduceResult_HidePreview);
			((System.ComponentModel.ISupportInitialize)(this.rpIntroduceResult)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
		#endregion

		#region test of availability
		/// <summary>
		/// Finds every method reference inside the expression and reports true as soon as one
		/// resolves to a delegate; a null expression counts as having none.
		/// </summary>
		private bool ExpressionContainsDelegateCalls(Expression expression) {
			if(expression == null)
				return false;
			LanguageElementCollection expressionChildren = CodeRush.Refactoring.FindAllLanguageElements(expression, LanguageElementType.MethodReferenceExpression);
			if(expressionChildren == null)
				return false;
			for(int i = 0; i < expressionChildren.Count; i++) {
				if(MethodReferenceIsDelegate(expressionChildren[i] as MethodReferenceExpression))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Collects the element references in the last return's expression; with none there is
		/// nothing to invalidate, so the answer is false.
		/// </summary>
		private bool ExpressionContainsInvalidReferences(LanguageElement scope, Return lastReturn) {
			if(scope == null || lastReturn == null)
				return false;
			ArrayList references = NearestElementDetection.GetExpressionReferences(lastReturn.Expression);
			if(references == null || references.Count == 0)
				return false;
			return ReferencesAreIncorrect(scope, lastReturn, references);
		}

		/// <summary>
		/// A missing last return is accepted here; the refactoring then appends a new return
		/// instead of replacing one.
		/// </summary>
		private bool IsValidExpression(LanguageElement scope, Return lastReturn) {
			if(scope == null)
				return false;
			if(lastReturn == null)
				return true;
			Expression expression = lastReturn.Expression;
			if(lastReturn == null)
				return false;
			if(ExpressionContainsDelegateCalls(expression))
				return false;
			if(ExpressionContainsInvalidReferences(scope, lastReturn))
				return false;
			return true;
		}

		/// <summary>
		/// Runs flow-break analysis on a copy of the scope with throws removed, so paths that end
		/// in a throw do not fail the check; it passes only when the analysis succeeds and the
		/// element found is a return.
		/// </summary>
		private bool IsValidFlowBreakAnalysis(LanguageElement scope) {
			if(scope == null)
				return false;
			FlowBreakElementType flowElement;
			FlowBreakAnalysisResult detectionResult = FlowBreakAnalysis.Detect(GetScopeToAnalize(scope).Nodes, out flowElement);
			if(detectionResult != FlowBreakAnalysisResult.Success)
				return false;
			if(flowElement != FlowBreakElementType.Return)
				return false;
			return true;
		}

		/// <summary>
		/// Cloning keeps the throw removal from touching the live syntax tree.
		/// </summary>
		private LanguageElement GetScopeToAnalize(LanguageElement scope) {
			if(scope == null)
				return null;
			LanguageElement scopeClone = scope.Clone() as LanguageElement;
			RemoveThrowStatements(scopeClone);
			return scopeClone;
		}

		private void RemoveThrowStatements(LanguageElement element) {
			if(element == null)
				return;
			// The collection is built before any removal starts, so removing children does not
			// disturb the loop.
			foreach(LanguageElement throwStatement in CodeRush.Refactoring.FindAllLanguageElements(element, LanguageElementType.Throw))
				LanguageElement.RemoveChildElement(throwStatement);
		}

		/// <summary>
		/// Available only with no selection and the caret between the start of the return statement
		/// and the start of its expression; for "return value;" the caret may sit on the keyword or
		/// the space, but not right before "value".
		/// </summary>
		private bool IsValidSelection(Return active, TextViewSelection selection, SourcePoint caretPos) {
			if(active == null || selection == null)
				return false;
			if(selection.Exists)
				return false;
			Expression activeExpression = active.Expression;
			if(activeExpression == null)
				return false;
			SourcePoint expressionStart = activeExpression.Range.Start;
			SourceRange selectionRange = new SourceRange(active.Range.Start, expressionStart);
			return selectionRange.Contains(caretPos) && !caretPos.Equals(expressionStart);
		}

		/// <summary>
		/// True when the last return yields a plain reference to a local declaration that is not a
		/// parameter, such as "return result;", because then a result variable already exists.
		/// </summary>
		private bool IsAlreadyHasResultVariable(Return lastReturn) {
			if(lastReturn == null)
				return false;
			Expression lastExpression = lastReturn.Expression;
			if(lastExpression == null)
				return false;
			ElementReferenceExpression lastReferenceExpression = lastExpression as ElementReferenceExpression;
			if(lastReferenceExpression == null)
				return false;
			LanguageElement declaration = CodeRush.Refactoring.FindLocalDeclaration(lastReferenceExpression);
			return declaration != null && !(declaration is Param);
		}

		/// <summary>
		/// Given a null literal and its parent comparison or logical operation, returns the other
		/// operand when it is a variable reference; for "x == null" that is "x", and for "null ==
		/// x" the left side matches the literal's range, so the right side is taken.
		/// </summary>
		private ElementReferenceExpression GetVariableReference(LanguageElement parent, LanguageElement node) {
			if(parent == null || node == null)
				return null;
			if(parent is LogicalOperation) {
				LogicalOperation logicalStatemnet = (LogicalOperation)parent;
				if(logicalStatemnet.LeftSide != null && logicalStatemnet.LeftSide.Range != node.Range)
					return logicalStatemnet.LeftSide as ElementReferenceExpression;
				return logicalStatemnet.RightSide as ElementReferenceExpression;
			}
			if(parent is RelationalOperation) {
				RelationalOperation relationStatemnet = (RelationalOperation)parent;
				if(relationStatemnet.LeftSide != null && relationStatemnet.LeftSide.Range != node.Range)
					return relationStatemnet.LeftSide as ElementReferenceExpression;
				return relationStatemnet.RightSide as ElementReferenceExpression;
			}
			return null;
		}

		/// <summary>
		/// Walks the qualifier chain by text; for "x.Field" with name "x", the element itself does
		/// not match but its qualifier "x" does.
		/// </summary>
		private bool HasReferenceQualifier(IHasQualifier element, string referenceName) {
			if(element == null || referenceName == null)
				return false;
			if(element.ToString() == referenceName)
				return true;
			if(HasReferenceQualifier(element.Qualifier as IHasQualifier, referenceName))
				return true;
			return false;
		}

		/// <summary>
		/// Checks only the top-level nodes of the scope; a node matches when it, or the left side
		/// of an assignment, names the compared variable or is qualified by it.
		/// </summary>
		private bool AssignmentsToVariableExist(Return active, LanguageElement node) {
			if(active == null || node == null)
				return false;
			LanguageElement parent = node.Parent;
			if(parent == null)
				return false;
			ElementReferenceExpression variableReference = GetVariableReference(parent, node);
			if(variableReference == null)
				return false;
			LanguageElement scope = GetInroduceResultScope(active);
			if(scope == null)
				return false;
			string varName = variableReference.Name;
			for(int i = 0; i < scope.NodeCount; i++) {
				LanguageElement node2 = (LanguageElement)scope.Nodes[i];
				IHasQualifier nodeWithQualifier = node2 as IHasQualifier;
				if(nodeWithQualifier == null && node2 is Assignment)
					nodeWithQualifier = ((Assignment)node2).LeftSide as IHasQualifier;
				if(nodeWithQualifier != null && HasReferenceQualifier(nodeWithQualifier, varName))
					return true;
			}
			return false;
		}

		/// <summary>
		/// Recurses through both Nodes and DetailNodes; each null literal found triggers the
		/// assignment check on the variable it is compared with.
		/// </summary>
		private bool NullCheckExistsInNodes(Return active, NodeList nodes) {
			if(active == null || nodes == null)
				return false;
			for(int i = 0; i < nodes.Count; i++) {
				LanguageElement node = (LanguageElement)nodes[i];
				if(node is PrimitiveExpression && ((PrimitiveExpression)node).PrimitiveType == PrimitiveType.Null) {
					if(AssignmentsToVariableExist(active, node))
						return true;
				}
				if(NullCheckExists(active, node))
					return true;
			}
			return false;
		}

		private bool NullCheckExists(Return active, LanguageElement element) {
			if(active == null || element == null)
				return false;
			if(NullCheckExistsInNodes(active, element.Nodes))
				return true;
			if(NullCheckExistsInNodes(active, element.DetailNodes))
				return true;
			return false;
		}

		/// <summary>
		/// Only a return whose direct parent is an if is checked, and only that if's condition is
		/// searched.
		/// </summary>
		private bool ParentIfHasNullChecks(Return active, Return ret) {
			if(ret == null)
				return false;
			If parentIf = ret.Parent as If;
			if(parentIf == null)
				return false;
			Expression nullChecking = parentIf.Expression;
			return NullCheckExists(active, nullChecking);
		}

		/// <summary>
		/// A single return guarded by a matching null check blocks the refactoring for the whole
		/// scope.
		/// </summary>
		private bool ValidReturnStatements(Return active, LanguageElementCollection returnStatements) {
			if(active == null || returnStatements == null)
				return false;
			foreach(Return result in returnStatements)
				if(ParentIfHasNullChecks(active, result))
					return false;
			return true;
		}

		/// <summary>
		/// Cheap checks come first: element type and caret position, then the scope and the last
		/// return, then the full set of returns (recursive search, at least two), then the
		/// null-check and expression checks.
		/// </summary>
		private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea) {
			if(ea == null)
				return RefactoringAvailability.None;
			Return active = ea.Element as Return;
			if(active == null)
				return RefactoringAvailability.None;
			if(!IsValidSelection(active, ea.TextView.Selection, ea.Caret))
				return RefactoringAvailability.None;
			LanguageElement scope = GetInroduceResultScope(active);
			if(scope == null)
				return RefactoringAvailability.None;
			Return lastReturn = GetLastReturnStatement(scope);
			if(IsAlreadyHasResultVariable(lastReturn))
				return RefactoringAvailability.None;
			LanguageElementCollection returnStatements = CodeRush.Refactoring.FindAllReturnStatements(scope, true);
			if(returnStatements == null || returnStatements.Count < 2)
				return RefactoringAvailability.None;
			if(!ValidReturnStatements(active, returnStatements))
				return RefactoringAvailability.None;
			if(!IsValidExpression(scope, lastReturn))
				return RefactoringAvailability.None;
			return RefactoringAvailability.Available;
		}
		#endregion

		#region analyze inroduce result component, get variable types, references
		/// <summary>
		/// Incorrect when any node between the first statement and the last return assigns one of
		/// the references, or when any reference resolves to a local declaration other than a
		/// parameter.
		/// </summary>
		private bool ReferencesAreIncorrect(LanguageElement scope, Return lastReturn, ArrayList references) {
			if(scope == null || lastReturn == null || references == null)
				return false;
			// Assumes the scope has at least one node; the availability checks only get here after
			// finding two returns in it.
			LanguageElement firstStatement = (LanguageElement)scope.Nodes[0];
			ArrayList nodes = NearestElementDetection.GetNodesBetweenTarget(scope, firstStatement, lastReturn);
			if(nodes != null && nodes.Count > 0 && NearestElementDetection.AnalyzeElementReferencesAssign(nodes, references))
				return true;
			foreach(LanguageElement node in references) {
				ILocalDeclaration declaration = node.GetDeclaration() as ILocalDeclaration;
				if(declaration != null && !(declaration is IParameterElement))
					return true;
			}
			return false;
		}

		/// <summary>
		/// An enclosing unit test wins over the enclosing method or property accessor, so returns
		/// in the whole test are handled together.
		/// </summary>
		private LanguageElement GetInroduceResultScope(Return active) {
			if(active == null)
				return null;
			LanguageElement unitTest = active.GetParent(LanguageElementType.UnitTest);
			if(unitTest != null)
				return unitTest;
			return active.GetParentMethodOrPropertyAccessor();
		}

		/// <summary>
		/// Searches backward for the last statement that is neither a return nor one that completes
		/// the previous statement; with no such statement it gives SourcePoint.Empty.
		/// </summary>
		private SourcePoint GetLastStatementStartPoint(LanguageElement scope) {
			if(scope == null)
				return SourcePoint.Empty;
			for(int i = scope.NodeCount - 1; i >= 0; i--) {
				Statement node = scope.Nodes[i] as Statement;
				if(node != null && !node.CompletesPrevious && !(node is Return))
					return node.Range.Start;
			}
			return SourcePoint.Empty;
		}

		/// <summary>
		/// The unique name is wrapped in a link text command so the expansion links its
		/// occurrences.
		/// </summary>
		private string GetResultVariableName(LanguageElement scope) {
			string name = STR_Result;
			name = NameCollision.GetUniqueNameInsideScope(scope, name);
			return TextCommands.Link(name);
		}

		/// <summary>
		/// Type fallback order: the declared type of the method or active property, cloned so the
		/// new variable gets its own node; then the inferred type of the last return's expression,
		/// with built-in types in their simple form; otherwise object.
		/// </summary>
		private TypeReferenceExpression GetResultVariableType(LanguageElement scope, Return lastReturn) {
			if(scope == null)
				return CodeRush.Language.GetObjectTypeReferenceExpression();
			Member variableMember = null;
			if(scope is Method)
				variableMember = (Member)scope;
			if(scope is PropertyAccessor)
				variableMember = CodeRush.Source.ActiveProperty;
			if(variableMember != null && variableMember.MemberTypeReference != null)
				return variableMember.MemberTypeReference.Clone() as TypeReferenceExpression;
			if(lastReturn != null) {
				Expression expression = lastReturn.Expression;
				string returnTypeName = CodeRush.Refactoring.GetExpressionTypeName(expression);
				if(CodeRush.Language.IsBuiltInType(returnTypeName))
					return new TypeReferenceExpression(CodeRush.Language.GetSimpleTypeName(returnTypeName));
				return new TypeReferenceExpression(returnTypeName);
			}
			return CodeRush.Language.GetObjectTypeReferenceExpression();
		}

		/// <summary>
		/// Unlike the overload above, returns the member's own type reference without cloning, and
		/// null when there is none, so callers can fall back to inference.
		/// </summary>
		private TypeReferenceExpression GetResultVariableType(LanguageElement scope) {
			if(scope == null)
				return null;
			Member variableMember = null;
			if(scope is Method)
				variableMember = (Member)scope;
			else if(scope is PropertyAccessor)
				variableMember = CodeRush.Source.ActiveProperty;
			if(variableMember != null && variableMember.MemberTypeReference != null)
				return variableMember.MemberTypeReference;
			return null;
		}

		/// <summary>
		/// The out name carries only the link-wrapped name; the declaration's name also gets caret
		/// and block-anchor commands around it.
		/// </summary>
		private Variable GetResultVariable(LanguageElement scope, TypeReferenceExpression varType, Return lastReturn, out string variableName) {
			variableName = String.Empty;
			if(scope == null)
				return null;
			string varName = GetResultVariableName(scope);
			if(varType == null)
				varType = GetResultVariableType(scope, lastReturn);
			variableName = varName;
			varName = TextCommands.Caret + varName + TextCommands.BlockAnchor;
			bool useImplicitVarType = CodeRush.CodeStyle.UseImplicitVariable;
			bool assignValue = false;
			Variable variable;
			Expression expression = null;
			// A literal last return becomes the initial value: with "return 0;" last, the variable
			// starts as 0 and that return can later be replaced by a return of the variable.
			if(lastReturn != null && lastReturn.Expression != null && lastReturn.Expression is PrimitiveExpression) {
				assignValue = true;
				expression = lastReturn.Expression.Clone() as Expression;
			}
			else if(!IsValidFlowBreakAnalysis(scope)) {
				assignValue = true;
				expression = DefaultValueGenerator.GetDefaultInitializerForType(varType);
			}
			if(assignValue) {
				// The implicit form is returned at once and never gets MemberTypeReference set, as
				// its type comes from the initializer.
				if(useImplicitVarType)
					return new ImplicitVariable(varName, expression);
				variable = new InitializedVariable();
				((InitializedVariable)variable).Expression = expression;
			} else
				variable = new Variable();
			variable.Name = varName;
			variable.MemberTypeReference = varType;
			return variable;
		}

		private Assignment GetVariableAssignment(Return node, string varName) {
			if(node == null || CodeRush.StrUtil.IsNullOrEmpty(varName))
				return null;
			// Assumes the return has an expression; the result is used only for preview text.
			return ElementBuilder.BuildAssignment(varName, node.Expression.Clone() as Expression);
		}

		private bool MethodReferenceIsDelegate(MethodReferenceExpression mre) {
			if(mre == null)
				return false;
			// A delegate matches either as the declaration itself or as a local variable whose
			// declared type resolves to a delegate.
			SourceTreeResolver resolver = new SourceTreeResolver();
			IElement element = resolver.FindFirstDeclaration(mre);
			if(element == null)
				return false;
			if(element is IDelegateElement)
				return true;
			if(element is IVariableDeclarationStatement && (resolver.ResolveType(((IVariableDeclarationStatement)element).Type) is IDelegateElement))
				return true;
			return false;
		}
		#endregion

		#region refactor actions
		private void ReplaceReturnStatementsInNodes(NodeList nodes, string varName, Return lastReturn) {
			if(nodes == null || nodes.Count == 0 || CodeRush.StrUtil.IsNullOrEmpty(varName))
				return;
			// A copy is walked: a return is replaced by its assignment in the list itself.
			foreach(LanguageElement node in new ArrayList(nodes)) {
				// Returns inside anonymous methods belong to those methods and are left alone.
				if(node is AnonymousMethodExpression)
					continue;
				// The last return and the newly built returns are kept; every other return goes to
				// ReplaceReturnWithAssignment, and all other nodes are searched recursively.
				if(node is Return && node != lastReturn && !_NewReturnStatements.Contains(node))
					ReplaceReturnWithAssignment((Return)node, varName);
				else
					ReplaceReturnStatements(node, varName, lastReturn);
			}
		}

		private void ReplaceReturnStatements(LanguageElement scope, string varName, Return lastReturn) {
			if(scope == null || CodeRush.StrUtil.IsNullOrEmpty(varName))
				return;
			ReplaceReturnStatementsInNodes(scope.Nodes, varName, lastReturn);
			ReplaceReturnStatementsInNodes(scope.DetailNodes, varName, lastReturn);
		}

		/// <summary>
		/// Inserts the declaration as the first node; the new return replaces the last return only
		/// when the variable is initialized, and otherwise goes after the last node.
		/// </summary>
		private void InsertResultVariable(LanguageElement scope, Return lastReturnClone, Return lastReturn, Variable resultVar, string varName) {
			if(scope == null || resultVar == null || CodeRush.StrUtil.IsNullOrEmpty(varName))
				return;
			scope.InsertNode(0, resultVar);
			Return activeReturn = ElementBuilder.BuildReturn(varName);
			_NewReturnStatements.Add(activeReturn);
			if(lastReturnClone != null && resultVar is InitializedVariable) {
				lastReturnClone.Parent.ReplaceNode(lastReturnClone, activeReturn);
				// When the original last return sat in a catch, the new return is also appended to
				// the end of the scope.
				if(lastReturn.Parent is Catch)
					scope.InsertNode(scope.NodeCount, activeReturn);
			}
			else
				scope.InsertNode(scope.NodeCount, activeReturn);
		}

		/// <summary>
		/// Deletes the scope's text and inserts the generated code as a text expansion at its
		/// former start, which lets the link, caret and block-anchor commands in the text act.
		/// </summary>
		private void ReplaceScopeMember(LanguageElement scope, string newScope) {
			if(scope == null || CodeRush.StrUtil.IsNullOrEmpty(newScope))
				return;
			SourcePoint scopeStart = scope.Range.Start;
			TextDocument.DeleteText(scope.Range);
			CodeRush.TextExpansions.Insert(TextDocument, scopeStart, newScope, false, true);
		}

		private void IntroduceResultVariable(LanguageElement scope, TypeReferenceExpression varType, Return lastReturnClone, Return lastReturn) {
			if(scope == null)
				return;
			string varName;
			Variable resultVar = GetResultVariable(scope, varType, lastReturnClone, out varName);
			// Starts a fresh list for this run; the finally block clears it even if generation or
			// insertion throws.
			_NewReturnStatements = new LanguageElementCollection();
			_LastStatementStart = GetLastStatementStartPoint(scope);
			try {
				// Returns must be replaced before the final return is inserted; otherwise the new
				// return would not yet be in _NewReturnStatements to be skipped.
				ReplaceReturnStatements(scope, varName, lastReturnClone);
				InsertResultVariable(scope, lastReturnClone, lastReturn, resultVar, varName);
				string newScopeStr = GenerateCode(scope);
				ReplaceScopeMember(scope, newScopeStr);
			}
			finally {
				_NewReturnStatements.Clear();
			}
		}

		/// <summary>
		/// Searches top-level nodes from the end, skipping comments and descending into try, catch
		/// and finally blocks; other statements do not stop the search, so an earlier top-level
		/// return can be the answer.
		/// </summary>
		private Return GetLastReturnStatement(LanguageElement scope) {
			if(scope == null)
				return null;
			for(int i = scope.NodeCount - 1; i >= 0; i--) {
				LanguageElement node = (LanguageElement)scope.Nodes[i];
				if(node is Comment)
					continue;
				if(node is Return)
					return (Return)node;
				if(node is Try || node is Catch || node is Finally) {
					Return lastReturn = GetLastReturnStatement(node);
					if(lastReturn != null)
						return lastReturn;
				}
			}
			return null;
		}

		/// <summary>
		/// Always clones with regions; the injectRegions argument does not change the options.
		/// </summary>
		private LanguageElement CloneElement(LanguageElement element, bool injectRegions) {
			if(element == null)
				return null;
			ElementCloneOptions cloneOptios = new ElementCloneOptions();
			cloneOptios.CloneRegions = true;
			return element.Clone(cloneOptios) as LanguageElement;
		}

		private void ApplyRefactoring(Return active) {
			if(active == null)
				return;
			LanguageElement scope = GetInroduceResultScope(active);
			if(scope == null)
				return;
			// The type and last return are read from the live tree before cloning, because the
			// active property lookup and the catch check in InsertResultVariable use the original
			// elements.
			TypeReferenceExpression varType = GetResultVariableType(scope);
			Return lastReturn = GetLastReturnStatement(scope);
			scope = CloneElement(scope, true);
			// Searched again in the clone, since the edits must hit the cloned return and not the
			// original.
			Return lastReturnClone = GetLastReturnStatement(scope);
			IntroduceResultVariable(scope, varType, lastReturnClone, lastReturn);
		}
		#endregion

		#region preview stuff

		private string GenerateCode(LanguageElement element) {
			string result = CodeRush.Language.GenerateElement(element);
			// The trailing line terminator is dropped so the text fits into the document or
			// preview without an extra blank line.
			return CodeRush.StrUtil.RemoveLastLineTerminator(result);
		}

		/// <summary>
		/// Clears the cached document and builder so the next access picks up the currently active
		/// document and language.
		/// </summary>
		private void InitializeFields() {
			_TextDocument = null;
			_ElementBuilder = null;
		}

		private TextDocument TextDocument {
			get {
				if(_TextDocument == null)
					_TextDocument = CodeRush.Documents.ActiveTextDocument;
				return _TextDocument;
			}
		}

		private ElementBuilder ElementBuilder {
			get {
				if(_ElementBuilder == null)
					_ElementBuilder = CodeRush.Language.GetActiveElementBuilder();
				return _ElementBuilder;
			}
		}
		#endregion

		#region refactoring provider events
		private void rpIntroduceResult_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
			InitializeFields();
			ea.Availability = GetAvailability(ea);
		}

		private void rpIntroduceResult_Apply(object sender, ApplyRefactoringEventArgs ea) {
			ApplyRefactoring(ea.Element as Return);
		}
		#region create preview
		private void CreateCodePreviewWindowForVariable(PrepareContentPreviewEventArgs ea, LanguageElement scope, out string varName) {
			TypeReferenceExpression varType = GetResultVariableType(scope);
			Variable variable = GetResultVariable(scope, varType, _LastReturn, out varName);
			CodeRush.StrUtil.RemoveTextTags(ref varName, "«Link(", ")»");
			string varDeclarationCode = GenerateCode(variable);
			varDeclarationCode = varDeclarationCode.Replace(TextCommands.Caret, String.Empty);
			varDeclarationCode = varDeclarationCode.Replace(TextCommands.BlockAnchor, String.Empty);
			CodeRush.StrUtil.RemoveTextTags(ref varDeclarationCode, "«Link(", ")»");
			// The declaration preview is drawn at the top of the scope's first node; assumes the
			// scope has at least one node.
			ea.AddCodePreview(((LanguageElement)scope.Nodes[0]).Range.Top, varDeclarationCode, true);
		}

		private void CreateCodePreviewWindowForAssignments(PrepareContentPreviewEventArgs ea, string varName) {
			// Each non-last return gets a preview of the assignment that would replace it.
			foreach(Return resultNode in _ReturnStatements) {
				Assignment varAssignment = GetVariableAssignment(resultNode, varName);
				string varAssignmentCode = GenerateCode(varAssignment);
				ea.AddCodePreview(resultNode.Range.Top, varAssignmentCode);
			}
		}

		private void CreateCodePreviewWindowForLastReturn(PrepareContentPreviewEventArgs ea, string varName) {
			SourcePoint resultReturnPoint = SourcePoint.Empty;
			bool lastReturnDoesntExist;
			Return byUserReturn;
			string resultReturnCode;
			// With no last return, the preview goes at the start of the closing delimiter, or, if
			// the block has no end delimiter, on the last line of the member at the column where
			// the member starts.
			if(_LastReturn == null) {
				DelimiterCapableBlock methodOrPropertyAccessor = ea.MethodOrPropertyAccessor as DelimiterCapableBlock;
				if(methodOrPropertyAccessor == null)
					return;
				SourceRange lastLineRange = methodOrPropertyAccessor.BlockEnd;
				if(lastLineRange.IsEmpty) {
					SourceRange methodRange = methodOrPropertyAccessor.Range;
					resultReturnPoint = new SourcePoint(methodRange.End.Line, methodRange.Start.Offset);
				}
				else
					resultReturnPoint = lastLineRange.Start;
			}
			else
				resultReturnPoint = _LastReturn.Range.Top;
			lastReturnDoesntExist = _LastReturn == null;
			byUserReturn = ElementBuilder.BuildReturn(varName);
			resultReturnCode = GenerateCode(byUserReturn);
			// The last argument is true only when there was no last return to replace.
			ea.AddCodePreview(resultReturnPoint, resultReturnCode, lastReturnDoesntExist);
		}

		private void CreateCodePreviewWindows(PrepareContentPreviewEventArgs ea, LanguageElement scope) {
			string varName;
			CreateCodePreviewWindowForVariable(ea, scope, out varName);
			CreateCodePreviewWindowForAssignments(ea, varName);
			CreateCodePreviewWindowForLastReturn(ea, varName);
		}
		#endregion

		private void rpIntroduceResult_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
			LanguageElement scope = GetInroduceResultScope(ea.Element as Return);
			// Assumes the return list is in source order, so the last entry is taken to be the
			// last return and removed when one exists.
			_ReturnStatements = CodeRush.Refactoring.FindAllReturnStatements(scope, true);
			if(_ReturnStatements == null || _ReturnStatements.Count < 1)
				return;
			_LastReturn = GetLastReturnStatement(scope);
			if(_LastReturn != null)
				_ReturnStatements.RemoveAt(_ReturnStatements.Count - 1);
			CreateCodePreviewWindows(ea, scope);
			// Every return, the last one included, is marked with an insert symbol and struck
			// through.
			foreach(Return resultNode in _ReturnStatements) {
				ea.AddInsertSymbol(resultNode.Range.Top);
				ea.AddStrikethrough(resultNode.Range);
			}
			if(_LastReturn != null) {
				ea.AddInsertSymbol(_LastReturn.Range.Top);
				ea.AddStrikethrough(_LastReturn.Range);
			}
		}

		/// <summary>
		/// Drops the preview state so a later preview starts from a fresh scan.
		/// </summary>
		private void rpIntroduceResult_HidePreview(object sender, HideRefactoringPreviewEventArgs ea) {
			_ReturnStatements = null;
			_LastReturn = null;
		}
		#endregion
	}
}
