/*
 * Implements a CodeRush refactoring that turns a property, or only its getter or setter, into
 * methods. The availability check resets shared state. It finds the property either directly or
 * through a reference, and runs an analysis that stores the operation and the reference list in
 * fields. Preview and apply both read those fields to build a conversion instruction, so they
 * depend on the availability check having run first. When options ask for a target picker, apply
 * keeps the cascade manager and active element and returns early. Selecting a target re-enters the
 * same path with the picked location set.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.CodeRush.Diagnostics.Wizards;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.VSCore;

namespace Refactor_PropertyToMethod {
	public class Refactor_PropertyToMethodPlugIn : StandardPlugIn
	{
		#region Constructor and onward
		public Refactor_PropertyToMethodPlugIn()
		{
			//
			// Required for Windows.Forms Class Composition Designer support
			//

			InitializeComponent( );
			// Runs after InitializeComponent so the localized strings replace the designer's
			// "$"-prefixed placeholder texts.
			LoadUserInterfaceText( );
		}

		public void LoadUserInterfaceText( )
		{
			rpPropertyToMethod.Description = DevExpress.Refactor.Core.UI.PropertyToMethods.Description;
			rpPropertyToMethod.DisplayName = DevExpress.Refactor.Core.UI.PropertyToMethods.Name;
			actPropertyToMethod.Text = DevExpress.Refactor.Core.UI.PropertyToMethods.Name;

			keyHntPropertyToMethod.Title = DevExpress.Refactor.Core.UI.PropertyToMethods.TargetingTitle;
			// The first argument must match an ActionName given to a shortcut row in
			// InitializeComponent, or that row keeps its designer text.
			keyHntPropertyToMethod.ChangeBehaviorDescription("Refactor Target Move Up", SharedText.MoveTargetPickerUp);
			keyHntPropertyToMethod.ChangeBehaviorDescription("Refactor Target Move Down", SharedText.MoveTargetPickerDown);
			keyHntPropertyToMethod.ChangeBehaviorDescription("Refactor Accept", DevExpress.Refactor.Core.UI.PropertyToMethods.DeclareAtTargetLocation);
			keyHntPropertyToMethod.ChangeBehaviorDescription("Refactor Cancel", SharedText.CancelThisRefactoring);
			keyHntPropertyToMethod.Key = DevExpress.Refactor.Core.UI.ShortCutHint.Key;
			keyHntPropertyToMethod.Behavior = DevExpress.Refactor.Core.UI.ShortCutHint.Behavior;
			keyHntPropertyToMethod.UndefinedText = DevExpress.Refactor.Core.UI.ShortCutHint.UndefinedText;
			keyHntPropertyToMethod.OrText = DevExpress.Refactor.Core.UI.ShortCutHint.OrText;
		}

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
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Refactor_PropertyToMethodPlugIn));
			DevExpress.CodeRush.Core.InsertionPoint insertionPoint1 = new DevExpress.CodeRush.Core.InsertionPoint();
			DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow1 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
			DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow2 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
			DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow3 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
			DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow4 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
			this.actPropertyToMethod = new DevExpress.CodeRush.PlugInCore.ActionHint(this.components);
			this.rpPropertyToMethod = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
			this.tpPropertyToMethod = new DevExpress.CodeRush.PlugInCore.TargetPicker(this.components);
			this.keyHntPropertyToMethod = new DevExpress.CodeRush.Core.ShortcutsHint(this.components);
			this.fdBkPropertyToMethod = new DevExpress.CodeRush.Core.BigFeedback(this.components);
			this.crPropertyToMethod = new DevExpress.Refactor.Core.InteractiveChangeRepresentor();
			((System.ComponentModel.ISupportInitialize)(this.actPropertyToMethod)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.rpPropertyToMethod)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.tpPropertyToMethod)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.crPropertyToMethod)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// actPropertyToMethod
			// 
			this.actPropertyToMethod.Color = System.Drawing.Color.Red;
			this.actPropertyToMethod.Feature = null;
			this.actPropertyToMethod.OptionsPath = null;
			this.actPropertyToMethod.ResetDisplayCountOnStartup = false;
			this.actPropertyToMethod.Text = "$Property to Method(s)";
			// 
			// rpPropertyToMethod
			// 
			this.rpPropertyToMethod.ActionHintText = "";
			this.rpPropertyToMethod.AutoActivate = true;
			this.rpPropertyToMethod.AutoUndo = false;
			this.rpPropertyToMethod.CodeIssueMessage = null;
			this.rpPropertyToMethod.Description = "$Converts this property into two methods, creating a new function for the getter" +
    ", and a new method for the setter.";
			this.rpPropertyToMethod.NeedsSelection = false;
			this.rpPropertyToMethod.ParentMenu = null;
			this.rpPropertyToMethod.ProviderName = "Property to Method(s)";
			this.rpPropertyToMethod.Register = true;
			this.rpPropertyToMethod.RequiresSubMenuChoice = false;
			this.rpPropertyToMethod.SupportsAsyncMode = true;
			this.rpPropertyToMethod.ApplicationSphere.MemberSignature = true;
			this.rpPropertyToMethod.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpPropertyToMethod_CheckAvailability);
			this.rpPropertyToMethod.TearDown += new DevExpress.Refactor.Core.TearDownRefactoringEventHandler(this.rpPropertyToMethod_TearDown);
			this.rpPropertyToMethod.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpPropertyToMethod_Execute);
			this.rpPropertyToMethod.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpPropertyToMethod_PreparePreview);
			// 
			// tpPropertyToMethod
			// 
			this.tpPropertyToMethod.BigHint = null;
			this.tpPropertyToMethod.Code = null;
			insertionPoint1.ArrowFillColor = System.Drawing.Color.Red;
			insertionPoint1.ArrowFillOpacity = 30;
			insertionPoint1.ArrowLineColor = System.Drawing.Color.Red;
			insertionPoint1.LineColor = System.Drawing.Color.Red;
			insertionPoint1.LineOpacity = 200;
			this.tpPropertyToMethod.InsertionPoint = insertionPoint1;
			this.tpPropertyToMethod.IsModalMode = false;
			this.tpPropertyToMethod.ShortcutsHint = this.keyHntPropertyToMethod;
			this.tpPropertyToMethod.TargetSelected += new DevExpress.CodeRush.PlugInCore.TargetSelectedEventHandler(this.tpPropertyToMethod_TargetSelected);
			this.tpPropertyToMethod.Canceled += new System.EventHandler(this.tpPropertyToMethod_Canceled);
			// 
			// keyHntPropertyToMethod
			// 
			this.keyHntPropertyToMethod.AnimationSpeed = DevExpress.CodeRush.Core.AnimationSpeed.Medium;
			this.keyHntPropertyToMethod.Behavior = "Behavior";
			this.keyHntPropertyToMethod.FeatureDetail = null;
			this.keyHntPropertyToMethod.Key = "Key";
			shortcutsHintRow1.ActionName = "Refactor Target Move Up";
			shortcutsHintRow1.Behavior = "$Move the target picker <b>up</b>.";
			shortcutsHintRow1.Icon = DevExpress.CodeRush.Core.BehaviorIcon.Up;
			shortcutsHintRow1.RowName = "";
			shortcutsHintRow1.RowStyle = DevExpress.CodeRush.Core.RowStyle.Plain;
			shortcutsHintRow2.ActionName = "Refactor Target Move Down";
			shortcutsHintRow2.Behavior = "$Move the target picker <b>down</b>.";
			shortcutsHintRow2.Icon = DevExpress.CodeRush.Core.BehaviorIcon.Up;
			shortcutsHintRow2.RowName = "";
			shortcutsHintRow2.RowStyle = DevExpress.CodeRush.Core.RowStyle.PlainShaded;
			shortcutsHintRow3.ActionName = "Refactor Accept";
			shortcutsHintRow3.Behavior = "$<b>Declare Method(s)</b> at the target location.";
			shortcutsHintRow3.Icon = DevExpress.CodeRush.Core.BehaviorIcon.Accept;
			shortcutsHintRow3.RowName = "";
			shortcutsHintRow3.RowStyle = DevExpress.CodeRush.Core.RowStyle.Plain;
			shortcutsHintRow4.ActionName = "Refactor Cancel";
			shortcutsHintRow4.Behavior = "$<b>Cancel</b> this refactoring.";
			shortcutsHintRow4.Icon = DevExpress.CodeRush.Core.BehaviorIcon.Close;
			shortcutsHintRow4.RowName = "";
			shortcutsHintRow4.RowStyle = DevExpress.CodeRush.Core.RowStyle.PlainAlerting;
			this.keyHntPropertyToMethod.Shortcuts.Add(shortcutsHintRow1);
			this.keyHntPropertyToMethod.Shortcuts.Add(shortcutsHintRow2);
			this.keyHntPropertyToMethod.Shortcuts.Add(shortcutsHintRow3);
			this.keyHntPropertyToMethod.Shortcuts.Add(shortcutsHintRow4);
			this.keyHntPropertyToMethod.Title = "$Property to Method(s) -- Targeting";
			this.keyHntPropertyToMethod.UserGuidePage = null;
			// 
			// fdBkPropertyToMethod
			// 
			this.fdBkPropertyToMethod.Text = "$Property to Method\r\nCancelled";
			this.crPropertyToMethod.IsPaused = false;
			this.crPropertyToMethod.LeaveMarkers = false;
			this.OptionsChanged += new DevExpress.CodeRush.Core.OptionsChangedEventHandler(this.Refactor_PropertyToMethodPlugIn_OptionsChanged);
			((System.ComponentModel.ISupportInitialize)(this.actPropertyToMethod)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.rpPropertyToMethod)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.tpPropertyToMethod)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.crPropertyToMethod)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();

		}
		#endregion

		private void LoadOptions( )
		{
			_Options = OptPropertyToMethod.LoadOptions( );
		}

		/// <summary>
		/// Clears any earlier target so a stale location is not reused, then starts the picker on
		/// the enclosing property. The refactoring continues in tpPropertyToMethod_TargetSelected
		/// or stops in tpPropertyToMethod_Canceled.
		/// </summary>
		private void StartTargetPicker( LanguageElement active )
		{
			if( active == null )
				return;

			_PickerLocation = null;
			TextView textView = CodeRush.TextViews.Active;
			tpPropertyToMethod.Start(textView, Utils.GetActiveProperty(active));
		}

		private void InitializePicker( )
		{
			_PickerLocation = null;
		}

		/// <summary>
		/// Resolves the property from the active element, or from the declaration of a reference to
		/// it, and applies the conversion through the cascade manager kept by apply. The early
		/// returns sit inside try, so finally deactivates the provider on every path, including
		/// exceptions.
		/// </summary>
		private void ExecuteRefactoring( )
		{
			try
			{
				Property property = Utils.GetActiveProperty(_ActiveElement);
				if( property == null )
				{
					ElementReferenceExpression elementReference = _ActiveElement as ElementReferenceExpression;
					if( elementReference == null )
						return;
						
					IPropertyElement propertyElement = elementReference.GetDeclaration() as IPropertyElement;
					if( propertyElement == null )
						return;

					property = propertyElement.ToLanguageElement() as Property;
				}

				if( _Manager == null || property == null )
					return;

				// Accessor visibility is passed only when the caret is on a getter or setter,
				// otherwise it is Unknown.
				MemberVisibility nAccessorVisibility = MemberVisibility.Unknown;
				Accessor accessor = _ActiveElement as Accessor;
				if( accessor != null )
					nAccessorVisibility = accessor.Visibility;

				SourcePoint position = _PickerLocation != null ? _PickerLocation.Position : SourcePoint.Empty;
				// Reuses the references gathered by the analysis when it found any, for example
				// three cached usages, and searches for all references only when that list is null
				// or empty.
				IElementCollection references = (_AnalyzeInstruction.References != null && _AnalyzeInstruction.References.Count > 0) ? _AnalyzeInstruction.References : property.FindAllReferences();
				ConvertPropertyToMethodsInstruction instruction =
					new ConvertPropertyToMethodsInstruction(property, Options, _PropertyOperation,
															nAccessorVisibility, position, references, false);
																	
				_Manager.ApplyProcessInstruction(rpPropertyToMethod, instruction.ActiveProperty, instruction, rpPropertyToMethod.DisplayName, true, true);
				// Clearing the manager and analysis afterwards stops a later call from reusing
				// results of this run.
				_Manager = null;
				_AnalyzeInstruction = null;
			}
			catch( Exception ex )
			{
				Log.SendException(ex);
			}
			finally
			{
				rpPropertyToMethod.Deactivate( );
			}
		}

		/// <summary>
		/// Entry point for apply and for a picked target. When the caret is on the declaration and
		/// options choose the target picker, the first call activates the provider, starts the
		/// picker and returns before _Manager is cleared, so the manager survives until
		/// TargetSelected calls back with _PickerLocation set. On a reference, no picker is used
		/// and the conversion runs at once.
		/// </summary>
		private void ExecuteRefactoring( LanguageElement active )
		{
			if( active == null || _PropertyOperation == PropertyOperation.None )
				return;
			_ActiveElement = active;

			if( Utils.GetActiveProperty(active) != null )
			{
				if( Options.MethodsPosition == MemberPosition.TargetPicker )
				{
					if( _PickerLocation == null || _PickerLocation.SourcePoint == SourcePoint.Empty )
					{
						rpPropertyToMethod.Activate( );
						StartTargetPicker(_ActiveElement);
						return;
					}
				}
				// Coming back from the picker, the provider was already activated before the
				// picker started, so only the direct path activates it here.
				if( _PickerLocation == null )
					rpPropertyToMethod.Activate( );
			}

			ExecuteRefactoring( );
			// Also covers early returns in the inner method that leave the manager set.
			_Manager = null;
		}

		/// <summary>
		/// Starts from the whole-property texts, replaces them for a setter or getter, and keeps
		/// them for any other kind. The reference path always passes Property.
		/// </summary>
		private static void SetupDisplayName(CheckAvailabilityEventArgs ea, ActiveElementType elementType)
		{
			if( ea == null )
				return;

			string captiontext = DevExpress.Refactor.Core.UI.PropertyToMethods.Name;
			string hinttext = DevExpress.Refactor.Core.UI.PropertyToMethods.Description;
			
			switch (elementType)
			{
				case ActiveElementType.Property:
					captiontext = DevExpress.Refactor.Core.UI.PropertyToMethods.Name;
					hinttext = DevExpress.Refactor.Core.UI.PropertyToMethods.Description;
					break;
				case ActiveElementType.Setter:
					captiontext = DevExpress.Refactor.Core.UI.PropertySetterToMethod.Name;
					hinttext = DevExpress.Refactor.Core.UI.PropertySetterToMethod.Description;
					break;
				case ActiveElementType.Getter:
					captiontext = DevExpress.Refactor.Core.UI.PropertyGetterToMethod.Name;
					hinttext = DevExpress.Refactor.Core.UI.PropertyGetterToMethod.Description;
					break;
			}
			
			ea.MenuCaption = captiontext;
			ea.HintCaption = captiontext;
			ea.HintText = hinttext;
		}

		/// <summary>
		/// Returns true when the caret is on a property or one of its accessors, or on a reference
		/// to a property, and the analysis finds something to convert.
		/// </summary>
		private bool GetAvailability( CheckAvailabilityEventArgs ea )
		{
			if( ea == null )
				return false;

			LanguageElement active = ea.Element;
			if( active == null )
				return false;

			Property property = Utils.GetActiveProperty(active);
			if( property != null )
				return GetAvailabilityForProperty( ea, active, property );
			
			IElementReferenceExpression propertyReference = active as IElementReferenceExpression;
			if( propertyReference != null )
			{
				return GetAvailabilityForReference(ea, active, propertyReference);
			}
			return false;
		}
		/// <summary>
		/// Requires a cascade manager, since apply and preview need one. The analysis is kept in
		/// _AnalyzeInstruction, and its operation becomes _PropertyOperation, which later gates
		/// preview and execution.
		/// </summary>
		private bool GetCascadeAvailability(CheckAvailabilityEventArgs ea, LanguageElement property, ActiveElementType elementType, Member declaration)
		{
			if (ea.GetCascadeManager() == null)
				return false;

			_AnalyzeInstruction =
				new PropertyToMethodAnalyzeInstruction(elementType, this.Options);

			SourceTreeResolver resolver = ParserServices.SourceTreeResolver as SourceTreeResolver;
			if (resolver == null || !_AnalyzeInstruction.AnalyzeTarget(resolver, declaration, declaration))
				return false;
			
			// Menu and hint texts change only when an operation applies.
			if (_AnalyzeInstruction.Operation != PropertyOperation.None)
				SetupDisplayName(ea, elementType);
			
			_PropertyOperation = _AnalyzeInstruction.Operation;
			return _PropertyOperation != PropertyOperation.None;
		}
		/// <summary>
		/// Follows the reference to its declaration and treats it as a whole-property conversion.
		/// It rejects declarations that are not Property elements or that sit in a type marked as
		/// generated.
		/// </summary>
		private bool GetAvailabilityForReference(CheckAvailabilityEventArgs ea, LanguageElement active, IElementReferenceExpression reference)
		{
			if (ea == null || active == null || reference == null)
				return false;

			IPropertyElement propertyElement = reference.GetDeclaration() as IPropertyElement;
			if (propertyElement == null)
				return false;

			Property declaration = propertyElement.ToLanguageElement() as Property;
			if (declaration == null)
				return false;

			ActiveElementType elementType = ActiveElementType.Property;
			ElementReferenceExpression activeReference = reference.ToLanguageElement() as ElementReferenceExpression;
			if (activeReference == null)
				return false;

			if (IsAutoGeneratedProperty(declaration))
				return false;

			return GetCascadeAvailability(ea, activeReference, elementType, declaration);
		}

		/// <summary>
		/// Checks the attributes of the containing type, not of the property, and compares their
		/// names exactly against the two listed names.
		/// </summary>
		private bool IsAutoGeneratedProperty(Property declaration)
		{
			if (declaration == null)
				return false;

			TypeDeclaration parent = declaration.GetParentClassInterfaceStructOrModule() as TypeDeclaration;
			if (parent == null)
				return false;

			foreach( AttributeSection section in parent.AttributeSections )
				foreach( DevExpress.CodeRush.StructuralParser.Attribute attribute in section.AttributeCollection )
					if (attribute.Name == "GeneratedCodeAttribute" || attribute.Name == "CompilerGeneratedAttribute")
						return true;

			return false;
		}

		/// <summary>
		/// The element kind decides which selection counts as valid, so a property, getter and
		/// setter are each checked against their own rules.
		/// </summary>
		private bool GetAvailabilityForProperty(CheckAvailabilityEventArgs ea, LanguageElement active, Property property)
		{
			ActiveElementType elementType = Utils.GetElementType(active);
			if (elementType == ActiveElementType.Invalid)
				return false;

			if (!AvailabilityHelper.IsValidSelection(active, ea.TextView.Selection, ea.Caret, elementType))
				return false;
						
			return GetCascadeAvailability(ea, property, elementType, property);
		}
		#region Fields
		private DevExpress.CodeRush.PlugInCore.ActionHint actPropertyToMethod;
		private DevExpress.Refactor.Core.RefactoringProvider rpPropertyToMethod;
		private System.ComponentModel.IContainer components;
		private DevExpress.CodeRush.PlugInCore.TargetPicker tpPropertyToMethod;
		private DevExpress.CodeRush.Core.BigFeedback fdBkPropertyToMethod;
		private DevExpress.CodeRush.Core.ShortcutsHint keyHntPropertyToMethod;
		private DevExpress.Refactor.Core.InteractiveChangeRepresentor crPropertyToMethod;
		/// <summary>
		/// Null means no target has been picked in this run.
		/// </summary>
		private TargetPickerLocation _PickerLocation = null;
		/// <summary>
		/// Set by the availability check and read by execute and preview. None blocks both.
		/// </summary>
		private PropertyOperation _PropertyOperation = PropertyOperation.None;
		private PropertyToMethodOptions _Options = null;
		private LanguageElement _ActiveElement = null;
		/// <summary>
		/// Held from apply until the conversion runs, which may be after a picker session.
		/// </summary>
		private CascadeReplacementManager _Manager = null;
		private PropertyToMethodAnalyzeInstruction _AnalyzeInstruction = null;

		#endregion

		#region Properties
		/// <summary>
		/// Loads lazily on first use. The OptionsChanged handler reloads it when its options page
		/// changes.
		/// </summary>
		public PropertyToMethodOptions Options
		{
			get
			{
				if (_Options == null)
					LoadOptions();
				return _Options;
			}
		}
		#endregion

		#region Event Handlers
		private void rpPropertyToMethod_CheckAvailability(object sender, DevExpress.Refactor.Core.CheckAvailabilityEventArgs ea)
		{
			// Reset before re-checking so the result for a previous element cannot make this one
			// look available.
			_PropertyOperation = PropertyOperation.None;
			InitializePicker();
			ea.Available = GetAvailability( ea );
		}

		private void rpPropertyToMethod_Execute(object sender, DevExpress.Refactor.Core.ApplyRefactoringEventArgs ea)
		{
			InitializePicker();
			// Stored in a field rather than passed on, because a picker session defers its use to
			// TargetSelected.
			_Manager = ea.GetCascadeManager();
			ExecuteRefactoring( ea.Element );
		}

		private void rpPropertyToMethod_TearDown(object sender, DevExpress.Refactor.Core.TearDownRefactoringEventArgs ea)
		{
			InitializePicker();
		}

		private void Refactor_PropertyToMethodPlugIn_OptionsChanged(OptionsChangedEventArgs ea)
		{
			if(ea.OptionsPages.Contains(typeof(OptPropertyToMethod)))
				LoadOptions();
		}

		private void tpPropertyToMethod_Canceled(object sender, EventArgs e) 
		{ 
			rpPropertyToMethod.Deactivate(); 
		}

		private void tpPropertyToMethod_TargetSelected(object sender, TargetSelectedEventArgs ea)
		{ 
			// With a location now set, the picker check in ExecuteRefactoring passes and the
			// conversion runs.
			_PickerLocation = ea.Location; 
			this.ExecuteRefactoring(_ActiveElement);
		}

		/// <summary>
		/// Resolves the property the same way ExecuteRefactoring does, but it only collects changes
		/// for display and never applies them. It uses an empty position, sets the preview flag to
		/// true, and, when no references were cached, searches only the active file.
		/// </summary>
		private void rpPropertyToMethod_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
		{
			LanguageElement active = ea.Element;
			
			if( _PropertyOperation == PropertyOperation.None )
				return;

			Property activeProperty = Utils.GetActiveProperty(active);
			if( activeProperty == null )
			{
				ElementReferenceExpression elementReference = active as ElementReferenceExpression;
				if( elementReference == null )
					return;

				IPropertyElement propertyElement = elementReference.GetDeclaration() as IPropertyElement;
				if( propertyElement == null )
					return;
				activeProperty = propertyElement.ToLanguageElement() as Property;
			}
			if( activeProperty == null )
				return;

			CascadeReplacementManager manager = ea.GetCascadeManager();
			if( manager == null )
				return;

			MemberVisibility nAccessorVisibility = MemberVisibility.Unknown;
			Accessor accessor = active as Accessor;
			if( accessor != null )
				nAccessorVisibility = accessor.Visibility;

			IElementCollection references = ( _AnalyzeInstruction.References != null && _AnalyzeInstruction.References.Count > 0 ) ? _AnalyzeInstruction.References : activeProperty.FindAllReferences(active.FileNode);
			ConvertPropertyToMethodsInstruction instruction =
				new ConvertPropertyToMethodsInstruction(activeProperty, Options, _PropertyOperation,
														nAccessorVisibility, SourcePoint.Empty, references, true);	

			FileChangeCollection changes = manager.GetChanges(instruction.ActiveProperty, instruction);
			ea.AddPreviewForChanges( changes );
		}
		#endregion
	}
}
