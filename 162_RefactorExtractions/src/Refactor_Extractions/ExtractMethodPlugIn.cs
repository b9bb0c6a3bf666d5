/*
 * Provides two refactorings, Extract Method and Extract Function, plus a smart-paste suggestion,
 * all sharing one set of per-operation fields. An availability check finds the enclosing target,
 * saves the selection and may build the cached ExtractMethodInfo. Applying starts a modal target
 * picker with a code preview, and picking a location runs the edit inside a compound action
 * through the static Refactor, which deletes the selection and inserts the built expansion.
 * Cancelling restores the selection, and CleanUp clears the shared state after either outcome. A
 * cut inside a method arms smart paste, and the next qualifying paste consumes it.
 */
using System;
using System.ComponentModel;

using DevExpress.ZenmeRix.Controls.Utils;

using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Extensions;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;

using DevExpress.Refactor.Core;

using EnvDTE;
using System.Drawing;
using DevExpress.Refactor.Diagnostics;
using DevExpress.ZenmeRix.TextBuffers;
using Task1=System.Threading.Tasks;
using DevExpress.ZenmeRix.Controls;
using TextDocument = DevExpress.CodeRush.Core.TextDocument;
using Expression = DevExpress.CodeRush.StructuralParser.Expression;
using EditPoint = EnvDTE.EditPoint;

namespace Refactor_Extractions
{
	/// <summary>
	/// Summary description for ExtractMethodPlugIn.
	/// </summary>
	partial class ExtractMethodPlugIn : StandardPlugIn
	{
		#region Constants
		/// <summary>
		/// Context that must evaluate to True before smart paste offers its suggestion.
		/// </summary>
		const string STR_OnEmptyLine = @"Editor\Line\OnEmptyLine";
		/// <summary>
		/// A method with exactly this name is never offered for extraction.
		/// </summary>
		const string STR_InitializeComponent = @"InitializeComponent";
		#endregion
		#region Private Fields
		RefactoringProvider rpExtractMethod;
		SmartPasteExtension spExtractMethod;
		
		/// <summary>
		/// Nearest enclosing method, property accessor, delegate or anonymous method that is not
		/// itself inside the selection. InitializeTarget sets it and CleanUp clears it.
		/// </summary>
		LanguageElement _Target = null;
		/// <summary>
		/// Logical range of the selection, saved during the availability check. Apply, preview and
		/// cancel (to restore the selection) all read it later, so it must stay set until CleanUp.
		/// </summary>
		SourceRange _SelectionRange = SourceRange.Empty;
		/// <summary>
		/// Set by an in-editor cut inside a method or accessor. The smart paste handler resets it
		/// whatever the outcome, so one cut yields at most one suggestion attempt.
		/// </summary>
		bool _IsWaitingForSmartPaste = false;
		/// <summary>
		/// Filled on first use through the Options property, and replaced each time LoadOptions
		/// runs.
		/// </summary>
		ExtractMethodOptions _Options = null;
		/// <summary>
		/// Cached extraction data, reused by availability, preview and apply while the target and
		/// selection are unchanged. CleanUp and an options change drop it.
		/// </summary>
		ExtractMethodInfo _EmInfo = null;

		RefactoringProvider rpExtractFunction;

		/// <summary>
		/// Scroll position captured before the picker starts, restored in tpPicker_TargetSelected
		/// before the edit is applied.
		/// </summary>
		private ViewPosition _ViewPosition;
		/// <summary>
		/// Copied into ExtractMethodInfo.TryReplaceAll when the edit runs. Both Apply handlers pass
		/// false.
		/// </summary>
		private bool _ReplaceAll;

		/// <summary>
		/// Preview arrows created by PreparePreview, and cleared and released by HidePreview.
		/// </summary>
		private ExtractMethodArrowCollection _ExtractMethodArrows;
		/// <summary>
		/// Guard so ShowArrows runs once per preview until HidePreview resets it.
		/// </summary>
		private bool _HandlingForegroundPaintEvent;
		/// <summary>
		/// Guard so the mouse-move handler is subscribed at most once. HidePreview unsubscribes and
		/// resets it.
		/// </summary>
		private bool _HandlingMouseEvents;
        #endregion

		bool _EarlyExpEnabled;

		#region Constructor
		/// <summary>
		/// InitializeComponent must run first, because LoadUserInterfaceText writes to the
		/// components it creates.
		/// </summary>
		public ExtractMethodPlugIn()
		{
			InitializeComponent();
			// These picker settings are set after the designer code, so they take precedence over
			// its values.
			tpPicker.Options.UseFullBlock = true;
			tpPicker.ShowHint = true;
			LoadUserInterfaceText();
		}
		#endregion

		/// <summary>
		/// Overwrites the designer-set names, descriptions, hint rows and titles with text from the
		/// shared UI resources. Each hint row is matched by its action name, so these strings must
		/// equal the ActionName values set in InitializeComponent.
		/// </summary>
		public void LoadUserInterfaceText()
		{
			rpExtractMethod.Description = DevExpress.Refactor.Core.UI.ExtractMethod.Description;
			rpExtractMethod.DisplayName = DevExpress.Refactor.Core.UI.ExtractMethod.Name;

			rpExtractFunction.Description = DevExpress.Refactor.Core.UI.ExtractFunction.Description;
			rpExtractFunction.DisplayName = DevExpress.Refactor.Core.UI.ExtractFunction.Name;

			keyHntExtractMethod.ChangeBehaviorDescription(@"Refactor Target Move Up", DevExpress.Refactor.Core.SharedText.MoveTargetPickerUp);
			keyHntExtractMethod.ChangeBehaviorDescription(@"Refactor Target Move Down", DevExpress.Refactor.Core.SharedText.MoveTargetPickerDown);
			keyHntExtractMethod.ChangeBehaviorDescription(@"Refactor Accept", DevExpress.Refactor.Core.UI.ExtractMethod.DeclareAtTarget);
			keyHntExtractMethod.ChangeBehaviorDescription(@"Refactor Cancel", DevExpress.Refactor.Core.SharedText.CancelThisRefactoring);

			keyHntExtractMethod.Key = DevExpress.Refactor.Core.UI.ShortCutHint.Key;
			keyHntExtractMethod.Behavior = DevExpress.Refactor.Core.UI.ShortCutHint.Behavior;
			keyHntExtractMethod.UndefinedText = DevExpress.Refactor.Core.UI.ShortCutHint.UndefinedText;
			keyHntExtractMethod.OrText = DevExpress.Refactor.Core.UI.ShortCutHint.OrText;
			keyHntExtractMethod.Title = DevExpress.Refactor.Core.UI.ExtractMethod.TargetingTitle;

			spExtractMethod.ExtensionName = DevExpress.Refactor.Core.UI.ExtractMethod.SmartPasteEntry;
		}

