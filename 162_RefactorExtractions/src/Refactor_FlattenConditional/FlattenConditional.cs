/*
 * Offers a single "Flatten Conditional" refactoring in CodeRush by handing the work to one of four
 * inner refactorings: remove a redundant condition, replace a nested conditional, remove a
 * redundant else, or reverse a conditional and then remove its else. The availability check tries
 * these in a fixed order and stores the first match in _RefactoringStructure. Apply and preview
 * then switch on that stored value, so they rely on a check having just run for the same code. The
 * inner refactoring objects are created lazily by private properties the first time they are
 * needed.
 */
using System.ComponentModel;
using System.Windows.Forms;

using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using static DevExpress.Refactor.Core.UI;

namespace Refactor_FlattenConditional
{
	public class FlattenConditional : StandardPlugIn
	{
		/// <summary>
		/// Inner refactoring picked by the most recent availability check; apply and preview read
		/// it, and with None they do nothing.
		/// </summary>
		private FlattenConditionalStructure _RefactoringStructure;
		/// <summary>
		/// The four inner refactoring fields stay null until their property is first read;
		/// HidePreview tests them for null directly so it never creates one just to hide it.
		/// </summary>
		private RemoveRedundantElseRefactoring _RemoveElse;
		private ReverseConditionalRefactoring _ReverseConditional;
		private ReplaceNestedConditionalRefactoring _ReplaceConditional;
		private RemoveRedundantConditionRefactoring _RemoveCondition;
		private DevExpress.Refactor.Core.RefactoringProvider rpFlattenConditional;
		private System.ComponentModel.IContainer components;

