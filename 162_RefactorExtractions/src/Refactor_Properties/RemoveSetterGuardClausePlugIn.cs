/*
 * Offers a code provider that deletes the if statement which PropertyHelper reports as the guard
 * clause for the field a property setter assigns. When CheckAvailability fires, it resets the
 * per-check fields, finds the setter around the caret, its assignment and the matching guard
 * clause, and stores the clause's range so PreparePreview can strike it through. Apply finds the
 * setter, assignment and clause again from the element and deletes the clause's text. If the last
 * availability check saw the caret on the clause's opening, Apply then moves the caret to the
 * assignment.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using static DevExpress.Refactor.Core.UI;
using System;
namespace Refactor_Properties {
	public class RemoveSetterGuardClausePlugIn : StandardPlugIn {
		bool _CaretAtGuardClause;
		SourceRange _GuardClauseRange;
		public RemoveSetterGuardClausePlugIn() {
			InitializeComponent();
			// Runs after InitializeComponent, so these texts replace the "$"-prefixed strings set
			// there.
			LoadUserInterfaceText();
		}
		public void LoadUserInterfaceText() {
			rpRemoveClause.DisplayName = DevExpress.Refactor.Core.UI.RemoveSetterGuardClause.Name;
			rpRemoveClause.Description = DevExpress.Refactor.Core.UI.RemoveSetterGuardClause.Description;
			rpRemoveClause.ActionHintText = DevExpress.Refactor.Core.UI.RemoveSetterGuardClause.ActionHintText;
		}
		public override void InitializePlugIn() {
			base.InitializePlugIn();
		}
		public override void FinalizePlugIn() {
			base.FinalizePlugIn();
		}
		void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			this.rpRemoveClause = new DevExpress.CodeRush.Core.CodeProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpRemoveClause)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// rpRemoveClause
			// 
			this.rpRemoveClause.ActionHintText = "$Remove Guard Clause";
			this.rpRemoveClause.AutoActivate = true;
			this.rpRemoveClause.AutoUndo = true;
			this.rpRemoveClause.Description = "$Removes the value changed check at the start of a property setter.";
			this.rpRemoveClause.ProviderName = "Remove Setter Guard Clause";
			this.rpRemoveClause.Register = true;
			this.rpRemoveClause.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpRemoveClause_CheckAvailability);
			this.rpRemoveClause.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpRemoveClause_PreparePreview);
			this.rpRemoveClause.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpRemoveClause_Apply);
			((System.ComponentModel.ISupportInitialize)(this.rpRemoveClause)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
		#region Refactor Provider Fields
		DevExpress.CodeRush.Core.CodeProvider rpRemoveClause;
		System.ComponentModel.IContainer components;
		#endregion    //Refactor Provider Fields.
		/// <summary>
		/// With no text selected, three caret spots qualify: the span from the setter's start to
		/// the end of its name, the setter's block start, and the guard clause's opening. Only the
		/// last sets _CaretAtGuardClause, which Apply reads later.
		/// </summary>
		bool IsValidSelection(Set setter, If guardClause, TextViewSelection selection, SourcePoint caret) {
			if (setter == null || guardClause == null || guardClause.Expression == null || selection == null)
				return false;
			if (selection.Exists)
				return false;
			SourceRange range = new SourceRange(setter.Range.Start, setter.NameRange.End);
			if (range.Contains(caret))
				return true;
			SourceRange setterStart = setter.BlockStart;
			if (!setterStart.IsEmpty && setterStart.Contains(caret))
				return true;
			SourcePoint conditionStart = guardClause.Expression.Range.Start;
			SourceRange guardClauseSignatureRange = new SourceRange(guardClause.Range.Start, conditionStart);
			// For `if (value == _x)`, the caret may sit anywhere from `if` through `(`. The point
			// where `value` begins is excluded explicitly, so a caret inside the condition doesn't
			// qualify.
			if (guardClauseSignatureRange.Contains(caret) && caret != conditionStart) {
				_CaretAtGuardClause = true;
				return true;
			}
			return false;
		}
		RefactoringAvailability GetAvailability(DevExpress.Refactor.Core.CheckAvailabilityEventArgs ea) {
			Set setter = GetActiveSetter(ea.Element);
			if (setter == null)
				return RefactoringAvailability.NotAvailable;
			Assignment assignment = PropertyHelper.GetSetterAssignment(setter);
			if (assignment == null || assignment.LeftSide == null)
				return RefactoringAvailability.NotAvailable;
			If clause = PropertyHelper.GetSetterGuardClause(setter, assignment.LeftSide.Name);
			if (clause == null)
				return RefactoringAvailability.NotAvailable;
			if (!IsValidSelection(setter, clause, ea.TextView.Selection, ea.Caret))
				return RefactoringAvailability.NotAvailable;
			// Cached for PreparePreview, which draws nothing while this is still SourceRange.Empty
			// from InitializeFields.
			_GuardClauseRange = clause.Range;
			return RefactoringAvailability.Available;
		}
		Set GetActiveSetter(LanguageElement element) {
			if (element == null)
				return null;
			Set setter = element as Set;
			if (setter == null)
				setter = element.GetParent(LanguageElementType.Set) as Set;
			return setter;
		}
		void RemoveSetterGuardClause(TextDocument document, If guardClause, Assignment assignment) {
			if (document == null || guardClause == null || assignment == null)
				return;
			// The clone is bound to the document, so it keeps pointing at the assignment after the
			// clause text above it is deleted. The bindings are dropped once the caret has moved.
			SourcePoint assignmentTop = assignment.Range.Top.Clone();
			assignmentTop.BindToCode(document);
			SourceRange cutRange = guardClause.GetCutRange();
			document.DeleteText(cutRange);
			if (_CaretAtGuardClause)
				CodeRush.Caret.MoveTo(assignmentTop);
			assignmentTop.RemoveAllBindings();
		}
		void ApplyRefactoring(TextDocument document, LanguageElement element) {
			if (document == null) {
				DevExpress.Refactor.Diagnostics.Log.SendErrorWithStackTrace("Active TextDocument is null.");
				return;
			}
			// Everything is looked up again from the element. Each missing piece is logged and
			// stops the edit before any text is deleted.
			Set activeSetter = GetActiveSetter(element);
			if (activeSetter == null) {
				DevExpress.Refactor.Diagnostics.Log.SendErrorWithStackTrace("Active Setter is null.");
				return;
			}
			Assignment setterAssignment = PropertyHelper.GetSetterAssignment(activeSetter);
			if (setterAssignment == null) {
				DevExpress.Refactor.Diagnostics.Log.SendErrorWithStackTrace("Assignment doesn't exist.");
				return;
			}
			If guardClause = PropertyHelper.GetSetterGuardClause(activeSetter, setterAssignment.LeftSide.Name);
			if (guardClause == null) {
				DevExpress.Refactor.Diagnostics.Log.SendErrorWithStackTrace("Can't find guard clause.");
				return;
			}
			RemoveSetterGuardClause(document, guardClause, setterAssignment);
		}
		void InitializeFields() {
			_CaretAtGuardClause = false;
			_GuardClauseRange = SourceRange.Empty;
		}
		void rpRemoveClause_CheckAvailability(object sender, DevExpress.Refactor.Core.CheckAvailabilityEventArgs ea) {
			// Reset first, so a flag or range left from an earlier check can't affect this one.
			InitializeFields();
			ea.Availability = GetAvailability(ea);
		}
		void rpRemoveClause_Apply(object sender, DevExpress.Refactor.Core.ApplyRefactoringEventArgs ea) {
			ApplyRefactoring(ea.TextDocument, ea.Element);
		}
		void rpRemoveClause_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
			if (_GuardClauseRange.IsEmpty)
				return;
			ea.AddStrikethrough(_GuardClauseRange);
		}
	}
}
