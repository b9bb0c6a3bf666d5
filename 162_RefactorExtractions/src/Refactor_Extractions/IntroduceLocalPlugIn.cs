/*
 * Offers two refactorings that replace a selected expression with a new local variable. One
 * replaces only the selection; the other replaces every matching occurrence in the enclosing
 * scope. Availability checks find the target expression from the selection and run it through a
 * chain of extraction filters. Only the replace-all availability check and the preview handlers
 * store the resulting expression in _ActiveExpression, which the execute handlers read to decide
 * whether to start the block target picker. When the picker is used, the chosen location and the
 * replace-all flag are held in fields until btpLocal_TargetSelected applies the change through
 * IntroduceLocal. Separately, every cut command is inspected: an extractable cut expression is
 * reparsed and kept, so the next smart paste request can offer an introduce-local expansion.
 */
namespace Refactor_Extractions {
	using System.Collections;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System;
	using System.Drawing;
	using System.Windows.Forms;
	using DevExpress.CodeRush.Common;
	using DevExpress.CodeRush.Core;
	using DevExpress.CodeRush.PlugInCore;
	using DevExpress.CodeRush.StructuralParser;
	using DevExpress.Refactor.Core;
	using static DevExpress.Refactor.Core.UI;
	using DevExpress.Refactor.Diagnostics;
	using DevExpress.ZenmeRix.Constants;
	using DevExpress.CodeRush.Extensions;

	[Description( "Creates new local variable initialized with the selected expression. Replaces the selection with a reference " +
		"to the newly-declared local variable." )]
	public class IntroduceLocalPlugIn : StandardPlugIn {
		/// <summary>
		/// InitializeComponent must run first, because LoadUserInterfaceText sets properties on the
		/// components it creates.
		/// </summary>
		public IntroduceLocalPlugIn() : base() {
			InitializeComponent();
			LoadUserInterfaceText();
		}
		
		/// <summary>
		/// Replaces the "$"-prefixed designer placeholder strings with text from the UI resource
		/// classes. The first argument of each ChangeBehaviorDescription call must equal the
		/// ActionName of a hint row added in InitializeComponent.
		/// </summary>
		public void LoadUserInterfaceText() {
			rpIntroduceLocal.Description = DevExpress.Refactor.Core.UI.IntroduceLocal.Description;
			rpIntroduceLocal.DisplayName = DevExpress.Refactor.Core.UI.IntroduceLocal.Name;
			ahHint.Feature = SharedText.Refactoring;
			ahHint.Text = DevExpress.Refactor.Core.UI.IntroduceLocal.Name;
			keyHntIntroduceExplainingVariable.ChangeBehaviorDescription( "Refactor Target Move Up", SharedText.MoveTargetPickerUp );
			keyHntIntroduceExplainingVariable.ChangeBehaviorDescription( "Refactor Target Move Down", SharedText.MoveTargetPickerDown );
			keyHntIntroduceExplainingVariable.ChangeBehaviorDescription( "Refactor Accept", DevExpress.Refactor.Core.UI.IntroduceLocal.DeclareAtTarget );
			keyHntIntroduceExplainingVariable.ChangeBehaviorDescription( "Refactor Cancel", SharedText.CancelThisRefactoring );
			keyHntIntroduceExplainingVariable.Key = ShortCutHint.Key;
			keyHntIntroduceExplainingVariable.Behavior = ShortCutHint.Behavior;
			keyHntIntroduceExplainingVariable.UndefinedText = ShortCutHint.UndefinedText;
			keyHntIntroduceExplainingVariable.OrText = ShortCutHint.OrText;
			keyHntIntroduceExplainingVariable.Title = DevExpress.Refactor.Core.UI.IntroduceLocal.TargetingTitle;
			spIntroduceLocal.ExtensionName = DevExpress.Refactor.Core.UI.IntroduceLocal.SmartPasteEntry;
			rpIntroduceLocalWithReplace.Description = IntroduceLocalReplaceAll.Description;
			rpIntroduceLocalWithReplace.DisplayName = IntroduceLocalReplaceAll.Name;
		}

		/// <summary>
		/// Both lifecycle overrides only call the base class; options are loaded lazily through the
		/// Options getter instead.
		/// </summary>
		public override void InitializePlugIn() {
			base.InitializePlugIn();
		}
		public override void FinalizePlugIn() {
			base.FinalizePlugIn();
		}

