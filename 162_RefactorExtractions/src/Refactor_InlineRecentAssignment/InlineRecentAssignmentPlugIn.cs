/*
 * Implements an editor refactoring that replaces a local variable reference at the caret with the
 * value from its most recent earlier assignment or initializer, and deletes that assignment when
 * nothing later depends on it. The availability handler resets the shared fields, runs a long
 * ordered chain of guards and caches the chosen reference and assignment. The preview handler
 * reads that cache to draw its markers. Apply finds the assignment again, builds the text to
 * insert (parenthesized, cast or rewritten when needed), deletes the assignment if allowed,
 * replaces the reference and moves the caret. The _AssignmentPresent flag, set while finding the
 * assignment, decides whether an assignment statement's right side or a declaration's initializer
 * is used.
 */
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Refactor_InlineRecentAssignment{
	/// <summary>
	/// Plug-in that hosts one refactoring provider and one action hint, both created and wired up
	/// in InitializeComponent.
	/// </summary>
	public class InlineRecentAssignmentPlugIn : StandardPlugIn{
		#region Designer generated code //--------------------------------------------
		private DevExpress.CodeRush.PlugInCore.ActionHint actInlineAssignment;
		private DevExpress.Refactor.Core.RefactoringProvider rpInlineAssignment;
		private IContainer components = null;
		/// <summary>
		/// Creates the action hint and the refactoring provider and sets their placeholder texts,
		/// which LoadUserInterfaceText later overwrites. It hooks CheckAvailability, Apply and
		/// PreparePreview to the handlers below and OptionsChanged to the options reload. The
		/// BeginInit/EndInit pairs bracket all property setting.
		/// </summary>
		private void InitializeComponent(){
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InlineRecentAssignmentPlugIn));
			this.actInlineAssignment = new DevExpress.CodeRush.PlugInCore.ActionHint(this.components);
			this.rpInlineAssignment = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.actInlineAssignment)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rpInlineAssignment)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			//
			// actInlineAssignment
			// 
			this.actInlineAssignment.Color = Color.Red;
			this.actInlineAssignment.Feature = null;
			this.actInlineAssignment.OptionsPath = null;
			this.actInlineAssignment.ResetDisplayCountOnStartup = false;
			this.actInlineAssignment.Text = "$Inline Assignment";
			//  
			// rpInlineAssignment 
			// 
			this.rpInlineAssignment.ActionHintText = "";
			this.rpInlineAssignment.ApplicationSphere.CodeMoving = true;
			this.rpInlineAssignment.ApplicationSphere.CodeSimplification = false;
			this.rpInlineAssignment.ApplicationSphere.MemberSignature = false;
			this.rpInlineAssignment.AutoActivate = true;
			this.rpInlineAssignment.AutoUndo = true;
			this.rpInlineAssignment.CodeIssueMessage = null;
			this.rpInlineAssignment.Description = "$Replaces the identifier with its most-recent assignment (prior to the statement at the caret).";
			this.rpInlineAssignment.NeedsSelection = false;
			this.rpInlineAssignment.ParentMenu = null;
			this.rpInlineAssignment.ProviderName = "Inline Recent Assignment";
			this.rpInlineAssignment.Register = true;
			this.rpInlineAssignment.RequiresSubMenuChoice = false;
			this.rpInlineAssignment.SupportsAsyncMode = false;
			this.rpInlineAssignment.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpInlineAssignment_CheckAvailability);
			this.rpInlineAssignment.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpInlineAssignment_Apply);
			this.rpInlineAssignment.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpInlineAssignment_ShowPreview);
			// 
			// InlineRecentAssignmentPlugIn
			// 
			this.OptionsChanged += new DevExpress.CodeRush.Core.OptionsChangedEventHandler(this.InlineRecentAssignmentPlugIn_OptionsChanged);
			((System.ComponentModel.ISupportInitialize)(this.actInlineAssignment)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rpInlineAssignment)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
		#endregion
		/// <summary>
		/// InitializeComponent must run first, because LoadUserInterfaceText writes properties on
		/// the two components that it creates; the other way round those fields would still be
		/// null.
		/// </summary>
		public InlineRecentAssignmentPlugIn() : base () {InitializeComponent(); LoadUserInterfaceText();}
		/// <summary>
		/// Replaces the designer's literal description, name and hint text with the shared UI
		/// strings and sets the hint's feature text.
		/// </summary>
		public void LoadUserInterfaceText() {
			this.rpInlineAssignment.Description = DevExpress.Refactor.Core.UI.InlineRecentAssignment.Description;
			this.rpInlineAssignment.DisplayName = DevExpress.Refactor.Core.UI.InlineRecentAssignment.Name;
			this.actInlineAssignment.Feature = DevExpress.Refactor.Core.SharedText.Refactoring;
			this.actInlineAssignment.Text = DevExpress.Refactor.Core.UI.InlineRecentAssignment.ActionHintText;
		}
		public override void InitializePlugIn() {
			base.InitializePlugIn();
		}
		public override void FinalizePlugIn() {
			base.FinalizePlugIn();
		}

		#region Members
		/// <summary>
		/// Loaded lazily through the Options property and reloaded when the matching options page
		/// changes.
		/// </summary>
		InlineRecentAssignmentOptions _Options;
		/// <summary>
		/// Start of the text range being replaced. It is bound to the document during the edit so
		/// it follows shifts caused by deleting the assignment above it; ShowActionHint then moves
		/// the caret there.
		/// </summary>
		SourcePoint _ActiveStartPoint;
		/// <summary>
		/// Reference chosen by the last successful availability check; the preview handlers read
		/// it.
		/// </summary>
		LanguageElement _ActiveReference;
		/// <summary>
		/// Assignment or declaration whose value is inlined. GetAvailability, Apply and the preview
		/// set it before the deletion checks read it.
		/// </summary>
		LanguageElement _RecentAssignment;
		/// <summary>
		/// True only when GetPriorAssignment found an assignment statement rather than falling back
		/// to the declaration. While it is false, an Assignment yields no expression in
		/// GetAssignmentExpression.
		/// </summary>
		bool _AssignmentPresent;
		#endregion

		#region Methods
		/// <summary>
		/// Does a linear scan of the file's macro ranges and returns the first one whose name range
		/// contains the point. It returns null for a null file, an empty point or a file without
		/// macros.
		/// </summary>
		MacroInfo GetMacroInfo(SourceFile fileNode, SourcePoint point) {
			if (fileNode == null || point.IsEmpty) return null;
			MacroInfoCollection macroRanges = fileNode.MacroRanges;
			if (macroRanges == null || macroRanges.Count == 0) return null;
			foreach (MacroInfo macroInfo in macroRanges.Values) {
				if (macroInfo.MacroNameRange.Contains(point)) return macroInfo;
			}
			return null;
		}
		bool InsideMacro(TextDocument document, SourcePoint caret) {
			if (document == null) return false;
			// The cast yields null for a non-source file node, which GetMacroInfo turns into a
			// null result, so the answer is false.
			SourceFile fileNode = document.FileNode as SourceFile;
			if (GetMacroInfo(fileNode, caret) != null) return true;
			return false;
		}
		/// <summary>
		/// Runs every guard in order and returns NotAvailable at the first one that fails. Cheap
		/// syntactic tests on the caret element come first, then the search for the prior
		/// assignment, then the flow and scope tests that depend on it.
		/// </summary>
		RefactoringAvailability GetAvailability(RefactoringContext context) { //------------
			if(context == null)return RefactoringAvailability.NotAvailable;
			if(InsideMacro(context.Document, context.Caret.SourcePoint))return RefactoringAvailability.NotAvailable;
			LanguageElement active = context.CodeActive;
			if(active == null)return RefactoringAvailability.NotAvailable;
			// Only a bare identifier reference can be inlined; member accesses, calls and literals
			// at the caret are rejected here.
			if(active.ElementType != LanguageElementType.ElementReferenceExpression
				&& active.ElementType != LanguageElementType.SimpleName)
				return RefactoringAvailability.NotAvailable;
			if(IsValidSelection(context, active) == false)return RefactoringAvailability.NotAvailable;
			LanguageElement parent = active.Parent;
			if(parent is AddressOfExpression) return RefactoringAvailability.NotAvailable;
			// Rejects a reference that is the operand of any unary operator other than logical
			// not, for example x in x++ or -x.
			if(parent is UnaryOperatorExpression && !(parent is LogicalInversion)) return RefactoringAvailability.NotAvailable;
			if(IsValidReferenceLocation(active as Expression) == false)return RefactoringAvailability.NotAvailable;
			LanguageElement priorAssignment = GetPriorAssignment(active);
			if(priorAssignment == null)return RefactoringAvailability.NotAvailable;
			LanguageElement variable = GetInitializedVariable(active);
			// A variable declared in the header of a fixed statement is rejected.
			if (variable != null) {
				LanguageElement varScope = variable.Parent;
				if(varScope is DevExpress.CodeRush.StructuralParser.Fixed && varScope.HasInDetails(variable)) return RefactoringAvailability.NotAvailable;
			}
			// Compound assignments such as x += 1 are rejected; only a plain = assignment gives
			// the whole value to inline.
			if (priorAssignment is Assignment && ((Assignment)priorAssignment).AssignmentOperator != AssignmentOperatorType.Assign) return RefactoringAvailability.NotAvailable;
			if(AreValidParentsAndLoops(active, priorAssignment) == false)return RefactoringAvailability.NotAvailable;
			if(CheckForReferencesBetweenAssignment(active, priorAssignment) == false)return RefactoringAvailability.NotAvailable;
			if(AreValidReferencesParents(active, priorAssignment) == false)return RefactoringAvailability.NotAvailable;
			if(AreAssignmentsInsideLoopWithReference(active, priorAssignment) == true)return RefactoringAvailability.NotAvailable;
			// Stored here, before the following checks, because IsAssignmentCanBeDeleted and
			// IsDeclarationCanBeDeleted read _RecentAssignment.
			_ActiveReference = active;
			_RecentAssignment = priorAssignment;
			// If the assignment must stay and its right side mentions the same name, as in x = x +
			// 1, the refactoring is rejected.
			if( !IsAssignmentCanBeDeleted(active) && ReferenceInExpression(priorAssignment, active.Name) ) return RefactoringAvailability.NotAvailable;
			// With declaration removal enabled, a declaration without an initializer that could be
			// deleted is rejected when the declaration and the reference share the same enclosing
			// loop.
			if(Options.RemoveDeclaration && variable != null && ! ( variable is InitializedVariable) && IsDeclarationCanBeDeleted(active)
				&& variable.ParentLoop != null && active.ParentLoop != null && variable.ParentLoop == active.ParentLoop) return RefactoringAvailability.NotAvailable;
			if(IsValidExpression(active, priorAssignment) == false)return RefactoringAvailability.NotAvailable;
			if(InlineHelper.CheckUseUnassignedVariables(active)) return RefactoringAvailability.NotAvailable;
			return RefactoringAvailability.Available;
		}
		/// <summary>
		/// Turns a bare initializer such as { 1, 2 } into an array creation expression so it can
		/// stand on its own at the reference. The type comes from the declared type of an
		/// initialized variable, or from resolving the left side of an assignment. The result is
		/// null when no type can be found or the parent is neither kind. It works on clones rather
		/// than on the nodes in the parsed tree.
		/// </summary>
		LanguageElement GetArrayCreateExpression(ArrayInitializerExpression arrayInitializer) {
			if (arrayInitializer == null) return null;
			TypeReferenceExpression reference = null;
			LanguageElement parent = arrayInitializer.Parent;
			if (parent is InitializedVariable) {
				TypeReferenceExpression typeReference = ((InitializedVariable)parent).MemberTypeReference;
				if (typeReference != null) reference = typeReference.Clone() as TypeReferenceExpression;
			}
			else if (parent is Assignment) {
				Expression leftSide = ((Assignment)parent).LeftSide;
				if (leftSide == null) return null;
				IElement element = leftSide.Resolve(DevExpress.CodeRush.StructuralParser.ParserServices.SourceTreeResolver);
				if(element != null) reference = SourceModelUtils.CreateTypeReferenceExpression(element);
			}
			if( reference == null) return null;
			ArrayCreateExpression arrayCreateExpression=new ArrayCreateExpression(reference);
			arrayCreateExpression.Initializer = arrayInitializer.Clone() as ArrayInitializerExpression;	
			return arrayCreateExpression;
		}
		/// <summary>
		/// Returns the right side of an assignment statement only when _AssignmentPresent is set,
		/// or the initializer of an initialized variable. In every other case it returns null, for
		/// example a declaration with no initializer.
		/// </summary>
		Expression GetAssignmentExpression(LanguageElement assignment) {
			if (assignment == null) return null;
			if (assignment is DevExpress.CodeRush.StructuralParser.Assignment && _AssignmentPresent) return ((DevExpress.CodeRush.StructuralParser.Assignment)assignment).Expression;
			if (assignment is DevExpress.CodeRush.StructuralParser.InitializedVariable) return ((DevExpress.CodeRush.StructuralParser.InitializedVariable)assignment).Expression;
			return null;
		}
		/// <summary>
		/// Despite the name, this returns whatever local declaration the refactoring service finds
		/// for the reference, initialized or not.
		/// </summary>
		LanguageElement GetInitializedVariable(LanguageElement active) {
			if (active == null) return null;
			return CodeRush.Refactoring.FindLocalDeclaration(active);
		}
		/// <summary>
		/// Normally copies the expression's source text verbatim. Outside Basic, a bare array
		/// initializer is regenerated as a full array creation, because the brace form alone does
		/// not stand as an expression.
		/// </summary>
		string GetInLineExpressionText(Expression expression, TextDocument document) {
			if (expression == null) return string.Empty;
			if (expression is ArrayInitializerExpression && ! CodeRush.Language.IsBasic) {
				LanguageElement createArrayElement = GetArrayCreateExpression(expression as ArrayInitializerExpression);
				return CodeRush.Language.GenerateElement(createArrayElement);
			}
			return document.GetText(expression.Range);
		}
		/// <summary>
		/// Scans the collected assignments from the end of the list and takes the first one that
		/// ends before the reference starts. For x = 1; x = 2; Foo(x); with the caret on the last
		/// x, this returns x = 2 and sets _AssignmentPresent. With no such assignment it falls back
		/// to the declaration.
		/// </summary>
		LanguageElement GetPriorAssignment(LanguageElement active) {
			if (active == null) return null;
			ArrayList assignments = CodeRush.Refactoring.CollectAssignments(active);
			if (assignments == null || assignments.Count == 0) return GetInitializedVariable(active);	// Check for an Initialization.
			SourcePoint activeStart = active.Range.Start;
			for (int i = assignments.Count - 1; i >= 0; i--) {
				DevExpress.CodeRush.StructuralParser.Assignment assignment = assignments[i] as DevExpress.CodeRush.StructuralParser.Assignment;
				if (assignment != null && assignment.Range.End < activeStart) {
					_AssignmentPresent = true;
					return assignment;
				}
			}
			return GetInitializedVariable(active);	// Check for an Initialization.
		}
		/// <summary>
		/// Keeps only the references that start after the assignment ends and end no later than the
		/// active reference. That is the stretch between them, with the active reference itself
		/// included.
		/// </summary>
		ArrayList GetFilteredReferences(ArrayList references, LanguageElement active, LanguageElement assignment) {
			ArrayList filteredCollection = new ArrayList();
			if(references == null || active == null || assignment == null) return filteredCollection;
			SourceRange assignmentRange = assignment.Range;
			SourceRange activeRange = active.Range;
			for (int i = 0; i < references.Count; i++) {
				LanguageElement element = references[i] as LanguageElement;
				if (element != null) {
					SourceRange elementRange = element.Range;
					if (elementRange.Start > assignmentRange.End && elementRange.End <= activeRange.End) {
						filteredCollection.Add(element);
					}
				}
			}
			return filteredCollection;
		}
		/// <summary>
		/// Gathers the names read by the assigned expression and adds the assignment's target when
		/// it is a plain reference, then the active reference. A change to any of these between the
		/// assignment and the use would change the inlined value.
		/// </summary>
		ArrayList GetReferencesWithAssignment(LanguageElement active, LanguageElement assignment) {
			ArrayList references = new ArrayList();
			if(active == null || assignment == null) return references;
			Expression expression = GetAssignmentExpression(assignment);
			if (expression == null) return references;
			references = NearestElementDetection.GetExpressionReferences(expression);
			if(references == null) return new ArrayList();
			if (assignment is DevExpress.CodeRush.StructuralParser.Assignment && _AssignmentPresent) {
				Expression leftSide = ((DevExpress.CodeRush.StructuralParser.Assignment)assignment).LeftSide;
				if (leftSide != null && leftSide.ElementType == LanguageElementType.ElementReferenceExpression) references.Add(leftSide);
			}
			references.Add(active);
			return references;
		}
		string ModifyExpressionText(string text) {
			if (text == null) return string.Empty;
			return "(" + text + ")";
		}
		/// <summary>
		/// Works out which operand is the inlined variable by comparing names, puts the
		/// parenthesized value there and lets Simplify decide which parentheses stay. Only that
		/// operand is generated. It changes parentBinaryExp, so the caller passes a clone. For y =
		/// a + b; z = y * 2, the left side of y * 2 becomes (a + b).
		/// </summary>
		static string GetModifiedExpressionTextForBinaryOp(LanguageElement active, DevExpress.CodeRush.StructuralParser.BinaryOperatorExpression parentBinaryExp, Expression exprToInline) {
			bool leftSideModified = (parentBinaryExp.LeftSide.Name == active.Name);
			ParenthesizedExpression parensExpr = new ParenthesizedExpression(exprToInline);
			Expression newExpression = null;
			if (leftSideModified) {
				parentBinaryExp.LeftSide = parensExpr;
				newExpression = (((Expression)parentBinaryExp).Simplify() as DevExpress.CodeRush.StructuralParser.BinaryOperatorExpression).LeftSide;
			}
			else {
				parentBinaryExp.RightSide = parensExpr;
				newExpression = (((Expression)parentBinaryExp).Simplify() as DevExpress.CodeRush.StructuralParser.BinaryOperatorExpression).RightSide;
			}
			return CodeRush.Language.GenerateElement(newExpression);
		}
		/// <summary>
		/// Uses the declaration's initializer, or the assignment's right side but only when it is
		/// the same node as expression. It reports true when that value resolves to a generic
		/// delegate, and the caller then wraps the inlined text in parentheses.
		/// </summary>
		bool VariableValueIsGenericDelegateReference(LanguageElement assignment, Expression expression) {
			InitializedVariable varAssignment = assignment as InitializedVariable;
			Expression expr = varAssignment == null ? null : varAssignment.Expression;
			if (expr == null) {
				Assignment assignExpr = assignment as Assignment;
				if (assignExpr == null || assignExpr.Expression != expression) return false;
				expr = assignExpr.Expression;
			}
			var resolvedElement = expr.Resolve(DevExpress.CodeRush.StructuralParser.ParserServices.SourceTreeResolver) as DevExpress.CodeRush.StructuralParser.IDelegateElement;
			return resolvedElement != null && resolvedElement.IsGeneric;
		}
		/// <summary>
		/// Matches one narrow pattern: a lambda or anonymous method being inlined as the right
		/// operand of an is test that is an argument, directly after an == argument, as in F(p ==
		/// q, r is x). Every other shape returns false.
		/// </summary>
		bool ItIsPossibleToIntroduceCompilationError(LanguageElement active, Expression expression) {
			if (expression.ElementType != LanguageElementType.AnonymousMethodExpression && expression.ElementType != LanguageElementType.LambdaExpression) return false;
			DevExpress.CodeRush.StructuralParser.RelationalOperation parentRelOpExp = active.Parent as DevExpress.CodeRush.StructuralParser.RelationalOperation;
			if (parentRelOpExp == null || parentRelOpExp.RelationalOperator != RelationalOperator.Is || parentRelOpExp.RightSide != active) return false;
			DevExpress.CodeRush.StructuralParser.IHasArguments grandParentExp = parentRelOpExp.Parent as DevExpress.CodeRush.StructuralParser.IHasArguments;
			if (grandParentExp == null || grandParentExp.Arguments == null || grandParentExp.Arguments.Count == 0) return false;
			int indexOfOuterRelOp = grandParentExp.Arguments.IndexOf(parentRelOpExp);
			if (indexOfOuterRelOp < 1) return false;
			DevExpress.CodeRush.StructuralParser.RelationalOperation prevRelOpExp = grandParentExp.Arguments[indexOfOuterRelOp - 1] as DevExpress.CodeRush.StructuralParser.RelationalOperation;
			if (prevRelOpExp == null || prevRelOpExp.RelationalOperator != RelationalOperator.ValueEquality) return false;
			return true;
		}
		/// <summary>
		/// Replaces the reference inside the parent node itself, not a copy, then generates the
		/// whole parent and wraps it in parentheses.
		/// </summary>
		string ModifyParentExpressionAndWrapToParens(LanguageElement parentExpression, LanguageElement active, Expression expression) {
			parentExpression.ReplaceDetailNode(active, expression);
			string modifiedText = CodeRush.Language.GenerateElement(parentExpression);
			return ModifyExpressionText(modifiedText);
		}
		/// <summary>
		/// Applies its rewrite rules in order and the first one that matches wins; otherwise the
		/// text is returned unchanged. Only the compile-error rule widens activeRange, to the
		/// parent is expression, so the caller replaces that whole expression. Preview skips that
		/// rule, which alters the parent node in the tree.
		/// </summary>
		string ModifyExpressionTextIfNeeded(LanguageElement active, LanguageElement assignment, string text, bool isPreview, ref SourceRange activeRange){
			if (active == null || assignment == null || text == string.Empty) return text;
			Expression expression = GetAssignmentExpression(assignment);
			if (expression == null) return text;
			// For a declaration, an explicit cast is added when the helper reports that the
			// declared type and the initializer's type would otherwise differ at the reference.
			if (assignment is InitializedVariable && active is Expression) {
				TypeReferenceExpression variableTypeRef;
				Expression variableExpr = GetVariableExpression(assignment, out variableTypeRef);
				Expression typeCastExpr = GetVariableTypeCastExpression(variableTypeRef, variableExpr, active as Expression);
				if(typeCastExpr != null) return CodeRush.Language.GenerateElement(typeCastExpr);
			}
			if (VariableValueIsGenericDelegateReference(assignment, expression)) return ModifyExpressionText(text);
			if(!isPreview && ItIsPossibleToIntroduceCompilationError(active, expression)) {
				LanguageElement parentExpression = active.Parent;
				activeRange = parentExpression.Range;
				text = ModifyParentExpressionAndWrapToParens(parentExpression, active, expression);
				return text;
			}
			// A cast, object creation or query followed by member access is parenthesized, so
			// ((T)o).M() keeps the access on the whole value.
			if(active.Parent is DevExpress.CodeRush.StructuralParser.MethodReferenceExpression) {
				if (expression is TypeCastExpression || expression is ObjectCreationExpression || expression is DevExpress.CodeRush.StructuralParser.QueryExpression){
					return ModifyExpressionText(text);
				}
			}
			// A binary value under a unary operator is parenthesized, so -y with y = a + b becomes
			// -(a + b).
			if (expression is DevExpress.CodeRush.StructuralParser.BinaryOperatorExpression && active.Parent is DevExpress.CodeRush.StructuralParser.UnaryOperatorExpression)
				return ModifyExpressionText(text);
			
			if ( expression is DevExpress.CodeRush.StructuralParser.BinaryOperatorExpression && active.Parent is DevExpress.CodeRush.StructuralParser.BinaryOperatorExpression) {
				DevExpress.CodeRush.StructuralParser.BinaryOperatorExpression parentExpr = (DevExpress.CodeRush.StructuralParser.BinaryOperatorExpression)((DevExpress.CodeRush.StructuralParser.BinaryOperatorExpression)active.Parent).Clone();
				// If the text does not parse as an expression, this rule is skipped and the plain
				// text is used.
				Expression exprToInline = CodeRush.Language.ParseExpression(text);
				if(exprToInline != null) return GetModifiedExpressionTextForBinaryOp(active, parentExpr, exprToInline);
			} 
			return text;
		}
		/// <summary>
		/// Returns null when the helper says no cast is needed. An anonymous method is wrapped in
		/// parentheses before it is put inside the cast.
		/// </summary>
		TypeCastExpression GetVariableTypeCastExpression(TypeReferenceExpression declarationTypeReference, Expression declarationExpression, Expression reference){
			TypeReferenceExpression newTypeReference = SourceModelUtils.GetTypeCastTypeReferenceExpressionIfNeeded(declarationTypeReference, declarationExpression, reference);
			if (newTypeReference == null) return null;
			declarationExpression = declarationExpression.Clone() as Expression;
			if(declarationExpression is AnonymousMethodExpression) declarationExpression = new ParenthesizedExpression(declarationExpression);
			return new TypeCastExpression(newTypeReference, declarationExpression);
		}
		/// <summary>
		/// Returns the initializer and the declared type of an initialized variable. For anything
		/// else both results are null.
		/// </summary>
		Expression GetVariableExpression(LanguageElement declaration, out TypeReferenceExpression declarationTypeReference){
			declarationTypeReference = null;
			if (declaration == null) return null;
			if (declaration is InitializedVariable) {
				InitializedVariable variableDeclaration = (InitializedVariable)declaration;
				declarationTypeReference = variableDeclaration.MemberTypeReference;
				return variableDeclaration.Expression;
			}
			return null;
		}
		/// <summary>
		/// Returns the first reference to the declaration, in the order the refactoring service
		/// lists them, that starts after the active reference ends. It returns null if there is
		/// none.
		/// </summary>
		private LanguageElement GetReferenceAfterActive(LanguageElement active, LanguageElement declaration) {
			if (active == null || declaration == null) return null;
			LanguageElement scope = GetScope(declaration);
			ArrayList locals = DevExpress.CodeRush.Core.CodeRush.Refactoring.FindAllLocalReferences(scope, declaration);
			if (locals == null || locals.Count == 0) return null;
			for (int i = 0; i < locals.Count; i++) {
				LanguageElement element = locals[i] as LanguageElement;
				if (element != null && element.Range.Start > active.Range.End) return element;
			}
			return null;
		}
		/// <summary>
		/// Climbs from the element's parent, never the element itself, to the nearest member or
		/// anonymous method. It returns null if it reaches the root without finding one.
		/// </summary>
		private LanguageElement GetScope(LanguageElement active) {
			if (active == null) return null;
			LanguageElement scope = active;
			do {
				scope = scope.Parent;
			} while (!(scope is DevExpress.CodeRush.StructuralParser.IMemberElement) &&
				!(scope is DevExpress.CodeRush.StructuralParser.IAnonymousMethodExpression) && scope != null);
			return scope;
		}
		/// <summary>
		/// True when the reference is the right side of an assignment, as x in y = x.
		/// </summary>
		private bool ReferenceIsAssigned(LanguageElement active) {
			if (active == null) return false;
			DevExpress.CodeRush.StructuralParser.Assignment assignment = active.Parent as DevExpress.CodeRush.StructuralParser.Assignment;
			if (assignment == null) return false;
			return assignment.Expression == active;
		}
		/// <summary>
		/// The assignment cannot be deleted if another reference lies strictly between it and the
		/// active one, because that reference also reads the value. Otherwise it looks at the next
		/// reference after the active one. Deletion is allowed when there is none, when that
		/// reference is overwritten by an assignment to the same text, or when it is a return of an
		/// initialized variable and the active reference is not an assignment's right side. For x =
		/// 5; Foo(x); x = 6; deletion is allowed.
		/// </summary>
		private bool IsAssignmentCanBeDeleted(LanguageElement active){
			if (active == null) return false;
			LanguageElement initVarDeclaration = DevExpress.CodeRush.Core.CodeRush.Refactoring.FindLocalDeclaration(active); 
			// For script-style code with no local declaration, the declaration comes from the
			// script scope model.
			if(initVarDeclaration == null && ScriptScopeModel.IsSuitableUsage(active))
				initVarDeclaration = ScriptScopeModel.GetValuableElement(active) as LanguageElement;
			if (initVarDeclaration == null) return false;
			LanguageElement scope = GetScope(active);
			ArrayList locals = DevExpress.CodeRush.Core.CodeRush.Refactoring.FindAllLocalReferences(scope, GetInitializedVariable(active));
			if (locals == null) return false;
			if(_RecentAssignment != null) {
				foreach (LanguageElement local in locals) {
					SourceRange localRange = local.Range;
					if (_RecentAssignment.Range.End < localRange.Start && localRange.End < active.Range.Start) return false;
				}
			}
			LanguageElement referenceAfterActive = GetReferenceAfterActive(active, initVarDeclaration);
			if (referenceAfterActive == null) return true;
			LanguageElement parentOfReference = referenceAfterActive.Parent;
			if (parentOfReference is DevExpress.CodeRush.StructuralParser.Assignment) {
				if (((DevExpress.CodeRush.StructuralParser.Assignment)parentOfReference).LeftSide.ToString() == active.ToString()) return true;
			}
			else if (parentOfReference is DevExpress.CodeRush.StructuralParser.Return && initVarDeclaration is InitializedVariable && !ReferenceIsAssigned(active)) return true;
			return false;
		}
		/// <summary>
		/// Requires the removal option. Every reference in the enclosing method or accessor must
		/// sit inside the recent assignment or be the active reference itself. With no references
		/// found, the declaration counts as removable.
		/// </summary>
		private bool IsDeclarationCanBeDeleted(LanguageElement active){
			if (active == null || _RecentAssignment == null) return false;
			if (!Options.RemoveDeclaration) return false;
			LanguageElement scope = active.GetParentMethodOrAccessor();
			ArrayList locals = DevExpress.CodeRush.Core.CodeRush.Refactoring.FindAllLocalReferences(scope, GetInitializedVariable(active));
			if (locals == null || locals.Count < 1) return true;
			for (int index = 0; index < locals.Count; index++){
				LanguageElement local = locals[index] as LanguageElement;
				if (locals != null && !_RecentAssignment.Parents(local) && local.Range != active.Range) return false;
			}
			return true;
		}
		/// <summary>
		/// Picks the assignment rule or the declaration rule by what GetPriorAssignment found.
		/// </summary>
		bool AssignmentCanBeDeleted(LanguageElement active) {
			if (active == null) return false;
			if (_AssignmentPresent) return IsAssignmentCanBeDeleted(active);
			return IsDeclarationCanBeDeleted(active);
		}
		void DoInlineAssignment(LanguageElement active, LanguageElement assignment, Expression expression, TextDocument document) { 
			// Copies the text from the expression of the most-recent assignment into the identifier and deletes the assignment.
			if (active == null || assignment == null || expression == null || document == null) return;
			// All text and ranges are computed before the document is edited, so they still match
			// the parsed tree.
			string expressionText = GetInLineExpressionText(expression, document);
			SourceRange activeRange = active.NameRange;
			expressionText = ModifyExpressionTextIfNeeded(active, assignment, expressionText, false, ref activeRange);
			SourceRange assignmentRange = GetAssignmentDeletionRange(document, assignment);
			_ActiveStartPoint = activeRange.Start;
			// Binding makes the point and range follow the code when the deletion above shifts
			// lines; without it the replacement would land at stale offsets.
			_ActiveStartPoint.BindToCode(document);
			activeRange.BindToCode(document);
			if(AssignmentCanBeDeleted(active)) {
				// A variable in a multi-variable declaration such as int a = 1, b = 2; is removed
				// from the list rather than by deleting its range.
				if (assignment is Variable && ((Variable)assignment).IsInDeclarationList) {
					DevExpress.Refactor.Core.ElementDeletion.RemoveVariableFromMultipleDeclaration(assignment);
				}
				else document.SetText(assignmentRange, string.Empty);				
			}
			// The reference is replaced after the deletion, using its bound range, and then both
			// bindings are released.
			document.SetText(activeRange, expressionText);
			_ActiveStartPoint.RemoveBinding();
			activeRange.RemoveBinding();
		}
		/// <summary>
		/// When only whitespace separates the assignment from the next sibling, the range runs up
		/// to that sibling's start, so the trailing line break goes too. If there is other text in
		/// the gap, such as a comment, or there is no next sibling, the shared deletion helper
		/// picks the range.
		/// </summary>
		SourceRange GetAssignmentDeletionRange(TextDocument document, LanguageElement assignment) {
			SourceRange range;
			SourceRange tailRange = SourceRange.Empty;
			LanguageElement nextSibling = assignment.NextSibling;
			if (nextSibling != null) {
				range = new SourceRange(assignment.Range.Start, nextSibling.Range.Start);
				tailRange = new SourceRange(assignment.Range.End, nextSibling.Range.Start);
				if (document != null && document.GetText(tailRange).Trim() != string.Empty)
					range = DevExpress.Refactor.Core.ElementDeletion.GetDeletionRange(assignment);
			}
			else range = DevExpress.Refactor.Core.ElementDeletion.GetDeletionRange(assignment);
			return range;
		}
		/// <summary>
		/// Called at the start of every availability check so a failed check leaves no reference,
		/// assignment or flag from an earlier run.
		/// </summary>
		void InitializeFields() {
			_ActiveReference = null;
			_RecentAssignment = null;
			_AssignmentPresent = false;
			_ActiveStartPoint = SourcePoint.Empty;
		}
		/// <summary>
		/// Moves the caret to the start of the inserted text; it does nothing when no edit recorded
		/// a point.
		/// </summary>
		void ShowActionHint() {
			if (_ActiveStartPoint == SourcePoint.Empty) return;
			int line = _ActiveStartPoint.Line;
			int offset = _ActiveStartPoint.Offset;
			CodeRush.Caret.MoveTo(line, offset);
		}
		void LoadOptions() {_Options = OptInlineRecentAssignment.LoadOptions();}
		/// <summary>
		/// Loads the options on first access.
		/// </summary>
		InlineRecentAssignmentOptions Options {get{if(_Options == null)LoadOptions(); return _Options;}}
		#endregion
		#region Event Handlers
		/// <summary>
		/// Builds a fresh context from the event arguments and stores the computed availability on
		/// them.
		/// </summary>
		void rpInlineAssignment_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
			InitializeFields();
			RefactoringContext context = new RefactoringContext(ea);
			ea.Availability = GetAvailability(context);
		}
		void rpInlineAssignment_Apply(object sender, ApplyRefactoringEventArgs ea) {
			// Apply finds the assignment again from the element at the caret instead of reusing
			// the cached reference, and it requires that element to be an expression.
			LanguageElement active = ea.CodeActive;
			if (active == null || !(active is Expression)) return; 
			LanguageElement assignment = GetPriorAssignment(active);
			if (assignment == null) return;
			// Stored because AssignmentCanBeDeleted, called during the edit, reads
			// _RecentAssignment.
			_RecentAssignment = assignment;
			Expression expression = GetAssignmentExpression(assignment);// Expression collected
			if (expression == null) return;
			DoInlineAssignment(active, assignment, expression, ea.TextDocument);
			ShowActionHint();
		}
		private void InlineRecentAssignmentPlugIn_OptionsChanged(DevExpress.CodeRush.Core.OptionsChangedEventArgs ea) {
			// Reloads only when the changed pages include this refactoring's options page.
			if (ea.OptionsPages.Contains(typeof(OptInlineRecentAssignment))) LoadOptions();
		}
		#endregion Event Handlers
		#region Preview
		/// <summary>
		/// Runs the same text pipeline as Apply but in preview mode; the range argument is
		/// discarded. The resulting text is shown at the top of the reference.
		/// </summary>
		void CreateCodePreviewWindow(PrepareContentPreviewEventArgs ea){
			Expression expression = GetAssignmentExpression(_RecentAssignment);
			if (expression == null) return;
			SourceRange activeRange = SourceRange.Empty;
			string expressionText = GetInLineExpressionText(expression, ea.TextDocument);
			string modifiedExpressionText = ModifyExpressionTextIfNeeded(_ActiveReference, _RecentAssignment, expressionText, true, ref activeRange);
			ea.AddCodePreview(_ActiveReference.Range.Top, modifiedExpressionText);
		}
		void rpInlineAssignment_ShowPreview(object sender, PrepareContentPreviewEventArgs ea) { 
			// If no availability check filled the cache, the reference and assignment are worked
			// out again from the preview element, and nothing is drawn if either is missing.
			if (_ActiveReference == null || _RecentAssignment == null) {
				_ActiveReference = ea.Element;
				if (_ActiveReference == null) return;
				_RecentAssignment = GetPriorAssignment(_ActiveReference);
				if (_RecentAssignment == null) return;
			}
			ea.AddArrow90(_RecentAssignment.Range.End);
			CreateCodePreviewWindow(ea);
			DrawPreview(ea);
		}
		/// <summary>
		/// Strikes through the reference and marks where the text goes. When the assignment can be
		/// deleted, it strikes only the part before the value, for example x = in x = a + b. It
		/// highlights the value itself.
		/// </summary>
		void DrawPreview(PrepareContentPreviewEventArgs ea){
			if (_ActiveReference == null || _RecentAssignment == null) return;
			LanguageElement active = _ActiveReference;
			ea.AddInsertSymbol(active.Range.Top);
			ea.AddStrikethrough(active.Range);
			SourceRange assignmentRange = _RecentAssignment.Range;
			LanguageElement expression = GetAssignmentExpression(_RecentAssignment);
			if (expression != null) {
				assignmentRange.End = expression.Range.Start;
				if (AssignmentCanBeDeleted(_ActiveReference)) ea.AddStrikethrough(assignmentRange);
				ea.AddBrushStrokeHighlighter(expression.Range);
			}
		}
		#endregion Preview
		#region Expression validation
		/// <summary>
		/// Rejects values that cannot be moved as they are: nested assignments, object creations,
		/// address-of, anonymous methods used in a method reference, DateTime.Now, array
		/// initializers in C++ or JavaScript, and stackalloc arrays.
		/// </summary>
		bool IsValidExpression(LanguageElement activeReference, LanguageElement assignment) { //----------------
			if (activeReference == null || assignment == null) return false;
			Expression expression = GetAssignmentExpression(assignment);
			if (expression == null) return false;
			if (expression is DevExpress.CodeRush.StructuralParser.AssignmentExpression) return false;
			if (expression is DevExpress.CodeRush.StructuralParser.ObjectCreationExpression) return false;
			if (expression is DevExpress.CodeRush.StructuralParser.AddressOfExpression) return false;
			if (expression is DevExpress.CodeRush.StructuralParser.AnonymousMethodExpression) {
				if (activeReference is DevExpress.CodeRush.StructuralParser.MethodReferenceExpression) return false;
				if (activeReference.Parent is DevExpress.CodeRush.StructuralParser.MethodReferenceExpression) return false;
			}
			if (expression is DevExpress.CodeRush.StructuralParser.IWithSource) {
				IExpression source = ((DevExpress.CodeRush.StructuralParser.IWithSource)expression).Source;
				// When the source is itself a method reference, its own source is used, so the
				// name test looks one level further out.
				if (source is DevExpress.CodeRush.StructuralParser.IMethodReferenceExpression) source = ((DevExpress.CodeRush.StructuralParser.IWithSource)source).Source;
				if (source != null) {
					bool ignoreCase = !CodeRush.Language.IsCaseSensitive;
					// Names are compared ignoring case only in languages that are not
					// case-sensitive.
					if (String.Compare(expression.Name, "Now", ignoreCase) == 0
						&& String.Compare(source.Name, "DateTime", ignoreCase) == 0) return false;
				}
			}
			if (CodeRush.Language.IsCPlusPlus || CodeRush.Language.IsJavaScript) {
				if (expression is DevExpress.CodeRush.StructuralParser.ArrayInitializerExpression) return false;
			}
			if (expression is DevExpress.CodeRush.StructuralParser.ArrayCreateExpression) {
				if (((DevExpress.CodeRush.StructuralParser.ArrayCreateExpression)expression).IsStackAlloc) return false;
			}
			return true;
		}
		bool ReferenceInExpression(LanguageElement assignment, string referenceName) {
			// Could be an modifier-assignment like +=
			if (assignment == null || referenceName == null) return false;
			if (!(assignment is DevExpress.CodeRush.StructuralParser.Assignment)) return false;
			Expression expression = ((DevExpress.CodeRush.StructuralParser.Assignment)assignment).Expression;
			if (expression == null) return false;
			ArrayList references = NearestElementDetection.GetExpressionReferences(expression);
			if (references == null || references.Count < 1) return false;
			// Matching is by name only, so any reference in the value with the same name counts.
			for (int i = 0; i < references.Count; i++) if (((LanguageElement)references[i]).Name == referenceName) return true;
			return false;
		}
		bool IsValidReferenceLocation(Expression active) {
			if (active == null) return false;
			// Element references whose Level is neither 1 nor 2 are rejected unless they are
			// marked as multiplication operators.
			if (active.Level != 1 && active.Level != 2 && active is ElementReferenceExpression && !((ElementReferenceExpression)active).IsMulOperator) return false;
			if (active.Parent is DevExpress.CodeRush.StructuralParser.Assignment) {
				DevExpress.CodeRush.StructuralParser.Assignment assignment = active.Parent as DevExpress.CodeRush.StructuralParser.Assignment;
				// A reference directly under an assignment must lie within its right side; the
				// target in x = 3 is rejected.
				if (assignment != null && assignment.Expression != null && !assignment.Expression.Contains(active.Range)) return false;
			}
			return true;
		}
		/// <summary>
		/// Binary, primitive and unary values are refused where an intermediate reference is the
		/// source of a method reference, as checked in AreValidReferencesParents.
		/// </summary>
		bool IsValidMethodExpressionReference(Expression expression) {
			if (expression == null) return false;
			if (expression is DevExpress.CodeRush.StructuralParser.BinaryOperatorExpression || 
				expression is DevExpress.CodeRush.StructuralParser.PrimitiveExpression || 
				expression is DevExpress.CodeRush.StructuralParser.UnaryOperatorExpression) return false;
			return true;
		}
		#endregion Expression validation
		#region Active and Assignment validation
		/// <summary>
		/// Accepts an empty selection or one that covers exactly the reference's logical range; any
		/// other selection disables the refactoring.
		/// </summary>
		bool IsValidSelection(RefactoringContext context, LanguageElement active) {
			if (context == null || active == null) return false;
			TextViewSelection selection = context.Selection;
			if (selection == null || selection.Text == string.Empty) return true;
			SourceRange activeRange = active.Range.LogicalRange;
			SourceRange selectionRange = selection.LogicalRange;
			if(activeRange == selectionRange) return true;
			return false;
		}
		bool AreValidParentsAndLoops(LanguageElement active, LanguageElement assignment) {
			if (active == null || assignment == null) return false;
			// References inside a lambda body are rejected.
			if (active.GetParent(LanguageElementType.LambdaBody) != null) return false;
			LanguageElement loop = active.ParentLoop;
			if (loop != null) {
				if (loop is DevExpress.CodeRush.StructuralParser.For || loop is DevExpress.CodeRush.StructuralParser.ForEach) {
					// A reference that is a detail node of a for or foreach header is rejected.
					if (active.IsDetailNode && active.Parent == loop) return false;
				}
			}
			LanguageElement activeParent = active.Parent;
			LanguageElement assignmentParent = assignment.Parent;
			if (activeParent == null || assignmentParent == null) return false;
			// The assignment's parent must contain the reference's parent, so an assignment in a
			// sibling or deeper block does not qualify.
			if (assignmentParent.Parents(activeParent)) return true;
			return false;
		}
		bool AreValidReferencesParents(LanguageElement active, LanguageElement assignment) {
			if (active == null || assignment == null) return false;
			Expression expression = GetAssignmentExpression(assignment);
			if (expression == null) return false;
			LanguageElement activeReferenceParentStatement = active.GetParentStatementOrVariable();
			// In Basic, a New value inlined into a call or member access on the reference is
			// rejected when the statement is a method call or there is none.
			if (expression is DevExpress.CodeRush.StructuralParser.ObjectCreationExpression && CodeRush.Language.IsBasic) {
				if (activeReferenceParentStatement == null || activeReferenceParentStatement is MethodCall) {
					if (active.Parent is DevExpress.CodeRush.StructuralParser.MethodReferenceExpression || active.Parent is DevExpress.CodeRush.StructuralParser.ElementReferenceExpression) return false;
				}
			}
			ArrayList references = GetReferencesWithAssignment(active, assignment);
			if (references == null || references.Count == 0) return true;
			references = GetFilteredReferences(references, active, assignment);
			if (references == null || references.Count == 0) return true;
			// Each relevant reference between the assignment and the use, including the use
			// itself, is rejected if its parent is an out or ref argument, typeof, a
			// non-logical-not unary or increment standing as a statement, an unsuitable method
			// reference, an indexer, an assignment expression or an element reference.
			for (int i = 0; i < references.Count; i++) {
				LanguageElement element = ((LanguageElement)references[i]).Parent;
				if (element != null) {
					if (element is ArgumentDirectionExpression) {
						if (((ArgumentDirectionExpression)element).Direction == ArgumentDirection.Out || ((ArgumentDirectionExpression)element).Direction == ArgumentDirection.Ref) return false;
					}
					if (element.ElementType == LanguageElementType.TypeOfExpression) return false;
					if (element is UnaryOperatorExpression || element is DevExpress.CodeRush.StructuralParser.UnaryIncrement || element is DevExpress.CodeRush.StructuralParser.UnaryDecrement) {
						if (!(element is LogicalInversion)) {
							LanguageElement elementParent = element.Parent;
							if (elementParent == null || elementParent is Statement && !(elementParent is DevExpress.CodeRush.StructuralParser.Assignment)) return false;
						}
					}
					if (element is DevExpress.CodeRush.StructuralParser.MethodReferenceExpression && !IsValidMethodExpressionReference(expression)) return false;
					if (element is DevExpress.CodeRush.StructuralParser.IndexerExpression) return false;
					if (element.ElementType == LanguageElementType.AssignmentExpression) return false;
					if (element is ElementReferenceExpression) return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Returns true when inlining must be refused. That happens when the assignment and the
		/// reference share the loop and the reference is not in a return. It also happens when the
		/// assignment is outside the loop and the loop analysis reports that the reference is
		/// assigned within it.
		/// </summary>
		bool AreAssignmentsInsideLoopWithReference(LanguageElement active, LanguageElement assignment) {
			if (active == null || assignment == null) return false;
			LanguageElement loop = active.ParentLoop;
			if (loop == null) return false;
			bool assignmentIsInLoop = loop.Parents(assignment);
			if (assignmentIsInLoop && ! (active.Parent is Return) && loop.Parents(active)) return true;
			if (assignmentIsInLoop) return false;
			ArrayList assignments = new ArrayList();
			ArrayList locals = new ArrayList();
			assignments.Add(loop);
			locals.Add(active);
			if (NearestElementDetection.AnalyzeElementReferencesAssign(assignments, locals)) return true;
			return false;
		}
		/// <summary>
		/// Returns false when the analysis of the nodes between the assignment and the reference
		/// finds that they use or assign any of the collected references. With nothing collected or
		/// no nodes in between, it returns true.
		/// </summary>
		bool CheckForReferencesBetweenAssignment(LanguageElement active, LanguageElement assignment) {
			if (active == null || assignment == null) return false;
			ArrayList references = GetReferencesWithAssignment(active, assignment);
			if (references == null || references.Count == 0) return true;
			ArrayList nodes = NearestElementDetection.GetNodesBetweenTarget(active.GetParentCodeBlock(), assignment, active);
			if (nodes == null || nodes.Count == 0) return true;
			if(NearestElementDetection.AnalyzeElementReferencesUse(nodes, references)) return false;  
			if(NearestElementDetection.AnalyzeElementReferencesAssign(nodes, references)) return false;
			return true;
		}
		#endregion Active and Assignment validation
	}
}