		public FlattenConditional()
		{
			InitializeComponent();

			// Added after InitializeComponent because rpFlattenConditional is only created there.
			rpFlattenConditional.SolvedIssues.Add("Nested code can be flattened");
			rpFlattenConditional.SolvedIssues.Add("Redundant else statement");
		}

		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
		}

		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FlattenConditional));
			this.rpFlattenConditional = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpFlattenConditional)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// rpFlattenConditional
			// 
			this.rpFlattenConditional.ActionHintText = "";
			this.rpFlattenConditional.ApplicationSphere.CodeMoving = false;
			this.rpFlattenConditional.ApplicationSphere.CodeSimplification = true;
			this.rpFlattenConditional.ApplicationSphere.MemberSignature = false;
			this.rpFlattenConditional.AutoActivate = true;
			this.rpFlattenConditional.AutoUndo = true;
			this.rpFlattenConditional.CodeIssueMessage = null;
			this.rpFlattenConditional.Description = "Makes simplification of the selected condition statement";
			this.rpFlattenConditional.NeedsSelection = false;
			this.rpFlattenConditional.ParentMenu = null;
			this.rpFlattenConditional.ProviderName = "Flatten Conditional";
			this.rpFlattenConditional.Register = true;
			this.rpFlattenConditional.RequiresSubMenuChoice = false;
			this.rpFlattenConditional.SupportsAsyncMode = false;
			this.rpFlattenConditional.CheckAvailability += new CheckAvailabilityEventHandler(prFlattenConditional_CheckAvailability);
			this.rpFlattenConditional.LanguageSupported += new LanguageSupportedEventHandler(rpFlattenConditional_LanguageSupported);
			this.rpFlattenConditional.Apply += new ApplyRefactoringEventHandler(this.prFlattenConditional_Apply);
			this.rpFlattenConditional.PreparePreview += new PrepareRefactoringPreviewEventHandler(rpFlattenConditional_PreparePreview);
			this.rpFlattenConditional.HidePreview += new HideRefactoringPreviewEventHandler(rpFlattenConditional_HidePreview);
			((System.ComponentModel.ISupportInitialize)(this.rpFlattenConditional)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		#endregion

		private void InitializeRemoveElseRefactoring()
		{
			_RemoveElse = new RemoveRedundantElseRefactoring();
		}

		private void InitializeReverseConditionalRefactoring()
		{
			_ReverseConditional = new ReverseConditionalRefactoring();
		}

		private void InitializeReplaceConditionalRefactoring()
		{
			_ReplaceConditional = new ReplaceNestedConditionalRefactoring();
		}

		private void InitializeRemoveConditionRefactoring()
		{
			_RemoveCondition = new RemoveRedundantConditionRefactoring();
		}

		private bool IsNotAvailable(RefactoringAvailability availability)
		{
			return availability == RefactoringAvailability.NotAvailable;
		}

		/// <summary>
		/// Each Try method clears both out strings first, because an out parameter must be assigned
		/// on every path, including a false return.
		/// </summary>
		private bool TryReplaceConditional(RefactoringContext context, out string menuText, out string hintText)
		{
			menuText = string.Empty;
			hintText = string.Empty;

			RefactoringAvailability replaceNestedConditionalAvailability = ReplaceConditional.CheckAvailability(context);
			if (IsNotAvailable(replaceNestedConditionalAvailability))
				return false;

			// All four cases share this menu caption, so only the hint text tells the user which
			// change will be made.
			menuText = DevExpress.Refactor.Core.UI.FlattenConditional.Name;
			hintText = DevExpress.Refactor.Core.UI.ReplaceNestedConditional.Description;

			return true;
		}

		private bool TryRemoveElse(RefactoringContext context, out string menuText, out string hintText)
		{
			menuText = string.Empty;
			hintText = string.Empty;

			// WithOrWithoutBraces lets the else qualify whether or not its body is in braces.
			if (!RemoveElse.TestAvailability(context, RemoveElseAvailabilityMode.WithOrWithoutBraces))
				return false;

			menuText = DevExpress.Refactor.Core.UI.FlattenConditional.Name;
			hintText = DevExpress.Refactor.Core.UI.RemoveRedundantElse.Description;

			return true;
		}

		private bool TryReverseConditionalAndRemoveElse(RefactoringContext context, out string menuText, out string hintText)
		{
			menuText = string.Empty;
			hintText = string.Empty;

			RefactoringAvailability availability = ReverseConditional.CheckAvailability(context);
			if (IsNotAvailable(availability))
				return false;

			// Reversal counts only when the active node is an If with an Else that ends in a flow
			// break, because apply follows the reversal with RemoveElse on the rewritten If.
			If ifElement = context.CodeActive as If;
			if (ifElement == null) return false;

			Else elseElement = ifElement.ElseStatement as Else;
			if (elseElement == null || !RemoveElse.ElementHasFlowBreak(elseElement))
				return false;

			menuText = DevExpress.Refactor.Core.UI.FlattenConditional.Name;
			hintText = DevExpress.Refactor.Core.UI.FlattenConditional.Description;

			return true;
		}

		private bool TryRemoveCondition(RefactoringContext context, out string menuText, out string hintText)
		{
			menuText = string.Empty;
			hintText = string.Empty;

			RefactoringAvailability availability = RemoveCondition.CheckAvailability(context);
			if (IsNotAvailable(availability))
				return false;

			menuText = DevExpress.Refactor.Core.UI.FlattenConditional.Name;
			hintText = RemoveCondition.Description;

			return true;
		}

		#region Availability Methods

		/// <summary>
		/// Order decides the result: the first Try method that succeeds wins, so if both
		/// RemoveCondition and ReplaceConditional apply, RemoveCondition is chosen. A null context
		/// returns false with structure None.
		/// </summary>
		private bool CheckAvailability(RefactoringContext context, out FlattenConditionalStructure structure, out string menuText, out string hintText)
		{
			menuText = string.Empty;
			hintText = string.Empty;
			structure = FlattenConditionalStructure.None;
			if (context == null) return false;

			if (TryRemoveCondition(context, out menuText, out hintText))
			{
				structure = FlattenConditionalStructure.RemoveCondition;
				return true;
			}

			if (TryReplaceConditional(context, out menuText, out hintText))
			{
				structure = FlattenConditionalStructure.ReplaceConditional;
				return true;
			}

			if (TryRemoveElse(context, out menuText, out hintText))
			{
				structure = FlattenConditionalStructure.RemoveElse;
				return true;
			}

			if (TryReverseConditionalAndRemoveElse(context, out menuText, out hintText))
			{
				structure = FlattenConditionalStructure.ReverseConditionalAndRemoveElse;
				return true;
			}

			return false; // No support.
		}

		#endregion

		#region Apply Methods

		private void ApplyFlattenConditional(RefactoringContext context)
		{
			TextView view = context.View;
			TextDocument document = context.Document;
			LanguageElement codeActive = context.CodeActive;
			// Without a view, document and active node there is nothing to edit, so the stored
			// choice is ignored.
			if (view == null || document == null || codeActive == null)
			{
				return;
			}

			switch (_RefactoringStructure)
			{
				case FlattenConditionalStructure.RemoveCondition:
					RemoveCondition.Execute(context);
					break;
				case FlattenConditionalStructure.ReplaceConditional:
					ReplaceConditional.Execute(context);
					break;
				case FlattenConditionalStructure.RemoveElse:
					RemoveElse.Execute(context);
					break;
				case FlattenConditionalStructure.ReverseConditionalAndRemoveElse:
					// The caret is saved as an EditPoint before the reversal so it can find the
					// rewritten If afterwards. The reparse makes GetNodeAt search the new tree
					// rather than stale nodes.
					EditPoint selectionStart = CodeRush.EditPoints.New(document, view.Caret.SourcePoint);
					ReverseConditional.Execute(context);
					CodeRush.Source.ParseIfTextChanged();
					if (selectionStart == null)
						break;

					If ifElement = CodeRush.Source.GetNodeAt(selectionStart) as If;
					if (ifElement == null)
						break;
					// The old context still points at the nodes the reversal replaced, so a new
					// context is built with the fresh If as the active element.
					context = new RefactoringContext(context.ActiveLanguage, view, document, ifElement, ifElement);
					RemoveElse.Execute(context, false);
					break;
			}
		}

		#endregion

		#region Preview Methods

		/// <summary>
		/// For the combined case both previews are prepared, one after the other, and the second
		/// out value overwrites the first.
		/// </summary>
		private void PreparePreview(PrepareContentPreviewEventArgs ea)
		{
			bool previewAvailable = false;
			switch (_RefactoringStructure)
			{
				case FlattenConditionalStructure.RemoveElse:
					RemoveElse.DoPrepareForPreview(ea, out previewAvailable);
					break;
				case FlattenConditionalStructure.RemoveCondition:
					RemoveCondition.DoPrepareForPreview(ea, out previewAvailable);
					break;
				case FlattenConditionalStructure.ReplaceConditional:
					ReplaceConditional.DoPrepareForPreview(ea, out previewAvailable);
					break;
				case FlattenConditionalStructure.ReverseConditionalAndRemoveElse:
					ReverseConditional.DoPrepareForPreview(ea, out previewAvailable);
					RemoveElse.PrepareForRemoveElsePreview(ea, out previewAvailable);
					break;
			}
		}

		/// <summary>
		/// Every inner refactoring created so far is asked to hide its preview, not only the
		/// current choice, so a preview from an earlier choice is also cleared.
		/// </summary>
		private void HidePreview(HideContentPreviewEventArgs ea)
		{
			if (_RemoveElse != null)
				_RemoveElse.DoHidePreview(ea);

			if (_RemoveCondition != null)
				_RemoveCondition.DoHidePreview(ea);

			if (_ReplaceConditional != null)
				_ReplaceConditional.DoHidePreview(ea);

			if (_ReverseConditional != null)
				_ReverseConditional.DoHidePreview(ea);
		}
		#endregion

		#region Properties
		/// <summary>
		/// Each of these properties creates its refactoring on first read and returns the same
		/// instance afterwards.
		/// </summary>
		private RemoveRedundantElseRefactoring RemoveElse
		{
			get
			{
				if (_RemoveElse == null)
				{
					InitializeRemoveElseRefactoring();
				}

				return _RemoveElse;
			}
		}

		private ReverseConditionalRefactoring ReverseConditional
		{
			get
			{
				if (_ReverseConditional == null)
				{
					InitializeReverseConditionalRefactoring();
				}

				return _ReverseConditional;
			}
		}

		private ReplaceNestedConditionalRefactoring ReplaceConditional
		{
			get
			{
				if (_ReplaceConditional == null)
				{
					InitializeReplaceConditionalRefactoring();
				}

				return _ReplaceConditional;
			}
		}

		private RemoveRedundantConditionRefactoring RemoveCondition
		{
			get
			{
				if (_RemoveCondition == null)
				{
					InitializeRemoveConditionRefactoring();
				}

				return _RemoveCondition;
			}
		}
		#endregion

		#region Events
		private void rpFlattenConditional_LanguageSupported(LanguageSupportedEventArgs ea)
		{
			// The provider is offered only in languages the product manager supports for its
			// provider name.
			ea.Handled = ProductManager.IsLanguageSupported(rpFlattenConditional.ProviderName, ea.LanguageID);
		}

		private void prFlattenConditional_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
		{
			// Starts as NotAvailable, so every early return below leaves the refactoring hidden.
			ea.Availability = RefactoringAvailability.NotAvailable;

			// Razor views are never offered this refactoring.
			if (CodeRush.Language.IsRazorView)
				return;

			// Set this early in case we return early.
			_RefactoringStructure = FlattenConditionalStructure.None;

			if (ea.TextView == null || ea.TextDocument == null || ea.CodeActive == null)
				return;

			RefactoringContext context = new RefactoringContext(ea);
			string menuText;
			string hintText;

			// CheckAvailability writes its choice straight into _RefactoringStructure, which apply
			// and preview read later.
			if (!CheckAvailability(context, out _RefactoringStructure, out menuText, out hintText))
				return;

			ea.Availability = RefactoringAvailability.Available;
			ea.MenuCaption = menuText;
			// The hint caption reuses the menu text, while HintText carries the case-specific
			// description.
			ea.HintCaption = menuText;
			ea.HintText = hintText;
		}

		private void prFlattenConditional_Apply(object sender, ApplyRefactoringEventArgs ea)
		{
			// Apply builds a fresh context from its own event arguments but uses the structure
			// chosen by the last availability check.
			RefactoringContext context = new RefactoringContext(ea);
			ApplyFlattenConditional(context);
		}

		private void rpFlattenConditional_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
		{
			PreparePreview(ea);
		}

		private void rpFlattenConditional_HidePreview(object sender, HideContentPreviewEventArgs ea)
		{
			HidePreview(ea);
		}
		#endregion
	}
}