		/// <summary>
		/// Creates every component inside the components container and brackets its setup with
		/// BeginInit/EndInit. It also wires all event handlers. Both target pickers share
		/// keyHntIntroduceExplainingVariable as their shortcut hint. The btpLocal constraint range
		/// loaded here is replaced each time StartBlockTargetPicker runs.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( IntroduceLocalPlugIn ) );
			DevExpress.CodeRush.Core.InsertionPoint insertionPoint6 = new DevExpress.CodeRush.Core.InsertionPoint();
			DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow5 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
			DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow6 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
			DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow7 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
			DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow8 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
			DevExpress.CodeRush.Core.InsertionPoint insertionPoint7 = new DevExpress.CodeRush.Core.InsertionPoint();
			this.rpIntroduceLocal = new DevExpress.Refactor.Core.RefactoringProvider( this.components );
			this.ahHint = new DevExpress.CodeRush.PlugInCore.ActionHint( this.components );
			this.tpPicker = new DevExpress.CodeRush.PlugInCore.TargetPicker( this.components );
			this.keyHntIntroduceExplainingVariable = new DevExpress.CodeRush.Core.ShortcutsHint( this.components );
			this.spIntroduceLocal = new DevExpress.CodeRush.Extensions.SmartPasteExtension( this.components );
			this.rpIntroduceLocalWithReplace = new DevExpress.Refactor.Core.RefactoringProvider( this.components );
			this.btpLocal = new DevExpress.CodeRush.PlugInCore.BlockTargetPicker( this.components );
			( ( System.ComponentModel.ISupportInitialize )( this.rpIntroduceLocal ) ).BeginInit();
			( ( System.ComponentModel.ISupportInitialize )( this.ahHint ) ).BeginInit();
			( ( System.ComponentModel.ISupportInitialize )( this.tpPicker ) ).BeginInit();
			( ( System.ComponentModel.ISupportInitialize )( this.spIntroduceLocal ) ).BeginInit();
			( ( System.ComponentModel.ISupportInitialize )( this.rpIntroduceLocalWithReplace ) ).BeginInit();
			( ( System.ComponentModel.ISupportInitialize )( this.btpLocal ) ).BeginInit();
			( ( System.ComponentModel.ISupportInitialize )( this ) ).BeginInit();
			// 
			// rpIntroduceLocal
			// 
			this.rpIntroduceLocal.ActionHintText = "";
			this.rpIntroduceLocal.ApplicationSphere.CodeMoving = false;
			this.rpIntroduceLocal.ApplicationSphere.CodeSimplification = false;
			this.rpIntroduceLocal.ApplicationSphere.MemberSignature = false;
			this.rpIntroduceLocal.AutoActivate = true;
			this.rpIntroduceLocal.AutoUndo = true;
			this.rpIntroduceLocal.CodeIssueMessage = null;
			this.rpIntroduceLocal.Description = "$Creates new local variable initialized with the selected expression. Replaces th" +
				"e selection with a reference to the newly-declared local variable.";
			this.rpIntroduceLocal.NeedsSelection = false;
			this.rpIntroduceLocal.ParentMenu = null;
			this.rpIntroduceLocal.ProviderName = "Introduce Local";
			this.rpIntroduceLocal.Register = true;
			this.rpIntroduceLocal.RequiresSubMenuChoice = false;
			this.rpIntroduceLocal.SupportsAsyncMode = false;
			this.rpIntroduceLocal.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler( this.rpExtractExpression_CheckAvailability );
			this.rpIntroduceLocal.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpIntroduceLocal_LanguageSupported);
			this.rpIntroduceLocal.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler( this.rpExtractExpression_Execute );
			this.rpIntroduceLocal.Cancelled += new DevExpress.Refactor.Core.RefactoringCancelledEventHandler( this.rpIntroduceLocal_Cancel );
			this.rpIntroduceLocal.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler( this.rpIntroduceLocal_PreparePreview );
			// 
			// ahHint
			// 
			this.ahHint.Color = System.Drawing.Color.Red;
			this.ahHint.Feature = "$Refactoring";
			this.ahHint.OptionsPath = null;
			this.ahHint.ResetDisplayCountOnStartup = false;
			this.ahHint.Text = "$Introduce Local";
			// 
			// tpPicker
			// 
			this.tpPicker.BigHint = null;
			this.tpPicker.Code = null;
			insertionPoint6.ArrowFillColor = System.Drawing.Color.Red;
			insertionPoint6.ArrowFillOpacity = ( ( byte )( 30 ) );
			insertionPoint6.ArrowLineColor = System.Drawing.Color.Red;
			insertionPoint6.LineColor = System.Drawing.Color.Red;
			insertionPoint6.LineOpacity = ( ( byte )( 200 ) );
			this.tpPicker.InsertionPoint = insertionPoint6;
			this.tpPicker.IsModalMode = true;
			this.tpPicker.ShortcutsHint = this.keyHntIntroduceExplainingVariable;
			this.tpPicker.ShowHint = true;
			this.tpPicker.TargetSelected += new DevExpress.CodeRush.PlugInCore.TargetSelectedEventHandler( this.tpPicker_TargetSelected );
			// 
			// keyHntIntroduceExplainingVariable
			// 
			this.keyHntIntroduceExplainingVariable.AnimationSpeed = DevExpress.CodeRush.Core.AnimationSpeed.Fastest;
			this.keyHntIntroduceExplainingVariable.Behavior = "Behavior";
			this.keyHntIntroduceExplainingVariable.FeatureDetail = null;
			this.keyHntIntroduceExplainingVariable.Key = "Key";
			shortcutsHintRow5.ActionName = "Refactor Target Move Up";
			shortcutsHintRow5.Behavior = "$Move the target picker <b>up</b>.";
			shortcutsHintRow5.Icon = DevExpress.CodeRush.Core.BehaviorIcon.None;
			shortcutsHintRow5.RowName = "";
			shortcutsHintRow5.RowStyle = DevExpress.CodeRush.Core.RowStyle.Default;
			shortcutsHintRow6.ActionName = "Refactor Target Move Down";
			shortcutsHintRow6.Behavior = "$Move the target picker <b>down</b>.";
			shortcutsHintRow6.Icon = DevExpress.CodeRush.Core.BehaviorIcon.None;
			shortcutsHintRow6.RowName = "";
			shortcutsHintRow6.RowStyle = DevExpress.CodeRush.Core.RowStyle.Altered;
			shortcutsHintRow7.ActionName = "Refactor Accept";
			shortcutsHintRow7.Behavior = "$<b>Declare the new variable</b> at the target location.";
			shortcutsHintRow7.Icon = DevExpress.CodeRush.Core.BehaviorIcon.Accept;
			shortcutsHintRow7.RowName = "";
			shortcutsHintRow7.RowStyle = DevExpress.CodeRush.Core.RowStyle.Default;
			shortcutsHintRow8.ActionName = "Refactor Cancel";
			shortcutsHintRow8.Behavior = "$<b>Cancel</b> this refactoring.";
			shortcutsHintRow8.Icon = DevExpress.CodeRush.Core.BehaviorIcon.Cancel;
			shortcutsHintRow8.RowName = "";
			shortcutsHintRow8.RowStyle = DevExpress.CodeRush.Core.RowStyle.Required;
			this.keyHntIntroduceExplainingVariable.Shortcuts.Add( shortcutsHintRow5 );
			this.keyHntIntroduceExplainingVariable.Shortcuts.Add( shortcutsHintRow6 );
			this.keyHntIntroduceExplainingVariable.Shortcuts.Add( shortcutsHintRow7 );
			this.keyHntIntroduceExplainingVariable.Shortcuts.Add( shortcutsHintRow8 );
			this.keyHntIntroduceExplainingVariable.Title = "$Introduce Local";
			this.keyHntIntroduceExplainingVariable.UserGuidePage = null;
			// 
			// spIntroduceLocal
			// 
			this.spIntroduceLocal.Description = "";
			this.spIntroduceLocal.ExtensionName = "$Introduce Local Refactoring";
			this.spIntroduceLocal.Register = true;
			this.spIntroduceLocal.GetSmartPasteSuggestions += new DevExpress.CodeRush.Extensions.GetSmartPasteSuggestionsHandler( this.spIntroduceLocal_GetSmartPasteSuggestions );
			// 
			// rpIntroduceLocalWithReplace
			// 
			this.rpIntroduceLocalWithReplace.ActionHintText = "";
			this.rpIntroduceLocalWithReplace.ApplicationSphere.CodeMoving = true;
			this.rpIntroduceLocalWithReplace.ApplicationSphere.CodeSimplification = false;
			this.rpIntroduceLocalWithReplace.ApplicationSphere.MemberSignature = false;
			this.rpIntroduceLocalWithReplace.AutoActivate = true;
			this.rpIntroduceLocalWithReplace.AutoUndo = true;
			this.rpIntroduceLocalWithReplace.CodeIssueMessage = null;
			this.rpIntroduceLocalWithReplace.Description = "$Creates new local variable initialized with the selected expression. Replaces al" +
				"l occurences of the expression inside this code block with a reference to the ne" +
				"wly-declared local variable.";
			this.rpIntroduceLocalWithReplace.NeedsSelection = false;
			this.rpIntroduceLocalWithReplace.ParentMenu = null;
			this.rpIntroduceLocalWithReplace.ProviderName = "Introduce Local (replace all)";
			this.rpIntroduceLocalWithReplace.Register = true;
			this.rpIntroduceLocalWithReplace.RequiresSubMenuChoice = false;
			this.rpIntroduceLocalWithReplace.SupportsAsyncMode = false;
			this.rpIntroduceLocalWithReplace.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler( this.rpIntroduceLocalWithReplace_CheckAvailability );
			this.rpIntroduceLocalWithReplace.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpIntroduceLocalWithReplace_LanguageSupported);
			this.rpIntroduceLocalWithReplace.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler( this.rpIntroduceLocalWithReplace_Execute );
			this.rpIntroduceLocalWithReplace.Cancelled += new DevExpress.Refactor.Core.RefactoringCancelledEventHandler( this.rpIntroduceLocalWithReplace_Cancel );
			this.rpIntroduceLocalWithReplace.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler( this.rpIntroduceLocalWithReplace_ShowPreview );
			// 
			// btpLocal
			// 
			this.btpLocal.BigHint = null;
			this.btpLocal.Code = null;
			this.btpLocal.ConstraintRange = ( ( DevExpress.CodeRush.StructuralParser.SourceRange )( resources.GetObject( "btpLocal.ConstraintRange" ) ) );
			insertionPoint7.ArrowFillColor = System.Drawing.Color.Red;
			insertionPoint7.ArrowFillOpacity = ( ( byte )( 30 ) );
			insertionPoint7.ArrowLineColor = System.Drawing.Color.Red;
			insertionPoint7.LineColor = System.Drawing.Color.Red;
			insertionPoint7.LineOpacity = ( ( byte )( 200 ) );
			this.btpLocal.InsertionPoint = insertionPoint7;
			this.btpLocal.IsModalMode = true;
			this.btpLocal.IterationMode = DevExpress.CodeRush.PlugInCore.IterationMode.Wrap;
			this.btpLocal.ShortcutsHint = this.keyHntIntroduceExplainingVariable;
			this.btpLocal.IterateElement += new DevExpress.CodeRush.PlugInCore.IterateElementEventHandler( this.btpLocal_IterateElement );
			this.btpLocal.TargetSelected += new DevExpress.CodeRush.PlugInCore.TargetSelectedEventHandler( this.btpLocal_TargetSelected );
			// 
			// IntroduceLocalPlugIn
			// 
			this.CommandExecuting += new DevExpress.CodeRush.Core.CommandExecutingEventHandler( this.IntroduceLocalPlugIn_CommandExecuting );
			this.OptionsChanged += new DevExpress.CodeRush.Core.OptionsChangedEventHandler( this.IntroduceLocalPlugIn_OptionsChanged );
			( ( System.ComponentModel.ISupportInitialize )( this.rpIntroduceLocal ) ).EndInit();
			( ( System.ComponentModel.ISupportInitialize )( this.ahHint ) ).EndInit();
			( ( System.ComponentModel.ISupportInitialize )( this.tpPicker ) ).EndInit();
			( ( System.ComponentModel.ISupportInitialize )( this.spIntroduceLocal ) ).EndInit();
			( ( System.ComponentModel.ISupportInitialize )( this.rpIntroduceLocalWithReplace ) ).EndInit();
			( ( System.ComponentModel.ISupportInitialize )( this.btpLocal ) ).EndInit();
			( ( System.ComponentModel.ISupportInitialize )( this ) ).EndInit();
		}
		DevExpress.CodeRush.PlugInCore.ActionHint ahHint;
		DevExpress.CodeRush.PlugInCore.TargetPicker tpPicker;
		DevExpress.CodeRush.Extensions.SmartPasteExtension spIntroduceLocal;
		DevExpress.Refactor.Core.RefactoringProvider rpIntroduceLocal;
		IContainer components;
		/// <summary>
		/// Cached options; while null, the next Options read loads them.
		/// </summary>
		private IntroduceLocalOptions _Options;
		/// <summary>
		/// Set by the cut handler only when the cut expression passes the availability check. It is
		/// cleared after every smart paste request and on cancel, so one cut yields at most one
		/// suggestion.
		/// </summary>
		private bool _WaitingForSmartPaste;
		DevExpress.Refactor.Core.RefactoringProvider rpIntroduceLocalWithReplace;
		DevExpress.CodeRush.Core.ShortcutsHint keyHntIntroduceExplainingVariable;
		#region Smart Paste
		/// <summary>
		/// After an extractable cut, holds an expression freshly parsed from the cut text rather
		/// than the node from the document tree.
		/// </summary>
		private Expression _CutExpression;
		/// <summary>
		/// Reset to empty on each cut command and passed along to GetSmartPasteExpansion.
		/// </summary>
		private string _CutExpressionFullTypeName;
		#endregion Smart Paste
		/// <summary>
		/// Occurrence list cached for the replace-all preview. The replace-all availability check
		/// clears it, so each new check recomputes it.
		/// </summary>
		private LanguageElementCollection _PreviewReferences;
		/// <summary>
		/// Written by the replace-all availability check (only on success) and by both preview
		/// handlers. The execute handlers test it to choose between the picker and an immediate
		/// apply.
		/// </summary>
		private Expression _ActiveExpression;
		DevExpress.CodeRush.PlugInCore.BlockTargetPicker btpLocal;
		/// <summary>
		/// Remembers which refactoring started the block picker, because the apply happens later in
		/// btpLocal_TargetSelected.
		/// </summary>
		private bool _ReplaceAll;
		/// <summary>
		/// Assigned only in btpLocal_TargetSelected and passed to IntroduceLocal.Refactor on every
		/// apply.
		/// </summary>
		private TargetPickerLocation _PickerLocation;
		private DevExpress.CodeRush.StructuralParser.SourcePoint _DeclarationPoint;

		/// <summary>
		/// True only when the variable is declared directly by a for statement, as in its
		/// initializer.
		/// </summary>
		private bool IsForLoopVariable( BaseVariable variable ) {
			if( variable == null )
				return false;
			return variable.Parent is For;
		}

		/// <summary>
		/// Literals that are case labels or sit inside a parameter are rejected. An active literal
		/// is also rejected when it is already the whole initializer of a non-for variable.
		/// Non-active occurrences skip that last test, so replace-all may still include initializer
		/// literals.
		/// </summary>
		private bool PrimitiveCanBeExtracted( Expression expression, bool isActiveExpression ) {
			if( expression == null )
				return false;
			if( expression.Parent is Case )
				return false;
			if( expression.GetParent( LanguageElementType.ParamIdentifier ) is Param )
				return false;
			return !isActiveExpression || !IsInitExpression( expression );
		}

		/// <summary>
		/// Scans the variable's reference list and reports a hit when any reference's range lies
		/// inside the expression's range. Entries that are not LanguageElements are ignored.
		/// </summary>
		private bool IsVariableReferencedInside( BaseVariable var, Expression expression ) {
			if( var == null || expression == null )
				return false;
			ArrayList references = var.References;
			if( references == null )
				return false;
			int nCount = references.Count;
			for( int i = 0 ; i < nCount ; i++ ) {
				LanguageElement refElement = references[ i ] as LanguageElement;
				if( refElement != null )
					if( expression.Range.Contains( refElement.Range ) )
						return true;
			}
			return false;
		}

		/// <summary>
		/// Only ElementReferenceExpression references flagged IsModified count. A write anywhere
		/// inside the loop element qualifies, header included.
		/// </summary>
		private bool IsVariableModifiedInsideLoop( LanguageElement loop, BaseVariable var ) {
			if( loop == null || var == null )
				return false;
			var references = var.References;
			if( references == null || references.Count == 0 )
				return false;
			var nCount = references.Count;
			for( var i = 0 ; i < nCount ; i++ ) {
				var refElement = references[ i ] as ElementReferenceExpression;
				if( refElement != null )
					if( refElement.IsModified && loop.Contains( refElement ) )
						return true;
			}
			return false;
		}

		/// <summary>
		/// Keeps locals whose range ends before the loop starts, or which are declared in the
		/// loop's detail nodes, such as a for initializer. Locals declared in the loop body are
		/// left out.
		/// </summary>
		private LanguageElementCollection GetOutsideLoopLocals( ArrayList locals, LanguageElement loop ) {
			if( locals == null || loop == null )
				return LanguageElementCollection.Empty;
			var retVal = new LanguageElementCollection();
			var nCount = locals.Count;
			for( var i = 0 ; i < nCount ; i++ ) {
				var var = locals[ i ] as BaseVariable;
				if( var != null )
					if( var.EndsBefore( loop.Range.Start ) || loop.HasInDetails( var ) )
						retVal.Add( var );
			}
			return retVal;
		}

		/// <summary>
		/// Collects every local of the enclosing method or accessor, narrows them to those declared
		/// outside or in the header of the loop, then keeps the ones written inside the loop.
		/// </summary>
		private LanguageElementCollection GetVariablesChangedByTheLoop( LanguageElement loop ) {
			if( loop == null )
				return LanguageElementCollection.Empty;
			var retVal = new LanguageElementCollection();
			var locals = SourceModelUtils.CollectLocalDeclarations( loop.GetParentMethodOrAccessor() );
			var outsideLocals = GetOutsideLoopLocals( locals, loop );
			var nCount = outsideLocals.Count;
			for( var i = 0 ; i < nCount ; i++ ) {
				var element = outsideLocals[ i ];
				if( element != null )
					if( IsVariableModifiedInsideLoop( loop, element as BaseVariable ) )
						retVal.Add( element );
			}
			return retVal;
		}

		/// <summary>
		/// Example: for while (i &lt; n) { i++; }, i is declared before the loop and modified in
		/// it. The condition i &lt; n references i, so this returns true.
		/// </summary>
		private bool LoopExpressionIsChanged( LanguageElement loop, Expression expression ) {
			if( loop == null || expression == null )
				return false;
			var modifiedVariables = GetVariablesChangedByTheLoop( loop );
			if( modifiedVariables == null )
				return false;
			var nCount = modifiedVariables.Count;
			for( var i = 0 ; i < nCount ; i++ ) {
				var var = modifiedVariables[ i ] as BaseVariable;
				if( var != null )
					if( IsVariableReferencedInside( var, expression ) )
						return true;
			}
			return false;
		}

		/// <summary>
		/// The test applies only when the expression's direct parent is a loop statement and the
		/// expression is one of its detail nodes, such as the condition. Everything else returns
		/// true. Tracing while (i &lt; n) { i++; } gives false, because i changes on each
		/// iteration.
		/// </summary>
		private bool CanExtractLoopExpression( Expression expression ) {
			if( expression == null )
				return false;
			var loop = expression.Parent;
			if( loop == null )
				return false;
			if( !SourceUtils.IsLoopStatement( loop ) )
				return true;
			if( !loop.HasInDetails( expression ) )
				return true;
			return !LoopExpressionIsChanged( loop, expression );
		}

		private bool IsInsideCatch( Expression expression ) {
			if( expression == null )
				return false;
			return expression.GetParentStatementOrVariable() is Catch;
		}

		/// <summary>
		/// Matches a direct initializer or one wrapped in a single pair of parentheses. For
		/// example, a + b counts for int x = (a + b).
		/// </summary>
		private bool IsVariableInitializedWith( InitializedValue variable, Expression expression ) {
			if( variable == null || expression == null )
				return false;
			if( variable.Expression == expression )
				return true;
			if( variable.Expression is ParenthesizedExpression )
				if( ( ( ParenthesizedExpression )variable.Expression ).Expression == expression )
					return true;
			return false;
		}

		/// <summary>
		/// Rejects the inside of a parenthesized expression that is the qualifier of a method call.
		/// Selecting a + b in (a + b).ToString() therefore returns false.
		/// </summary>
		private bool CanBeExtractedFromParens( Expression expression ) {
			if( expression == null )
				return false;
			var parent = expression.Parent;
			if( !( parent is ParenthesizedExpression ) )
				return true;
			var methodCallExpr = parent.Parent as MethodCallExpression;
			if( methodCallExpr != null && methodCallExpr.Qualifier == parent )
				return false;
			var methodCall = parent.Parent as MethodCall;
			if( methodCall != null && methodCall.Qualifier == parent )
				return false;
			return true;
		}

		/// <summary>
		/// Resolves the simple names found inside the range against the given scope and returns the
		/// declarations they refer to.
		/// </summary>
		private IElement[] GetSimpleDeclarations( LanguageElement scope, SourceRange range ) {
			var filter = new SimpleNameFilter( range );
			var resolver = new ScopeReferencesResolver( filter );
			var references = resolver.Resolve( scope );
			return references.Declarations;
		}

		/// <summary>
		/// Fails when the expression uses a query range variable declared outside the expression
		/// itself. A range variable declared inside the selected expression is allowed.
		/// </summary>
		private bool CanBeExtractedFromQuery( Expression expression ) {
			if( expression == null )
				return false;
			var statement = expression.GetParentStatementOrVariable();
			if( statement == null )
				return true;
			var declarations = GetSimpleDeclarations( statement, expression.Range );
			if( declarations == null )
				return true;
			foreach( IElement declaration in declarations )
				if( declaration is IQueryIdent )
					if( !declaration.IsParentedBy( expression ) )
						return false;
			return true;
		}

		/// <summary>
		/// True only for local variable declarations or parameters whose first range starts after
		/// the statement's start.
		/// </summary>
		private bool IsDeclaredAfter( IElement declaration, LanguageElement stmt ) {
			var stmtStartRange = stmt.Range.Start;
			var declarationRange = declaration.FirstRange.ToSourceRange();
			return ( declaration is IVariableDeclarationStatement || declaration is IParameterElement )
				&& declarationRange.StartsAfter( stmtStartRange.Line, stmtStartRange.Offset );
		}

		private bool IsDeclaredAfter( IElement[] declarations, LanguageElement stmt ) {
			foreach( IElement declaration in declarations )
				if( IsDeclaredAfter( declaration, stmt ) )
					return true;
			return false;
		}

		/// <summary>
		/// Only an expression-bodied lambda with a single node is checked. Within it, the
		/// expression must reference no name that resolves inside the lambda, such as its
		/// parameters.
		/// </summary>
		private bool CanBeExtractedFromLambda( Expression expression ) {
			if( expression == null )
				return false;
			var lambda = expression.GetParent( LanguageElementType.LambdaExpression ) as LambdaExpression;
			if( lambda == null )
				return true;
			if( lambda.NodeCount > 1 )
				return true;
			if( lambda.FirstNode as Expression == null )
				return true;
			var declartaions = GetSimpleDeclarations( lambda, expression.Range );
			return declartaions == null || declartaions.Length == 0;
		}

		/// <summary>
		/// Walks the PreviousVariable chain, the earlier declarators of the same declaration, and
		/// returns them nearest first. The Hashtable stops the walk if the chain ever revisits a
		/// variable.
		/// </summary>
		private IEnumerable<BaseVariable> GetPreviousVariables( Variable variable ) {
			if( variable == null )
				return new List<BaseVariable>();
			var retVal = new List<BaseVariable>();
			var cache = new Hashtable();
			var prev = variable;
			while( prev.PreviousVariable != null ) {
				if( cache.Contains( prev ) )
					break;
				cache.Add( prev, prev );
				prev = prev.PreviousVariable;
				retVal.Add( prev );
			}
			return retVal;
		}

		/// <summary>
		/// For a declarator in a multi-variable declaration, rejects expressions that reference
		/// earlier declarators in that list. Example: in int a = 1, b = a + 2; selecting a + 2
		/// finds a among the previous variables and returns false.
		/// </summary>
		private bool CanBeExtractedFromVariableList( Expression expression ) {
			if( expression == null )
				return false;
			var variable = expression.GetParentStatementOrVariable() as Variable;
			if( variable == null || !variable.IsInDeclarationList )
				return true;
			var unusableReferences = GetPreviousVariables( variable );
			return !ParametersHelper.ContainsLocalReferences( expression.GetParentCodeBlock(), expression.Range, unusableReferences );
		}

		/// <summary>
		/// Strips any depth of parentheses, so ((x)) yields x; a null argument yields null.
		/// </summary>
		private Expression GetInnerExpresssion( Expression expression ) {
			if( expression == null )
				return null;
			var parens = expression as ParenthesizedExpression;
			if( parens == null )
				return expression;
			return GetInnerExpresssion( parens.Expression );
		}

		/// <summary>
		/// Rejects only throw null, including parenthesized forms such as throw (null). Any other
		/// throw expression, and any expression outside a throw, passes.
		/// </summary>
		private bool CanBeExtractedFromThrow( Expression expression ) {
			if( !( expression.GetParentStatementOrVariable() is Throw ) )
				return true;
			var innerExpression = GetInnerExpresssion( expression );
			if( innerExpression == null )
				return true;
			var primiteveExpresssion = innerExpression as PrimitiveExpression;
			return primiteveExpresssion == null || !primiteveExpresssion.IsNullLiteral;
		}

		/// <summary>
		/// True when the expression is the possibly parenthesized initializer of its enclosing
		/// initialized value, unless that value is a for-loop variable.
		/// </summary>
		private bool IsInitExpression( Expression expression ) {
			if( expression == null )
				return false;
			var parentStatement = expression.GetParentStatementOrVariable();
			if( parentStatement is InitializedValue ) {
				var parentVar = ( InitializedValue )parentStatement;
				if( IsVariableInitializedWith( parentVar, expression ) && !IsForLoopVariable( parentVar ) )
					return true;
			}
			return false;
		}

		private bool IsInsideConstructorInit( Expression expression ) {
			if( expression == null )
				return false;
			return expression.GetParent( LanguageElementType.ConstructorInitializer ) is ConstructorInitializer;
		}

		/// <summary>
		/// Checks run in order and stop at the first failure. Literal primitives are decided by
		/// PrimitiveCanBeExtracted alone and skip every later check. The loop-condition check is
		/// waived when the enclosing statement is a foreach.
		/// </summary>
		private bool CanBeExtracted( Expression expression, bool isActiveExpression ) {
			if( IsInsideConstructorInit( expression ) )
				return false;
			if( !CanBeExtractedFromThrow( expression ) )
				return false;
			if( expression is PrimitiveExpression )
				return PrimitiveCanBeExtracted( expression, isActiveExpression );
			if( !ExtractionUtils.ExpressionCanBeExtracted( expression, isActiveExpression ) )
				return false;
			if( expression.Parent is LambdaExpression )
				return false;

			var statement = expression.GetParentStatementOrVariable();
			if( statement is Param )
				return false;

			if( !CanBeExtractedFromParens( expression ) )
				return false;
			if( !CanExtractLoopExpression( expression ) && !( statement is ForEach ) )
				return false;
			if( IsInsideCatch( expression ) )
				return false;
			if( !CanBeExtractedFromQuery( expression ) )
				return false;
			if( !CanBeExtractedFromVariableList( expression ) )
				return false;
			if( IsInsideConstructorInit( expression ) )
				return false;
			return true;
		}

		/// <summary>
		/// Lets availability proceed without a selection when the caret is on a string literal.
		/// </summary>
		private bool IsStringPrimitive( LanguageElement element ) {
			var prim = element as PrimitiveExpression;
			return prim != null && prim.PrimitiveType == PrimitiveType.String;
		}

		/// <summary>
		/// Scope overload used by replace-all. The active expression must first pass the selection
		/// check. Then every matching occurrence in the scope must pass CanBeExtracted, with only
		/// the active one checked strictly. At least two occurrences are required; on success the
		/// active expression is stored in _ActiveExpression.
		/// </summary>
		private RefactoringAvailability CheckAvailabilityForEpxression( LanguageElement scope, Expression expression, TextViewSelection selection, TextDocument document ) {
			SourceUtils.AttachToSourceTree( expression );
			try {
				if( scope == null || expression == null )
					return RefactoringAvailability.NotAvailable;
				if( CheckAvailabilityForEpxression( expression, selection, document ) != RefactoringAvailability.Available )
					return RefactoringAvailability.NotAvailable;
				var elements = IntroduceLocal.GetExpressionsToReplace( scope, expression );
				// A single occurrence means replace-all would do nothing beyond the plain
				// refactoring, so fewer than two is not available.
				if( elements.Count >= 2 ) {
					foreach( Expression expr in elements )
						if( !CanBeExtracted( expr, expr == expression ) )
							return RefactoringAvailability.NotAvailable;
					_ActiveExpression = expression;
					return RefactoringAvailability.Available;
				}
				return RefactoringAvailability.NotAvailable;
			}
			finally {
				SourceUtils.DetachFromSourceTree( expression );
			}
		}

		/// <summary>
		/// Selection overload. With no selected text, it uses the expression's own range and text,
		/// so a caret-only request is compared against the expression itself. The expression must
		/// be fully selected and pass the strict CanBeExtracted check.
		/// </summary>
		private RefactoringAvailability CheckAvailabilityForEpxression( Expression expression, TextViewSelection selection, TextDocument document ) {
			if( expression == null )
				return RefactoringAvailability.NotAvailable;
			if( selection == null || document == null )
				return RefactoringAvailability.NotAvailable;
			var selectedText = selection.Text;
			var selectionRange = selection.LogicalRange;
			if( selectedText == null || selectedText.Length == 0 ) {
				selectionRange = expression.Range;
				selectedText = document.GetText( selectionRange );
			}
			var fullySelected = SourceUtils.IsFullySelected( selectedText, expression, selectionRange, true );
			if( CanBeExtracted( expression, true ) && fullySelected )
				return RefactoringAvailability.Available;
			return RefactoringAvailability.NotAvailable;
		}

		/// <summary>
		/// The suggestion requires all of the following: a cut performed inside the IDE, a cut
		/// point after the caret in the active document, and a caret that is not on an empty line
		/// and sits in code outside comments and strings. The cut point's line must still have
		/// text, and it must lie within the method or property containing the active code.
		/// </summary>
		private bool IsSmartPasteAvailabe( ClipboardEntry entry, Expression expression ) {
			if( entry == null )
				return false;
			if( !entry.FromIDE )
				return false;
			if( entry.Operation != ClipboardOperation.Cut )
				return false;
			if( !entry.HasAnchor && !entry.HasDocument )
				return false;
			var caretPoint = CodeRush.Caret.SourcePoint;
			// Paste must happen above the original cut point; a caret at or after the anchor
			// rejects the suggestion.
			if( entry.AnchorPoint <= caretPoint )
				return false;
			// Any context result other than a definite No, including an undetermined one, disables
			// the suggestion.
			if( CodeRush.Context.Satisfied( "Editor\\Line\\OnEmptyLine" ) != ContextResult.No )
				return false;
			var doc = CodeRush.Documents.ActiveTextDocument;
			if( doc != entry.Document )
				return false;
			var lineText = doc.GetLine( entry.AnchorPoint.Line );
			lineText = lineText.Trim();
			if( lineText == null || lineText.Length == 0 )
				return false;
			var activeCode = CodeRush.Source.CodeActive;
			if( activeCode == null )
				return false;
			var target = activeCode.GetParentMethodOrProperty();
			if( target == null )
				return false;
			if( !target.Contains( entry.AnchorPoint ) )
				return false;
			if( !CodeRush.Caret.InsideCode )
				return false;
			if( CodeRush.Caret.InsideComment || CodeRush.Caret.InsideString )
				return false;
			return true;
		}

		/// <summary>
		/// Temporarily hangs the parsed cut expression under the node at the cut point, so
		/// IntroduceLocal can resolve it in that context. The finally block detaches it and ends
		/// the source update even if generation throws. Returns an empty string when there is no
		/// active view or node.
		/// </summary>
		private string GetSmartPasteExpansion( ClipboardEntry entry, Expression expression, string fullTypeName ) {
			var textView = CodeRush.TextViews.Active;
			if( entry == null || textView == null )
				return string.Empty;
			var expr = expression;
			var to = CodeRush.Source.GetNodeAt( entry.AnchorPoint );
			if( to == null )
				return string.Empty;
			to.AddDetailNode( expr );
			CodeRush.Source.BeginUpdate();
			try {
				var refactoring = new IntroduceLocal( Options );
				return refactoring.GetIntroduceLocalSmartPaste( expr, to, entry.Text );
			}
			finally {
				to.RemoveDetailNode( expr );
				CodeRush.Source.EndUpdate();
			}
		}

		#region Apply refactoring
		/// <summary>
		/// The scope is the enclosing method or accessor, then an anonymous method, then a script
		/// scope; with none, nothing happens. The expression is rederived from the current
		/// selection rather than taken from _ActiveExpression. It stays attached to the source tree
		/// only while IntroduceLocal rewrites the document.
		/// </summary>
		private void Refactor( bool replaceAll ) {
			var activeElement = CodeRush.Source.CodeActive;
			if( activeElement == null )
				return;
			var parent = activeElement.GetParentMethodOrAccessor();
			if( parent == null )
				parent = activeElement.GetParentAnonymousExpression();
			if( parent == null && ScriptScopeModel.IsSuitableUsage( activeElement ) )
				parent = ScriptScopeModel.GetParentScope( activeElement ) as LanguageElement;
			if( parent == null )
				return;
			SourceRange range;
			Expression expression;
			GetTargetExpression( parent, activeElement, CodeRush.TextViews.Active.Selection, out expression, out range );
			if( expression == null )
				return;
			SourceUtils.AttachToSourceTree( expression );
			try {
				var refactoring = new IntroduceLocal( Options );
                var doc = CodeRush.Documents.ActiveTextDocument;
				refactoring.Refactor( expression, doc, _PickerLocation, replaceAll );
			}
			finally {
				SourceUtils.DetachFromSourceTree( expression );
			}
		}
		/// <summary>
		/// Every apply path, from direct execution or from either picker, funnels through here.
		/// </summary>
		private void ApplyRefactoring( bool replaceAll ) {
			Refactor( replaceAll );
		}
		#endregion Apply refactoring
		/// <summary>
		/// Tries three sources in turn: an expression fully covered by the selection, then the
		/// active element if it is a literal primitive (range becomes its own), then an XML literal
		/// in the range. Both outputs start empty and null, so early returns leave them in that
		/// state.
		/// </summary>
		private void GetTargetExpression( LanguageElement parent, LanguageElement active, TextViewSelection selection, out Expression expression, out SourceRange range ) {
			range = SourceRange.Empty;
			expression = null;
			if( active == null || selection == null )
				return;
			range = selection.LogicalRange;
			expression = SourceUtils.GetSelectedExpression( parent, range );
			if( expression == null && active is PrimitiveExpression ) {
				expression = ( PrimitiveExpression )active;
				range = expression.Range;
			}
			if( expression == null )
				expression = ExtractionUtils.GetSelectedXmlLiteral( parent, range );
		}
		#region Introduce Local
		/// <summary>
		/// The plain refactoring checks only the selected occurrence and does not set
		/// _ActiveExpression.
		/// </summary>
		private void rpExtractExpression_CheckAvailability( object sender, CheckAvailabilityEventArgs ea ) {
			ea.Availability = GetIntroduceLocalAvailability( ea, false );
		}
		/// <summary>
		/// IntroduceLocal computes where it would declare the variable. The picker is then limited
		/// to the span from the start of the target member's block code to the start of the
		/// declaration's container, or of the active expression when there is no container.
		/// GetRefactoringInfo must return a target castable to both Member and
		/// DelimiterCapableBlock.
		/// </summary>
		void StartBlockTargetPicker( TextView textView, TextDocument document ) {
			IntroduceLocal refactoring = new IntroduceLocal( Options );
			LanguageElement target;
			LanguageElementCollection exressions;
			CodeInsertionPoint declarationPoint;
			string invocation;
			string declaration;
			refactoring.GetRefactoringInfo( _ActiveExpression, document, _ReplaceAll, out target, out exressions, out declarationPoint, out invocation, out declaration );
			_DeclarationPoint = declarationPoint.Point;
			LanguageElement container = declarationPoint.Element;
			btpLocal.ConstraintRange = new SourceRange( ( ( DelimiterCapableBlock )( Member )target ).BlockCodeRange.Start, ( container ?? _ActiveExpression ).Range.Start );
			btpLocal.Start( textView, ( container == null ) ? _ActiveExpression : container );
		}

		/// <summary>
		/// In picker mode with a known active expression, the apply is deferred to
		/// btpLocal_TargetSelected. With no active expression it applies at once. _ReplaceAll is
		/// set first because the picker handler reads it later.
		/// </summary>
		private void rpExtractExpression_Execute( object sender, ApplyRefactoringEventArgs ea ) {
			if( Options.VariablePosition == VariablePosition.UsePicker ) {
				_ReplaceAll = false;
				if( _ActiveExpression == null ) {
					ApplyRefactoring( _ReplaceAll );
					return;
				}
				StartBlockTargetPicker( ea.TextView, ea.TextDocument );
				return;
			}
			ApplyRefactoring( false );
		}
		#endregion Introduce Local
		#region Introduce Local (with replace)
		/// <summary>
		/// Cancelling drops any pending smart paste so a later paste does not offer it.
		/// </summary>
		private void rpIntroduceLocal_Cancel( object sender, RefactoringCancelledEventArgs e ) {
			_WaitingForSmartPaste = false;
		}
		/// <summary>
		/// Needs the option enabled, editor focus and a pending cut. Failures are logged, not
		/// rethrown. The finally block clears the pending flag whatever happens, so each cut is
		/// offered at most once.
		/// </summary>
		private void spIntroduceLocal_GetSmartPasteSuggestions( object aSender, GetSmartPasteSuggestionsEventArgs ea ) {
			try {
				if( !Options.SmartPasteIsEnabled )
					return;
				if( !CodeRush.Editor.HasFocus )
					return;
				if( !_WaitingForSmartPaste )
					return;
				ClipboardEntry entry = CodeRush.Clipboard.LastEntry;
				Expression expression = _CutExpression;
				if( !IsSmartPasteAvailabe( entry, expression ) )
					return;
				string smartPaste = GetSmartPasteExpansion( entry, expression, _CutExpressionFullTypeName );
				ea.AddSuggestion( smartPaste, true, DevExpress.Refactor.Core.UI.IntroduceLocal.SmartPasteHint, CodeRush.Options.GetFullName( typeof( OptIntroduceLocal ) ) );
			}
			catch( Exception e ) {
				Log.SendException( "Intoduce Local smart paste has failed.", e );
			}
			finally {
				_WaitingForSmartPaste = false;
			}
		}
		private void rpIntroduceLocalWithReplace_Cancel( object sender, RefactoringCancelledEventArgs e ) {
		}
		#region Availability
		/// <summary>
		/// Without a selection, only a string literal under the caret qualifies. The event's
		/// element must also be the active code element. For example, a caret on a number with
		/// nothing selected is not available, while a caret on "abc" continues to the expression
		/// checks.
		/// </summary>
		private RefactoringAvailability GetIntroduceLocalAvailability( CheckAvailabilityEventArgs ea, bool checkScope ) {
			if( !ea.TextView.Selection.Exists ) {
				if( !IsStringPrimitive( ea.Element ) )
					return RefactoringAvailability.NotAvailable;
			}
			var activeElement = ea.CodeActive;
			var parent = activeElement;
			if( parent == null )
				return RefactoringAvailability.NotAvailable;
			if( ea.Element != parent )
				return RefactoringAvailability.NotAvailable;
			SourceRange range;
			Expression expression;
			// Outside a method or property accessor, an enclosing event accessor is preferred over
			// the generic method-or-accessor lookup, then a script scope is tried.
			if( !( parent is Method ) && !( parent is PropertyAccessor ) ) {
				var grandParent = parent.GetParent( LanguageElementType.EventAccessor );
				if( grandParent != null )
					parent = grandParent;
				else
					parent = parent.GetParentMethodOrAccessor();
			}
			if( parent == null && ScriptScopeModel.IsSuitableUsage( activeElement ) )
				parent = ScriptScopeModel.GetParentScope( activeElement ) as LanguageElement;
			if( parent == null )
				return RefactoringAvailability.NotAvailable;
			// Methods named InitializeComponent never offer the refactoring.
			if( parent is Method && parent.Name == STR_InitializeComponent )
				return RefactoringAvailability.NotAvailable;
			GetTargetExpression( parent, activeElement, ea.TextView.Selection, out expression, out range );
			SourceUtils.AttachToSourceTree( expression );
			try {
				if( checkScope )
					return CheckAvailabilityForEpxression( parent, expression, ea.TextView.Selection, ea.TextDocument );
				return CheckAvailabilityForEpxression( expression, ea.TextView.Selection, ea.TextDocument );
			}
			finally {
				SourceUtils.DetachFromSourceTree( expression );
			}
		}
		/// <summary>
		/// The replace-all hint caption is set only for English cultures; others keep the
		/// provider's default caption.
		/// </summary>
		private void SetupHintCaption( CheckAvailabilityEventArgs ea ) {
			if( System.Globalization.CultureInfo.CurrentCulture.TwoLetterISOLanguageName.ToLower() == "en" )
				ea.HintCaption = IntroduceLocalReplaceAll.HintCaption;
		}

		/// <summary>
		/// Stale state is cleared before the check, so _ActiveExpression is non-null afterward only
		/// if this check succeeded. A fresh occurrence list is computed on the next preview.
		/// </summary>
		private void rpIntroduceLocalWithReplace_CheckAvailability( object sender, CheckAvailabilityEventArgs ea ) {
			_ActiveExpression = null;
			_PreviewReferences = null;
			ea.Availability = GetIntroduceLocalAvailability( ea, true );
			SetupHintCaption( ea );
		}
		#endregion Availability
		#region Execution
		/// <summary>
		/// Same flow as the plain execute handler, but with _ReplaceAll set to true so the picker's
		/// completion replaces every occurrence.
		/// </summary>
		private void rpIntroduceLocalWithReplace_Execute( object sender, ApplyRefactoringEventArgs ea ) {
			if( Options.VariablePosition == VariablePosition.UsePicker ) {
				_ReplaceAll = true;
				if( _ActiveExpression == null ) {
					ApplyRefactoring( _ReplaceAll );
					return;
				}
				StartBlockTargetPicker( ea.TextView, ea.TextDocument );
				return;
			}
			ApplyRefactoring( true );
		}
		#endregion Execution
		#endregion Introduce Local (with replace)
		#region Introduce Local (using target picker)
		/// <summary>
		/// The simple target picker always applies the single-occurrence refactoring and records no
		/// location.
		/// </summary>
		private void tpPicker_TargetSelected( object sender, TargetSelectedEventArgs ea ) {
			ApplyRefactoring( false );
		}
		#endregion Introduce Local (using target picker)
		#region Smart Paste
		/// <summary>
		/// On a cut command, records whether the selected expression could become a local. When it
		/// can, the expression is reparsed from its document text before the cut happens, so the
		/// stored copy does not depend on tree nodes the cut removes. Non-cut commands leave
		/// earlier state untouched.
		/// </summary>
		private void IntroduceLocalPlugIn_CommandExecuting( CommandExecutingEventArgs ea ) {
			if( !Options.SmartPasteIsEnabled )
				return;
			if( !VsCommandsHelper.IsCutCommand( ea.CommandName ) )
				return;
			_CutExpression = null;
			_WaitingForSmartPaste = false;
			var activeElement = CodeRush.Source.CodeActive;
			if( activeElement == null )
				return;
			var parent = activeElement.GetParentMethodOrAccessor();
			var doc = CodeRush.Documents.ActiveTextDocument;
			TextViewSelection selection = CodeRush.Documents.ActiveTextView.Selection;
			var range = selection.LogicalRange;
			_CutExpression = SourceUtils.GetSelectedExpression( parent, range );
			SourceUtils.AttachToSourceTree( _CutExpression );
			try {
				_CutExpressionFullTypeName = string.Empty;
				// Uses the selection overload, so the cut text must fully cover an extractable
				// expression.
				RefactoringAvailability availability = CheckAvailabilityForEpxression( _CutExpression, selection, doc );
				_WaitingForSmartPaste = availability == RefactoringAvailability.Available;
			}
			finally {
				SourceUtils.DetachFromSourceTree( _CutExpression );
			}

			if( _WaitingForSmartPaste ) {
				var exprRange = _CutExpression.Range;
				string exprText = doc.GetText( exprRange );
				_CutExpression = CodeRush.Language.ParseExpression( exprText );
			}
		}
		private void IntroduceLocalPlugIn_OptionsChanged( OptionsChangedEventArgs ea ) {
			LoadOptions();
		}
		/// <summary>
		/// Reloads whenever options change, replacing the cached instance.
		/// </summary>
		private void LoadOptions() {
			Options = OptIntroduceLocal.LoadOptions();
		}
		#endregion Smart Paste
		/// <summary>
		/// Lazily loads options on first read. The setter ignores assigning the same reference.
		/// </summary>
		public IntroduceLocalOptions Options {
			get {
				if( _Options == null )
					LoadOptions();
				return _Options;
			}
			set {
				if( _Options == value )
					return;
				_Options = value;
			}
		}
		/// <summary>
		/// Returns every occurrence matching the active expression within its method or accessor,
		/// or null when there is no active expression.
		/// </summary>
		LanguageElementCollection GetAllReferences() {
			if( _ActiveExpression == null )
				return null;
			return IntroduceLocal.GetExpressionsToReplace( _ActiveExpression.GetParentMethodOrAccessor(), _ActiveExpression );
		}
		/// <summary>
		/// Recomputes the active expression from the current selection and reuses the cached
		/// occurrence list if one exists. Each non-empty occurrence is struck through and marked
		/// for insertion before the declaration preview is added. Nothing is shown when no
		/// occurrences are found.
		/// </summary>
		private void rpIntroduceLocalWithReplace_ShowPreview( object sender, PrepareContentPreviewEventArgs ea ) {
			SourceRange range;
			Expression expression;
			GetTargetExpression( ea.MethodOrPropertyAccessor, ea.CodeActive, ea.TextView.Selection, out expression, out range );
			_ActiveExpression = expression;
			if( _ActiveExpression == null )
				return;
			if( _PreviewReferences == null )
				_PreviewReferences = GetAllReferences();
			if( _PreviewReferences == null || _PreviewReferences.Count == 0 )
				return;
			foreach( LanguageElement element in _PreviewReferences ) {
				if( element != null ) {
					SourceRange elementRange = element.Range;
					if( !elementRange.IsEmpty ) {
						ea.AddStrikethrough( elementRange );
						ea.AddInsertSymbol( elementRange.Top );
					}
				}
			}
			CreateCodePreviewWindow( ea, true );
		}
		/// <summary>
		/// Generates the declaration text with IntroduceLocal, then strips the trailing line
		/// terminator, caret and block-anchor markers, and AlignNewLines and Link tags. The preview
		/// shows the result at the computed declaration point.
		/// </summary>
		private void CreateCodePreviewWindow( PrepareContentPreviewEventArgs ea, bool replaceAll ) {
			if( _ActiveExpression == null )
				return;
			SourceUtils.AttachToSourceTree( _ActiveExpression );
			try {
				var refactoring = new IntroduceLocal( Options );
				LanguageElement target;
				LanguageElementCollection exressions;
				CodeInsertionPoint declarationPoint;
				string invocation;
				string declaration;
				refactoring.GetRefactoringInfo( _ActiveExpression, ea.TextDocument, replaceAll, out target, out exressions, out declarationPoint, out invocation, out declaration );
				declaration = CodeRush.StrUtil.RemoveLastLineTerminator( declaration );
				declaration = declaration.Replace( TextCommands.Caret, string.Empty );
				declaration = declaration.Replace( TextCommands.BlockAnchor, string.Empty );
				CodeRush.StrUtil.RemoveTextTags( ref declaration, "«AlignNewLines", "»", true );
				CodeRush.StrUtil.RemoveTextTags( ref declaration, "«Link(", ")»" );
				ea.AddCodePreview( declarationPoint.Point, declaration );
			}
			finally {
				SourceUtils.DetachFromSourceTree( _ActiveExpression );
			}
		}
		/// <summary>
		/// Single-occurrence preview: only the active expression is struck through, and an empty
		/// range shows nothing.
		/// </summary>
		private void rpIntroduceLocal_PreparePreview( object sender, PrepareContentPreviewEventArgs ea ) {
			SourceRange range;
			Expression expression;
			GetTargetExpression( ea.MethodOrPropertyAccessor, ea.CodeActive, ea.TextView.Selection, out expression, out range );
			_ActiveExpression = expression;
			if( _ActiveExpression == null )
				return;
			SourceRange selection = _ActiveExpression.Range;
			if( selection.IsEmpty )
				return;
			ea.AddStrikethrough( _ActiveExpression.Range );
			ea.AddInsertSymbol( _ActiveExpression.Range.Top );
			CreateCodePreviewWindow( ea, false );
		}
		/// <summary>
		/// Stores the chosen location before applying, since Refactor reads _PickerLocation, and
		/// reuses the mode set by the execute handler.
		/// </summary>
		void btpLocal_TargetSelected( object sender, TargetSelectedEventArgs ea ) {
			_PickerLocation = ea.Location;
			ApplyRefactoring( _ReplaceAll );
		}
		/// <summary>
		/// Every element is allowed as a picker stop.
		/// </summary>
		void btpLocal_IterateElement( object sender, IterateElementEventArgs arg ) {
			arg.CanIterate = true;
		}
		/// <summary>
		/// Support is decided per language by the provider's registered name.
		/// </summary>
		private void rpIntroduceLocal_LanguageSupported( LanguageSupportedEventArgs ea ) {
			ea.Handled = ProductManager.IsLanguageSupported( rpIntroduceLocal.ProviderName, ea.LanguageID );
		}
		private void rpIntroduceLocalWithReplace_LanguageSupported( LanguageSupportedEventArgs ea ) {
			ea.Handled = ProductManager.IsLanguageSupported( rpIntroduceLocalWithReplace.ProviderName, ea.LanguageID );
		}
		const string STR_OnEmptyLine = "Editor\\Line\\OnEmptyLine";
		/// <summary>
		/// Compared against method names in GetIntroduceLocalAvailability.
		/// </summary>
		private const string STR_InitializeComponent = "InitializeComponent";
	}
}