		#region Plug-In Class Overrides
		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
		}

		public override void FinalizePlugIn()
		{
			base.FinalizePlugIn();
		}
		#endregion

		#region Component Designer generated code
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;
		private DevExpress.CodeRush.PlugInCore.BlockTargetPicker tpPicker;
		private DevExpress.CodeRush.Core.ShortcutsHint keyHntExtractMethod;
		private DevExpress.CodeRush.Core.BigFeedback fdBkExtractMethodCancelled;

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExtractMethodPlugIn));
			DevExpress.CodeRush.Core.InsertionPoint insertionPoint1 = new DevExpress.CodeRush.Core.InsertionPoint();
			DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow1 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
			DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow2 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
			DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow3 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
			DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow4 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
			this.rpExtractMethod = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			this.spExtractMethod = new DevExpress.CodeRush.Extensions.SmartPasteExtension(this.components);
			this.tpPicker = new DevExpress.CodeRush.PlugInCore.BlockTargetPicker(this.components);
			this.keyHntExtractMethod = new DevExpress.CodeRush.Core.ShortcutsHint(this.components);
			this.fdBkExtractMethodCancelled = new DevExpress.CodeRush.Core.BigFeedback(this.components);
			this.rpExtractFunction = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpExtractMethod)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.spExtractMethod)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.tpPicker)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rpExtractFunction)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// rpExtractMethod
			// 
			this.rpExtractMethod.ActionHintText = "";
			this.rpExtractMethod.ApplicationSphere.CodeMoving = true;
			this.rpExtractMethod.ApplicationSphere.CodeSimplification = true;
			this.rpExtractMethod.ApplicationSphere.MemberSignature = false;
			this.rpExtractMethod.AutoActivate = true;
			this.rpExtractMethod.AutoUndo = false;
			this.rpExtractMethod.CodeIssueMessage = null;
			this.rpExtractMethod.Description = "$Creates a new method from the selected code block. The selection is replaced with" +
				" appropriate calling code to invoke the newly-declared method.";
			this.rpExtractMethod.NeedsSelection = false;
			this.rpExtractMethod.ProviderName = "Extract Method";
			this.rpExtractMethod.Register = true;
			this.rpExtractMethod.SupportsAsyncMode = false;
			this.rpExtractMethod.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpExtractMethod_CheckAvailability);
			this.rpExtractMethod.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpExtractMethod_LanguageSupported);
			this.rpExtractMethod.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpExtractMethod_Execute);
			this.rpExtractMethod.Cancelled += new DevExpress.Refactor.Core.RefactoringCancelledEventHandler(this.rpExtractMethod_Cancel);
			this.rpExtractMethod.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpExtractMethod_PreparePreview);
			this.rpExtractMethod.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpExtractMethod_HidePreview);
			// 
			// spExtractMethod
			// 
			this.spExtractMethod.Description = "";
			this.spExtractMethod.ExtensionName = "$Extract Method Refactoring";
			this.spExtractMethod.Register = true;
			this.spExtractMethod.GetSmartPasteSuggestions += new DevExpress.CodeRush.Extensions.GetSmartPasteSuggestionsHandler(this.spExtractMethod_GetSmartPasteSuggestions);
			// 
			// tpPicker
			// 
			this.tpPicker.AcceptOnAlphaChar = true;
			this.tpPicker.BigHint = null;
			this.tpPicker.Code = null;
			this.tpPicker.ConstraintRange = ((DevExpress.CodeRush.StructuralParser.SourceRange)(resources.GetObject("tpPicker.ConstraintRange")));
			insertionPoint1.ArrowFillColor = System.Drawing.Color.Red;
			insertionPoint1.ArrowFillOpacity = 30;
			insertionPoint1.ArrowLineColor = System.Drawing.Color.Red;
			insertionPoint1.LineColor = System.Drawing.Color.Red;
			insertionPoint1.LineOpacity = 200;
			this.tpPicker.InsertionPoint = insertionPoint1;
			this.tpPicker.IsModalMode = true;
			this.tpPicker.IterationMode = DevExpress.CodeRush.PlugInCore.IterationMode.None;
			this.tpPicker.ShortcutsHint = this.keyHntExtractMethod;
			this.tpPicker.ShowHint = true;
			this.tpPicker.TargetSelected += new DevExpress.CodeRush.PlugInCore.TargetSelectedEventHandler(this.tpPicker_TargetSelected);
			this.tpPicker.Canceled += new System.EventHandler(this.tpPicker_Canceled);
			// 
			// keyHntExtractMethod
			// 
			this.keyHntExtractMethod.AnimationSpeed = DevExpress.CodeRush.Core.AnimationSpeed.Instant;
			this.keyHntExtractMethod.Behavior = "Behavior";
			this.keyHntExtractMethod.FeatureDetail = null;
			this.keyHntExtractMethod.Key = "Key";
			shortcutsHintRow1.ActionName = "Refactor Target Move Up";
			shortcutsHintRow1.Behavior = "$Move the target picker <b>up</b>.";
			shortcutsHintRow1.Icon = DevExpress.CodeRush.Core.BehaviorIcon.None;
			shortcutsHintRow1.RowName = "";
			shortcutsHintRow1.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
			shortcutsHintRow2.ActionName = "Refactor Target Move Down";
			shortcutsHintRow2.Behavior = "$Move the target picker <b>down</b>.";
			shortcutsHintRow2.Icon = DevExpress.CodeRush.Core.BehaviorIcon.None;
			shortcutsHintRow2.RowName = "";
			shortcutsHintRow2.RowStyle = DevExpress.CodeRush.Core.RowStyle.Alternate;
			shortcutsHintRow3.ActionName = "Refactor Accept";
			shortcutsHintRow3.Behavior = "$<b>Declare the new method</b> at the target location.";
			shortcutsHintRow3.Icon = DevExpress.CodeRush.Core.BehaviorIcon.Accept;
			shortcutsHintRow3.RowName = "";
			shortcutsHintRow3.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
			shortcutsHintRow4.ActionName = "Refactor Cancel";
			shortcutsHintRow4.Behavior = "$<b>Cancel</b> this refactoring.";
			shortcutsHintRow4.Icon = DevExpress.CodeRush.Core.BehaviorIcon.Cancel;
			shortcutsHintRow4.RowName = "";
			shortcutsHintRow4.RowStyle = DevExpress.CodeRush.Core.RowStyle.Error;
			this.keyHntExtractMethod.Shortcuts.Add(shortcutsHintRow1);
			this.keyHntExtractMethod.Shortcuts.Add(shortcutsHintRow2);
			this.keyHntExtractMethod.Shortcuts.Add(shortcutsHintRow3);
			this.keyHntExtractMethod.Shortcuts.Add(shortcutsHintRow4);
			this.keyHntExtractMethod.Title = "$Extract Method -- Targeting";
			this.keyHntExtractMethod.UserGuidePage = null;
			// 
			// fdBkExtractMethodCancelled
			// 
			this.fdBkExtractMethodCancelled.Text = "$Extract Method\r\nCanceled";
			// 
			// rpExtractFunction
			// 
			this.rpExtractFunction.ActionHintText = "";
			this.rpExtractFunction.ApplicationSphere.CodeMoving = true;
			this.rpExtractFunction.ApplicationSphere.CodeSimplification = true;
			this.rpExtractFunction.ApplicationSphere.MemberSignature = false;
			this.rpExtractFunction.AutoActivate = true;
			this.rpExtractFunction.AutoUndo = false;
			this.rpExtractFunction.CodeIssueMessage = null;
			this.rpExtractFunction.Description = "$Creates a new function within the enclosing namespace (or outside) from the sele" +
				"cted code block. The selection is replaced with appropriate calling code to invo" +
				"ke the newly-declared function.";
			this.rpExtractFunction.NeedsSelection = false;
			this.rpExtractFunction.ProviderName = "Extract Function";
			this.rpExtractFunction.Register = true;
			this.rpExtractFunction.SupportsAsyncMode = false;
			this.rpExtractFunction.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpExtractFunction_CheckAvailability);
			this.rpExtractFunction.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpExtractFunction_LanguageSupported);
			this.rpExtractFunction.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpExtractFunction_Apply);
			this.rpExtractFunction.Cancelled += new DevExpress.Refactor.Core.RefactoringCancelledEventHandler(this.rpExtractFunction_Cancelled);
			this.rpExtractFunction.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpExtractFunction_PreparePreview);
			this.rpExtractFunction.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpExtractFunction_HidePreview);
			// 
			// ExtractMethodPlugIn
			// 
			this.OptionsChanged += new DevExpress.CodeRush.Core.OptionsChangedEventHandler(this.ExtractMethodRefactoringPlugIn_OptionsChanged);
			this.ClipboardChanged += new DevExpress.CodeRush.Core.ClipboardChangedEventHandler(this.ExtractMethodRefactoringPlugIn_ClipboardChanged);
			((System.ComponentModel.ISupportInitialize)(this.rpExtractMethod)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.spExtractMethod)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.tpPicker)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rpExtractFunction)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		#endregion

		/// <summary>
		/// Loads the options lazily. LoadOptions also reloads the early-experience settings.
		/// </summary>
		private ExtractMethodOptions Options
		{
			get
			{
				if (_Options == null) 
					LoadOptions();
				return _Options;
			}
		}

		private bool IsWaitingForSmartPaste
		{
			get { return _IsWaitingForSmartPaste; }
		}

		/// <summary>
		/// Walks up from the active element, skipping every element whose range lies inside the
		/// selection or that is not a method, accessor, delegate or anonymous method. For example,
		/// if the selection covers a whole lambda inside a method, the lambda is skipped and the
		/// method becomes the target. On null input, or when no element qualifies, it returns false
		/// and leaves _Target unchanged.
		/// </summary>
		private bool InitializeTarget(SourceRange selection, LanguageElement codeActive)
		{
			if (codeActive == null)
				return false;
			while (codeActive != null &&
				(selection.Contains(codeActive.Range) ||
					(!(codeActive is Method
					|| codeActive is PropertyAccessor
					|| codeActive is DelegateDefinition
					|| codeActive is AnonymousMethodExpression))))
				codeActive = codeActive.Parent;
			if (codeActive == null)
				return false;
			_Target = codeActive;
			return true;
		}

		/// <summary>
		/// Runs at the start of every availability check, apply and smart paste, so changed
		/// settings take effect without a restart.
		/// </summary>
		private void LoadOptions()
		{
			_Options = OptExtractMethod.LoadOptions();
			using (DecoupledStorage storage = CodeRush.Options.GetStorage(@"Editor\Refactoring", @"Early Experience"))
				EarlyExperienceOptions.Load(storage);
			_EarlyExpEnabled = EarlyExperienceOptions.Enabled;
		}

		/// <summary>
		/// Resets only the target, the cached info and the saved selection. _ReplaceAll,
		/// _ViewPosition and the preview arrows stay as they are.
		/// </summary>
		private void CleanUp()
		{
			_Target = null;
			_EmInfo = null;
			_SelectionRange = SourceRange.Empty;
		}

		/// <summary>
		/// Reads _SelectionRange, so it must be called before CleanUp empties that range.
		/// </summary>
		private void RestoreSelection()
		{
			CodeRush.TextViews.Active.Selection.Set(_SelectionRange, true);
		}

		#region Helper Methods
		/// <summary>
		/// Both overloads convert the boolean availability test of ExtractMethodRefactoring into
		/// the enum. The second overload also passes the enclosing region and compiler directives.
		/// </summary>
		private RefactoringAvailability GetAvailabilityForSelection(LanguageElement target, SourceRange range, string selectionText)
		{
            return ExtractMethodRefactoring.IsAvailable(target, range, selectionText) ? RefactoringAvailability.Available : RefactoringAvailability.NotAvailable;
		}

		private RefactoringAvailability GetAvailabilityForSelection(LanguageElement target, SourceRange range, string selectionText, RegionDirective rootRegion, CompilerDirective rootDirectives)
		{
            return ExtractMethodRefactoring.IsAvailable(target, range, selectionText, rootRegion, rootDirectives) ? RefactoringAvailability.Available : RefactoringAvailability.NotAvailable;
		}

		/// <summary>
		/// Clears the constraint range and iteration mode before cancelling, so the next picker
		/// session starts without old limits. Exceptions are logged and not rethrown.
		/// </summary>
		private void StopRefactoring()
		{
			try
			{
				if (tpPicker != null && tpPicker.IsActive)
				{
					tpPicker.ConstraintRange = SourceRange.Empty;
					tpPicker.IterationMode = IterationMode.None;
					tpPicker.Cancel();
				}
			}
			catch (Exception ex)
			{
				Log.SendException(ex);
			}
		}
		#region Extraction
		/// <summary>
		/// Does nothing when no target or info was prepared. Otherwise it passes the logical form
		/// of the saved selection to the static overload.
		/// </summary>
		private void Refactor(TargetPickerLocation location, ExtractionType type)
		{
			if (_Target == null || _EmInfo == null)
				return;
			Log.SendMsg("Target:{0}", _Target.Name);
			Log.SendMsg("Target Range:[{0},{1},{2},{3}]", _Target.StartLine, _Target.StartOffset, _Target.EndLine, _Target.EndOffset);
			TextDocument document = CodeRush.Documents.ActiveTextDocument;
			SourceRange range = _SelectionRange.LogicalRange;
			_EmInfo.TryReplaceAll = _ReplaceAll;
			Refactor(document, range, _EmInfo, location, type);
		}

		/// <summary>
		/// Groups every edit into one multi-file compound action under the Extract Method name.
		/// Closing the action and CleanUp run in the inner finally even when Refactor throws, and
		/// the exception is then logged and swallowed.
		/// </summary>
		private void ApplyRefactoring(TargetPickerLocation location, ExtractionType type)
		{
			Log.Enter("Extract Method Refactoring");
			try
			{
				ICompoundAction action = CodeRush.TextBuffers.NewMultiFileCompoundAction(DevExpress.Refactor.Core.UI.ExtractMethod.Name, true);
				try
				{
					Refactor(location, type);
				}
				finally
				{
					action.Close();
					CleanUp();
				}
			}
			catch (Exception ex)
			{
				Log.SendException("Extract Method refactoring has failed!", ex);
			}
			finally
			{
				Log.Exit();
			}
		}
		#endregion
		#region Preview
		/// <summary>
		/// For Function, the picker is limited to the saved selection. For Method, a constraint
		/// applies only when the target's parent is an object initializer with at least one entry.
		/// For example, in new T { A = f(), B = g(), C = h() } the range runs from the start of A
		/// to the start of C. Otherwise it returns empty, and ExecuteRefactoring then sets no
		/// constraint.
		/// </summary>
		private SourceRange GetPickerConstraintRange(LanguageElement pickerTarget, ExtractionType type)
		{
			if (pickerTarget == null)
				return SourceRange.Empty;
			if (type == ExtractionType.Function)
				return _SelectionRange;
			ObjectInitializerExpression objInit = pickerTarget.Parent as ObjectInitializerExpression;
			if (objInit == null || objInit.Initializers == null || objInit.Initializers.Count == 0)
				return SourceRange.Empty;
			Expression firstInitializer = objInit.Initializers[0];
			LanguageElement lastInitializer = objInit.Initializers[objInit.Initializers.Count - 1];
			return new SourceRange(firstInitializer.Range.Start, lastInitializer.Range.Start);
		}
		/// <summary>
		/// An accessor maps to its property. An anonymous method maps to the JavaScript-specific
		/// extraction target, or in other languages to its enclosing method.
		/// </summary>
		private LanguageElement GetPickerTarget(LanguageElement element, ExtractionType type)
		{
			if (element == null)
				return null;
			LanguageElement target = element;
			if (target is Accessor)
				target = target.Parent;
			else
				if (target is AnonymousMethodExpression)
					if (CodeRush.Language.IsJavaScript)
						target = ExtractMethodInfo.GetExtractionTargetForAnonymousMethod(target);
					else
						target = target.GetParentMethod();
			// A function is placed outside every type, so this climbs to the outermost type
			// declaration. For example, for a method in class Inner nested in Outer, the loop
			// moves to Inner, then to Outer, and stops because Outer has no parent type.
			if (type == ExtractionType.Function)
			{
				// first find the highest type declaration
				LanguageElement typeDeclaration = target.GetParentTypeDeclaration();
				while (typeDeclaration != null)
				{
					target = typeDeclaration;
					typeDeclaration = target.GetParentTypeDeclaration();
				}
			}

			return target;
		}
		#endregion


		/// <summary>
		/// Activates the provider, resolves the target and builds the info if it is not cached. An
		/// element in an ASP file outside a script block is extracted immediately with no picker.
		/// Otherwise the picker starts with a preview. The type passed to Start comes back as
		/// ea.State in tpPicker_TargetSelected.
		/// </summary>
		private void ExecuteRefactoring(RefactoringProvider provider, ApplyRefactoringEventArgs ea, ExtractionType type, bool replaceAll)
		{
			try
			{
				provider.Activate();
				if (!InitializeTarget(ea.SelectionRange, ea.CodeActive))
					return;
				LoadOptions();
				if (_EmInfo == null)
				{
					ExtractMethodRefactoring refactoring = new ExtractMethodRefactoring(Options, _Target, _SelectionRange, false);
					_EmInfo = refactoring.BuildExtractMethodInfo();
				}
				string title = _EmInfo.CallingSideBuilder.ToString();
				LanguageElement pickerTarget = GetPickerTarget(_Target, type);
				if (NeedToAddScript(_Target))
				{
					InsertAspScriptCode(type);
					provider.Deactivate();
					return;
				}

				// The default and result values both equal the option value, and the result is
				// what the picker receives.
				InsertCode insertCode = SourceUtils.GetInsertCodeOption(Options.InsertCode);
				InsertCode insertCodeDefault;
				InsertCode insertCodeResult;
				insertCodeDefault = insertCode;
				insertCodeResult = insertCode;
				SourceRange pickerConstraintRange = GetPickerConstraintRange(pickerTarget, type);
				if (!pickerConstraintRange.IsEmpty)
					SourceUtils.SetConstraintRange(tpPicker, pickerTarget, pickerConstraintRange);
				// Saved here so tpPicker_TargetSelected can restore the scroll position after the
				// picker moves the view.
				_ViewPosition = ea.TextView.GetPosition();
				tpPicker.Code = GetTargetPickerPreviewCode();
				_ReplaceAll = replaceAll;
				SetShortcutsHintTitle(type);
				tpPicker.Start(ea.TextView, pickerTarget, insertCodeResult, type);
			}
			catch (Exception ex)
			{
				Log.SendException(ex);
				provider.Deactivate();
			}
			finally
			{
				// Runs on every path, including after Start returns, so no constraint lingers on
				// the shared picker.
				tpPicker.ConstraintRange = SourceRange.Empty;
			}
		}

		private string GetTargetPickerPreviewCode()
		{
			string result = EmExpansionBuilder.BuildExtractedMethodExpansion(_EmInfo);
			CodeRush.StrUtil.RemoveTagsForPreview(ref result);
			string[] lines = CodeRush.StrUtil.SplitLines(result);
			if (lines == null)
				return result;
			string cutString = string.Empty;
			if (lines.Length > 10)
			{
				for (int i = 0; i < 10; i++)
					cutString += lines[i] + "\r\n";
				cutString += "...";
				return cutString;
			}
			return result;
		}

		private void SetShortcutsHintTitle(ExtractionType type)
		{
			if (type == ExtractionType.Function)
				keyHntExtractMethod.Title = DevExpress.Refactor.Core.UI.ExtractFunction.TargetingTitle;
			else
				keyHntExtractMethod.Title = DevExpress.Refactor.Core.UI.ExtractMethod.TargetingTitle;
		}

		/// <summary>
		/// True only for an element in an ASP file that has no enclosing script block.
		/// </summary>
		bool NeedToAddScript(LanguageElement node)
		{
			if (node == null || node.FileNode == null)
				return false;
			SourceFile sourceFile = node.FileNode;
			return sourceFile != null && sourceFile.IsAspFile && node.GetParent(LanguageElementType.AspScript) == null;
		}

		/// <summary>
		/// Uses the same compound-action and CleanUp pattern as ApplyRefactoring, but chooses the
		/// location itself. It takes the active element, or the parent of an HTML element, and
		/// stores the insertion point before calling Refactor with isScript true.
		/// </summary>
		void InsertAspScriptCode(ExtractionType type)
		{
			Log.Enter("Extract Method Refactoring");
			try
			{
				ICompoundAction action = CodeRush.TextBuffers.NewMultiFileCompoundAction(DevExpress.Refactor.Core.UI.ExtractMethod.Name, true);
				try
				{
					TextDocument document = CodeRush.Documents.ActiveTextDocument;
					LanguageElement pickerTarget = CodeRush.Source.Active;
					if (pickerTarget is HtmlElement)
						pickerTarget = pickerTarget.Parent;
					TargetPickerOptions pickerOptions = new TargetPickerOptions();
					TargetPickerLocation location = new TargetPickerLocation(pickerTarget, pickerOptions);
					EditPoint editPoint = location.DropTargetEditPoint(document);
					document.StoreInsertionPoint(new SourcePoint(editPoint.Line, editPoint.LineCharOffset));
					Refactor(document, _SelectionRange, _EmInfo, location, type, true);
				}
				finally
				{
					action.Close();
					CleanUp();
				}
			}
			catch (Exception ex)
			{
				Log.SendException("Extract Method refactoring has failed!", ex);
			}
			finally
			{
				Log.Exit();
			}
		}

		private ParamPreviewInfoCollection CreateParamPreviewInfoCollection(ExtractMethodInfo info)
		{
			return ExtractionPreview.CreateParamPreviewInfoCollection(info);
		}

		private void CreateCodePreviewWindow(PrepareContentPreviewEventArgs ea, string callingSideCode)
		{
			ExtractionPreview.CreateCodePreviewWindow(ea, callingSideCode, _SelectionRange);
		}

		private ExtractMethodArrowCollection GetPreviewArrows(PrepareRefactoringPreviewEventArgs ea, ExtractMethodInfo info)
		{
			return ExtractionPreview.GetPreviewArrows(ea, info);
		}
		/// <summary>
		/// Builds the info if it is missing, using the _Options field rather than the lazy
		/// property, so it relies on LoadOptions having run during the availability check. Arrows
		/// are shown and the mouse handler is subscribed only when at least one arrow exists, and
		/// the guard flags keep repeated previews from doing either twice.
		/// </summary>
		private void PreparePreview(PrepareContentPreviewEventArgs ea, bool showMethodCall)
		{
			if (_EmInfo == null)
			{
				ExtractMethodRefactoring refactoring = new ExtractMethodRefactoring(_Options, _Target, _SelectionRange, false);
				_EmInfo = refactoring.BuildExtractMethodInfo();
			}
			if (showMethodCall)
			{
				string callingSideCode = _EmInfo.GetCallingSideString();
				CreateCodePreviewWindow(ea, callingSideCode);
			}
			_ExtractMethodArrows = new ExtractMethodArrowCollection();
			_ExtractMethodArrows = GetPreviewArrows(ea, _EmInfo);
			if (_ExtractMethodArrows.Count > 0)
			{
				_ExtractMethodArrows.Invalidate();
				if (!_HandlingForegroundPaintEvent)
				{
					_HandlingForegroundPaintEvent = true;
					_ExtractMethodArrows.ShowArrows(ea.TextView);
				}
				if (!_HandlingMouseEvents)
				{
					_HandlingMouseEvents = true;
					this.EditorMouseMove += new EditorMouseEventHandler(ExtractMethodPlugIn_EditorMouseMove);
				}
			}
		}
		/// <summary>
		/// Removing a newly created delegate for the same method detaches the one added in
		/// PreparePreview, because delegates to the same target and method compare equal.
		/// </summary>
		private void HidePreview()
		{
			if (_HandlingMouseEvents)
			{
				_HandlingMouseEvents = false;
				this.EditorMouseMove -= new EditorMouseEventHandler(ExtractMethodPlugIn_EditorMouseMove);
			}
			if (_HandlingForegroundPaintEvent)
			{
				_HandlingForegroundPaintEvent = false;
			}
			if (_ExtractMethodArrows != null)
			{
				_ExtractMethodArrows.Invalidate();
				_ExtractMethodArrows.Clear();
				_ExtractMethodArrows = null;
			}
		}

		/// <summary>
		/// A null info counts as having none. Otherwise it asks the parameters helper about the
		/// extracted method.
		/// </summary>
		private bool HasPinPtrPointers(ExtractMethodInfo info)
		{
			if (info == null)
				return false;
			return ParametersHelper.HasPinPtrPointers(info.ExtractedMethod);
		}

		/// <summary>
		/// True only when the selection partly overlaps an embedded code block. It returns false at
		/// once when a block wholly contains the range. For example, a selection starting inside a
		/// block and ending in the markup contains the block's edge, so the result is true.
		/// </summary>
		private bool IntersectsWithAspNuggets(LanguageElement element, SourceRange range)
		{
			if (!(element is AspCodeEmbedding))
				return false;
			LanguageElement parent = element.Parent;
			if (parent == null)
				return false;
			LanguageElement[] nodes = SourceModelUtils.GetNodesAffectedByRange(parent, range);
			for (int i = 0, len = nodes.Length; i < len; i++)
			{
				AspCodeEmbedding nugget = nodes[i] as AspCodeEmbedding;
				if (nugget != null)
				{
					if (nugget.Contains(range))
						return false;
					if (nugget.Contains(range.Start) || nugget.Contains(range.End))
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// A method needs an enclosing type, a qualified name (a definition outside its class), or
		/// an ASP file. A function is allowed for any non-null parent.
		/// </summary>
		private bool CheckParentForExtractionType(LanguageElement parent, ExtractionType type)
		{
			if (parent == null)
				return false;
			switch (type)
			{
				case ExtractionType.Method:
					if (parent.GetParentTypeDeclaration() != null)
						return true;
					Method member = parent as Method;
					if (member != null && member.NameQualifier != null)
						return true;
					SourceFile fileNode = parent.FileNode;
					if (fileNode != null && fileNode.IsAspFile)
						return true;
					return false;
				case ExtractionType.Function:
					return true;
			}
			return false;
		}

		/// <summary>
		/// Applies only when the selection is a single expression whose text ends with the trimmed
		/// statement terminator. The end is then moved back by the terminator's length; for
		/// example, with ";" an end offset of 12 becomes 11. The end position is assumed to lie on
		/// the terminator's line.
		/// </summary>
		private static SourceRange CorrectSelectionRangeIfNeed(string text, LanguageElement target, SourceRange selectionRange)
		{
			SourceRange result = selectionRange;
			Expression s = SourceUtils.GetSelectedExpression(target, selectionRange);
			if (s != null)
			{
				// remove ';' - semicolon
				string terminator = CodeRush.Language.StatementTerminator;
				if (terminator != null)
					terminator = terminator.Trim();
				if (!string.IsNullOrEmpty(terminator))
				{
					if (text.EndsWith(terminator))
						result = new SourceRange(result.Start, new SourcePoint(result.End.Line, result.End.Offset - terminator.Length));
				}
			}
			return result;
		}

		/// <summary>
		/// Checks run in order, returning NotAvailable at the first failure: Razor view, no active
		/// element, no parent method or selection, an InitializeComponent method, the wrong parent
		/// kind, no target, partial overlap with ASP blocks, then the general test. The method also
		/// sets the shared selection, target, options and possibly the cached info, which preview
		/// and apply reuse.
		/// </summary>
		private RefactoringAvailability CheckExtractionAvailability(CheckAvailabilityEventArgs e, ExtractionType type)
		{
			RefactoringAvailability availibility = RefactoringAvailability.NotAvailable;
			if (CodeRush.Language.IsRazorView)
				return availibility;
			LanguageElement member = e.CodeActive;
			if (member == null)
				return availibility;
			bool includeLambda = CodeRush.Language.IsJavaScript;
			LanguageElement parentMethod = member.GetParentMethodOrAccessor(includeLambda);
			TextView view = e.TextView;
			TextViewSelection selection = view.Selection;
			if (parentMethod == null || view == null || !selection.Exists)
				return availibility;
			if (parentMethod is Method && parentMethod.Name == STR_InitializeComponent)
				return availibility;
			if (!CheckParentForExtractionType(parentMethod, type))
				return availibility;
			// Set before the target check, so the saved selection changes even when the result is
			// NotAvailable.
			_SelectionRange = selection.LogicalRange;
			string text = selection.Text;
			if (!InitializeTarget(e.SelectionRange, e.CodeActive))
				return availibility;
			LoadOptions();
			ExtractMethodOptions options = Options;
			LanguageElement target = _Target;
			SourceRange range = _SelectionRange;
			if (IntersectsWithAspNuggets(e.Element, _SelectionRange))
				return RefactoringAvailability.NotAvailable;
			if (GetAvailabilityForSelection(parentMethod, _SelectionRange, text) == RefactoringAvailability.NotAvailable)
				return RefactoringAvailability.NotAvailable;
			// A function lives outside the type, so a selection that references the type's
			// members, this or base is rejected.
			if( type == ExtractionType.Function){
				if (!CheckTypeMemberReferences(parentMethod as AccessSpecifiedElement, _SelectionRange))
					return RefactoringAvailability.NotAvailable;
				if(!CheckThisBaseReferences(parentMethod as AccessSpecifiedElement, _SelectionRange))
					return RefactoringAvailability.NotAvailable;
			}
			// if we've already got an ExtractMethodInfo instance,
			// check whether our Target is different
			// if it is, delete existing EmInfo and create a new one
			if (_EmInfo != null)
			{
				// The target is compared by reference, so a re-parsed element with the same text
				// still counts as different and forces a rebuild.
				if (_EmInfo.Target != _Target
					|| _EmInfo.SelectionRange != _SelectionRange)
					_EmInfo = null;
			}

			// Info is built only for targets under 1000 lines. For larger targets the check still
			// returns Available, and ExecuteRefactoring builds the info later.
			if (_EmInfo == null)
				if (_Target.Range.LineCount < 1000)
				{
					SourceRange logicalRange = CorrectSelectionRangeIfNeed(text, target, range);
					ExtractMethodRefactoring refactoring = new ExtractMethodRefactoring(options, target, logicalRange, false);
					_EmInfo = refactoring.BuildExtractMethodInfo();
				}
			if (_EmInfo != null)
			{
				if (HasPinPtrPointers(_EmInfo))
					return RefactoringAvailability.NotAvailable;
				if (CodeRush.Source.ContainsAnonymousType(_EmInfo.ExtractedMethod))
					return RefactoringAvailability.NotAvailable;
			}
			return RefactoringAvailability.Available;
		}

		/// <summary>
		/// Finds the type from the parent declaration or, for a method defined outside its class,
		/// from the type of its prototype. It returns false when the first name range of any
		/// reference to any member lies inside the selection. If no type or no members can be
		/// found, nothing is rejected.
		/// </summary>
		private bool CheckTypeMemberReferences(AccessSpecifiedElement scope, SourceRange range)
		{
			if (scope == null)
				return true;
			IElementCollection references;
			IMethodElement scopeAsMethod;
			ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
			ITypeElement type = scope.GetParentTypeDeclaration() as ITypeElement;
			if( type == null && scope is IMethodElement ){
				scopeAsMethod = (IMethodElement)scope;
				IMethodPrototypeElement prototype = resolver.FindPrototype(scopeAsMethod);
				if (prototype == null)
					return true;
				type = prototype.ParentType;
			}
			if (type == null)
				return true;
			IMemberElementCollection members = type.Members;
			if (members == null || members.Count == 0)
				return true;
			ReferenceSearcher searcher = new ReferenceSearcher(resolver);
			foreach (IMemberElement member in members){
				references = searcher.FindLiteReferences(scope, member);
				if( references != null && references.Count > 0 )
				{
					foreach (IElement reference in references ){
						SourceRange nameRange = (SourceRange)reference.NameRanges[0];
						if (range.Contains(nameRange))
							return false;
					}
				}
			}
			return true;
		}

		/// <summary>
		/// False when the selection uses this or base (Me, MyBase, MyClass) of the scope: a function
		/// extracted from it has no instance to refer to.
		/// </summary>
		private bool CheckThisBaseReferences(AccessSpecifiedElement scope, SourceRange range)
		{
			if (scope == null)
				return true;
			// Walks the elements of the scope and rejects the extraction as soon as one this or
			// base reference lies wholly inside the selection.
			foreach (LanguageElement element in new ElementEnumerable(scope, true))
			{
				if (!(element is ThisReferenceExpression || element is BaseReferenceExpression))
					continue;
				if (range.Contains(element.Range))
					return false;
			}
			return true;
		}

		/// <summary>
		/// Method is offered for C#, Basic, C/C++ and JavaScript, and Function only for C/C++ and
		/// JavaScript. Any other type yields false.
		/// </summary>
		private bool CheckLanguageID(string languageID, ExtractionType type)
		{
			switch (type)
			{
				case ExtractionType.Method:
					return ( languageID == "CSharp" ||
						languageID == "Basic" ||
						languageID == "C/C++" ||
						languageID == "JavaScript"
						);
				case ExtractionType.Function:
					return ( languageID == "C/C++" ||
						languageID == "JavaScript"
						);
			}
			return false;
		}

		/// <summary>
		/// The caret position is stored so the suggestion inserts where the paste happens.
		/// </summary>
		private void StoreSmartPasteInsertionPoint()
		{
			SourcePoint caret = CodeRush.Caret.SourcePoint;
			CodeRush.Documents.ActiveTextDocument.StoreInsertionPoint(caret);
		}

		private static void AddPrototype(Method target, string methodPrototype)
		{
			CodeRush.Source.AddPrototype(target, methodPrototype);
		}

		/// <summary>
		/// Holds the three const flags that ClearModifiers saves and RestoreModifiers puts back.
		/// </summary>
		class MethodModififiers
		{
			public bool IsConst;
			public bool IsConstVolatile;
			public bool IsMemberFunctionConst;
		};

		/// <summary>
		/// Saves and then clears the flags, so the expansion and prototype built while they are off
		/// carry none of them. The method object is the shared cached one, so Refactor restores the
		/// flags in its finally.
		/// </summary>
		private static MethodModififiers ClearModifiers(Method method)
		{
			MethodModififiers modifiers = new MethodModififiers();
			modifiers.IsConst = method.IsConst;
			modifiers.IsConstVolatile = method.IsConstVolatile;
			modifiers.IsMemberFunctionConst = method.IsMemberFunctionConst;
			method.IsConst = false;
			method.IsConstVolatile = false;
			method.IsMemberFunctionConst = false;
			return modifiers;
		}

		private static void RestoreModifiers(Method method, MethodModififiers modifiers)
		{
			method.IsConst = modifiers.IsConst;
			method.IsConstVolatile = modifiers.IsConstVolatile;
			method.IsMemberFunctionConst = modifiers.IsMemberFunctionConst;
		}

        public static void Refactor(TextDocument document, SourceRange range, ExtractMethodInfo emInfo, TargetPickerLocation location, ExtractionType type)
        {
            Refactor(document, range, emInfo, location, type, false);
        }

        /// <summary>
        /// Builds the expansion and prototype first, while the flags and name qualifier are
        /// stripped for a function. It then selects and deletes the corrected range and inserts the
        /// expansion. Source updates and a linked-identifier group bracket the edit, and the
        /// finally closes both and restores the method object on every path.
        /// </summary>
        public static void Refactor(TextDocument document, SourceRange range, ExtractMethodInfo emInfo, TargetPickerLocation location, ExtractionType type, bool isScript)
		{
			SourceRange logicalRange = range.LogicalRange;
			MethodModififiers modifiers = null;
			Expression nameQualifier = emInfo.ExtractedMethod.NameQualifier;
			if (type == ExtractionType.Function)
			{
				modifiers = ClearModifiers(emInfo.ExtractedMethod);
				emInfo.ExtractedMethod.NameQualifier = null;
			}
			string expansion = EmExpansionBuilder.BuildExpansion(location, logicalRange, emInfo, isScript);
			string prototype = EmExpansionBuilder.BuildPrototype(emInfo);
			TextView textView = document.ActiveView;
			// Correction starts from the original range and the text in it, not from the logical
			// range computed above.
			logicalRange = CorrectSelectionRangeIfNeed(document.GetText(range), emInfo.Target, range);   
			logicalRange.BindToCode(document);
			CodeRush.Source.BeginUpdate();
			IMultiLidContainerGroup linkGroup = CodeRush.LinkedIdentifiers.OpenMultiLidContainerGroup();
			try
			{
				// A prototype is added only for Method when the target is a qualified definition
				// outside its class.
				AccessSpecifiedElement parent = emInfo.Target as AccessSpecifiedElement;
				// when only one method declaration, we need add prototype to add many refactoring for little methods
				if (parent != null && parent.NameQualifier != null && type == ExtractionType.Method)
					AddPrototype(emInfo.Target as Method, prototype);
				
				textView.Selection.Set(logicalRange);
				document.DeleteText(logicalRange);
				CodeRush.TextExpansions.Insert(expansion);
				// Rebinds the selection left by the expansion so it can be set again after
				// insertion, then drops the binding.
				SourceRange logicalSelection = textView.Selection.Range;
				logicalSelection.BindToCode(document);
				textView.Selection.Set(logicalSelection);
				logicalSelection.RemoveAllBindings();
			}
			finally
			{
				if (modifiers != null)
					RestoreModifiers(emInfo.ExtractedMethod, modifiers);
				emInfo.ExtractedMethod.NameQualifier = nameQualifier;
				logicalRange.RemoveAllBindings();
				CodeRush.Source.EndUpdate();
				linkGroup.Close();
				CodeRush.LinkedIdentifiers.Invalidate(document);
			}
		}
		#endregion

		#region Event Handlers

		#region Extract Method Refactoring
		private void rpExtractMethod_CheckAvailability(object sender, CheckAvailabilityEventArgs e)
		{
			// Stores the result on the event args. The method also refreshes the shared state used
			// by the later handlers.
			e.Availability = CheckExtractionAvailability(e, ExtractionType.Method);
		}
		private void rpExtractMethod_LanguageSupported(LanguageSupportedEventArgs ea)
		{
			// Both the local language list and the product manager must allow the language.
			ea.Handled = CheckLanguageID(ea.LanguageID, ExtractionType.Method)
				    		 && DevExpress.CodeRush.Common.ProductManager.IsLanguageSupported(rpExtractMethod.ProviderName, ea.LanguageID);
		}
		private void rpExtractMethod_Execute(object sender, ApplyRefactoringEventArgs ea)
		{
			// Both Apply handlers pass false, so replace-all is never requested.
			ExecuteRefactoring(rpExtractMethod, ea, ExtractionType.Method, false);
		}
		private void rpExtractMethod_Cancel(object sender, RefactoringCancelledEventArgs e)
		{
			StopRefactoring();
		}
		private void rpExtractMethod_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
		{
			PreparePreview(ea, true);
		}
		private void rpExtractMethod_HidePreview(object sender, HideRefactoringPreviewEventArgs ea)
		{
			HidePreview();
		}
		#endregion

		#region Extract Function Provider
		private void rpExtractFunction_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
		{
			ea.Availability = CheckExtractionAvailability(ea, ExtractionType.Function);
		}

		private void rpExtractFunction_LanguageSupported(LanguageSupportedEventArgs ea)
		{
			ea.Handled = CheckLanguageID(ea.LanguageID, ExtractionType.Function);
		}

		private void rpExtractFunction_Apply(object sender, ApplyRefactoringEventArgs ea)
		{
			ExecuteRefactoring(rpExtractFunction, ea, ExtractionType.Function, false);
		}

		private void rpExtractFunction_Cancelled(object sender, RefactoringCancelledEventArgs ea)
		{
			StopRefactoring();
		}

		private void rpExtractFunction_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
		{
			PreparePreview(ea, true);
		}

		private void rpExtractFunction_HidePreview(object sender, HideRefactoringPreviewEventArgs ea)
		{
			HidePreview();
		}
		#endregion

		#region Target Picker
		private void tpPicker_TargetSelected(object sender, TargetSelectedEventArgs ea)
		{
			// The type comes back as the state object that ExecuteRefactoring passed to
			// tpPicker.Start.
			ExtractionType type = (ExtractionType)ea.State;
			try
			{
				if (_ViewPosition != null)
					_ViewPosition.Restore();
				ApplyRefactoring(ea.Location, type);
			}
			finally
			{
				// Deactivates whichever provider is active, whether or not applying succeeded.
				RefactoringProviderBase provider = CodeRush.Refactoring.Active;
				if (provider != null)
					provider.Deactivate();
			}
		}

		private void tpPicker_Canceled(object sender, EventArgs e)
		{
			try
			{
				// Must run before CleanUp, which empties the range it restores.
				RestoreSelection();
				CleanUp();
			}
			finally
			{
				RefactoringProviderBase provider = CodeRush.Refactoring.Active;
				if (provider != null)
					provider.Deactivate();
			}
		}
		#endregion

		#region Smart Paste
		private void spExtractMethod_GetSmartPasteSuggestions(object aSender, GetSmartPasteSuggestionsEventArgs ea)
		{
			// The guards run in order: option enabled, armed by a cut, clipboard entry present,
			// editor focused, context satisfied. The finally disarms the flag even on early return
			// or exception.
			if (!Options.SmartPasteIsEnabled) 
				return;
			try
			{
				if (!IsWaitingForSmartPaste ||
					CodeRush.Clipboard.LastEntry == null)
					return;
				if (!CodeRush.Editor.HasFocus)
					return;
				if (CodeRush.Context.Satisfied(STR_OnEmptyLine) != ContextResult.True)
					return;
				_IsWaitingForSmartPaste = false;
				LoadOptions();
				string suggestion = ExtractMethodRefactoring.GetSmartPasteSuggestion(Options);
				// An empty suggestion adds nothing, but the flag is still disarmed.
				if (suggestion != string.Empty)
				{
					StoreSmartPasteInsertionPoint();
					ea.AddSuggestion(suggestion, true, DevExpress.Refactor.Core.UI.ExtractMethod.SmartPasteHint, CodeRush.Options.GetFullName(typeof(OptExtractMethod)));
				}
			}
			catch (Exception ex)
			{
				Log.SendException("Exception has been raised when creating Extract Method smart paste.", ex);
			}
			finally
			{
				_IsWaitingForSmartPaste = false;
			}
		}
		#endregion

		#region PlugIn Events
		private void ExtractMethodRefactoringPlugIn_ClipboardChanged(ClipboardChangedEventArgs ea)
		{
			ClipboardEntry entry = ea.Details;
			if (entry == null)
				return;
			// Only cuts made inside the editor arm smart paste (its suggestion puts the cut code back
			// where it was to extract it); copies and external clipboard changes are ignored.
			if (!entry.FromIDE || entry.Operation != ClipboardOperation.Cut)
				return;
			LanguageElement codeActive = CodeRush.Source.CodeActive;
			if (codeActive == null)
				return;
			// The flag is armed only when the element active at the moment of the cut lies in a
			// method or accessor.
			codeActive = codeActive.GetParentMethodOrAccessor();
			if (codeActive != null)
				_IsWaitingForSmartPaste = true;
		}

		private void ExtractMethodRefactoringPlugIn_OptionsChanged(OptionsChangedEventArgs ea)
		{
			// Reloads the options and drops the cached info, which was built with the old
			// settings.
			if (ea.OptionsPages.Contains(typeof(OptExtractMethod)) || ea.OptionsPages.Contains(@"Editor\Refactoring\Early Experience"))
			{
				LoadOptions();
				_EmInfo = null;
			}
		}
		#endregion

		private void ExtractMethodPlugIn_EditorMouseMove(DevExpress.CodeRush.Core.EditorMouseEventArgs ea)
		{
			// Subscribed only while a preview shows arrows. It returns at once when there are
			// none.
			if (_ExtractMethodArrows == null || _ExtractMethodArrows.Count <= 0)
				return;
			Point requestPoint;
			requestPoint = new Point(ea.X, ea.Y);
		}
		#endregion
	}
}
