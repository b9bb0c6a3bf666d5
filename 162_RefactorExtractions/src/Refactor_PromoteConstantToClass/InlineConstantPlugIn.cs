/*
 * Replaces a reference to a constant with the constant's initializer expression and deletes the
 * declaration once nothing else refers to it. The constructor configures a refactoring provider
 * whose three events drive the work. CheckAvailability offers the action only when the caret or
 * selection is on a reference whose declaration is const. PreparePreview shows the inserted value
 * and strikes out what will go. Apply gets the expression text, then decides removal and finds the
 * declaration before any text is changed, and only then edits the document.
 */
using System;
using System.ComponentModel;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.Refactor.Core;
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_PromoteConstantToClass {
	public class InlineConstantPlugIn : StandardPlugIn {
		/// <summary>
		/// Created in InitializeComponent and added to the components container; it stays null
		/// until then.
		/// </summary>
		private DevExpress.Refactor.Core.RefactoringProvider rpInlineConstant;
		private System.ComponentModel.IContainer components;

		#region Hare-Krishna
		// ZenmeRix-generated code...
		#region InitializePlugIn
		public override void InitializePlugIn() {
			base.InitializePlugIn();
		}
		#endregion
		#region FinalizePlugIn
		public override void FinalizePlugIn() {
			base.FinalizePlugIn();
		}
		#endregion

		public void LoadUserInterfaceText() {
			rpInlineConstant.DisplayName = UI.InlineConstant.Name;
			rpInlineConstant.Description = UI.InlineConstant.Description;
			rpInlineConstant.ActionHintText = UI.InlineConstant.Name;
		}
		/// <summary>
		/// InitializeComponent must run first because LoadUserInterfaceText writes to
		/// rpInlineConstant. The UI strings then replace the designer's placeholder text.
		/// </summary>
		public InlineConstantPlugIn() {
			InitializeComponent();
			LoadUserInterfaceText();
		}
		#endregion
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources =
				new System.ComponentModel.ComponentResourceManager(
					typeof(InlineConstantPlugIn));
			//
			// rpInlineConstant
			//
			this.rpInlineConstant = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpInlineConstant)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.rpInlineConstant.ActionHintText = "$Inline Constant";
			this.rpInlineConstant.ApplicationSphere.CodeMoving = true;
			this.rpInlineConstant.ApplicationSphere.CodeSimplification = false;
			this.rpInlineConstant.ApplicationSphere.MemberSignature = false;
			this.rpInlineConstant.AutoActivate = true;
			this.rpInlineConstant.AutoUndo = true;
			this.rpInlineConstant.CodeIssueMessage = null;
			this.rpInlineConstant.Description = "$Replaces constant reference to the constant value. Removes  private constant de" +
				"claration if there are no more references.";
			this.rpInlineConstant.NeedsSelection = false;
			this.rpInlineConstant.ParentMenu = null;
			this.rpInlineConstant.ProviderName = "Inline Constant";
			this.rpInlineConstant.Register = true;
			this.rpInlineConstant.RequiresSubMenuChoice = false;
			this.rpInlineConstant.SupportsAsyncMode = false;
			this.rpInlineConstant.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpInlineConstant_CheckAvailability);
			this.rpInlineConstant.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpInlineConstant_Apply);
			this.rpInlineConstant.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpInlineConstant_PreparePreview);
			((System.ComponentModel.ISupportInitialize)(this.rpInlineConstant)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		#region Refactoring Methods
		/// <summary>
		/// With an active selection, the selection must cover exactly the reference; otherwise the
		/// caret only has to lie inside the reference range. A null selection makes the action
		/// unavailable.
		/// </summary>
		private bool IsValidSelection(TextViewSelection selection, SourceRange referenceRange, SourcePoint caret) {
			if(selection == null)
				return false;
			if(selection.Exists)
				return selection.LogicalRange == referenceRange;
			else
				return referenceRange.Contains(caret);
		}
		/// <summary>
		/// Each check returns None on failure, so FullyAvailable is reached only for a resolvable
		/// reference, a valid selection and a const declaration.
		/// </summary>
		private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea) {
			ElementReferenceExpression reference = GetActiveElementReference(ea.Element);
			if(reference == null)
				return RefactoringAvailability.None;
			if(!IsValidSelection(ea.TextView.Selection, reference.Range, ea.Caret))
				return RefactoringAvailability.None;
			IVariableDeclarationStatement declaration = GetReferenceDeclaration(reference);
			if(declaration == null)
				return RefactoringAvailability.None;
			if(declaration.IsConst)
				return RefactoringAvailability.FullyAvailable;
			return RefactoringAvailability.None;
		}
		/// <summary>
		/// Only local declarations or private members are removed. A count of exactly one means the
		/// reference being inlined is the last one. For example, a private const used twice keeps
		/// its declaration after the first inline and is removed after the second.
		/// </summary>
		private bool CanRemoveDeclaration(ElementReferenceExpression reference) {
			if(reference == null)
				return false;
			IVariableDeclarationStatement declaration = GetReferenceDeclaration(reference);
			if(declaration == null)
				return false;
			Member member = declaration.ToLanguageElement() as Member;
			if(member == null)
				return false;
			if(!declaration.IsLocal && (member.Visibility != MemberVisibility.Private))
				return false;   // Don't remove visible declarations
			IElementCollection references = declaration.FindAllReferences();
			return (references != null) && (references.Count == 1);
		}
		private ElementReferenceExpression GetActiveElementReference(LanguageElement element) {
			if(element == null)
				return null;
			ElementReferenceExpression reference = element as ElementReferenceExpression;
			if(reference == null)
				return null;
			// For a qualified reference this resolves to the end expression of the qualification
			// chain. The result is null if that expression is not an element reference.
			return QualifiedExpressionHelper.GetEndExpression(reference) as ElementReferenceExpression;
		}
		private string GetExpressionCode(ElementReferenceExpression reference) {
			if(reference == null)
				return string.Empty;
			IVariableDeclarationStatement declaration = GetReferenceDeclaration(reference);
			if(declaration == null)
				return string.Empty;
			// The declaration's initializer is regenerated as source text in the active language,
			// and that text is what gets inserted.
			Expression expression = (Expression)declaration.Expression;
			return CodeRush.Language.GenerateExpressionCode(expression);
		}
		private LanguageElement GetDeclaration(ElementReferenceExpression reference) {
			if(reference == null)
				return null;
			IVariableDeclarationStatement declaration = GetReferenceDeclaration(reference);
			if(declaration == null)
				return null;
			return declaration.ToLanguageElement();
		}
		private IVariableDeclarationStatement GetReferenceDeclaration(ElementReferenceExpression reference) {
			if(reference == null)
				return null;
			IElement element = reference.GetDeclaration();
			if(element == null)
				return null;
			return element.ToLanguageElement() as IVariableDeclarationStatement;
		}
		/// <summary>
		/// For a qualified reference the range starts at the element that
		/// QualifiedExpressionHelper.GetByLevel returns for level 1, so the qualifier text is
		/// deleted along with the name. If there is no such element, only the reference's own range
		/// is used.
		/// </summary>
		private SourceRange GetReferenceRange(ElementReferenceExpression reference) {
			if(reference == null)
				return SourceRange.Empty;
			if(reference.Qualifier == null)
				return reference.Range;
			LanguageElement subQualifier = QualifiedExpressionHelper.GetByLevel(reference, 1);
			if(subQualifier != null)
				return new SourceRange(subQualifier.Range.Start, reference.Range.End);
			return reference.Range;
		}
		private void InlineConstantValue(TextDocument document, ElementReferenceExpression reference, string expressionCode) {
			if(document == null || reference == null || CodeRush.StrUtil.IsNullOrEmpty(expressionCode))
				return;
			SourceRange referenceRange = GetReferenceRange(reference);
			// The reference text is deleted first and the expansion is inserted at the old start
			// point. The Caret and BlockAnchor text commands bracket the inserted expression.
			document.DeleteText(referenceRange);
			string expansionText = DevExpress.ZenmeRix.Constants.TextCommands.Caret
				+ "«AlignNewLines(false)»"
				+ expressionCode
				+ DevExpress.ZenmeRix.Constants.TextCommands.BlockAnchor;
			CodeRush.TextExpansions.Insert(document, referenceRange.Start, expansionText, false, false);
		}
		private void RemoveConstantDeclaration(TextDocument document, LanguageElement declaration, bool canRemoveDeclaration) {
			if(document == null)
				return;
			if(!canRemoveDeclaration)
				return;

			// A variable declared in a list such as "const int a = 1, b = 2;" is taken out of the
			// list, not deleted as a whole statement.
			if((declaration is Variable) && (declaration as Variable).IsInDeclarationList) {
				ElementDeletion.RemoveVariableFromMultipleDeclaration(declaration);
				return;
			}

			SourceRange declarationRange = ElementDeletion.GetDeletionRange(declaration);
			document.DeleteText(declarationRange);
		}
		private void InlineConstant(TextDocument document, ElementReferenceExpression reference, string expressionCode) {
			if(document == null || reference == null || CodeRush.StrUtil.IsNullOrEmpty(expressionCode))
				return;
			// The removal decision and the declaration element are taken before
			// InlineConstantValue edits the text, so they describe the code as it was when the
			// refactoring was invoked.
			bool canRemoveDeclaration = CanRemoveDeclaration(reference);
			LanguageElement declaration = GetDeclaration(reference);
			InlineConstantValue(document, reference, expressionCode);
			RemoveConstantDeclaration(document, declaration, canRemoveDeclaration);
		}
		/// <summary>
		/// Null inputs are logged with a stack trace and abort the refactoring without changing the
		/// document.
		/// </summary>
		private void ApplyRefactoring(TextDocument document, ElementReferenceExpression reference) {
			if(document == null) {
				DevExpress.Refactor.Diagnostics.Log.SendErrorWithStackTrace("Active TextDocument is null.");
				return;
			}
			if(reference == null) {
				DevExpress.Refactor.Diagnostics.Log.SendErrorWithStackTrace("Active ElementReferenceExpression is null");
				return;
			}
			string expressionCode = GetExpressionCode(reference);
			InlineConstant(document, reference, expressionCode);
		}
		#endregion
		#region Event Handlers
		private void rpInlineConstant_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
			ea.Availability = GetAvailability(ea);
		}
		/// <summary>
		/// The reference is resolved the same way as in CheckAvailability, so Apply acts on the
		/// element that was validated there.
		/// </summary>
		private void rpInlineConstant_Apply(object sender, ApplyRefactoringEventArgs ea) {
			ElementReferenceExpression reference = GetActiveElementReference(ea.Element);
			ApplyRefactoring(ea.TextDocument, reference);
		}
		private void rpInlineConstant_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
			ElementReferenceExpression reference = GetActiveElementReference(ea.Element);
			if(reference == null)
				return;
			SourceRange referenceRange = GetReferenceRange(reference);
			SourceRange declarationRange = SourceRange.Empty;
			// GetReferenceDeclaration is non-null here, because CanRemoveDeclaration returns true
			// only after the same lookup succeeded.
			if(CanRemoveDeclaration(reference))
				declarationRange = (SourceRange)GetReferenceDeclaration(reference).FirstRange;
			// The preview shows the generated expression at the reference's top position. It
			// strikes out the reference, and also the declaration when it will be removed.
			ea.AddCodePreview(referenceRange.Top, GetExpressionCode(reference));
			ea.AddStrikethrough(referenceRange);
			if(!declarationRange.IsEmpty)
				ea.AddStrikethrough(declarationRange);
		}
		#endregion
	}
}
