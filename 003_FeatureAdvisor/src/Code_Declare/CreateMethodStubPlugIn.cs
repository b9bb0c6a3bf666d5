using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Text;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Extensions;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;
using DevExpress.Refactor.Core;
using DevExpress.ZenmeRix.Constants;
using DevExpress.ZenmeRix;
using DevExpress.ZenmeRix.Localization;
using DevExpress.ZenmeRix.TextBuffers;
using DevExpress.ZenmeRix.Platform;

namespace Code_Declare
{
	public partial class CreateMethodStubPlugIn : StandardPlugIn
	{
		#region Constants
		/// <summary>
		/// Context name tested by IsSmartPasteAvailable; the context must answer Yes, so the caret
		/// has to sit on an empty line.
		/// </summary>
		private const string STR_OnEmptyLine = "Editor\\Line\\OnEmptyLine";
		/// <summary>
		/// Type text that SetMethodType maps to a procedure; GenerateConstructor passes it and then
		/// sets the constructor method type afterwards.
		/// </summary>
		private const string STR_Void = "void";
		/// <summary>
		/// Name of the generated setter parameter, and the text GetGetter compares, lowercased,
		/// with the right side of an existing setter's assignment.
		/// </summary>
		private const string STR_Value = "value";
		/// <summary>
		/// Text commands put in front of the backing field by GenerateProperty: they store the
		/// current insertion point and jump to the Fields section, and STR_GotoFieldsCommandEnd
		/// jumps back so the property lands where the expansion began.
		/// </summary>
		private const string STR_GotoFieldsCommandBegin = "«StoreInsertionPoint(#PropDec#)»«GoTo(Fields)»";
		private const string STR_GotoFieldsCommandEnd = "«GotoInsertionPoint(#PropDec#)»";
		#endregion

		#region Design Time Fields
		/// <summary>
		/// Container that owns every provider and the target picker created in InitializeComponent.
		/// </summary>
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// General Declare Member provider; its Apply handler is shared with the constructor,
		/// property, getter and setter providers, and its DisplayName also names the compound undo
		/// action and the queued struct edits.
		/// </summary>
		private CodeProvider rpCreateMethodStub;
		/// <summary>
		/// Modal picker that lets the user choose where the new member goes; TargetSelected
		/// continues into ApplyRefactoring and Canceled only clears the saved selection.
		/// </summary>
		private TargetPicker tpCreateMethodStub;
		#endregion

		#region Fields		
		/// <summary>
		/// Loaded on first use by the Options property, set back to null by FinalizePlugIn and
		/// replaced by LoadOptions when the options page changes.
		/// </summary>
		private DeclareMethodStubOptions _Options;
		/// <summary>
		/// Location chosen in the picker; set by TargetSelected, cleared by InitializeFields, and
		/// read by GetInsertionPoint and CorrectElementCode.
		/// </summary>
		private TargetPickerLocation _PickerLocation;
		/// <summary>
		/// Reference being declared, kept between StartRefactoring and the asynchronous
		/// TargetSelected event; ApplyRefactoring clears it in its finally block.
		/// </summary>
		private LanguageElement _ActiveElementReference;
		/// <summary>
		/// Cached resolver behind the Resolver property; InitializeFields drops it so each
		/// availability check builds a fresh one.
		/// </summary>
		private SourceTreeResolver _Resolver;
		private ElementBuilder _ElementBuilder;
		/// <summary>
		/// Fallback insertion point used by GetInsertionPoint when no picker location exists;
		/// StartTargetPicker fills it with the type's code block start when the type offers no
		/// start element.
		/// </summary>
		private SourcePoint _TargetPoint;
		/// <summary>
		/// Kind of element to generate, shared between availability checks and Apply; written by
		/// GetActiveElementReference, CheckDelegateMethodDeclaration, CanDeclareSetterOrGetter and
		/// several Apply handlers, and left untouched by InitializeFields.
		/// </summary>
		private DeclareObject _DeclareObject;
		/// <summary>
		/// Declarations generated so far, keyed by target type; AddMemberToType fills it and
		/// SameAlreadyAdded consults it before inserting.
		/// </summary>
		private Dictionary<TypeDeclaration, List<LanguageElement>> _TypeMembersHash = new Dictionary<TypeDeclaration, List<LanguageElement>>();
		private CodeProvider cpDeclarePropertyAuto;
		private CodeProvider cpDeclarePropertyStore;
		/// <summary>
		/// Property type text; a non-empty value takes priority in GetPropertyType, and the generic
		/// branch there stores the derived type back into it.
		/// </summary>
		private string _ElementType;
		/// <summary>
		/// Set by ApplyRefactoring when the target type came from a qualifier; CorrectElementCode
		/// then skips the forced leading line break for below-source placement.
		/// </summary>
		private bool _HasTypeQualifier;
		/// <summary>
		/// Nested-provider flag saved by StartRefactoring so TargetSelected can pass it on;
		/// ApplyRefactoring opens its own compound action only when it is false.
		/// </summary>
		private bool _IsNestedProvider;
		/// <summary>
		/// Selection captured just before the picker starts; ApplyRefactoring hands it to the
		/// compound action so undo can restore it, and Canceled and the finally block empty it.
		/// </summary>
		private SourceRange _SavedSelection;
		private CodeProvider cpDeclareProperties;
		private CodeProvider cpVSGeneratePropertyAuto;
		private CodeProvider cpVSDeclareConstructor;
		private CodeProvider cpDeclareConstructor;
		private CodeProvider cpDeclareProperty;
		private CodeProvider cpDeclareGetter;
		private CodeProvider cpDeclareSetter;
		private CodeProvider cpDeclareEvent;
		private CodeProvider cpVSDeclareMethod;
		#endregion

		#region .ctor
		/// <summary>
		/// Designer setup must run first because it creates the providers and assigns their
		/// designer texts, which the following calls then overwrite.
		/// </summary>
		public CreateMethodStubPlugIn():base()
		{
			InitializeComponent();
			LoadUserInterfaceText();
			// InitializeComponent assigns null to every CodeIssueMessage, so these assignments
			// only take effect because they come after it.
			rpCreateMethodStub.CodeIssueMessage = "Undeclared element";
			cpDeclarePropertyAuto.CodeIssueMessage = "Undeclared element";
			cpDeclarePropertyStore.CodeIssueMessage = "Undeclared element";
			cpDeclareEvent.CodeIssueMessage = "Undeclared element";
			cpDeclareProperty.CodeIssueMessage = "Undeclared element";
			cpDeclareProperties.CodeIssueMessage = "Undeclared element";
			cpDeclareConstructor.CodeIssueMessage = "Undeclared element";
		}
		/// <summary>
		/// Replaces the designer texts with localized ones, each lookup carrying its English
		/// default text; the Visual Studio variants copy descriptions from providers set earlier in
		/// this method.
		/// </summary>
		private void LoadUserInterfaceText()
		{
			rpCreateMethodStub.Description = Loc.GetString(447, @"Generates a member for the selected reference with appropriate parameters.");
			rpCreateMethodStub.DisplayName = Loc.GetString(446, @"Declare Member");
			rpCreateMethodStub.ActionHintText = Loc.GetString(446, @"Declare Member");
			rpCreateMethodStub.ProviderName = @"Declare Member";
			cpDeclareConstructor.DisplayName = Loc.GetString(453, @"Declare Constructor");
			cpDeclareConstructor.Description = Loc.GetString(454, @"Generates a constructor for the selected type object with appropriate parameters.");
			cpDeclareConstructor.ProviderName = @"Declare Constructor";
			cpDeclareProperty.ProviderName = @"Declare Property";
			cpDeclareProperty.DisplayName = Loc.GetString(448, @"Declare Property");
			cpDeclareProperty.Description = Loc.GetString(455, @"Generates a property for the selected element reference.");
			cpDeclareGetter.ProviderName = @"Declare Getter";
			cpDeclareGetter.DisplayName = Loc.GetString(456, @"Declare Getter");
			cpDeclareGetter.Description = Loc.GetString(457, @"Generates a getter of the target Property for the selected element reference.");
			cpDeclareSetter.ProviderName = @"Declare Setter";
			cpDeclareSetter.DisplayName = Loc.GetString(458, @"Declare Setter");
			cpDeclareSetter.Description = Loc.GetString(459, @"Generates a setter of the target Property for the selected element reference.");
			cpDeclarePropertyAuto.ActionHintText = Loc.GetString(448, @"Declare Property");
			cpDeclarePropertyAuto.Description = Loc.GetString(449, @"Generates an auto-implemented property for the selected element reference.");
			cpDeclarePropertyAuto.DisplayName = Loc.GetString(450, @"Declare Property (auto-implemented)");
			cpDeclarePropertyAuto.ProviderName = @"Declare Property (auto-implemented)";
			cpDeclarePropertyStore.ActionHintText = Loc.GetString(448, @"Declare Property");
			cpDeclarePropertyStore.Description = Loc.GetString(451, @"Generates a property with backing store for the selected element reference.");
			cpDeclarePropertyStore.DisplayName = Loc.GetString(452, @"Declare Property (with backing store)");
			cpVSGeneratePropertyAuto.Image = CodeRush.Resources.VisualStudioIcon;
			// Reads cpDeclarePropertyAuto.Description assigned a few lines above, so moving these
			// lines earlier would copy the designer text instead of the localized one.
			cpVSGeneratePropertyAuto.Description = cpDeclarePropertyAuto.Description + " This feature is part of Visual Studio.";
			cpVSDeclareMethod.Image = CodeRush.Resources.VisualStudioIcon;
			// Both Visual Studio method and constructor variants reuse rpCreateMethodStub's
			// localized description, assigned at the top of this method.
			cpVSDeclareMethod.Description = rpCreateMethodStub.Description + " This feature is part of Visual Studio.";
			cpVSDeclareConstructor.Image = CodeRush.Resources.VisualStudioIcon;
			cpVSDeclareConstructor.Description = rpCreateMethodStub.Description + " This feature is part of Visual Studio.";

		}
		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
		}
		/// <summary>
		/// Dropping the options makes the next Options access reload them from storage.
		/// </summary>
		public override void FinalizePlugIn()
		{
			_Options = null;			
			base.FinalizePlugIn();
		}
		#endregion

		#region --- Component Designer ---
		/// <summary>
		/// Designer-generated setup: creates the providers and picker, brackets their property
		/// assignments with BeginInit and EndInit, and hooks events. rpCreateMethodStub_Apply
		/// serves the member, constructor, property, getter and setter providers, so those learn
		/// the kind only from _DeclareObject; rpCreateMethodStub and the three Visual Studio
		/// providers have Register set to false, and the Visual Studio ones use
		/// cpVSCodeGenerators_LanguageSupported.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			DevExpress.CodeRush.Core.InsertionPoint insertionPoint = new DevExpress.CodeRush.Core.InsertionPoint();
			this.rpCreateMethodStub = new DevExpress.CodeRush.Core.CodeProvider(this.components);
			this.tpCreateMethodStub = new DevExpress.CodeRush.PlugInCore.TargetPicker(this.components);
			this.cpDeclarePropertyAuto = new DevExpress.CodeRush.Core.CodeProvider(this.components);
			this.cpDeclarePropertyStore = new DevExpress.CodeRush.Core.CodeProvider(this.components);
			this.cpDeclareProperties = new DevExpress.CodeRush.Core.CodeProvider(this.components);
			this.cpVSGeneratePropertyAuto = new DevExpress.CodeRush.Core.CodeProvider(this.components);
			this.cpVSDeclareConstructor = new DevExpress.CodeRush.Core.CodeProvider(this.components);
			this.cpVSDeclareMethod = new DevExpress.CodeRush.Core.CodeProvider(this.components);
			this.cpDeclareConstructor = new DevExpress.CodeRush.Core.CodeProvider(this.components);
			this.cpDeclareProperty = new DevExpress.CodeRush.Core.CodeProvider(this.components);
			this.cpDeclareGetter = new DevExpress.CodeRush.Core.CodeProvider(this.components);
			this.cpDeclareSetter = new DevExpress.CodeRush.Core.CodeProvider(this.components);
			this.cpDeclareEvent = new DevExpress.CodeRush.Core.CodeProvider(this.components);
			((System.ComponentModel.ISupportInitialize)(this.rpCreateMethodStub)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.tpCreateMethodStub)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cpDeclarePropertyAuto)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cpDeclarePropertyStore)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cpDeclareProperties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cpVSGeneratePropertyAuto)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cpVSDeclareConstructor)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cpVSDeclareMethod)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cpDeclareConstructor)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cpDeclareProperty)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cpDeclareGetter)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cpDeclareSetter)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cpDeclareEvent)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			// 
			// rpCreateMethodStub
			// 
			this.rpCreateMethodStub.ActionHintText = "Declare Member";
			this.rpCreateMethodStub.ApplicationSphere.CodeMoving = false;
			this.rpCreateMethodStub.ApplicationSphere.CodeSimplification = false;
			this.rpCreateMethodStub.ApplicationSphere.MemberSignature = false;
			this.rpCreateMethodStub.AutoActivate = false;
			this.rpCreateMethodStub.AutoUndo = false;
			this.rpCreateMethodStub.CodeIssueMessage = null;
			this.rpCreateMethodStub.Description = "Generates a method for the method call with appropriate parameters.";
			this.rpCreateMethodStub.Image = null;
			this.rpCreateMethodStub.NeedsSelection = false;
			this.rpCreateMethodStub.ParentMenu = null;
			this.rpCreateMethodStub.ProviderName = "Declare Member";
			this.rpCreateMethodStub.Register = false;
			this.rpCreateMethodStub.RequiresSubMenuChoice = false;
			this.rpCreateMethodStub.SupportsAsyncMode = false;
			this.rpCreateMethodStub.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpCreateMethodStub_CheckAvailability);
			this.rpCreateMethodStub.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpCreateMethodStub_LanguageSupported);
			this.rpCreateMethodStub.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpCreateMethodStub_Apply);
			// 
			// tpCreateMethodStub
			// 
			this.tpCreateMethodStub.BigHint = null;
			this.tpCreateMethodStub.Code = null;
			insertionPoint.ArrowFillColor = System.Drawing.Color.Red;
			insertionPoint.ArrowFillOpacity = 30;
			insertionPoint.ArrowLineColor = System.Drawing.Color.Red;
			insertionPoint.LineColor = System.Drawing.Color.Red;
			insertionPoint.LineOpacity = 200;
			this.tpCreateMethodStub.InsertionPoint = insertionPoint;
			this.tpCreateMethodStub.IsModalMode = true;
			this.tpCreateMethodStub.ShortcutsHint = null;
			this.tpCreateMethodStub.TargetSelected += new DevExpress.CodeRush.PlugInCore.TargetSelectedEventHandler(this.tpCreateMethodStub_TargetSelected);
			this.tpCreateMethodStub.Canceled += new System.EventHandler(this.tpCreateMethodStub_Canceled);
			// 
			// cpDeclarePropertyAuto
			// 
			this.cpDeclarePropertyAuto.ActionHintText = "Declare Property";
			this.cpDeclarePropertyAuto.ApplicationSphere.CodeMoving = false;
			this.cpDeclarePropertyAuto.ApplicationSphere.CodeSimplification = false;
			this.cpDeclarePropertyAuto.ApplicationSphere.MemberSignature = false;
			this.cpDeclarePropertyAuto.AutoActivate = false;
			this.cpDeclarePropertyAuto.AutoUndo = false;
			this.cpDeclarePropertyAuto.CodeIssueMessage = null;
			this.cpDeclarePropertyAuto.Description = "Generates an auto-implemented property for the selected element reference.";
			this.cpDeclarePropertyAuto.Image = null;
			this.cpDeclarePropertyAuto.NeedsSelection = false;
			this.cpDeclarePropertyAuto.ParentMenu = null;
			this.cpDeclarePropertyAuto.ProviderName = "Declare Property (auto-implemented)";
			this.cpDeclarePropertyAuto.Register = true;
			this.cpDeclarePropertyAuto.RequiresSubMenuChoice = false;
			this.cpDeclarePropertyAuto.SupportsAsyncMode = false;
			this.cpDeclarePropertyAuto.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpDeclarePropertyAuto_CheckAvailability);
			this.cpDeclarePropertyAuto.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpCreateMethodStub_LanguageSupported);
			this.cpDeclarePropertyAuto.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpDeclarePropertyAuto_Apply);
			// 
			// cpDeclarePropertyStore
			// 
			this.cpDeclarePropertyStore.ActionHintText = "Declare Property";
			this.cpDeclarePropertyStore.ApplicationSphere.CodeMoving = false;
			this.cpDeclarePropertyStore.ApplicationSphere.CodeSimplification = false;
			this.cpDeclarePropertyStore.ApplicationSphere.MemberSignature = false;
			this.cpDeclarePropertyStore.AutoActivate = false;
			this.cpDeclarePropertyStore.AutoUndo = false;
			this.cpDeclarePropertyStore.CodeIssueMessage = null;
			this.cpDeclarePropertyStore.Description = "Generates a property with backing store for the selected element reference.";
			this.cpDeclarePropertyStore.Image = null;
			this.cpDeclarePropertyStore.NeedsSelection = false;
			this.cpDeclarePropertyStore.ParentMenu = null;
			this.cpDeclarePropertyStore.ProviderName = "Declare Property (with backing store)";
			this.cpDeclarePropertyStore.Register = true;
			this.cpDeclarePropertyStore.RequiresSubMenuChoice = false;
			this.cpDeclarePropertyStore.SupportsAsyncMode = false;
			this.cpDeclarePropertyStore.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpDeclarePropertyStore_CheckAvailability);
			this.cpDeclarePropertyStore.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpCreateMethodStub_LanguageSupported);
			this.cpDeclarePropertyStore.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpDeclarePropertyStore_Apply);
			// 
			// cpDeclareProperties
			// 
			this.cpDeclareProperties.ActionHintText = "Declare Properties";
			this.cpDeclareProperties.ApplicationSphere.CodeMoving = false;
			this.cpDeclareProperties.ApplicationSphere.CodeSimplification = false;
			this.cpDeclareProperties.ApplicationSphere.MemberSignature = false;
			this.cpDeclareProperties.AutoActivate = false;
			this.cpDeclareProperties.AutoUndo = false;
			this.cpDeclareProperties.CodeIssueMessage = null;
			this.cpDeclareProperties.Description = "Generates auto-implemented properties for this object initializer expression.";
			this.cpDeclareProperties.Image = null;
			this.cpDeclareProperties.NeedsSelection = false;
			this.cpDeclareProperties.ParentMenu = null;
			this.cpDeclareProperties.ProviderName = "Declare Properties";
			this.cpDeclareProperties.Register = true;
			this.cpDeclareProperties.RequiresSubMenuChoice = false;
			this.cpDeclareProperties.SupportsAsyncMode = false;
			this.cpDeclareProperties.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpDeclareProperties_CheckAvailability);
			this.cpDeclareProperties.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpCreateMethodStub_LanguageSupported);
			this.cpDeclareProperties.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpDeclareProperties_Apply);
			// 
			// cpVSGeneratePropertyAuto
			// 
			this.cpVSGeneratePropertyAuto.ActionHintText = "Declare Property";
			this.cpVSGeneratePropertyAuto.ApplicationSphere.CodeMoving = false;
			this.cpVSGeneratePropertyAuto.ApplicationSphere.CodeSimplification = false;
			this.cpVSGeneratePropertyAuto.ApplicationSphere.MemberSignature = false;
			this.cpVSGeneratePropertyAuto.AutoActivate = false;
			this.cpVSGeneratePropertyAuto.AutoUndo = false;
			this.cpVSGeneratePropertyAuto.CodeIssueMessage = null;
			this.cpVSGeneratePropertyAuto.Description = "Generates an auto-implemented property for the selected element reference.";
			this.cpVSGeneratePropertyAuto.DisplayName = "Declare Property (auto-implemented)";
			this.cpVSGeneratePropertyAuto.Image = null;
			this.cpVSGeneratePropertyAuto.NeedsSelection = false;
			this.cpVSGeneratePropertyAuto.ParentMenu = null;
			this.cpVSGeneratePropertyAuto.ProviderName = "Declare Property (auto-implemented) (VS)";
			this.cpVSGeneratePropertyAuto.Register = false;
			this.cpVSGeneratePropertyAuto.RequiresSubMenuChoice = false;
			this.cpVSGeneratePropertyAuto.SupportsAsyncMode = false;
			this.cpVSGeneratePropertyAuto.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpVSGeneratePropertyAuto_CheckAvailability);
			this.cpVSGeneratePropertyAuto.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.cpVSCodeGenerators_LanguageSupported);
			this.cpVSGeneratePropertyAuto.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpVSGeneratePropertyAuto_Apply);
			// 
			// cpVSDeclareConstructor
			// 
			this.cpVSDeclareConstructor.ActionHintText = "";
			this.cpVSDeclareConstructor.ApplicationSphere.CodeMoving = false;
			this.cpVSDeclareConstructor.ApplicationSphere.CodeSimplification = false;
			this.cpVSDeclareConstructor.ApplicationSphere.MemberSignature = false;
			this.cpVSDeclareConstructor.AutoActivate = false;
			this.cpVSDeclareConstructor.AutoUndo = false;
			this.cpVSDeclareConstructor.CodeIssueMessage = null;
			this.cpVSDeclareConstructor.Description = "Generates a constructor with appropriate parameters.";
			this.cpVSDeclareConstructor.DisplayName = "Declare Constructor";
			this.cpVSDeclareConstructor.Image = null;
			this.cpVSDeclareConstructor.NeedsSelection = false;
			this.cpVSDeclareConstructor.ParentMenu = null;
			this.cpVSDeclareConstructor.ProviderName = "Declare Constructor (VS)";
			this.cpVSDeclareConstructor.Register = false;
			this.cpVSDeclareConstructor.RequiresSubMenuChoice = false;
			this.cpVSDeclareConstructor.SupportsAsyncMode = false;
			this.cpVSDeclareConstructor.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpVSDeclareConstructor_CheckAvailability);
			this.cpVSDeclareConstructor.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.cpVSCodeGenerators_LanguageSupported);
			this.cpVSDeclareConstructor.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpVSDeclareConstructor_Apply);
			// 
			// cpVSDeclareMethod
			// 
			this.cpVSDeclareMethod.ActionHintText = "";
			this.cpVSDeclareMethod.ApplicationSphere.CodeMoving = false;
			this.cpVSDeclareMethod.ApplicationSphere.CodeSimplification = false;
			this.cpVSDeclareMethod.ApplicationSphere.MemberSignature = false;
			this.cpVSDeclareMethod.AutoActivate = false;
			this.cpVSDeclareMethod.AutoUndo = false;
			this.cpVSDeclareMethod.CodeIssueMessage = null;
			this.cpVSDeclareMethod.Description = "Generates a method with appropriate parameters.";
			this.cpVSDeclareMethod.DisplayName = "Declare Method";
			this.cpVSDeclareMethod.Image = null;
			this.cpVSDeclareMethod.NeedsSelection = false;
			this.cpVSDeclareMethod.ParentMenu = null;
			this.cpVSDeclareMethod.ProviderName = "Declare Method (VS)";
			this.cpVSDeclareMethod.Register = false;
			this.cpVSDeclareMethod.RequiresSubMenuChoice = false;
			this.cpVSDeclareMethod.SupportsAsyncMode = false;
			this.cpVSDeclareMethod.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpVSDeclareMethod_CheckAvailability);
			this.cpVSDeclareMethod.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.cpVSCodeGenerators_LanguageSupported);
			this.cpVSDeclareMethod.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpVSDeclareMethod_Apply);
			// 
			// cpDeclareConstructor
			// 
			this.cpDeclareConstructor.ActionHintText = "Declare Member";
			this.cpDeclareConstructor.ApplicationSphere.CodeMoving = false;
			this.cpDeclareConstructor.ApplicationSphere.CodeSimplification = false;
			this.cpDeclareConstructor.ApplicationSphere.MemberSignature = false;
			this.cpDeclareConstructor.AutoActivate = false;
			this.cpDeclareConstructor.AutoUndo = false;
			this.cpDeclareConstructor.CodeIssueMessage = null;
			this.cpDeclareConstructor.Description = "Generates a method for the method call with appropriate parameters.";
			this.cpDeclareConstructor.Image = null;
			this.cpDeclareConstructor.NeedsSelection = false;
			this.cpDeclareConstructor.ParentMenu = null;
			this.cpDeclareConstructor.ProviderName = "Declare Constructor";
			this.cpDeclareConstructor.Register = true;
			this.cpDeclareConstructor.RequiresSubMenuChoice = false;
			this.cpDeclareConstructor.SupportsAsyncMode = false;
			this.cpDeclareConstructor.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpDeclareConstructor_CheckAvailability);
			this.cpDeclareConstructor.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpCreateMethodStub_LanguageSupported);
			this.cpDeclareConstructor.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpCreateMethodStub_Apply);
			// 
			// cpDeclareProperty
			// 
			this.cpDeclareProperty.ActionHintText = "Declare Member";
			this.cpDeclareProperty.ApplicationSphere.CodeMoving = false;
			this.cpDeclareProperty.ApplicationSphere.CodeSimplification = false;
			this.cpDeclareProperty.ApplicationSphere.MemberSignature = false;
			this.cpDeclareProperty.AutoActivate = false;
			this.cpDeclareProperty.AutoUndo = false;
			this.cpDeclareProperty.CodeIssueMessage = null;
			this.cpDeclareProperty.Description = "";
			this.cpDeclareProperty.Image = null;
			this.cpDeclareProperty.NeedsSelection = false;
			this.cpDeclareProperty.ParentMenu = null;
			this.cpDeclareProperty.ProviderName = "Declare Property";
			this.cpDeclareProperty.Register = true;
			this.cpDeclareProperty.RequiresSubMenuChoice = false;
			this.cpDeclareProperty.SupportsAsyncMode = false;
			this.cpDeclareProperty.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpDeclareProperty_CheckAvailability);
			this.cpDeclareProperty.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpCreateMethodStub_LanguageSupported);
			this.cpDeclareProperty.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpCreateMethodStub_Apply);
			// 
			// cpDeclareGetter
			// 
			this.cpDeclareGetter.ActionHintText = "Declare Member";
			this.cpDeclareGetter.ApplicationSphere.CodeMoving = false;
			this.cpDeclareGetter.ApplicationSphere.CodeSimplification = false;
			this.cpDeclareGetter.ApplicationSphere.MemberSignature = false;
			this.cpDeclareGetter.AutoActivate = false;
			this.cpDeclareGetter.AutoUndo = false;
			this.cpDeclareGetter.CodeIssueMessage = null;
			this.cpDeclareGetter.Description = "";
			this.cpDeclareGetter.Image = null;
			this.cpDeclareGetter.NeedsSelection = false;
			this.cpDeclareGetter.ParentMenu = null;
			this.cpDeclareGetter.ProviderName = "Declare Getter";
			this.cpDeclareGetter.Register = true;
			this.cpDeclareGetter.RequiresSubMenuChoice = false;
			this.cpDeclareGetter.SupportsAsyncMode = false;
			this.cpDeclareGetter.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpDeclareGetter_CheckAvailability);
			this.cpDeclareGetter.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpCreateMethodStub_LanguageSupported);
			this.cpDeclareGetter.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpCreateMethodStub_Apply);
			// 
			// cpDeclareSetter
			// 
			this.cpDeclareSetter.ActionHintText = "Declare Member";
			this.cpDeclareSetter.ApplicationSphere.CodeMoving = false;
			this.cpDeclareSetter.ApplicationSphere.CodeSimplification = false;
			this.cpDeclareSetter.ApplicationSphere.MemberSignature = false;
			this.cpDeclareSetter.AutoActivate = false;
			this.cpDeclareSetter.AutoUndo = false;
			this.cpDeclareSetter.CodeIssueMessage = null;
			this.cpDeclareSetter.Description = "";
			this.cpDeclareSetter.Image = null;
			this.cpDeclareSetter.NeedsSelection = false;
			this.cpDeclareSetter.ParentMenu = null;
			this.cpDeclareSetter.ProviderName = "Declare Setter";
			this.cpDeclareSetter.Register = true;
			this.cpDeclareSetter.RequiresSubMenuChoice = false;
			this.cpDeclareSetter.SupportsAsyncMode = false;
			this.cpDeclareSetter.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpDeclareSetter_CheckAvailability);
			this.cpDeclareSetter.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpCreateMethodStub_LanguageSupported);
			this.cpDeclareSetter.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpCreateMethodStub_Apply);
			// 
			// cpDeclareEvent
			// 
			this.cpDeclareEvent.ActionHintText = "";
			this.cpDeclareEvent.ApplicationSphere.CodeMoving = false;
			this.cpDeclareEvent.ApplicationSphere.CodeSimplification = false;
			this.cpDeclareEvent.ApplicationSphere.MemberSignature = false;
			this.cpDeclareEvent.AutoActivate = false;
			this.cpDeclareEvent.AutoUndo = false;
			this.cpDeclareEvent.CodeIssueMessage = null;
			this.cpDeclareEvent.Description = "Generates an event member for the selected reference.";
			this.cpDeclareEvent.Image = null;
			this.cpDeclareEvent.NeedsSelection = false;
			this.cpDeclareEvent.ParentMenu = null;
			this.cpDeclareEvent.ProviderName = "Declare Event";
			this.cpDeclareEvent.Register = true;
			this.cpDeclareEvent.RequiresSubMenuChoice = false;
			this.cpDeclareEvent.SupportsAsyncMode = false;
			this.cpDeclareEvent.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpDeclareEvent_CheckAvailability);
			this.cpDeclareEvent.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpCreateMethodStub_LanguageSupported);
			this.cpDeclareEvent.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpDeclareEvent_Apply);
			// 
			// CreateMethodStubPlugIn
			// 
			this.OptionsChanged += new DevExpress.CodeRush.Core.OptionsChangedEventHandler(this.CreateMethodStubPlugIn_OptionsChanged);
			((System.ComponentModel.ISupportInitialize)(this.rpCreateMethodStub)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.tpCreateMethodStub)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cpDeclarePropertyAuto)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cpDeclarePropertyStore)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cpDeclareProperties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cpVSGeneratePropertyAuto)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cpVSDeclareConstructor)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cpVSDeclareMethod)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cpDeclareConstructor)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cpDeclareProperty)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cpDeclareGetter)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cpDeclareSetter)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cpDeclareEvent)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}
		#endregion		

		#region Private methods

		#region Methods - IsAvailable

		/// <summary>
		/// Returns true only when every check passes, in this order; IsValidReferenceType and
		/// IsValidReferenceQualifier read _DeclareObject as IsAvailable set it, and HasDeclaration
		/// may switch it to Getter or Setter before the later checks run.
		/// </summary>
		private bool CanDeclareElement(LanguageElement activeReference, DeclareObject declareObject)
		{
			if (activeReference == null)
				return false;
			if (!IsValidReferenceName(activeReference, declareObject))
				return false;
			if (!IsValidReferenceParent(activeReference, declareObject))
				return false;
			if (!IsValidReferenceLevel(activeReference, declareObject))
				return false;
			if (!IsValidReferenceType(activeReference))
				return false;
			if (HasDeclaration(activeReference, declareObject))
				return false;
			if (!HasValidArguments(activeReference))
				return false;
			if (IsExistingDelegateMethod(activeReference))
				return false;
			if (!IsValidReferenceQualifier(activeReference))
				return false;
			// A named argument's name refers to a parameter, not a member, and arguments following
			// one are refused as well.
			if (CodeHelper.IsNamedParameterReference(activeReference) || CodeHelper.IsArgumentAfterNamedArgument(activeReference))
				return false;
			Member parentMember = GetParentMember(activeReference);
			// Names inside an implements list are declarable only as an ordinary Property while
			// the enclosing member is a property; GenerateProperty then clones that enclosing
			// member.
			if (IsInsideImplementsExpressions(parentMember, activeReference))
			{
				if (declareObject == DeclareObject.PropertyAutoImplemented || declareObject == DeclareObject.PropertyWithBackingStore)
					return false;
				if (!(parentMember is Property))
					return false;
			}
			// Runs late so it sees the final reference; a reference used as the value of a
			// delegate-typed variable, assignment target or delegate creation turns the kind into
			// MethodDelegate and is refused here.
			CheckDelegateMethodDeclaration(activeReference);
			if (_DeclareObject == DeclareObject.MethodDelegate)
				return false;
			// With a single undeclared initializer the single-property providers cover it, so this
			// kind needs more than one; for new Person { Age = 1, Name = "a" } with both missing
			// the count is 2 and the provider is offered.
			if (declareObject == DeclareObject.Properties)
			{
				LanguageElement parentInitializer = activeReference.GetParent(LanguageElementType.ObjectInitializerExpression);
				if (parentInitializer == null)
					return false;
				return HasMultipleUndeclaredProperty(parentInitializer as ObjectInitializerExpression);
			}
			// A raised event is accepted outright; otherwise the reference must lie on the left
			// side of a += whose right side GetEventTargetDelegate can turn into a delegate, as in
			// Changed += OnChanged with OnChanged(object, EventArgs).
			if (declareObject == DeclareObject.Event)
			{
				if (activeReference.GetParent(LanguageElementType.RaiseEvent) is RaiseEvent)
					return true;
				Assignment assignment = activeReference.GetParent(LanguageElementType.Assignment) as Assignment;
				if (assignment == null)
					return false;
				if (assignment.AssignmentOperator != AssignmentOperatorType.PlusEquals) //+=
					return false;
				if (!assignment.LeftSide.Range.Contains(activeReference.Range))
					return false; //insertion point is not at the left side
				if (GetEventTargetDelegate(assignment.Expression) == null)
					return false;
			}
			return true;
		}
		/// <summary>
		/// Changes _DeclareObject only when a delegate type is found; otherwise the kind set
		/// earlier stays.
		/// </summary>
		private void CheckDelegateMethodDeclaration(LanguageElement activeReference)
		{
			if (activeReference == null)
				return;
			if (GetDelegateDeclaration(activeReference) != null)
				_DeclareObject = DeclareObject.MethodDelegate;
		}
		/// <summary>
		/// For creations, method references and constructor initializers, declared means an
		/// overload matching the arguments exists; for a property reference the result of
		/// CanDeclareSetterOrGetter is used; everything else goes to CodeHelper.HasDeclaration.
		/// </summary>
		private bool HasDeclaration(LanguageElement activeReference, DeclareObject declareObject)
		{
			if (declareObject != DeclareObject.Event)
			{
				if (activeReference is ObjectCreationExpression ||
					activeReference is MethodReferenceExpression ||
					activeReference is ConstructorInitializer)
					return !CanDeclareConstructor(activeReference);
			}
			// Tests the field rather than the declareObject parameter, so it follows the kind
			// GetActiveElementReference detected even under the Any provider.
			if (_DeclareObject == DeclareObject.Property)
			{
				if (activeReference is ElementReferenceExpression ||
					activeReference is MemberInitializerExpression)
					return CanDeclareSetterOrGetter(activeReference);
			}
			return CodeHelper.HasDeclaration(activeReference);
		}
		/// <summary>
		/// Null initializer or an empty undeclared list gives false; only two or more undeclared
		/// member initializers give true.
		/// </summary>
		private bool HasMultipleUndeclaredProperty(ObjectInitializerExpression objectInitializer)
		{
			if (objectInitializer == null)
				return false;
			LanguageElementCollection undeclaredProperties = GetUndeclaredProperties(objectInitializer);
			if (undeclaredProperties == null)
				return false;
			return undeclaredProperties.Count > 1;
		}
		/// <summary>
		/// A reference with no argument list, or with zero arguments, passes; otherwise every
		/// argument's declaration must pass IsValidArgumentDeclaration.
		/// </summary>
		private bool HasValidArguments(LanguageElement activeReference)
		{
			if (activeReference == null)
				return false;
			ExpressionCollection arguments = GetMethodCallArguments(activeReference);
			if (arguments == null || arguments.Count == 0)
				return true;
			foreach (Object obj in arguments)
			{
				IElement declaration = ((Expression)obj).GetDeclaration(false);
				if (!IsValidArgumentDeclaration(declaration))
					return false;
			}
			return true;
		}
		/// <summary>
		/// GetActiveElementReference is called with setObjectType true, so _DeclareObject is
		/// written before IsValidSelection and CanDeclareElement read it.
		/// </summary>
		private bool IsAvailable(LanguageElement active, TextDocument document, bool selectionExists, SourceRange selectionRange, SourcePoint caret, DeclareObject declareObject)
		{
			if (active == null || document == null)
				return false;
			if (active is IQualifiedAliasExpression) //namespace name is active node for qualified alias (use namespace statement)
				return false;
			LanguageElement activeReference = GetActiveElementReference(active, true, declareObject);
			if (activeReference == null)
				return false;			
			if (!IsValidSelection(document, selectionExists, selectionRange, activeReference, caret))
				return false;
			if (!CanDeclareElement(activeReference, declareObject))
				return false;
			return true;
		}
		/// <summary>
		/// Returns true when a new constructor is needed: it rejects non-constructor declarations,
		/// finds the arguments, resolves the type being constructed, refuses delegates, enums and
		/// types outside the solution, then looks for an overload whose parameter types equal the
		/// argument types. For new Point(1, 2) with only Point() declared no overload has two
		/// parameters, so the result is true; with Point(int, int) the types match and it is false.
		/// </summary>
		private bool CanDeclareConstructor(LanguageElement activeRef)
		{
			if (activeRef == null)
				return false;
			//reject if declaration is not constructor
			IMethodElement declaration = CodeHelper.GetDeclaration(activeRef) as IMethodElement;
			if (declaration != null && !declaration.IsConstructor)
				return false;
			//reject if activeReference doesn't own arguments
			IHasArguments hasArguments = activeRef as IHasArguments;
			// For a method reference the arguments belong to the enclosing call, so the parent is
			// tried next.
			if (hasArguments == null)
				hasArguments = activeRef.Parent as IHasArguments;
			if (hasArguments == null)
				return false;			
			//get declaration from base or type of current member initializer
			ITypeElement baseType = null;
			if (activeRef is ConstructorInitializer)
			{
				ConstructorInitializer ci = activeRef as ConstructorInitializer;
				baseType = activeRef.GetParentTypeDeclaration() as ITypeElement;
				if (ci.Target == InitializerTarget.Base)
					baseType = baseType.GetBaseType(this.Resolver);
			}
			else if (activeRef is ObjectCreationExpression)
			{
				ObjectCreationExpression objectCreation = activeRef as ObjectCreationExpression;
				baseType = Resolver.ResolveExpression(objectCreation.ObjectType) as ITypeElement;
			}
			else
			{
				Expression exp = activeRef as Expression;
				if (exp != null)
					baseType = Resolver.ResolveExpression(exp) as ITypeElement;
			}

			//sorry, we can't declare a constructor if base type is null or is not declared in source
			if (baseType == null || baseType.InReferencedAssembly)
				return false;
			//reject constructor declaration for delegates
			if (baseType is IDelegateElement)
				return false;
			//reject constructor declaration for enumerations
			if (baseType is IEnumerationElement)
				return false;
			//get declarations
			string constructorName = baseType.Name;
			// Basic constructors are named New, not after the type.
			if (CodeRush.Language.IsBasic)
				constructorName = "New";
			IMemberElementCollection matchNamesAndKind = baseType.FindMembers(constructorName, ElementFilters.Constructor, true);
			// No constructor with that name at all means any argument list needs a new one.
			if (matchNamesAndKind == null)
				return true; //can't find any match constructor
			else
			{
				//check overloads
				foreach (object memberObj in matchNamesAndKind)
				{
					IMethodElement method = memberObj as IMethodElement;
					// Cheap count filter first; only overloads with as many parameters as
					// arguments are compared by type.
					if (method != null && method.Parameters != null && 
						method.Parameters.Count == hasArguments.ArgumentsCount)
					{
						//compare types with initializer expression to validate reference signature
						TypeReferenceExpressionCollection typeCollection = new TypeReferenceExpressionCollection();
						foreach (IParameterElement param in method.Parameters)
						{
							// Each parameter type is resolved and rebuilt as a type reference
							// parented to the reference, so both lists are compared in the same
							// context.
							TypeReferenceExpression t = SourceModelUtils.CreateTypeReferenceExpression(param.Type.Resolve(Resolver));
							t.SetParent(activeRef);
							typeCollection.Add(t);
						}
						TypeReferenceExpressionCollection arguments = new TypeReferenceExpressionCollection();
						foreach (Expression exp in hasArguments.Arguments)
						{
							IElement exprType = CodeRush.Refactoring.GetExpressionType(exp);
							// Arguments whose type cannot be determined are left out, so this list
							// can be shorter than the parameter list.
							if (exprType != null)
							{
								TypeReferenceExpression t = SourceModelUtils.CreateTypeReferenceExpression(exprType);
								t.SetParent(activeRef);
								arguments.Add(t);
							}
						}
						if (TypeComparer.TypesAreEqual(Resolver, typeCollection, arguments))
							return false;
					}
				}
				return true;
			}
		}
		/// <summary>
		/// Non-method declarations give false without asking the extension-method check.
		/// </summary>
		private bool IsExtensionMethod(IElement declaration)
		{
			IMethodElement method = declaration as IMethodElement;
			if (method == null)
				return false;
			return method.IsExtensionMethod();
		}
		/// <summary>
		/// Returns false when a property can be declared: no declaration at all, or a property with
		/// exactly one accessor where the usage needs the other, in which case _DeclareObject
		/// becomes Setter or Getter. Declarations that are neither properties nor extension
		/// methods, referenced-assembly ones and auto-implemented properties give true. For x.Name
		/// = "a" where Name has only a getter, the kind becomes Setter.
		/// </summary>
		private bool CanDeclareSetterOrGetter(LanguageElement activeReference)
		{
			if (activeReference == null)
				return false;
			IElement declaration = activeReference.GetDeclaration(false);
			if (declaration != null)
			{
				if (
					(
					!(declaration is IPropertyElement) &&
					!IsExtensionMethod(declaration)
					) ||
					declaration.InReferencedAssembly)
					return true;
				Property prop = declaration.ToLanguageElement() as Property;
				if (prop == null)
					return false;
				if (prop != null && prop.IsAutoImplemented)
					return true;
				// A single child node means only one accessor exists; IsAssignmentReference tells
				// which one the reference needs.
				if (prop != null && prop.NodeCount == 1) //omitting setter or getter
				{
					bool isSetter = IsAssignmentReference(activeReference);
					if (isSetter && prop.Setter == null)
					{
						_DeclareObject = DeclareObject.Setter;
						return false;
					}
					if (!isSetter && prop.Getter == null)
					{
						_DeclareObject = DeclareObject.Getter;
						return false;
					}
				}
				return true;
			}
			return false;
		}
		/// <summary>
		/// True when the reference's range lies inside one of the enclosing member's implements
		/// expressions; a null member or an absent list gives false.
		/// </summary>
		private bool IsInsideImplementsExpressions(Member parentMember, LanguageElement activeReference)
		{
			if (parentMember == null || activeReference == null)
				return false;
			ExpressionCollection collection = parentMember.ImplementsExpressions;
			if (collection == null)
				return false;
			SourceRange nameRange = activeReference.Range;
			foreach (Expression expression in collection)
				if (expression.Range.Contains(nameRange))
					return true;
			return false;
		}
		private bool IsValidArgumentDeclaration(IElement declaration)
		{
			//never declare method if method call is using pin_ptr<>
			if (declaration is IBaseVariable)
			{
				ITypeReferenceExpression type = null;
				IHasType hasType = declaration as IHasType;
				if (hasType != null)
					type = hasType.Type;
				if (type != null)
				{
					string typeName = type.Name;
					if (typeName != null && typeName.ToLower() == "pin_ptr")
						return false;
				}
			}
			return true;
		}
		/// <summary>
		/// this and base in a constructor initializer are keywords yet name a constructor, so they
		/// pass early; otherwise Basic IIf and any unqualified keyword are refused, while a
		/// qualified keyword name is accepted.
		/// </summary>
		private bool IsValidReferenceName(LanguageElement activeReference, DeclareObject declareObject)
		{
			if (activeReference == null)
				return false;
			//Constructor Initializer name is not keyword.
			if (declareObject == DeclareObject.MethodConstructor)
				if (activeReference is ConstructorInitializer)
					return true;
			string name = activeReference.Name;
			if (CodeRush.Language.IsBasic && name.ToLower() == "iif")
				return false;
			if (CodeRush.Language.IsKeyword(activeReference.Name) && IsFirstLevelReference(activeReference))
				return false;
			return true;
		}
		/// <summary>
		/// Non-event kinds refuse references that are themselves raised as events; the event kind
		/// accepts a method reference only under a raise event. Any reference inside a delegate
		/// call is refused for all kinds.
		/// </summary>
		private bool IsValidReferenceParent(LanguageElement activeReference, DeclareObject declareObject)
		{
			if (activeReference == null)
				return false;
			LanguageElement parent = activeReference.Parent;
			if (declareObject != DeclareObject.Event)
			{
				if (activeReference is MethodReferenceExpression && parent is MethodCallExpression && parent.Parent is RaiseEvent)
					return false;
				if (parent is RaiseEvent)
					return false;
			}
			else
			{
				if (activeReference is MethodReferenceExpression && parent != null && !(parent.Parent is RaiseEvent))
					return false;
			}
			//prevent delegate method declaration, i.e. DelegateName(x,y) and future DelegateName.BeginInvoke()
			if (activeReference.GetParent(LanguageElementType.DelegateCall) != null)
				return false;
			return true;
		}
		/// <summary>
		/// For Color.Red where Color resolves to an enumeration, the name is an enum member rather
		/// than a property, so it is refused.
		/// </summary>
		private bool IsValidReferenceQualifier(LanguageElement activeReference)
		{
			if (activeReference == null) 
				return false;
			if (_DeclareObject == DeclareObject.Property && activeReference is IHasQualifier)
			{
				//resolve qualifier, it isn't an enumeration
				Expression qualifier = ((IHasQualifier)activeReference).Qualifier;
				if (qualifier != null && (qualifier.Resolve(this.Resolver) is IEnumerationElement))
					return false;
			}
			return true;
		}
		/// <summary>
		/// A property reference with type arguments, such as Items&lt;int&gt;, cannot become a
		/// property, and a creation with an object initializer is not offered as a constructor.
		/// </summary>
		private bool IsValidReferenceType(LanguageElement activeReference)
		{
			if (activeReference == null) 
				return false;			
			if (_DeclareObject == DeclareObject.Property)
			{
				//prevent properties with assignment(method call expression) and type arguments
				IGenericExpression genericExpression = activeReference as IGenericExpression;
				if (genericExpression != null && genericExpression.TypeArguments != null && genericExpression.TypeArguments.Count > 0)
					return false;
			}
			else if (_DeclareObject == DeclareObject.MethodConstructor)
			{
				//sorry, we can't declare a constructor for { name = value, ... } initializer
				ObjectCreationExpression objectCreationExpression = activeReference as ObjectCreationExpression;
				if (objectCreationExpression != null && objectCreationExpression.ObjectInitializer != null)
					return false;
			}
			return true;
		}
		/// <summary>
		/// Without a selection the caret must lie in the name range or the whole range, except for
		/// member initializers, which need the name range. A selection must equal the name range,
		/// the whole range, or the name range shortened by the statement terminator; with a
		/// terminator of one character the name range's end moves back one column before the last
		/// comparison.
		/// </summary>
		private bool IsValidSelection(TextDocument document, bool selectionExists, SourceRange selectionRange, LanguageElement activeReference, SourcePoint caret)
		{
			if (document == null || activeReference == null)
				return false;
			SourceRange totalRange = activeReference.Range;
			SourceRange nameRange = activeReference.NameRange;
			if (!selectionExists)
			{
				//if getter or setter, nameRange isn't defined
				if (activeReference is MemberInitializerExpression)
					return nameRange.Contains(caret);
				return nameRange.Contains(caret) || totalRange.Contains(caret);
			}
			//call in vb
			if (CodeRush.Language.IsBasic && document.GetText(nameRange).ToLower().StartsWith("call "))
				selectionRange.Start = nameRange.Start;
			//declare member selection
			if (selectionRange == nameRange)
				return true;
			//declare inline selection
			if (selectionRange == totalRange)
				return true;
			//declare member selection except statement terminator
			int len = CodeRush.Language.StatementTerminator.Length;
			SourcePoint endPoint = nameRange.End.OffsetPoint(0, -len);
			nameRange = new SourceRange(nameRange.Start, endPoint);
			if (selectionRange == nameRange)
				return true;
			return false;
		}
		/// <summary>
		/// Runs the shared checks, then maps the generic decision to this provider. Any, Properties and
		/// Event accept any pass. Auto and backing-store variants accept only a plain property
		/// reference. The others need an exact match with the kind detected in _DeclareObject.
		/// </summary>
		private bool GetAvailability(CheckAvailabilityEventArgs ea, DeclareObject declareObject)
		{
			if (tpCreateMethodStub.IsActive)
				return false;
			TextDocument document = ea.TextDocument;
			LanguageElement element = ea.Element;
			SourcePoint caret = ea.Caret;
			if (IsAvailable(element, document, ea.SelectionExists, ea.SelectionRange, caret, declareObject))
			{
				if (declareObject == DeclareObject.Any || declareObject == DeclareObject.Properties || declareObject == DeclareObject.Event)
					return true;
				if (declareObject == DeclareObject.PropertyAutoImplemented || declareObject == DeclareObject.PropertyWithBackingStore)
					return _DeclareObject == DeclareObject.Property;
				return declareObject == _DeclareObject;
			}
			return false;
		}
		#endregion		

		#region Methods - Declaration
		/// <summary>
		/// Adds a System namespace reference after each insertion, except in native C++ projects.
		/// </summary>
		private void DeclareNamespaceReference()
		{
			if (IsNativeCPlusPlus())
				return;
			CodeRush.Source.DeclareNamespaceReference("System");
		}
		#endregion

		#region Methods - Getters
		/// <summary>
		/// Shorthand that always records the detected kind and checks against the current
		/// _DeclareObject.
		/// </summary>
		private LanguageElement GetActiveElementReference(LanguageElement active)
		{
			return GetActiveElementReference(active, true);
		}
		private LanguageElement GetActiveElementReference(LanguageElement active, bool setObjectType)
		{
			return GetActiveElementReference(active, setObjectType, _DeclareObject);
		}
		/// <summary>
		/// Maps the active node to the element to declare: element references and member
		/// initializers become a Property, creations, method references and constructor
		/// initializers become MethodConstructor, and a type reference inside a creation yields
		/// that creation. Anything else gives null. With setObjectType false, as in
		/// StartRefactoring, the kind already chosen is kept.
		/// </summary>
		private LanguageElement GetActiveElementReference(LanguageElement active, bool setObjectType, DeclareObject declareObject)
		{
			if (active == null)
				return null;
			if (active is ElementReferenceExpression || active is MemberInitializerExpression)
			{
				// An indexer is climbed to only when the Property provider is the one asking, so
				// the generic provider keeps the inner reference.
				if (active.Parent is IndexerExpression && declareObject == DeclareObject.Property)
					active = active.Parent;
				if (setObjectType)
					_DeclareObject = DeclareObject.Property;
				return active;
			}
			if (active is ObjectCreationExpression || active is MethodReferenceExpression || active is ConstructorInitializer)
			{
				if (setObjectType)
					_DeclareObject = DeclareObject.MethodConstructor;
				return active;
			}
			if (active is TypeReferenceExpression && active.Parent is ObjectCreationExpression)
			{
				if (setObjectType)
					_DeclareObject = DeclareObject.MethodConstructor;
				return (LanguageElement)active.Parent;
			}
			return null;
		}
		/// <summary>
		/// Looks only at the direct parent: a variable's declared type, an assignment's left side,
		/// or a creation's type. For EventHandler h = OnClick the parent is the variable, its type
		/// resolves to a delegate, and that delegate is returned.
		/// </summary>
		private IDelegateElement GetDelegateDeclaration(LanguageElement activeReference)
		{
			if (activeReference == null)
				return null;
			Expression typeExpression = null;
			LanguageElement executonPoint = activeReference.Parent;
			if (executonPoint is Variable)
				typeExpression = ((Variable)executonPoint).MemberTypeReference;
			else if (executonPoint is Assignment)
				typeExpression = ((Assignment)executonPoint).LeftSide;
			else if (executonPoint is ObjectCreationExpression)
				typeExpression = ((ObjectCreationExpression)executonPoint).ObjectType;
			if (typeExpression == null)
				return null;
			IElement type = typeExpression.Resolve(Resolver);
			if (type is IDelegateElement) //to avoid delegate invocations, i.e. 'FormClosedEventHandler(this.Form1_FormClosed)'
				return type as IDelegateElement;
			return null;
		}
		/// <summary>
		/// Finds the parameter at the argument's position in a call and returns its delegate type;
		/// any null input, a missing index or a parameter count different from the argument count
		/// gives null.
		/// </summary>
		private IDelegateElement GetDelegateDeclarationFromMember(LanguageElement activeReference, IElement declaration, LanguageElement parent)
		{
			if (activeReference == null || declaration == null || parent == null)
				return null;
			if (declaration is IWithParameters && parent is IHasArguments)
			{
				ExpressionCollection arguments = ((IHasArguments)parent).Arguments;
				if (arguments == null)
					return null;
				int activeIndex = arguments.IndexOf(activeReference);
				if (activeIndex < 0)
					return null;
				IParameterElementCollection parameters = ((IWithParameters)declaration).Parameters;
				if (parameters == null || activeIndex > parameters.Count)
					return null;
				if (parameters.Count != arguments.Count)
					return null; //sorry we use overloaded methods with same number of parameters
				IParameterElement activeParam = parameters[activeIndex];
				if (activeParam == null || activeParam.Type == null)
					return null;
				return activeParam.Type.Resolve(this.Resolver) as IDelegateElement;
			}
			return null;
		}
		/// <summary>
		/// Getter and setter go to the start of the existing property, which InsertElementCode
		/// deletes first. Without a target type, and not for constructors, the MethodPosition
		/// option chooses the start or end of the enclosing member or statement, or the picker
		/// location. With a target type the picker location wins over _TargetPoint. An empty point
		/// makes DeclareElement do nothing.
		/// </summary>
		private SourcePoint GetInsertionPoint(LanguageElement activeReference, TypeDeclaration typeDeclaration)
		{
			if (activeReference == null)
				return SourcePoint.Empty;
			if (_DeclareObject == DeclareObject.Getter || _DeclareObject == DeclareObject.Setter)
			{
				LanguageElement insertPointDeclaration = CodeHelper.GetDeclaration(activeReference);
				if (insertPointDeclaration != null)
					return insertPointDeclaration.Range.Start;
				return SourcePoint.Empty;
			}
			if (typeDeclaration == null && _DeclareObject != DeclareObject.MethodConstructor)
			{
				LanguageElement element = activeReference.GetParentMethodOrPropertyOrEvent();
				if (element == null)
					element = activeReference.GetParentStatementOrVariable();
				if (element == null)
					return SourcePoint.Empty;
				switch (Options.MethodPosition)
				{
					case MemberPosition.TopOfType:
						return element.Range.Start;
					case MemberPosition.BelowSource:
						return element.Range.End;
					default:
						return _PickerLocation.SourcePoint;
				}
			}
			if (_PickerLocation != null)
				return _PickerLocation.SourcePoint;
			return _TargetPoint;
		}
		/// <summary>
		/// Null for anything without an argument list.
		/// </summary>
		private ExpressionCollection GetMethodCallArguments(LanguageElement methodCall)
		{
			if (!(methodCall is IHasArguments))
				return null;
			return ((IHasArguments)methodCall).Arguments;
		}
		/// <summary>
		/// Returns the reference itself, or the first child node of a call when that node is a
		/// method reference; a node without children gives null.
		/// </summary>
		private MethodReferenceExpression GetMethodReferenceExpression(LanguageElement methodCall)
		{
			if (methodCall == null)
				return null;
			if (methodCall is MethodReferenceExpression)
				return methodCall as MethodReferenceExpression;
			else
			{
				if (methodCall.NodeCount < 1)
					return null;
				return methodCall.Nodes[0] as MethodReferenceExpression;
			}
		}
		/// <summary>
		/// A call through a variable or member whose type is a delegate invokes that delegate: there is no method to declare.
		/// </summary>
		private bool IsExistingDelegateMethod(LanguageElement activeReference)
		{
			Expression exp = GetMethodReferenceExpression(activeReference);
			if (exp == null)
				exp = activeReference as Expression;
			if (exp == null)
				return false;
			IElement declaration = Resolver.FindFirstDeclaration(exp);
			if (declaration == null)
				return false;
			if (declaration is IDelegateElement)
				return true;
			IVariableDeclarationStatement variable = declaration as IVariableDeclarationStatement;
			return variable != null && Resolver.ResolveType(((IHasType)variable).Type) is IDelegateElement;
		}
		/// <summary>
		/// An unqualified name, or one qualified by this, goes into the current type; a qualified one only where the
		/// qualifier resolves to a type with source in the solution, where the stub is written.
		/// </summary>
		private bool IsValidReferenceLevel(LanguageElement activeReference, DeclareObject declareObject)
		{
			Expression exp = GetMethodReferenceExpression(activeReference);
			if (exp == null)
				exp = activeReference as Expression;
			if (exp == null)
				return false;
			IHasQualifier qualified = exp as IHasQualifier;
			if (qualified == null)
				return exp.Level == 1;
			if (qualified.Qualifier == null || qualified.Qualifier is ThisReferenceExpression)
				return true;
			TypeDeclaration typeDeclaration = GetTypeFromQualifier(activeReference);
			return typeDeclaration != null && typeDeclaration.FileNode != null;
		}
		/// <summary>
		/// Whether the reference has no qualifier; for a call, whether the called reference has none.
		/// </summary>
		private bool IsFirstLevelReference(LanguageElement activeReference)
		{
			IHasQualifier hasQualifier = activeReference as IHasQualifier;
			if (activeReference is IMethodCallStatement || activeReference is IMethodCallExpression)
			{
				if (hasQualifier == null || hasQualifier.Qualifier == null)
					return true;
				IHasQualifier called = hasQualifier.Qualifier as IHasQualifier;
				return called == null || called.Qualifier == null;
			}
			return hasQualifier == null || hasQualifier.Qualifier == null;
		}
		/// <summary>
		/// Nearest enclosing method, property or event, when it is a Member.
		/// </summary>
		private Member GetParentMember(LanguageElement element)
		{
			if (element != null)
				return element.GetParentMethodOrPropertyOrEvent() as Member;
			return null;
		}
		/// <summary>
		/// A null type means the declaration goes into the active file.
		/// </summary>
		private SourceFile GetTargetSourceFile(TypeDeclaration typeDeclaration)
		{
			if (typeDeclaration == null)
				return CodeRush.Source.ActiveSourceFile;
			return typeDeclaration.FileNode;
		}
		/// <summary>
		/// An unqualified name inside an attribute's argument list belongs to the attribute class,
		/// so [Sample(Level = 2)] yields the type declared for Sample.
		/// </summary>
		private TypeDeclaration GetTypeFromAttribute(Expression expression)
		{
			if (expression == null)
				return null;
			DevExpress.CodeRush.StructuralParser.Attribute att = expression.GetParent(LanguageElementType.Attribute) as DevExpress.CodeRush.StructuralParser.Attribute;
			if (att == null)
				return null;
			return att.GetDeclaration(true) as TypeDeclaration;
		}
		/// <summary>
		/// For a type split over several files, prefer the first part outside a designer file; with
		/// one part that part is returned, and when all parts are designer files the first one is.
		/// </summary>
		private TypeDeclaration GetTypeNotInDesignerFile(LanguageElementCollection elements)
		{
			if (elements == null || elements.Count == 0)
				return null;
			if (elements.Count == 1)
				return elements[0] as TypeDeclaration;
			foreach (Object obj in elements)
			{
				TypeDeclaration td = obj as TypeDeclaration;
				if (td != null && !SourceModelUtils.IsDesignerFile(td.FileNode))
					return td;
			}
			return elements[0] as TypeDeclaration;
		}
		/// <summary>
		/// A creation gives its own type; a member initializer gives the type created by the
		/// enclosing creation, so Age in new Person { Age = 3 } yields Person. The resolved type is
		/// mapped back to its source parts before choosing one.
		/// </summary>
		private TypeDeclaration GetTypeFromMemberInitializer(Expression expression)
		{
			if (expression == null)
				return null;
			TypeReferenceExpression typeReference = null;
			ObjectCreationExpression objectCreation = expression as ObjectCreationExpression;
			if (objectCreation != null)
				typeReference = objectCreation.ObjectType;
			if (typeReference == null)
			{
				ObjectInitializerExpression oiexp = expression.Parent as ObjectInitializerExpression;
				if (oiexp == null)
					return null;
				objectCreation = oiexp.Parent as ObjectCreationExpression;
				if (objectCreation == null)
					return null;
				typeReference = objectCreation.ObjectType;
			}
			if (typeReference == null)
				return null;
			ITypeElement te = typeReference.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
			if (te == null)
				return null;
			LanguageElementCollection types = LanguageElementRestorer.ConvertToLanguageElements(te);
			return GetTypeNotInDesignerFile(types);
		}
		/// <summary>
		/// Null means the current type. Constructor initializers are handled by StartTargetPicker;
		/// a method reference goes whole to ResolveQualifier; names without qualifier support go
		/// through the member-initializer path; a missing qualifier tries the attribute path; this
		/// gives null; any other qualifier is resolved.
		/// </summary>
		private TypeDeclaration GetTypeFromQualifier(LanguageElement activeReference)
		{
			if (activeReference is ConstructorInitializer)
				return null;
			if (activeReference is MethodReferenceExpression)
				return ResolveQualifier(activeReference as Expression);
			Expression qualifiedExpression = GetMethodReferenceExpression(activeReference);
			if (qualifiedExpression == null)
				qualifiedExpression = activeReference as Expression;
			if (qualifiedExpression == null)
				return null;
			if (!(qualifiedExpression is IHasQualifier))
				return GetTypeFromMemberInitializer(qualifiedExpression);
			Expression qualifier = ((IHasQualifier)qualifiedExpression).Qualifier;
			if (qualifier == null)
				return GetTypeFromAttribute(qualifiedExpression);
			if (qualifier is ThisReferenceExpression)
				return null;
			return ResolveQualifier(qualifier);
		}
		/// <summary>
		/// Picks the member to start the picker on, near where the new name would sort: the first
		/// property or method whose name compares greater, otherwise the last one, or for
		/// properties the next Member after it. With methods Alpha and Gamma, Beta starts on Gamma
		/// and Zeta starts on Gamma too. With no such members it falls back to the type's first
		/// node, or null for an empty type; callers pass a non-null type.
		/// </summary>
		private LanguageElement GetTypePickerStartElement(TypeDeclaration typeDeclaration, LanguageElement activeReference)
		{
			if (activeReference == null)
				return null;
			// Name comparison follows the language, so Basic compares case-insensitively.
			bool ignoreCase = !CodeRush.Language.IsCaseSensitive;
			string name = activeReference.Name;
			LanguageElement retVal = null;
			bool usesProperty = _DeclareObject == DeclareObject.Property || _DeclareObject == DeclareObject.PropertyAutoImplemented ||
				_DeclareObject == DeclareObject.PropertyWithBackingStore || _DeclareObject == DeclareObject.Properties;
			IEnumerable memberCollection;
			if (usesProperty)
				memberCollection = typeDeclaration.AllProperties;
			else
				memberCollection = typeDeclaration.AllMethods;
			foreach (LanguageElement element in memberCollection)
			{
				retVal = element;
				if (String.Compare(element.Name, name, ignoreCase) > 0)
					return element;
			}
			if (retVal != null)
			{
				if (usesProperty)
				{
					LanguageElement nextElement = retVal.NextCodeSibling;
					while (!(nextElement is Member) && nextElement != null)
						nextElement = nextElement.NextCodeSibling;
					if (nextElement != null)
						return nextElement;
				}
				return retVal;
			}
			else if (typeDeclaration.NodeCount == 0)
				return null;
			return (LanguageElement)typeDeclaration.Nodes[0];
		}
		/// <summary>
		/// Member initializers without a declaration, in source order; a null initializer gives an
		/// empty collection, never null.
		/// </summary>
		private LanguageElementCollection GetUndeclaredProperties(ObjectInitializerExpression objectInitializer)
		{
			LanguageElementCollection collection = new LanguageElementCollection();
			if (objectInitializer == null)
				return collection;
			foreach (Object obj in objectInitializer.Initializers)
			{
				MemberInitializerExpression memberInitializer = obj as MemberInitializerExpression;
				if (memberInitializer != null && memberInitializer.GetDeclaration() == null)
					collection.Add(memberInitializer);
			}
			return collection;
		}
		/// <summary>
		/// A type element is mapped back to its source parts; with several parts they are sorted by
		/// FileNameSorter and the first taken, so Form1.cs wins over Form1.Designer.cs. A resolved
		/// type reference expression is followed through its BaseType. Anything else gives null.
		/// </summary>
		private TypeDeclaration ResolveQualifier(Expression qualifier)
		{
			IElement element = null;
			if (qualifier == null)
				return null;
			element = qualifier.Resolve(Resolver);
			if (element is ITypeElement)
			{
				LanguageElementCollection col = LanguageElementRestorer.ConvertToLanguageElements(element);
				if (col != null)
				{
					if (col.Count > 1)
					{
						col.Sort(new FileNameSorter());
						return col[0] as TypeDeclaration;
					}
					else if (col.Count > 0) //might not be language element, i.e. primary dependency element
						return col[0] as TypeDeclaration;
				}
				return null;
			}
			if (element is ITypeReferenceExpression)
			{
				ITypeReferenceExpression typeReference = (ITypeReferenceExpression)element;
				if (typeReference.BaseType != null)
				{
					IElement resolvedElement = typeReference.BaseType.Resolve(Resolver);
					if (resolvedElement is ITypeElement)
						return resolvedElement.ToLanguageElement() as TypeDeclaration;
				}
			}
			return null;
		}
		#endregion

		#region Methods - Is
		/// <summary>
		/// Tells whether the reference is written to: member initializers are, and so are
		/// references inside an assignment's left side unless the reference is only the qualifier
		/// of what gets assigned. In a.b = 1 the caret on b gives true, on a gives false.
		/// </summary>
		private bool IsAssignmentReference(LanguageElement activeReference)
		{
			if (activeReference == null)
				return false;
			//object initializer
			if (activeReference is MemberInitializerExpression)
				return true;
			//assignment
			Assignment assignment = activeReference.GetParent(LanguageElementType.Assignment) as Assignment;
			if (assignment == null)
				return false;
			Expression leftSide = assignment.LeftSide;
			if (leftSide == null)
				return false;
			if (!leftSide.Range.Contains(activeReference.Range))
				return false;
			//not an assignment: called function(s) with argument(s)
			IHasQualifier pivot = activeReference.Parent as IHasQualifier;
			// For a call inside the left side the qualifier of the call is the element compared,
			// so the called expression's own qualifier is treated as read.
			if (pivot is MethodCallExpression) //nested function calls
				pivot = ((MethodCallExpression)pivot).Qualifier as IHasQualifier;
			if ((pivot != null) && (pivot.Qualifier == activeReference))
				return false;
			return true;
		}
		/// <summary>
		/// C++ alone is not enough; the active project must also use native compile options.
		/// </summary>
		private bool IsNativeCPlusPlus()
		{
			if (!CodeRush.Language.IsCPlusPlus)
				return false;
			ProjectElement project = CodeRush.Source.ActiveProject;
			return (project != null && project.HasNativeCompileOptions);
		}
		/// <summary>
		/// Getter and setter regenerate a whole existing property, so they skip the picker and
		/// replace the old declaration.
		/// </summary>
		private bool IsPartialElementDeclaration()
		{
			return (_DeclareObject == DeclareObject.Getter || _DeclareObject == DeclareObject.Setter);
		}
		/// <summary>
		/// Requires a copy operation with an anchor or document from the active document, the caret
		/// on an empty line in code outside comments and strings, and a position inside a type but
		/// outside any method or property accessor.
		/// </summary>
		private bool IsSmartPasteAvailable(ClipboardEntry entry)
		{
			if (entry == null)
				return false;
			if (entry.Operation != ClipboardOperation.Copy)
				return false;
			if (!entry.HasAnchor && !entry.HasDocument)
				return false;
			if (CodeRush.Context.Satisfied(STR_OnEmptyLine) != ContextResult.Yes)
				return false;
			if (CodeRush.Documents.ActiveTextDocument != entry.Document)
				return false;
			if (!CodeRush.Caret.InsideCode)
				return false;
			if (CodeRush.Caret.InsideComment || CodeRush.Caret.InsideString)
				return false;
			if (!CodeRush.Source.InsideClassInterfaceStructOrModule)
				return false;
			//only methodcall expression (simple references etc.)
			//and class/interface/struct/module declaration can be pasted
			if (CodeRush.Source.InsideMethodOrPropertyAccessor)
				return false;
			return true;
		}
		#endregion

		#region Methods - Misc
		/// <summary>
		/// Base type of a source type as a TypeDeclaration; null input or an unresolvable base
		/// gives null.
		/// </summary>
		private TypeDeclaration GetBaseType(TypeDeclaration type)
		{
			if (type == null)
				return null;
			ITypeElement baseType = type.GetBaseType(Resolver);
			if (baseType != null)
				return baseType.ToLanguageElement() as TypeDeclaration;
			return null;
		}
		/// <summary>
		/// The leading line break is forced for below-source placement without a type qualifier,
		/// and for a picker location that has no element below it.
		/// </summary>
		private string CorrectElementCode(string elementCode)
		{
			if (elementCode == string.Empty)
				return string.Empty;
			bool forceCorrect = Options.MethodPosition == MemberPosition.BelowSource && !_HasTypeQualifier ||
				(_PickerLocation != null && _PickerLocation.BottomElement == null);
			return CorrectElementCode(elementCode, forceCorrect);
		}
		/// <summary>
		/// With forceCorrect, code such as "void X() {}" plus a line break becomes a line break
		/// followed by "void X() {}" with its last terminator removed by StrUtil; empty input stays
		/// empty.
		/// </summary>
		private string CorrectElementCode(string elementCode, bool forceCorrect)
		{
			if (elementCode == string.Empty)
				return string.Empty;
			if (forceCorrect)
				return "\r\n" + CodeRush.StrUtil.RemoveLastLineTerminator(elementCode);
			return elementCode;
		}
		/// <summary>
		/// Dispatches on _DeclareObject; the three property kinds share GenerateProperty, and any
		/// kind not listed yields an empty string and a null declaration.
		/// </summary>
		private string GenerateElement(LanguageElement activeReference, TypeDeclaration typeDeclaration, out LanguageElement elementDeclaration)
		{
			switch (_DeclareObject)
			{
				case DeclareObject.MethodConstructor:
					return GenerateConstructor(activeReference, typeDeclaration, out elementDeclaration);
				case DeclareObject.Properties:
					return GenerateProperties(activeReference, typeDeclaration, out elementDeclaration);
				case DeclareObject.Property:
				case DeclareObject.PropertyAutoImplemented:
				case DeclareObject.PropertyWithBackingStore:
					return GenerateProperty(activeReference, typeDeclaration, out elementDeclaration);
				case DeclareObject.Getter:
					return GeneratePropertyGetter(activeReference, typeDeclaration, out elementDeclaration);
				case DeclareObject.Setter:
					return GeneratePropertySetter(activeReference, typeDeclaration, out elementDeclaration);
				case DeclareObject.Event:
					return GenerateEvent(typeDeclaration, activeReference, out elementDeclaration);
			}
			elementDeclaration = null;
			return string.Empty;
		}
		/// <summary>
		/// A constructor initializer gives the current type's name, or the base type's for base,
		/// and an empty string when that base cannot be found; an indexer gives Item; a call gives
		/// the called name; anything else its own name.
		/// </summary>
		private string GetElementName(LanguageElement activeReference)
		{
			if (activeReference == null)
				return string.Empty;
			ConstructorInitializer constructorInitializer = activeReference as ConstructorInitializer;
			if (constructorInitializer != null)
			{
				TypeDeclaration typeDeclaration = activeReference.GetParentTypeDeclaration() as TypeDeclaration;
				if (typeDeclaration != null)
				{
					if (constructorInitializer.Target == InitializerTarget.Base)
						typeDeclaration = GetBaseType(typeDeclaration);
					if (typeDeclaration == null)
						return String.Empty;
					return typeDeclaration.Name;
				}
			}
			if (activeReference is IndexerExpression)
				return "Item";
			MethodReferenceExpression methodReferenceExpression = GetMethodReferenceExpression(activeReference);
			if (methodReferenceExpression != null)
				return methodReferenceExpression.Name;
			return activeReference.Name;
		}
		private string GetThrowStatementCode()
		{
			return CodeHelper.GenerateCode(CodeHelper.GetThrowStatement());
		}
		/// <summary>
		/// When the call has type arguments and the enclosing member is generic, the enclosing
		/// generic modifier is cloned; otherwise each type argument's name becomes a new type
		/// parameter name. Without type arguments nothing changes.
		/// </summary>
		private void SetMemberGenericParameters(Member member, LanguageElement parent, LanguageElement activeReference)
		{
			if (member == null || parent == null || activeReference == null)
				return;
			MethodReferenceExpression methodReference = GetMethodReferenceExpression(activeReference);
			AccessSpecifiedElement parentAccessSpecifiedElement = parent as AccessSpecifiedElement;
			if (parentAccessSpecifiedElement != null && parentAccessSpecifiedElement.GenericModifier != null && methodReference != null && methodReference.TypeArguments != null && methodReference.TypeArguments.Count > 0)
				member.SetGenericModifier((GenericModifier)parentAccessSpecifiedElement.GenericModifier.Clone());
			else if (methodReference != null && methodReference.TypeArguments != null && methodReference.TypeArguments.Count > 0)
			{
				TypeParameterCollection typeParameters = new TypeParameterCollection();
				foreach (TypeReferenceExpression typeReference in methodReference.TypeArguments)
					typeParameters.Add(new TypeParameter(typeReference.Name));
				member.SetGenericModifier(new GenericModifier(typeParameters));
			}
		}
		/// <summary>
		/// Visibility and procedure or function come first, then static, unsafe, const and generic
		/// settings are taken from the enclosing method or property.
		/// </summary>
		private void SetMemberParameters(Member member, string type, LanguageElement activeReference, TypeDeclaration typeDeclaration)
		{
			if (member == null || type == null || activeReference == null)
				return;
			SetMemberVisibility(member, typeDeclaration); //detect public/private/protected
			SetMethodType(member as Method, type);	//detect void/non-void
			LanguageElement parent = activeReference.GetParentMethodOrProperty();
			SetMemberStaticProperty(member, parent, activeReference);
			SetMemberUnsafeProperty(member, parent, activeReference);
			SetMemberConstProperty(member, parent, activeReference);
			SetMemberGenericParameters(member, parent, activeReference);
		}
		/// <summary>
		/// Turns indexer arguments into parameters: literals and creations get generated names,
		/// references and calls reuse their own names. For this[0, 5] the names are param1 and
		/// param2 with caret markers on the first. Any other argument kind, or an argument whose
		/// type cannot be named, returns before any parameter is added.
		/// </summary>
		private void AddPropertyParameters(Member member, LanguageElement activeReference)
		{
			if (member == null || activeReference == null)
				return;
			MemberWithParameters member2 = member as MemberWithParameters;
			IWithArguments activeArg = activeReference as IWithArguments;
			if (member2 == null || activeArg == null)
				return;
			int index = 0;
			LanguageElementCollection param = new LanguageElementCollection();
			for (int i = 0; i < activeArg.Args.Count; i++)
			{
				Expression arg = activeArg.Args[i] as Expression;
				if (arg != null)
				{
					string argType = CodeRush.Refactoring.GetExpressionTypeName(arg);
					string argName = null;
					if (arg is PrimitiveExpression || arg is ObjectCreationExpression)
						argName = GetParamName(activeReference, index++);
					else if (arg is ElementReferenceExpression || arg is MethodCallExpression)
						argName = GetParamName(activeReference, index, arg.Name);
					if (argType == null || argName == null)
						return;
					param.Add(ElementBuilder.BuildParameter(argType, argName, ArgumentDirection.In));
				}
			}
			if (param.Count > 0)
				member2.AddParameters(param);
		}
		/// <summary>
		/// Generated names follow FormatParamName with a 1-based counter and are made unique in the
		/// type. The first name gets caret and anchor so the user can rename it. Note that index is
		/// passed by value, so AddPropertyParameters advances its own counter between calls.
		/// </summary>
		private string GetParamName(LanguageElement activeReference, int index, string defaultName = null)
		{
			string name = defaultName;
			if (String.IsNullOrEmpty(name))
			{
				name = CodeRush.Strings.Get("FormatParamName", "param" + (++index));
				name = NameCollision.GetUniqueNameInsideScope(activeReference.GetParentClassInterfaceStructOrModule(), name);
				if (index == 1)
					name = TextCommands.Caret + name + TextCommands.BlockAnchor;
			}
			return name;
		}
		/// <summary>
		/// Parenting to the target type lets later resolution and code generation see the right
		/// scope; a null parent leaves it unparented.
		/// </summary>
		private void SetMemberParent(Member member, LanguageElement parent)
		{
			if (member == null || parent == null)
				return;
			member.SetParent(parent);
		}
		/// <summary>
		/// Copies the C++ const-member-function flag from the enclosing method; only methods inside
		/// methods are affected.
		/// </summary>
		private void SetMemberConstProperty(Member member, LanguageElement parent, LanguageElement activeReference)
		{
			if (activeReference == null)
				return;
			if (!(member is Method))
				return;
			if (!(parent is Method))
				return;
			((Method)member).IsMemberFunctionConst = ((Method)parent).IsMemberFunctionConst;
		}
		/// <summary>
		/// Constructors and member initializers are left alone. Without a qualifier the new member
		/// is static when the enclosing member is static or the reference sits in a field
		/// initializer; this and creation qualifiers keep the default; a qualifier that resolves to
		/// a type, as in Math.Clamp2(x), makes it static and an instance qualifier makes it
		/// non-static.
		/// </summary>
		private void SetMemberStaticProperty(Member member, LanguageElement parent, LanguageElement activeReference)
		{
			if (member == null || activeReference == null)
				return;
			if (_DeclareObject == DeclareObject.MethodConstructor)
				return;
			Expression qualifiedExpression = GetMethodReferenceExpression(activeReference);
			if (qualifiedExpression == null)
				qualifiedExpression = activeReference as Expression;
			if (qualifiedExpression == null)
				return;
			if (qualifiedExpression is IMemberInitializerExpression)
				return;
			Expression qualifier = null;
			if (qualifiedExpression is IHasQualifier)
				qualifier = (qualifiedExpression as IHasQualifier).Qualifier;
			if (qualifier == null)
			{
				Member parentMember = parent as Member;
				member.IsStatic = (parentMember != null && parentMember.IsStatic) || CodeHelper.InFieldInitializer(activeReference);
				return;
			}
			if (qualifier is ThisReferenceExpression)
				return;
			if (qualifier is ObjectCreationExpression)
				return;
			ITypeElement typeDeclaration = qualifier.GetDeclaration(false) as ITypeElement;
			member.IsStatic = (typeDeclaration != null);
		}
		/// <summary>
		/// Unsafe when the enclosing member is unsafe or when the reference is inside an unsafe
		/// block.
		/// </summary>
		private void SetMemberUnsafeProperty(Member member, LanguageElement parent, LanguageElement activeReference)
		{
			if (member == null || parent == null || activeReference == null)
				return;
			if (parent is Member)
				member.IsUnsafe = ((Member)parent).IsUnsafe;
			if (activeReference.GetParent(LanguageElementType.UnsafeBlock) != null)
				member.IsUnsafe = true;
		}
		/// <summary>
		/// Members added to another type and all constructors are public; members in the current
		/// type follow the code style's property or method scope.
		/// </summary>
		private void SetMemberVisibility(Member member, TypeDeclaration typeDeclaration)
		{
			if (member == null)
				return;
			if (typeDeclaration != null || _DeclareObject == DeclareObject.MethodConstructor)
			{
				member.Visibility = MemberVisibility.Public;
				return;
			}
			MemberVisibility visibility = MemberVisibility.Public;
			if (member is Property)
				visibility = CodeRush.CodeStyle.ScopeProperty;
			else
				visibility = CodeRush.CodeStyle.ScopeMethod;

			member.Visibility = visibility;
		}
		/// <summary>
		/// Native C++ gets no body, only caret markers around the name. With parameters a plain
		/// throw statement is added; without them the throw text is wrapped in caret and anchor so
		/// it is selected after insertion.
		/// </summary>
		private void AddMethodBody(Method method)
		{
			//empty method body for C++
			if (method == null)
				return;
			if (IsNativeCPlusPlus())
			{
				method.Name = TextCommands.Caret + method.Name + TextCommands.BlockAnchor;
				return;
			}
			bool hasMethodParameters = method.ParameterCount > 0;
			LanguageElement statement = CodeHelper.GetThrowStatement(hasMethodParameters);
			LanguageElement element;
			if (hasMethodParameters)
				element = statement;
			else
			{
				//encapsulate throw statement with text command
				string throwStatementCode = CodeHelper.GenerateCode(statement);
				element = new SnippetCodeElement(TextCommands.Caret + throwStatementCode + TextCommands.BlockAnchor + Environment.NewLine);
			}
			method.AddNode(element);
		}
		/// <summary>
		/// Copies each delegate parameter's name, direction, implicit and optional flags, with its
		/// type simplified for the target file and its namespace stripped.
		/// </summary>
		private void AddMethodDelegateParameters(Method method, IDelegateElement delegateDeclaration, SourceFile targetFile)
		{
			if (method == null || delegateDeclaration == null)
				return;
			foreach (IParameterElement dp in delegateDeclaration.Parameters)
			{
				Param param = new Param(dp.Name);
				TypeReferenceExpression type = SourceModelUtils.SimplifyTypeReference(targetFile, SourceModelUtils.CreateTypeReferenceExpression(dp.Type));
				param.MemberTypeReference = new TypeReferenceExpression(CodeRush.Source.StripNamespace(targetFile, CodeRush.Language.GenerateExpressionCode(type)));
				param.Direction = dp.Direction;
				param.IsImplicit = dp.IsImplicit;
				param.IsOptional = dp.IsOptional;
				method.Parameters.Add(param);
			}
		}
		/// <summary>
		/// The target type's file, or the active one, is used to write parameter types; a method
		/// reference is replaced by its call so the arguments are found. A struct constructor
		/// created with no arguments is marked static.
		/// </summary>
		private void AddMethodParameters(Method method, LanguageElement methodCall, TypeDeclaration typeDeclaration)
		{
			SourceFile sourceFile = null;
			if (typeDeclaration != null)
				sourceFile = typeDeclaration.FileNode;
			if (sourceFile == null)
				sourceFile = CodeRush.Source.ActiveSourceFile; //current available file
			if (methodCall is MethodReferenceExpression)
				methodCall = methodCall.Parent;
			CodeRush.CodeMod.AddMethodParameters(sourceFile, method, methodCall, true);
			if (_DeclareObject == DeclareObject.MethodConstructor)
				if (methodCall is ObjectCreationExpression)
					if (((ObjectCreationExpression)methodCall).Resolve(Resolver) as ITypeElement is IStructElement)
					{
						ExpressionCollection collection = CodeHelper.GetArgumentsCollection(methodCall);
						if (collection != null && collection.Count == 0)
							method.IsStatic = true;
					}
		}
		/// <summary>
		/// Parses the type text; in the same file a plain type reference is used as is, otherwise
		/// the parsed expression is parented under the reference, resolved, rebuilt and simplified
		/// with its generic arguments kept. A prefix equal to the target namespace is cut, so
		/// App.Models.Order becomes Order inside App.Models. A failed parse leaves the member's
		/// type untouched.
		/// </summary>
		private void SetMemberTypeReference(LanguageElement activeReference, TypeDeclaration typeDeclaration, Member member, string memberType)
		{
			if (activeReference == null || member == null)
				return;
			SourceFile sourceFile = typeDeclaration != null ? typeDeclaration.FileNode : activeReference.FileNode;
			TypeReferenceExpression typeReference = null;
			Expression expression = CodeRush.Language.ParseTypeReferenceExpression(memberType, 0, 0, CodeRush.Language.Active);
			if (expression != null)
			{
				if (expression is TypeReferenceExpression && member.FileNode == activeReference.FileNode)
					typeReference = expression as TypeReferenceExpression;
				else
				{
					expression.SetParent(activeReference.Parent);
					ITypeElement type = expression.Resolve(Resolver) as ITypeElement;
					if (type != null)
					{
						typeReference = SourceModelUtils.CreateTypeReference(type);
						typeReference = SourceModelUtils.SimplifyTypeReference(sourceFile, typeReference);
						IGenericExpression genericExpression = expression as IGenericExpression;
						if (genericExpression != null && genericExpression.IsGeneric && genericExpression.TypeArguments.Count > 0)
						{
							typeReference.TypeArguments.Clear();
							typeReference.TypeArguments.AddRange(genericExpression.TypeArguments);
						}
					}
				}
			}
			if (typeReference != null)
			{
				typeReference = SourceModelUtils.SimplifyTypeReference(sourceFile, typeReference);
				string finalType = CodeRush.Language.GenerateExpressionCode(typeReference);
				INamespaceElement ns = typeDeclaration != null ? typeDeclaration.GetNamespace() : activeReference.GetNamespace();
				if (ns != null)
				{
					string fullName = CodeRush.Language.GetElementFullName(ns);
					if (finalType.StartsWith(fullName))
					{
						finalType = CodeRush.Source.CutNamespaceFromFullTypeName(finalType, fullName);
						typeReference = new TypeReferenceExpression(finalType);
					}
				}
				member.MemberTypeReference = typeReference;
			}
			Member fakedMember = member.Clone() as Member; //same like we add to type
			fakedMember.SetParent(activeReference.GetParentTypeDeclaration()); //fool the resolver
			CodeRush.Refactoring.ResolveShortTypesToFullTypesIfNeeded(typeDeclaration, fakedMember, member);
		}
		/// <summary>
		/// Only the exact text void becomes a procedure; every other type makes a function.
		/// </summary>
		private void SetMethodType(Method method, string type)
		{
			if (method == null)
				return;
			if (type == STR_Void)
				method.MethodType = MethodTypeEnum.Procedure;
			else
				method.MethodType = MethodTypeEnum.Function;
		}
		#endregion

		#region Methods - Code generation
		/// <summary>
		/// The constructor method type is set after SetMemberParameters, because SetMethodType
		/// inside it would otherwise overwrite it with Procedure.
		/// </summary>
		private string GenerateConstructor(LanguageElement methodCall, TypeDeclaration typeDeclaration, out LanguageElement elementDeclaration)
		{
			elementDeclaration = null;
			if (methodCall == null)
				return string.Empty;
			string name = GetElementName(methodCall);
			Method method = ElementBuilder.BuildMethod(string.Empty, name);
			SetMemberParameters(method, STR_Void, methodCall, typeDeclaration);
			method.MethodType = MethodTypeEnum.Constructor;
			AddMethodParameters(method, methodCall, typeDeclaration);
			AddMethodBody(method);
			SetMemberParent(method, typeDeclaration);
			//Forms - ApplyResources in VB - 2 parameter possible
			SetMethodConstructorInitializer(method, typeDeclaration);
			elementDeclaration = method;
			return CorrectElementCode(CodeRush.Language.GenerateElement(method));
		}
		/// <summary>
		/// For a Form type, a new constructor with parameters chains to this() when the
		/// parameterless constructor calls InitializeComponent, so the designer setup still runs.
		/// </summary>
		private void SetMethodConstructorInitializer(Method method, TypeDeclaration typeDeclaration)
		{
			if (method == null || typeDeclaration == null)
				return;
			if (method.ParameterCount == 0)
				return;
			if (!typeDeclaration.Is("System.Windows.Forms.Form"))
				return;
			if (HasDefaultConstructorWithInitializeComponentCall(typeDeclaration))
			{
				ConstructorInitializer initializer = new ConstructorInitializer();
				initializer.Target = InitializerTarget.This;
				method.InsertNode(0, initializer);
			}
		}
		/// <summary>
		/// Only the first parameterless constructor is examined, and only its direct child nodes.
		/// </summary>
		private bool HasDefaultConstructorWithInitializeComponentCall(TypeDeclaration typeDeclaration)
		{
			foreach (Method method in typeDeclaration.AllMethods)
			{
				if (method.IsConstructor && method.Parameters.Count == 0)
				{
					foreach (LanguageElement element in method.Nodes)
						if (element is MethodCall && element.Name == "InitializeComponent")
							return true;
					break;
				}
			}
			return false;
		}
		/// <summary>
		/// Native C++ gets an empty getter. Without a variable name it reads the existing setter:
		/// set { _name = value; } yields get { return _name; } with _name selected. Otherwise the
		/// body is a selected throw statement.
		/// </summary>
		private Get GetGetter(LanguageElement activeReference, string varName)
		{
			Get getter = new Get();
			if (IsNativeCPlusPlus())
				return getter;
			if (CodeRush.StrUtil.IsNullOrEmpty(varName)) //try to get variable name from setter, i.e. 'x = value' means 'return x'
			{
				Property property = CodeHelper.GetDeclaration(activeReference) as Property;
				if (property != null && property.NodeCount > 0)
				{
					Set setter = property.Nodes[0] as Set;
					if (setter != null)
					{
						foreach (LanguageElement element in setter.Nodes)
						{
							if (element is Assignment && ((Assignment)element).Expression.Name.ToLower() == STR_Value)
							{
								varName = TextCommands.Caret + ((Assignment)element).LeftSide.Name + TextCommands.BlockAnchor;
								break;
							}
						}
					}
				}
			}
			if (CodeRush.StrUtil.IsNullOrEmpty(varName))
			{
				string throwText = GetThrowStatementCode();
				LanguageElement element = new SnippetCodeElement(TextCommands.Caret + throwText + TextCommands.BlockAnchor + System.Environment.NewLine);
				getter.AddNode(element);
			}
			else
			{
				Return retVal = new Return(new ElementReferenceExpression(varName));
				getter.AddNode(retVal);
			}
			return getter;
		}
		/// <summary>
		/// Returns null when the reference is only read, so the property gets no setter. An
		/// existing getter returning a plain name gives that name, as return _count yields _count =
		/// value; otherwise a throw statement is used, wrapped in caret markers only when
		/// addTextCommands is true.
		/// </summary>
		private Set GetSetter(LanguageElement activeReference, string varName, string type, bool isAssignment, bool addTextCommands)
		{
			if (!isAssignment && !(activeReference is MemberInitializerExpression))// not '=' -- called function(s)
				return null;
			Set setter = new Set();
			if (IsNativeCPlusPlus())
				return setter;
			Param val = ElementBuilder.BuildParameter(type, STR_Value, ArgumentDirection.In);
			setter.AddParameter(val);
			if (CodeRush.StrUtil.IsNullOrEmpty(varName))//try to get variable name from getter, i.e. 'return x;' means 'x = value;'
			{
				Property property = CodeHelper.GetDeclaration(activeReference) as Property;
				if (property != null && property.NodeCount > 0)
				{
					Get getter = property.Nodes[0] as Get;
					if (getter != null)
					{
						foreach (LanguageElement element in getter.Nodes)
						{
							if (element is Return && ((Return)element).Expression is ElementReferenceExpression)
							{
								varName = TextCommands.Caret + ((Return)element).Expression.Name + TextCommands.BlockAnchor;
								break;
							}
						}
					}
				}
			}
			if (CodeRush.StrUtil.IsNullOrEmpty(varName))
			{
				string throwText = GetThrowStatementCode();
				if (addTextCommands)
					throwText = TextCommands.Caret + throwText + TextCommands.BlockAnchor;
				LanguageElement element = new SnippetCodeElement(throwText + System.Environment.NewLine);
				setter.AddNode(element);
			}
			else
			{
				Assignment ass = ElementBuilder.BuildAssignment(varName, STR_Value);
				setter.AddNode(ass);
			}
			return setter;
		}
		/// <summary>
		/// Clones the property, keeps only its first accessor, and places the new accessor before
		/// it or after it; the property must have at least one child node.
		/// </summary>
		private Property GetFullPropertyElement(Property property, LanguageElement addNode, bool addAfter)
		{
			if (property == null || addNode == null)
				return null;
			Property copyProperty = (Property)property.Clone();
			LanguageElement getterSetter = (LanguageElement)copyProperty.Nodes[0];
			copyProperty.RemoveAllNodes();
			if (addAfter)
			{
				copyProperty.AddNode(getterSetter);
				copyProperty.AddNode(addNode);
			}
			else
			{
				copyProperty.AddNode(addNode);
				copyProperty.AddNode(getterSetter);
			}
			return copyProperty;
		}
		/// <summary>
		/// Priority: a type already stored in _ElementType, then the type of a member initializer's
		/// value, then the type CodeMod derives, which is also stored for later calls.
		/// </summary>
		private string GetPropertyType(LanguageElement activeReference)
		{
			string propertyType = string.Empty;
			if (!CodeRush.StrUtil.IsNullOrEmpty(_ElementType)) //modified type from general dialog
				propertyType = _ElementType;
			//get type from <variable name>='string value' in object initializer expression
			else if (activeReference is MemberInitializerExpression)
			{
				MemberInitializerExpression member = activeReference as MemberInitializerExpression;
				propertyType = CodeRush.Refactoring.GetExpressionTypeName(member.Value);
			}
			else
				propertyType = _ElementType = CodeRush.CodeMod.GetElementType(activeReference, true);
			return propertyType;
		}
		/// <summary>
		/// Gives the method the enclosing element's type parameters when it is generic; otherwise
		/// it returns without change.
		/// </summary>
		private void SetMethodGenericParameters(Method method, LanguageElement parent)
		{
			if (method == null || parent == null)
				return;
			AccessSpecifiedElement parentAccessSpecifiedElement = parent as AccessSpecifiedElement;
			if (parentAccessSpecifiedElement == null)
				return; 
			if (parentAccessSpecifiedElement.GenericModifier == null)
				return;
			method.SetGenericModifier(new GenericModifier(parentAccessSpecifiedElement.GenericModifier.TypeParameters));
		}
		/// <summary>
		/// Needs a target type, else returns an empty string. Every undeclared member initializer
		/// becomes a public auto-implemented property with a caret before its name and its type
		/// from CodeMod; all of them go into one ElementList generated as a single block.
		/// </summary>
		private string GenerateProperties(LanguageElement activeReference, TypeDeclaration typeDeclaration, out LanguageElement elementDeclaration)
		{
			elementDeclaration = null;
			if (activeReference == null || typeDeclaration == null)
				return string.Empty;
			//get undeclared strings from object initializer expressions
			LanguageElement objectInitializer = activeReference.GetParent(LanguageElementType.ObjectInitializerExpression);
			LanguageElementCollection properties = GetUndeclaredProperties(objectInitializer as ObjectInitializerExpression);
			if (properties == null)
				return string.Empty;
			ElementList elements = new ElementList();
			ElementBuilder elementBuilder = CodeRush.Language.GetActiveElementBuilder();
			foreach (MemberInitializerExpression memberInitializer in properties)
			{
				//create new variables based on template for the new type
				string propertyType = CodeRush.CodeMod.GetElementType(memberInitializer);
				string variableName = TextCommands.Caret + memberInitializer.Name;
				Property variable = elementBuilder.BuildProperty(propertyType, variableName, new Get(), new Set());
				variable.IsAutoImplemented = true;
				variable.Visibility = MemberVisibility.Public;
				elements.AddNode(variable);
			}
			elementDeclaration = elements;
			string generatedElement = CodeRush.Language.GenerateElement(elements);
			return CorrectElementCode(generatedElement);
		}
		/// <summary>
		/// Builds a full replacement of the existing property with the new getter placed before its
		/// current accessor; InsertElementCode deletes the old text and inserts this at its former
		/// start.
		/// </summary>
		private string GeneratePropertyGetter(LanguageElement activeReference, TypeDeclaration typeDeclaration, out LanguageElement elementDeclaration)
		{
			elementDeclaration = null;
			if (activeReference == null)
				return string.Empty; 
			//special attention is needed for 'this[] = value'
			Property declaration = CodeHelper.GetDeclaration(activeReference) as Property;
			if (declaration == null)
				return string.Empty;
			Get getter = GetGetter(activeReference, null);
			Property prop = GetFullPropertyElement(declaration, getter, false);
			//no set accessor type, it's only non-virtual clone from original element
			prop.IsWriteOnly = false;
			elementDeclaration = prop;
			return CodeHelper.GenerateCode(prop);
		}
		/// <summary>
		/// Like the getter case, with the setter placed after the current accessor and typed by the
		/// declared member type.
		/// </summary>
		private string GeneratePropertySetter(LanguageElement activeReference, TypeDeclaration typeDeclaration, out LanguageElement elementDeclaration)
		{
			elementDeclaration = null;
			if (activeReference == null)
				return string.Empty;
			//special attention is needed for 'this[] = value'
			Property declaration = CodeHelper.GetDeclaration(activeReference) as Property;
			if (declaration == null)
				return string.Empty;
			Set setter = GetSetter(activeReference, null, declaration.MemberType, true, true);
			Property prop = GetFullPropertyElement(declaration, setter, true);
			//no set accessor type, it's only non-virtual clone from original element
			prop.IsReadOnly = false;
			elementDeclaration = prop;
			return CodeHelper.GenerateCode(prop);
		}
		/// <summary>
		/// An implements-list reference clones the enclosing member under the short name. Otherwise
		/// it builds a property from name, type and usage, adds indexer parameters, marks it
		/// auto-implemented when asked, and for a backing store prepends a private field.
		/// </summary>
		private string GenerateProperty(LanguageElement activeReference, TypeDeclaration typeDeclaration, out LanguageElement elementDeclaration)
		{
			elementDeclaration = null;
			if (activeReference == null)
				return string.Empty; 
			//are we referencing an implements expression?
			Member parentMember = GetParentMember(activeReference);
			if (IsInsideImplementsExpressions(parentMember, activeReference))
			{
				Member member = (Member)parentMember.Clone();
				member.Name = activeReference.Name; //clone contains full name, name refers to last part
				member.SetParent(typeDeclaration);
				elementDeclaration = member;
				return CorrectElementCode(CodeRush.Language.GenerateElement(member));
			}
			//it's a property at this point, but not an implements expression
			string varName = null;
			string propName = GetElementName(activeReference);
			string propertyType = GetPropertyType(activeReference);
			bool isAssignment = IsAssignmentReference(activeReference);
			if (_DeclareObject == DeclareObject.PropertyWithBackingStore)
			{
				// The field name comes from the FormatFieldName template, made unique in the
				// target or current type; if it equals the property name a 1 is appended, so a
				// template that leaves Count unchanged yields Count1.
				varName = NameCollision.GetUniqueNameInsideScope(typeDeclaration == null ? activeReference.GetParentTypeDeclaration(): typeDeclaration,
					CodeRush.Strings.Get("FormatFieldName", propName));
				if (varName == propName)
					varName += "1";
			}
			// Only the two explicit property providers put the caret before the property name.
			if (_DeclareObject == DeclareObject.PropertyAutoImplemented || _DeclareObject == DeclareObject.PropertyWithBackingStore)
				propName = TextCommands.Caret + propName;
			Property property = ElementBuilder.BuildProperty(propertyType, propName, GetGetter(activeReference, varName), GetSetter(activeReference, varName, propertyType, isAssignment, false));
			SetMemberParameters(property, propertyType, activeReference, typeDeclaration);
			AddPropertyParameters(property, activeReference);
			SetMemberParent(property, typeDeclaration);
			if (_DeclareObject == DeclareObject.PropertyAutoImplemented)
				property.IsAutoImplemented = true;
			SetMemberTypeReference(activeReference, typeDeclaration, property, propertyType);
			string generatedCode = CodeRush.Language.GenerateElement(property);
			// The property stands on a line of its own (the C# generator ends an auto-implemented one with no line break).
			if (!CodeRush.StrUtil.EndsWithLineTerminator(generatedCode))
				generatedCode += "\r\n";
			// The field copies the property's access specifiers, such as static, and is then
			// forced private and not read-only.
			if (_DeclareObject == DeclareObject.PropertyWithBackingStore)
			{
				Variable variable = ElementBuilder.BuildVariable(propertyType, varName);
				variable.AccessSpecifiers = property.AccessSpecifiers.Clone();
				variable.IsReadOnly = false;
				variable.Visibility = MemberVisibility.Private;
				string variableCode = CodeRush.Language.GenerateElement(variable);
				// The field stands on a line of its own (the C# generator ends it with no line break).
				if (!CodeRush.StrUtil.EndsWithLineTerminator(variableCode))
					variableCode += "\r\n";
				//insert Variable declaration in Fields section
				if (!CodeRush.CodeStyle.UseMemberSections || !ClassHasFields(typeDeclaration, activeReference) || !GoToTextCommandExist())
					generatedCode = variableCode + generatedCode;
				else
					generatedCode = STR_GotoFieldsCommandBegin + variableCode + STR_GotoFieldsCommandEnd + generatedCode;
			}
			elementDeclaration = property;
			return CorrectElementCode(generatedCode);
		}

		/// <summary>
		/// True when any registered text command is named GoTo, which the Fields jump relies on.
		/// </summary>
		private bool GoToTextCommandExist()
		{
			TextCommand[] commands = CodeRush.TextCommands.GetAll();
			if (commands == null)
				return false;
			foreach (TextCommand command in commands)
				if (command.CommandName == "GoTo")
					return true;
			return false;
		}

		/// <summary>
		/// True when the target type, or the type around the reference when no target is given,
		/// declares at least one field.
		/// </summary>
		private bool ClassHasFields(TypeDeclaration activeType, LanguageElement activeReference)
		{
			if (activeReference == null)
				return false;
			TypeDeclaration activeTypeDeclaration = activeType;
			if (activeTypeDeclaration == null)
				activeTypeDeclaration = activeReference.GetParentTypeDeclaration() as TypeDeclaration;
			if (activeTypeDeclaration == null)
				return false;
			foreach (Object obj in activeTypeDeclaration.AllFields)
			{
				IElement field = obj as IElement;
				return true;
			}
			return false;
		}
		/// <summary>
		/// A raised event uses arguments from the reference or its parent: an (object, EventArgs)
		/// shape gives System.EventHandler, any other shape builds parameters from the arguments.
		/// For += the type comes from the handler's delegate. The name carries a caret marker and
		/// the code is not passed through CorrectElementCode.
		/// </summary>
		private string GenerateEvent(TypeDeclaration typeDeclaration, LanguageElement activeReference, out LanguageElement elementDeclaration)
		{
			Event evt = new Event(TextCommands.Caret + activeReference.Name);
			evt.Visibility = MemberVisibility.Public;
			if (activeReference.GetParent(LanguageElementType.RaiseEvent) is RaiseEvent)
			{
				LanguageElement argumentsElement;
				//first check the active element
				if (activeReference is IHasArguments)
					argumentsElement = activeReference;
				else
					argumentsElement = activeReference.Parent;
				if (argumentsElement is IHasArguments)
				{
					//check if the snippet is "System.EventHandler" handler
					if (IsSystemEventHandlerSignature(argumentsElement as IHasArguments))
						SetSystemEventHandlerMemberType(activeReference, typeDeclaration, evt);
					else
					{
						SourceFile targetFile = typeDeclaration != null ? typeDeclaration.FileNode : activeReference.FileNode;
						CodeRush.CodeMod.AddParameters(targetFile, evt, argumentsElement, true);
					}
				}
			}
			else //add += eventname;
			{
				Assignment assignment = activeReference.GetParent(LanguageElementType.Assignment) as Assignment;
				if (assignment != null)
				{
					Expression targetExpression = assignment.Expression;
					if (targetExpression != null)
					{
						IDelegateElement eventTargetDelegate = GetEventTargetDelegate(targetExpression);
						SetEventHandlerMemberType(activeReference, typeDeclaration, evt, eventTargetDelegate);
					}
				}
			}
			elementDeclaration = evt;
			return CodeHelper.GenerateCode(evt, false);
		}
		/// <summary>
		/// A null delegate leaves the event untyped; otherwise its type reference is simplified for
		/// the target file and then passed through SetMemberTypeReference.
		/// </summary>
		private void SetEventHandlerMemberType(LanguageElement activeReference, TypeDeclaration targetType, Event resultEvent, IDelegateElement targetDelegate)
		{
			if (targetDelegate == null)
				return;
			SourceFile parentSourceFile = targetType != null ? targetType.FileNode : activeReference.FileNode;
			TypeReferenceExpression referenceExpression = SourceModelUtils.CreateTypeReferenceExpression(targetDelegate);
			referenceExpression = SourceModelUtils.SimplifyTypeReference(parentSourceFile, referenceExpression);
			resultEvent.MemberTypeReference = referenceExpression;
			string memberType = CodeRush.Language.GenerateExpressionCode(referenceExpression);
			SetMemberTypeReference(activeReference, targetType, resultEvent, memberType);
		}
		private void SetSystemEventHandlerMemberType(LanguageElement activeReference, TypeDeclaration targetType, Event resultEvent)
		{
			IDelegateElement del = GetSystemEventHandlerDelegate();
			SetEventHandlerMemberType(activeReference, targetType, resultEvent, del);
		}
		/// <summary>
		/// Returns a delegate directly when the right side resolves to one. Otherwise a
		/// two-parameter anonymous method, lambda or method maps to System.EventHandler when both
		/// parameters are implicitly typed, as in (s, e) =&gt; {}, or typed object and EventArgs;
		/// anything else gives null.
		/// </summary>
		private IDelegateElement GetEventTargetDelegate(Expression expression)
		{
			IElement target = null;
			if (expression is IAnonymousMethodExpression)
				target = expression as IAnonymousMethodExpression;
			else
				target = expression.Resolve(Resolver);
			if (target == null)
				return null;
			if (target is IDelegateElement)
				return target as IDelegateElement;
			IParameterElement fstParam = null;
			IParameterElement sndParam = null;
			IAnonymousMethodExpression anonym = target as IAnonymousMethodExpression;
			if (anonym != null)
			{
				if (anonym.Parameters.Count == 2)
				{
					fstParam = anonym.Parameters[0];
					sndParam = anonym.Parameters[1];
				}
			}
			else
			{
				IMethodElement method = target as IMethodElement;
				if (method != null && method.Parameters.Count == 2)
				{
					fstParam = method.Parameters[0];
					sndParam = method.Parameters[1];
				}
			}
			if (fstParam == null || sndParam == null)
				return null;
			if (fstParam is ILambdaImplicitlyTypedParam &&
				sndParam is ILambdaImplicitlyTypedParam)
				return GetSystemEventHandlerDelegate();
			if (IsValidParameterType(fstParam, "System.Object") &&
				IsValidParameterType(sndParam, "System.EventArgs"))
				return GetSystemEventHandlerDelegate();
			return null;
		}
		private IDelegateElement GetSystemEventHandlerDelegate()
		{
			return CodeRush.Source.FindType("System.EventHandler") as IDelegateElement;
		}
		/// <summary>
		/// Compares the resolved element type, so an array parameter is judged by the type of its
		/// elements.
		/// </summary>
		private bool IsValidParameterType(IParameterElement param, string typeName)
		{
			if (param == null || typeName == null)
				return false;
			if (param.Type == null)
				return false;
			//take element type for arrays
			ITypeReferenceExpression type = param.Type;
			if (type == null)
				return false;
			ITypeReferenceExpression elementType = type.GetElementType();
			return ExpressionHasSpecifiedType(elementType, typeName);
		}
		/// <summary>
		/// Exact comparison of the resolved full name; an unresolvable expression gives false.
		/// </summary>
		private bool ExpressionHasSpecifiedType(IExpression expression, string typeName)
		{
			if (expression == null)
				return false;
			ITypeElement te = expression.Resolve(Resolver) as ITypeElement;
			if (te == null)
				return false;
			return (te.FullName == typeName);
		}
		/// <summary>
		/// Exactly two arguments, the first System.Object or System.Void and the second
		/// System.EventArgs or System.Void.
		/// </summary>
		private bool IsSystemEventHandlerSignature(IHasArguments hasArguments)
		{
			if (hasArguments == null)
				return false;
			if (hasArguments.ArgumentsCount != 2)
				return false;
			IExpression expr0 = hasArguments.Arguments[0];
			IExpression expr1 = hasArguments.Arguments[1];
			return ((ExpressionHasSpecifiedType(expr0, "System.Object") || ExpressionHasSpecifiedType(expr0, "System.Void")) &&
				(ExpressionHasSpecifiedType(expr1, "System.EventArgs") || ExpressionHasSpecifiedType(expr1, "System.Void")));
		}
		/// <summary>
		/// After an auto-implemented or backing-store property is added to a struct, parameterized
		/// constructors without an initializer get : this() in front, since a C# struct constructor
		/// must assign every field and chaining to this() does that. The document is reparsed first
		/// so the new property is seen, and the replacements are applied together.
		/// </summary>
		private void ModifyAdditionalRequiredCode(TypeDeclaration targetTypeDeclaration)
		{
			if (_DeclareObject != DeclareObject.PropertyAutoImplemented && _DeclareObject != DeclareObject.PropertyWithBackingStore)
				return; //we like to modify struct constructor only for auto-implemented properties
			if (!(targetTypeDeclaration is Struct))
				return;
			string targetStructName = targetTypeDeclaration.Name;
			//parse the active document
			CodeRush.Source.ParseIfTextChanged();
			
			//find the struct declaration
			TypeDeclaration structDeclaration = CodeRush.Source.ActiveType as TypeDeclaration;
			// Works only when the active type is the target struct, compared by name.
			if (structDeclaration == null || structDeclaration.Name != targetStructName)
				return;
			//find parameterized constructors
			TextDocument document = CodeRush.Documents.ActiveTextDocument;
			document.QueuedEdits.Clear();
			foreach (Method method in structDeclaration.AllMethods)
				if (method.IsConstructor && method.ParameterCount != 0 && method.Initializer == null)
				{
					Method modifiedMethod = method.Clone() as Method;
					modifiedMethod.InsertNode(0, new ConstructorInitializer() { Target = InitializerTarget.This });
					document.QueueReplace(method, CodeHelper.GenerateCode(modifiedMethod, true));
				}
			//do we have any queued update?
			if (document.QueuedEdits.Count > 0)
				document.ApplyQueuedEdits(rpCreateMethodStub.DisplayName, true);
		}
		/// <summary>
		/// When the target is an interface that the current type implements but is not, the same
		/// element is generated for the current type and inserted after the enclosing member; a
		/// reference inside an implements list is skipped.
		/// </summary>
		private void InsertImplementation(TextDocument document, LanguageElement activeReference, TypeDeclaration typeDeclaration)
		{
			if (document == null || activeReference == null)
				return;
			//we support only Interface
			if (!(typeDeclaration is Interface))
				return;
			//we don't insert implementation if cursor is located inside implements expressions
			Member parentMember = GetParentMember(activeReference);
			if (IsInsideImplementsExpressions(parentMember, activeReference))
				return;
			ITypeElement activeType = CodeRush.Source.ActiveType as ITypeElement;
			//insert implementation code only when activeType isn't equal to analyzed type and when activeType implements analyzed type
			if (activeType != null && parentMember != null &&
				activeType.Is(typeDeclaration.FullName) &&
				activeType.FullName != typeDeclaration.FullName)
			{ 
				SourcePoint insertPoint = parentMember.Range.End;
				TypeDeclaration activeTypeDeclaration = activeType.ToLanguageElement() as TypeDeclaration;
				LanguageElement elementDeclaration;
				string elementCode = GenerateElement(activeReference, activeTypeDeclaration, out elementDeclaration);
				// A leading line break is forced only when the code does not already start with
				// one.
				elementCode = CorrectElementCode(elementCode, !elementCode.StartsWith(Environment.NewLine));
				CodeRush.TextExpansions.Insert(document, insertPoint, elementCode, false, true);
			}
		}
		/// <summary>
		/// Switches to the target type's file when it has one; for getter and setter the old
		/// property is deleted first so the replacement takes its place at the same start point.
		/// The caret moves, the code is expanded, an interface implementation may follow, and the
		/// result is scrolled into view unless nested.
		/// </summary>
		private void InsertElementCode(TextDocument activeDocument, LanguageElement activeReference, TypeDeclaration targetTypeDeclaration, SourcePoint insertPoint, string elementCode, bool isNestedProvider)
		{
			if (activeDocument == null || activeReference == null || CodeRush.StrUtil.IsNullOrEmpty(elementCode))
				return;
			TextDocument doc = activeDocument;
			if (targetTypeDeclaration != null)
			{
				if (targetTypeDeclaration.FileNode != null)
				{
					SourceFile sourceFile = targetTypeDeclaration.FileNode;
					doc = (TextDocument)CodeRush.File.Activate(sourceFile.Name);
				}
			}
			if (IsPartialElementDeclaration())
			{
				LanguageElement declaration = CodeHelper.GetDeclaration(activeReference);
				if (declaration != null)
					doc.DeleteText(declaration.Range);
			}
			CodeRush.Caret.MoveTo(insertPoint);
			SourceRange insertedRange = CodeRush.TextExpansions.Insert(doc, insertPoint, elementCode, false, true);
			InsertImplementation(activeDocument, activeReference, targetTypeDeclaration);
			if (!isNestedProvider)
				doc.ActiveView.MakeVisible(insertedRange);
		}
		/// <summary>
		/// Nothing happens for an empty insertion point or null code. Outside nested runs a marker
		/// is dropped at the caret, or at the name start without a view, so the user can jump back.
		/// </summary>
		private void DeclareElement(LanguageElement activeReference, TypeDeclaration typeDeclaration, SourcePoint insertPoint, string elementCode, bool isNestedProvider)
		{
			if (activeReference == null || insertPoint == SourcePoint.Empty || elementCode == null)
				return;
			TextDocument activeDocument = CodeRush.Documents.ActiveTextDocument;
			if (activeDocument == null)
				return;
			if (!isNestedProvider)
			{
				TextView view = ((TextDocument)activeReference.Document).LastActiveView;
				SourcePoint cursorLoc;

				if (view != null)
					cursorLoc = view.Caret.SourcePoint;
				else
					cursorLoc = activeReference.NameRange.Start;
				CodeRush.Markers.Drop((TextDocument)activeReference.Document, cursorLoc, MarkerStyle.Standard, 0, false, true);
			}
			InsertElementCode(activeDocument, activeReference, typeDeclaration, insertPoint, elementCode, isNestedProvider);
		}

		/// <summary>
		/// Finds the target type from the qualifier or, for constructors, from the current or base
		/// type or the created type. Without a type the picker starts at the enclosing member or
		/// statement in the current view; with a source type its file is activated and
		/// GetTypePickerStartElement picks the start. When no start element is found the code is
		/// applied at once instead. Otherwise the selection is saved and the modal picker takes
		/// over.
		/// </summary>
		private void StartTargetPicker(TextView view, bool isNestedProvider)
		{
			if (view == null)
				return;
			LanguageElement currentElement = null;
			TextView activeView = view;
			TypeDeclaration typeDeclaration = GetTypeFromQualifier(_ActiveElementReference);
			if (typeDeclaration == null && _DeclareObject == DeclareObject.MethodConstructor)
			{
				if (_ActiveElementReference is ObjectCreationExpression || _ActiveElementReference is ConstructorInitializer)
				{
					ConstructorInitializer constructorInitializer = _ActiveElementReference as ConstructorInitializer;
					if (constructorInitializer != null)
					{
						typeDeclaration = _ActiveElementReference.GetParentTypeDeclaration() as TypeDeclaration;
						if (constructorInitializer.Target == InitializerTarget.Base)
							typeDeclaration = GetBaseType(typeDeclaration);
					}
					else
					{
						ObjectCreationExpression objectCreation = _ActiveElementReference as ObjectCreationExpression;
						ITypeElement objectCreationType = objectCreation.Resolve(Resolver) as ITypeElement;
						if (objectCreationType != null)
							typeDeclaration = objectCreationType.ToLanguageElement() as TypeDeclaration;
					}
				}
			}
			if (typeDeclaration == null)
			{
				currentElement = _ActiveElementReference.GetParentMethodOrPropertyOrEvent();
				if (currentElement == null)
					currentElement = _ActiveElementReference.GetParentStatementOrVariable();
			}
			else
			{
				SourceFile file = typeDeclaration.FileNode;
				if (file != null)
				{
					activeView = ((TextDocument)CodeRush.File.Activate(file.Name)).ActiveView;
					currentElement = GetTypePickerStartElement(typeDeclaration, _ActiveElementReference);
					if (currentElement == null)
					{
						// An empty type has no member to start on, so the insertion point becomes
						// the start of its code block.
						CodeRush.Language.GetCodeBlockStart(typeDeclaration, ref _TargetPoint);
						ApplyRefactoring(_ActiveElementReference, activeView.GetPosition(), isNestedProvider);
						return;
					}
				}
			}
			if (currentElement == null)
			{
				ApplyRefactoring(_ActiveElementReference, activeView.GetPosition(), isNestedProvider);
				return;
			}
			activeView.Selection.Get(out _SavedSelection);
			// The target picker (040) moves over the members in one way, for a nested provider and a top-level run alike.
			InsertCode insertionTarget = InsertCode.UsePicker;
			tpCreateMethodStub.Start(view, activeView, currentElement, insertionTarget, null);
		}
		/// <summary>
		/// Opens a multi-file compound action unless nested, restoring the saved selection on undo
		/// when one exists. It then finds the target type, insertion point and code, stops if an
		/// equal declaration was already added, records the new one, inserts it, adds the System
		/// reference and adjusts struct constructors.
		/// </summary>
		private void ApplyRefactoring(LanguageElement activeReference, ViewPosition initialViewPosition, bool isNestedProvider)
		{
			if (activeReference == null)
				return;
			ICompoundAction compoundAction = null;
			if (!_IsNestedProvider)
			{
				if (_SavedSelection.IsEmpty || initialViewPosition == null)
					compoundAction = CodeRush.TextBuffers.NewMultiFileCompoundAction(rpCreateMethodStub.DisplayName, true);
				else
					compoundAction = CodeRush.TextBuffers.NewMultiFileCompoundAction(rpCreateMethodStub.DisplayName, initialViewPosition.TopLine, _SavedSelection, initialViewPosition.FullDocName);
			}
			
			try
			{
				TypeDeclaration typeDeclaration = GetTypeFromQualifier(activeReference);
				_HasTypeQualifier = typeDeclaration != null;
				SourcePoint insertPoint = GetInsertionPoint(activeReference, typeDeclaration);
				LanguageElement elementDeclaration = null;
				string elementCode = GenerateElement(activeReference, typeDeclaration, out elementDeclaration);
				//don't declare same method name
				if (SameAlreadyAdded(typeDeclaration, elementDeclaration))
					return;
				AddMemberToType(typeDeclaration, elementDeclaration);
				this.DeclareElement(activeReference, typeDeclaration, insertPoint, elementCode, isNestedProvider);
				this.DeclareNamespaceReference();
				this.ModifyAdditionalRequiredCode(typeDeclaration);
			}
			finally
			{
				// Clearing these in finally keeps a finished or failed run from leaking the
				// reference and selection into the next one.
				if(compoundAction != null)
					compoundAction.Close();
				_ActiveElementReference = null;
				_SavedSelection = SourceRange.Empty;
			}
		}
		/// <summary>
		/// Creates the list for a type on first use and skips a declaration object already present.
		/// </summary>
		private void AddMemberToType(TypeDeclaration typeDeclaration, LanguageElement elementDeclaration)
		{
			if (typeDeclaration == null || elementDeclaration == null)
				return;
			List<LanguageElement> members;
			if (!_TypeMembersHash.TryGetValue(typeDeclaration, out members))
			{
				members = new List<LanguageElement>();
				_TypeMembersHash.Add(typeDeclaration, members);
			}
			//don't add the element twice, gracefully treat situation in which the user selects Undo
			if (!members.Contains(elementDeclaration))
				members.Add(elementDeclaration);
		}
		/// <summary>
		/// A match needs the same element type and name; a declaration without parameters matches
		/// on that alone, one with parameters also needs matching signatures, so adding Foo(string)
		/// after Foo(int) is allowed while adding the same property twice is not.
		/// </summary>
		private bool SameAlreadyAdded(TypeDeclaration typeDeclaration, LanguageElement elementDeclaration)
		{
			if (typeDeclaration == null || elementDeclaration == null)
				return false;
			List<LanguageElement> members;
			if (!_TypeMembersHash.TryGetValue(typeDeclaration, out members))
				return false;
			if (members == null || members.Count == 0)
				return false;
			for (int i = 0; i < members.Count; i++)
			{
				LanguageElement element = members[i];
				if (element.ElementType != elementDeclaration.ElementType)
					continue;
				if (element.Name != elementDeclaration.Name)
					continue;
				IWithParameters declarationParameters = elementDeclaration as IWithParameters;
				if (declarationParameters == null)
					return true; //same type, name and not supported signature
				IWithParameters elementParameters = element as IWithParameters;
				if (elementParameters != null && SignatureHelper.SignaturesMatch(ParserServices.SourceTreeResolver, declarationParameters, elementParameters))
					return true; //same type, name and signature
			}
			return false;
		}
		/// <summary>
		/// setObjectType is false so the kind set by the last check or by the Apply handler
		/// survives. The picker is used when the option asks for it, for constructors, or for a
		/// qualified target type, but never for getter or setter.
		/// </summary>
		private void StartRefactoring(TextView textView, LanguageElement element, bool isNestedProvider)
		{
			_IsNestedProvider = isNestedProvider;
			_ActiveElementReference = GetActiveElementReference(element, false);
			if (_ActiveElementReference == null)
				return;
			if (Options.MethodPosition == MemberPosition.UsePicker || _DeclareObject == DeclareObject.MethodConstructor || GetTypeFromQualifier(_ActiveElementReference) != null)
				if (!IsPartialElementDeclaration())
				{
					_IsNestedProvider = isNestedProvider;
					StartTargetPicker(textView, isNestedProvider);
					return;
				}
			ApplyRefactoring(_ActiveElementReference, textView.GetPosition(), isNestedProvider);
		}
		/// <summary>
		/// Called at the start of most availability checks; leaves _DeclareObject, _Options and
		/// _TypeMembersHash untouched.
		/// </summary>
		private void InitializeFields()
		{
			_Resolver = null;
			_ElementBuilder = null;
			_PickerLocation = null;
			_ElementType = null;
			_HasTypeQualifier = false;
			_TargetPoint = SourcePoint.Empty;
		}
		#endregion
		#endregion

		#region Properties
		#region Serializable
		#endregion

		#region NonSerializable
		/// <summary>
		/// Builder for the active language, created on first use and dropped by InitializeFields.
		/// </summary>
		private ElementBuilder ElementBuilder
		{
			get
			{
				if (_ElementBuilder == null)
					_ElementBuilder = CodeRush.Language.GetActiveElementBuilder();
				return _ElementBuilder;
			}
		}
		/// <summary>
		/// Reads the stored settings from the options page that OptionsChanged watches.
		/// </summary>
		private void LoadOptions()
		{
			DecoupledStorage settings = CodeRush.Options.GetStorage("Editor\\Refactoring", "Create Method Stub");
			_Options = DeclareMethodStubOptions.LoadFrom(settings);
		}
		public DeclareMethodStubOptions Options
		{
			get
			{
				if (_Options == null)
					LoadOptions();
				return _Options;
			}
		}
		/// <summary>
		/// Created on first use with default options and dropped by InitializeFields.
		/// </summary>
		private SourceTreeResolver Resolver
		{
			get
			{
				if (_Resolver == null)
					_Resolver = new SourceTreeResolver(new SourceTreeResolverOptions());
				return _Resolver;
			}
		}
		#endregion
		#endregion

		#region Event Handlers
		private void rpCreateMethodStub_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
		{
			InitializeFields();
			// Any accepts whatever kind IsAvailable detected, so the general provider covers
			// constructors, properties and more.
			ea.Available = !CodeRush.Language.IsRazorView && !ea.CodeActiveDiffersFromActiveElement && GetAvailability(ea, DeclareObject.Any);
		}

		private void rpCreateMethodStub_Apply(object sender, ApplyContentEventArgs ea)
		{
			// No kind is set here, so generation uses the _DeclareObject left by the most recent
			// availability check.
			StartRefactoring(ea.TextView, ea.Element, ea.IsNestedProvider);
		}

		private void tpCreateMethodStub_TargetSelected(object sender, TargetSelectedEventArgs ea)
		{
			// The location must be stored before ApplyRefactoring, because GetInsertionPoint and
			// CorrectElementCode read it.
			_PickerLocation = ea.Location;
			TargetPicker picker = sender as TargetPicker;
			ApplyRefactoring(_ActiveElementReference, picker.InitialViewPosition, _IsNestedProvider);
		}

		private void CreateMethodStubPlugIn_OptionsChanged(OptionsChangedEventArgs ea)
		{
			if (ea.OptionsPages.Contains("Editor\\Refactoring\\Create Method Stub"))
				LoadOptions();
		}

		private void rpCreateMethodStub_LanguageSupported(LanguageSupportedEventArgs ea)
		{
			// Every language is handled except ASP-family languages and JavaScript.
			ea.Handled = true;
			if (CodeHelper.IsAspLanguage(ea.LanguageID))
				ea.Handled = false; //ASP (HTML, XML, JScript) syntax elements
			if (ea.LanguageID == "JavaScript")
				ea.Handled = false; //JScript native
		}
		#endregion

		#region Event Handler (VS2010)
		/// <summary>
		/// Offered only from Visual Studio 2010 on and only for C#.
		/// </summary>
		private bool IsDeclarePropertyAutoAvailable(CheckContentAvailabilityEventArgs ea)
		{
			if (CodeRush.VSSettings.VersionLessThan(VisualStudioVersion.VS2010))
				return false;
			if (!CodeRush.Language.IsCSharp)
				return false;
			return GetAvailability(ea, DeclareObject.PropertyAutoImplemented);
		}
		private void cpDeclarePropertyAuto_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
		{
			InitializeFields();
			ea.Available = !CodeRush.Language.IsRazorView && !ea.CodeActiveDiffersFromActiveElement && IsDeclarePropertyAutoAvailable(ea);
		}
		private void cpDeclarePropertyAuto_Apply(object sender, ApplyContentEventArgs ea)
		{
			// Set before StartRefactoring because GenerateElement and GetAvailability-dependent
			// branches read the kind.
			_DeclareObject = DeclareObject.PropertyAutoImplemented; //to differentiate with regular properties
			StartRefactoring(ea.TextView, ea.Element, ea.IsNestedProvider);
		}
		private void cpDeclarePropertyStore_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
		{
			InitializeFields();
			ea.Available = !CodeRush.Language.IsRazorView && !ea.CodeActiveDiffersFromActiveElement && GetAvailability(ea, DeclareObject.PropertyWithBackingStore);
		}
		private void cpDeclarePropertyStore_Apply(object sender, ApplyContentEventArgs ea)
		{
			_DeclareObject = DeclareObject.PropertyWithBackingStore; //to differentiate with regular properties
			StartRefactoring(ea.TextView, ea.Element, ea.IsNestedProvider);

		}
		private void cpDeclareProperties_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
		{
			InitializeFields();
			// An early return leaves ea.Available as it arrived.
			if (CodeRush.VSSettings.VersionLessThan(VisualStudioVersion.VS2010))
				return;
			if (!CodeRush.Language.IsCSharp)
				return;
			ea.Available = !CodeRush.Language.IsRazorView && !ea.CodeActiveDiffersFromActiveElement && GetAvailability(ea, DeclareObject.Properties);
		}
		private void cpDeclareProperties_Apply(object sender, ApplyContentEventArgs ea)
		{
			_DeclareObject = DeclareObject.Properties; //to differentiate with regular properties
			StartRefactoring(ea.TextView, ea.Element, ea.IsNestedProvider);
		}
		private void cpVSGeneratePropertyAuto_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
		{
			// The Visual Studio feature must report itself available as well.
			if (IsDeclarePropertyAutoAvailable(ea))
				ea.Available = CodeRush.Content.VSFeatures.GenerateProperty.IsAvailable();
		}
		private void cpVSGeneratePropertyAuto_Apply(object sender, ApplyContentEventArgs ea)
		{
			CodeRush.Content.VSFeatures.GenerateProperty.Execute();
		}
		private void cpVSDeclareConstructor_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
		{
			// The generic check runs first and the detected kind then decides whether the
			// constructor variant applies.
			if (GetAvailability(ea, DeclareObject.Any) && _DeclareObject == DeclareObject.MethodConstructor)
				ea.Available = CodeRush.Content.VSFeatures.GenerateConstructor.IsAvailable();
		}
		private void cpVSDeclareConstructor_Apply(object sender, ApplyContentEventArgs ea)
		{
			CodeRush.Content.VSFeatures.GenerateConstructor.Execute();
		}
		private void cpVSDeclareMethod_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
		{
			if (GetAvailability(ea, DeclareObject.Any) && _DeclareObject == DeclareObject.Method)
				ea.Available = CodeRush.Content.VSFeatures.GenerateMethod.IsAvailable();
		}
		private void cpVSDeclareMethod_Apply(object sender, ApplyContentEventArgs ea)
		{
			CodeRush.Content.VSFeatures.GenerateMethod.Execute();
		}
		private void cpVSCodeGenerators_LanguageSupported(LanguageSupportedEventArgs ea)
		{
			// Only C# and Basic.
			ea.Handled = (ea.LanguageID == "CSharp" || ea.LanguageID == "Basic");
		}
		#endregion

		#region Event Handlers (AC2020)
		private void cpDeclareConstructor_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
		{
			InitializeFields();
			ea.Available = !CodeRush.Language.IsRazorView && !ea.CodeActiveDiffersFromActiveElement && GetAvailability(ea, DeclareObject.MethodConstructor);
		}

		private void cpDeclareProperty_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
		{
			InitializeFields();
			ea.Available = !CodeRush.Language.IsRazorView && !ea.CodeActiveDiffersFromActiveElement && GetAvailability(ea, DeclareObject.Property);
		}
		private void cpDeclareGetter_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
		{
			InitializeFields();
			ea.Available = !CodeRush.Language.IsRazorView && !ea.CodeActiveDiffersFromActiveElement && GetAvailability(ea, DeclareObject.Getter);
		}
		private void cpDeclareSetter_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
		{
			InitializeFields();
			ea.Available = !CodeRush.Language.IsRazorView && !ea.CodeActiveDiffersFromActiveElement && GetAvailability(ea, DeclareObject.Setter);
		}
		#endregion

		#region Event Handlers (TP1010)
		private void tpCreateMethodStub_Canceled(object sender, EventArgs e)
		{
			_SavedSelection = SourceRange.Empty;
		}
		#endregion

		#region Event Handlers (XE1410)
		private void cpDeclareEvent_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
		{
			InitializeFields();
			// C++ returns early without setting availability.
			if (CodeRush.Language.IsCPlusPlus)
				return;
			ea.Available = !CodeRush.Language.IsRazorView && !ea.CodeActiveDiffersFromActiveElement && GetAvailability(ea, DeclareObject.Event);
		}
		private void cpDeclareEvent_Apply(object sender, ApplyContentEventArgs ea)
		{
			_DeclareObject = DeclareObject.Event;
			StartRefactoring(ea.TextView, ea.Element, ea.IsNestedProvider);
		}
		#endregion
		/// <summary>
		/// Orders source parts by file name without extension, so Form1 sorts before
		/// Form1.Designer; a null element or file compares as equal.
		/// </summary>
		private class FileNameSorter : IComparer
		{
			public int Compare(object x, object y)
			{
				LanguageElement xLangElement = x as LanguageElement;
				LanguageElement yLangElement = y as LanguageElement;
				if (xLangElement == null || yLangElement == null)
					return 0;
				SourceFile xFileNode = xLangElement.FileNode;
				SourceFile yFileNode = yLangElement.FileNode;
				if (xFileNode == null || yFileNode == null)
					return 0;
				string xFileName = Path.GetFileNameWithoutExtension(xFileNode.Name);
				string yFileName = Path.GetFileNameWithoutExtension(yFileNode.Name);
				return String.Compare(xFileName, yFileName);
			}
		}
    }
}
