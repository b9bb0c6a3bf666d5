/*
 * Provides code providers that declare a type for a reference that has no declaration yet (class,
 * struct, interface, delegate, enum, enum element, attribute, EventArgs descendant), and that
 * build a new type from an existing one (descendant, implementer, ancestor). Each provider pairs a
 * CheckAvailability handler with an Apply handler. The availability handlers run through a chain
 * of reference checks, and every chain first needs _CanStartRefactoring, which is set once the
 * solution has been parsed and cleared before it closes. Most Apply handlers go to
 * DeclareTypeElement, which gets code and an insertion point from CodeHelper and hands them to
 * InsertTypeDeclarationCode. That method writes them into the current file or a new project file
 * inside one undo action. The VS providers only run Visual Studio's own generators.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.ZenmeRix.TextBuffers;
using Attribute = DevExpress.CodeRush.StructuralParser.Attribute;

namespace Code_Declare
{
    public class DeclareTypePlugIn : StandardPlugIn
    {
        /// <summary>
        /// Container the designer passes to every CodeProvider it creates, so the providers belong
        /// to this plug-in's component tree.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private DevExpress.CodeRush.Core.CodeProvider cpDeclareClass;
        private DevExpress.CodeRush.Core.CodeProvider cpDeclareStruct;
        private DevExpress.CodeRush.Core.CodeProvider cpDeclareInterface;
        private DevExpress.CodeRush.Core.CodeProvider cpDeclareDelegate;
        private DevExpress.CodeRush.Core.CodeProvider cpDeclareDescendant;
        private DevExpress.CodeRush.Core.CodeProvider cpDeclareDescendantVirtual;
        private DevExpress.CodeRush.Core.CodeProvider cpDeclareImplementor;
        private DevExpress.CodeRush.Core.CodeProvider cpCreateBaseClass;
        private DevExpress.CodeRush.Core.CodeProvider cpDeclareEnum;
        private DevExpress.CodeRush.Core.CodeProvider cpDeclareEnumElement;
        private DevExpress.CodeRush.Core.CodeProvider cpCreateImplementorExplicit;
        private DevExpress.CodeRush.Core.CodeProvider cpDeclareClassWithProperties;
        private DevExpress.CodeRush.Core.CodeProvider cpVSDeclareClass;
        private DevExpress.CodeRush.Core.CodeProvider cpVSDeclareEnum;
        private DevExpress.CodeRush.Core.CodeProvider cpVSDeclareInterface;
        private DevExpress.CodeRush.Core.CodeProvider cpVSDeclareStruct;
        private DevExpress.CodeRush.Core.CodeProvider cpVSDeclareEnumElement;
        private DevExpress.CodeRush.Core.CodeProvider cpDeclareAttribute;
        private DevExpress.CodeRush.Core.CodeProvider cpDeclareEventArgsDescendant;

        /// <summary>
        /// Gate for every availability check in this class: it is false until SolutionParsed fires
        /// and is reset before the solution closes, so no provider is offered while the source tree
        /// is incomplete.
        /// </summary>
        bool _CanStartRefactoring;

        /// <summary>
        /// InitializeComponent must run first, because it sets each CodeIssueMessage to null and
        /// assigns the designer strings; the assignments after it would otherwise be overwritten.
        /// </summary>
        public DeclareTypePlugIn()
        {
            InitializeComponent();

            cpDeclareEnum.ProviderName = "Declare Enum";
            cpDeclareEnumElement.ProviderName = "Declare Enum Element";

            cpDeclareClass.CodeIssueMessage = "Undeclared element";
            cpDeclareStruct.CodeIssueMessage = "Undeclared element";
            cpDeclareDelegate.CodeIssueMessage = "Undeclared element";
            cpDeclareInterface.CodeIssueMessage = "Undeclared element";
            cpDeclareEnum.CodeIssueMessage = "Undeclared element";
            cpDeclareEnumElement.CodeIssueMessage = "Undeclared element";
            cpDeclareAttribute.CodeIssueMessage = "Undeclared element";
            cpDeclareEventArgsDescendant.CodeIssueMessage = "Undeclared element";


            LoadUserInterfaceText();
        }

        void UnregisterProvidersIfNeeded()
        {
            cpCreateBaseClass.UnregisterExtension();
            cpDeclareDescendant.UnregisterExtension();
            cpDeclareDescendantVirtual.UnregisterExtension();
            cpDeclareImplementor.UnregisterExtension();
        }


        /// <summary>
        /// Pairs each provider text with a numeric string id and its English default, replacing the
        /// designer strings for the declare providers.
        /// </summary>
        void LoadUserInterfaceText()
        {

            cpDeclareClass.ActionHintText = DevExpress.ZenmeRix.Localization.Loc.GetString(460, "Declare Class");
            cpDeclareClass.Description = DevExpress.ZenmeRix.Localization.Loc.GetString(461, "Generates a class for the type reference with appropriate constructor.");
            cpDeclareClass.DisplayName = DevExpress.ZenmeRix.Localization.Loc.GetString(460, "Declare Class");

            cpDeclareStruct.ActionHintText = DevExpress.ZenmeRix.Localization.Loc.GetString(462, "Declare Struct");
            cpDeclareStruct.Description = DevExpress.ZenmeRix.Localization.Loc.GetString(463, "Generates a struct for the type reference with appropriate constructor.");
            cpDeclareStruct.DisplayName = DevExpress.ZenmeRix.Localization.Loc.GetString(462, "Declare Struct");

            cpDeclareInterface.ActionHintText = DevExpress.ZenmeRix.Localization.Loc.GetString(464, "Declare Interface");
            cpDeclareInterface.Description = DevExpress.ZenmeRix.Localization.Loc.GetString(465, "Generates an interface for the type reference.");
            cpDeclareInterface.DisplayName = DevExpress.ZenmeRix.Localization.Loc.GetString(464, "Declare Interface");

            cpDeclareDelegate.ActionHintText = DevExpress.ZenmeRix.Localization.Loc.GetString(466, "Declare Delegate");
            cpDeclareDelegate.Description = DevExpress.ZenmeRix.Localization.Loc.GetString(467, "Generates a delegate for the type reference.");
            cpDeclareDelegate.DisplayName = DevExpress.ZenmeRix.Localization.Loc.GetString(466, "Declare Delegate");

            cpDeclareEnum.ActionHintText = DevExpress.ZenmeRix.Localization.Loc.GetString(468, "Declare Enum");
            cpDeclareEnum.Description = DevExpress.ZenmeRix.Localization.Loc.GetString(469, "Generates an enumeration for the type reference.");
            cpDeclareEnum.DisplayName = DevExpress.ZenmeRix.Localization.Loc.GetString(468, "Declare Enum");

            cpDeclareEnumElement.ActionHintText = DevExpress.ZenmeRix.Localization.Loc.GetString(468, "Declare Enum");
            cpDeclareEnumElement.Description = DevExpress.ZenmeRix.Localization.Loc.GetString(471, "Generates an enum element for the active element reference.");
            cpDeclareEnumElement.DisplayName = DevExpress.ZenmeRix.Localization.Loc.GetString(470, "Declare Enum Element");

            // The VS providers reuse the descriptions set just above for their matching declare
            // providers, so these lines must stay after them.
            cpVSDeclareClass.Image = CodeRush.Resources.VisualStudioIcon;
            cpVSDeclareClass.Description = cpDeclareClass.Description + " This feature is part of Visual Studio.";
            cpVSDeclareEnum.Image = CodeRush.Resources.VisualStudioIcon;
            cpVSDeclareEnum.Description = cpDeclareEnum.Description + " This feature is part of Visual Studio.";
            cpVSDeclareEnumElement.Image = CodeRush.Resources.VisualStudioIcon;
            cpVSDeclareEnumElement.Description = cpDeclareEnumElement.Description + " This feature is part of Visual Studio.";
            cpVSDeclareInterface.Image = CodeRush.Resources.VisualStudioIcon;
            cpVSDeclareInterface.Description = cpDeclareInterface.Description + " This feature is part of Visual Studio.";
            cpVSDeclareStruct.Image = CodeRush.Resources.VisualStudioIcon;
            cpVSDeclareStruct.Description = cpDeclareStruct.Description + " This feature is part of Visual Studio.";

        }
        /// <summary>
        /// The SolutionParsed subscription is what first turns _CanStartRefactoring on; without it
        /// no provider would ever become available.
        /// </summary>
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
            EventNexus.SolutionParsed += new EventHandler(EventNexus_SolutionParsed);
        }
        /// <summary>
        /// A fresh delegate with the same target and method compares equal, so this removes the
        /// handler added in InitializePlugIn.
        /// </summary>
        public override void FinalizePlugIn()
        {
            EventNexus.SolutionParsed -= new EventHandler(EventNexus_SolutionParsed);
            base.FinalizePlugIn();
        }

        #region InitializeComponent
        // required method for Designer support
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof (DeclareTypePlugIn));
            this.cpDeclareClass = new DevExpress.CodeRush.Core.CodeProvider(this.components);
            this.cpDeclareStruct = new DevExpress.CodeRush.Core.CodeProvider(this.components);
            this.cpDeclareInterface = new DevExpress.CodeRush.Core.CodeProvider(this.components);
            this.cpDeclareDelegate = new DevExpress.CodeRush.Core.CodeProvider(this.components);
            this.cpDeclareDescendant = new DevExpress.CodeRush.Core.CodeProvider(this.components);
            this.cpDeclareDescendantVirtual = new DevExpress.CodeRush.Core.CodeProvider(this.components);
            this.cpDeclareImplementor = new DevExpress.CodeRush.Core.CodeProvider(this.components);
            this.cpCreateBaseClass = new DevExpress.CodeRush.Core.CodeProvider(this.components);
            this.cpDeclareEnum = new DevExpress.CodeRush.Core.CodeProvider(this.components);
            this.cpDeclareEnumElement = new DevExpress.CodeRush.Core.CodeProvider(this.components);
            this.cpCreateImplementorExplicit = new DevExpress.CodeRush.Core.CodeProvider(this.components);
            this.cpDeclareClassWithProperties = new DevExpress.CodeRush.Core.CodeProvider(this.components);
            this.cpVSDeclareClass = new DevExpress.CodeRush.Core.CodeProvider(this.components);
            this.cpVSDeclareEnum = new DevExpress.CodeRush.Core.CodeProvider(this.components);
            this.cpVSDeclareInterface = new DevExpress.CodeRush.Core.CodeProvider(this.components);
            this.cpVSDeclareStruct = new DevExpress.CodeRush.Core.CodeProvider(this.components);
            this.cpVSDeclareEnumElement = new DevExpress.CodeRush.Core.CodeProvider(this.components);
            this.cpDeclareAttribute = new DevExpress.CodeRush.Core.CodeProvider(this.components);
            this.cpDeclareEventArgsDescendant = new DevExpress.CodeRush.Core.CodeProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.cpDeclareClass)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpDeclareStruct)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpDeclareInterface)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpDeclareDelegate)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpDeclareDescendant)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpDeclareDescendantVirtual)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpDeclareImplementor)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpCreateBaseClass)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpDeclareEnum)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpDeclareEnumElement)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpCreateImplementorExplicit)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpDeclareClassWithProperties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpVSDeclareClass)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpVSDeclareEnum)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpVSDeclareInterface)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpVSDeclareStruct)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpVSDeclareEnumElement)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpDeclareAttribute)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpDeclareEventArgsDescendant)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // cpDeclareClass
            // 
            this.cpDeclareClass.ActionHintText = "Declare Class";
            this.cpDeclareClass.AutoActivate = true;
            this.cpDeclareClass.AutoUndo = false;
            this.cpDeclareClass.CodeIssueMessage = null;
            this.cpDeclareClass.Description = "Generates a class for the type reference with appropriate constructor.";
            this.cpDeclareClass.NeedsSelection = false;
            this.cpDeclareClass.ParentMenu = null;
            this.cpDeclareClass.ProviderName = "Declare Class";
            this.cpDeclareClass.Register = true;
            this.cpDeclareClass.RequiresSubMenuChoice = false;
            this.cpDeclareClass.SupportsAsyncMode = false;
            this.cpDeclareClass.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpDeclareType_CheckAvailability);
            this.cpDeclareClass.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.cpDeclareType_LanguageSupported);
            this.cpDeclareClass.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpDeclareType_Apply);
            // 
            // cpDeclareStruct
            // 
            this.cpDeclareStruct.ActionHintText = "Declare Struct";
            this.cpDeclareStruct.AutoActivate = true;
            this.cpDeclareStruct.AutoUndo = false;
            this.cpDeclareStruct.CodeIssueMessage = null;
            this.cpDeclareStruct.Description = "Generates a struct for the type reference with appropriate constructor.";
            this.cpDeclareStruct.NeedsSelection = false;
            this.cpDeclareStruct.ParentMenu = null;
            this.cpDeclareStruct.ProviderName = "Declare Struct";
            this.cpDeclareStruct.Register = true;
            this.cpDeclareStruct.RequiresSubMenuChoice = false;
            this.cpDeclareStruct.SupportsAsyncMode = false;
            this.cpDeclareStruct.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpDeclareType_CheckAvailability);
            this.cpDeclareStruct.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.cpDeclareType_LanguageSupported);
            this.cpDeclareStruct.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpDeclareStruct_Apply);
            // 
            // cpDeclareInterface
            // 
            this.cpDeclareInterface.ActionHintText = "Declare Interface";
            this.cpDeclareInterface.AutoActivate = true;
            this.cpDeclareInterface.AutoUndo = false;
            this.cpDeclareInterface.CodeIssueMessage = null;
            this.cpDeclareInterface.Description = "Generates an interface for the type reference.";
            this.cpDeclareInterface.NeedsSelection = false;
            this.cpDeclareInterface.ParentMenu = null;
            this.cpDeclareInterface.ProviderName = "Declare Interface";
            this.cpDeclareInterface.Register = true;
            this.cpDeclareInterface.RequiresSubMenuChoice = false;
            this.cpDeclareInterface.SupportsAsyncMode = false;
            this.cpDeclareInterface.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpDeclareInterface_CheckAvailability);
            this.cpDeclareInterface.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.cpDeclareType_LanguageSupported);
            this.cpDeclareInterface.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpDeclareInterface_Apply);
            // 
            // cpDeclareDelegate
            // 
            this.cpDeclareDelegate.ActionHintText = "Declare Delegate";
            this.cpDeclareDelegate.AutoActivate = true;
            this.cpDeclareDelegate.AutoUndo = false;
            this.cpDeclareDelegate.CodeIssueMessage = null;
            this.cpDeclareDelegate.Description = "Generates a delegate for the type reference.";
            this.cpDeclareDelegate.NeedsSelection = false;
            this.cpDeclareDelegate.ParentMenu = null;
            this.cpDeclareDelegate.ProviderName = "Declare Delegate";
            this.cpDeclareDelegate.Register = true;
            this.cpDeclareDelegate.RequiresSubMenuChoice = false;
            this.cpDeclareDelegate.SupportsAsyncMode = false;
            this.cpDeclareDelegate.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpDeclareDelegate_CheckAvailability);
            this.cpDeclareDelegate.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.cpDeclareType_LanguageSupported);
            this.cpDeclareDelegate.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpDeclareDelegate_Apply);
            // 
            // cpDeclareDescendant
            // 
            this.cpDeclareDescendant.ActionHintText = "Create Descendant";
            this.cpDeclareDescendant.AutoActivate = true;
            this.cpDeclareDescendant.AutoUndo = false;
            this.cpDeclareDescendant.CodeIssueMessage = null;
            this.cpDeclareDescendant.Description = "Creates a descendant class, providing overrides for abstract members.";
            this.cpDeclareDescendant.NeedsSelection = false;
            this.cpDeclareDescendant.ParentMenu = null;
            this.cpDeclareDescendant.ProviderName = "Create Descendant";
            this.cpDeclareDescendant.Register = true;
            this.cpDeclareDescendant.RequiresSubMenuChoice = false;
            this.cpDeclareDescendant.SupportsAsyncMode = false;
            this.cpDeclareDescendant.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpDeclareDescendant_CheckAvailability);
            this.cpDeclareDescendant.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.cpDeclareType_LanguageSupported);
            this.cpDeclareDescendant.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpDeclareDescendant_Apply);
            // 
            // cpDeclareDescendantVirtual
            // 
            this.cpDeclareDescendantVirtual.ActionHintText = "Create Descendant";
            this.cpDeclareDescendantVirtual.AutoActivate = true;
            this.cpDeclareDescendantVirtual.AutoUndo = false;
            this.cpDeclareDescendantVirtual.CodeIssueMessage = null;
            this.cpDeclareDescendantVirtual.Description = "Creates a descendant class, providing overrides for all abstract and virtual mem" +
                "bers.";
            this.cpDeclareDescendantVirtual.NeedsSelection = false;
            this.cpDeclareDescendantVirtual.ParentMenu = null;
            this.cpDeclareDescendantVirtual.ProviderName = "Create Descendant (with virtual overrides)";
            this.cpDeclareDescendantVirtual.Register = true;
            this.cpDeclareDescendantVirtual.RequiresSubMenuChoice = false;
            this.cpDeclareDescendantVirtual.SupportsAsyncMode = false;
            this.cpDeclareDescendantVirtual.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpDeclareDescendantVirtual_CheckAvailability);
            this.cpDeclareDescendantVirtual.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.cpDeclareType_LanguageSupported);
            this.cpDeclareDescendantVirtual.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpDeclareDescendantVirtual_Apply);
            // 
            // cpDeclareImplementor
            // 
            this.cpDeclareImplementor.ActionHintText = "Create Implementer";
            this.cpDeclareImplementor.AutoActivate = true;
            this.cpDeclareImplementor.AutoUndo = false;
            this.cpDeclareImplementor.CodeIssueMessage = null;
            this.cpDeclareImplementor.Description = "Creates a class that implements this interface implicitly.";
            this.cpDeclareImplementor.DisplayName = "Create Implementer (implicit)";
            this.cpDeclareImplementor.NeedsSelection = false;
            this.cpDeclareImplementor.ParentMenu = null;
            this.cpDeclareImplementor.ProviderName = "Create Implementer";
            this.cpDeclareImplementor.Register = true;
            this.cpDeclareImplementor.RequiresSubMenuChoice = false;
            this.cpDeclareImplementor.SupportsAsyncMode = false;
            this.cpDeclareImplementor.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpDeclareImplementor_CheckAvailability);
            this.cpDeclareImplementor.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.cpDeclareType_LanguageSupported);
            this.cpDeclareImplementor.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpDeclareImplementor_Apply);
            // 
            // cpCreateBaseClass
            // 
            this.cpCreateBaseClass.ActionHintText = "Create Ancestor";
            this.cpCreateBaseClass.AutoActivate = true;
            this.cpCreateBaseClass.AutoUndo = false;
            this.cpCreateBaseClass.CodeIssueMessage = null;
            this.cpCreateBaseClass.Description = "Creates an ancestor class, active type becomes a descendant.";
            this.cpCreateBaseClass.NeedsSelection = false;
            this.cpCreateBaseClass.ParentMenu = null;
            this.cpCreateBaseClass.ProviderName = "Create Ancestor";
            this.cpCreateBaseClass.Register = true;
            this.cpCreateBaseClass.RequiresSubMenuChoice = false;
            this.cpCreateBaseClass.SupportsAsyncMode = false;
            this.cpCreateBaseClass.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpCreateBaseClass_CheckAvailability);
            this.cpCreateBaseClass.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.cpDeclareType_LanguageSupported);
            this.cpCreateBaseClass.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpCreateBaseClass_Apply);
            // 
            // cpDeclareEnum
            // 
            this.cpDeclareEnum.ActionHintText = "Declare Enum";
            this.cpDeclareEnum.AutoActivate = true;
            this.cpDeclareEnum.AutoUndo = false;
            this.cpDeclareEnum.CodeIssueMessage = null;
            this.cpDeclareEnum.Description = "Generates an enumeration for the type reference.";
            this.cpDeclareEnum.NeedsSelection = false;
            this.cpDeclareEnum.ParentMenu = null;
            this.cpDeclareEnum.ProviderName = "Declare Enum";
            this.cpDeclareEnum.Register = true;
            this.cpDeclareEnum.RequiresSubMenuChoice = false;
            this.cpDeclareEnum.SupportsAsyncMode = false;
            this.cpDeclareEnum.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpDeclareEnum_CheckAvailability);
            this.cpDeclareEnum.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.cpDeclareType_LanguageSupported);
            this.cpDeclareEnum.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpDeclareEnum_Apply);
            // 
            // cpDeclareEnumElement
            // 
            this.cpDeclareEnumElement.ActionHintText = "Declare Enum";
            this.cpDeclareEnumElement.AutoActivate = true;
            this.cpDeclareEnumElement.AutoUndo = false;
            this.cpDeclareEnumElement.CodeIssueMessage = null;
            this.cpDeclareEnumElement.Description = "Generates an enum element for the active element reference.";
            this.cpDeclareEnumElement.NeedsSelection = false;
            this.cpDeclareEnumElement.ParentMenu = null;
            this.cpDeclareEnumElement.ProviderName = "Declare Enum Element";
            this.cpDeclareEnumElement.Register = true;
            this.cpDeclareEnumElement.RequiresSubMenuChoice = false;
            this.cpDeclareEnumElement.SupportsAsyncMode = false;
            this.cpDeclareEnumElement.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpDeclareEnumElement_CheckAvailability);
            this.cpDeclareEnumElement.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.cpDeclareType_LanguageSupported);
            this.cpDeclareEnumElement.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpDeclareEnumElement_Apply);
            // 
            // cpCreateImplementorExplicit
            // 
            this.cpCreateImplementorExplicit.ActionHintText = "Create Implementer";
            this.cpCreateImplementorExplicit.AutoActivate = true;
            this.cpCreateImplementorExplicit.AutoUndo = false;
            this.cpCreateImplementorExplicit.CodeIssueMessage = null;
            this.cpCreateImplementorExplicit.Description = "Creates a class that implements this interface explicitly.";
            this.cpCreateImplementorExplicit.NeedsSelection = false;
            this.cpCreateImplementorExplicit.ParentMenu = null;
            this.cpCreateImplementorExplicit.ProviderName = "Create Implementer (explicit)";
            this.cpCreateImplementorExplicit.Register = true;
            this.cpCreateImplementorExplicit.RequiresSubMenuChoice = false;
            this.cpCreateImplementorExplicit.SupportsAsyncMode = false;
            this.cpCreateImplementorExplicit.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpDeclareImplementor_CheckAvailability);
            this.cpCreateImplementorExplicit.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.cpCreateImplementorExplicit_LanguageSupported);
            this.cpCreateImplementorExplicit.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpCreateImplementorExplicit_Apply);
            // 
            // cpDeclareClassWithProperties
            // 
            this.cpDeclareClassWithProperties.ActionHintText = "Declare Class with Properties";
            this.cpDeclareClassWithProperties.AutoActivate = true;
            this.cpDeclareClassWithProperties.AutoUndo = false;
            this.cpDeclareClassWithProperties.CodeIssueMessage = null;
            this.cpDeclareClassWithProperties.Description = "Declares a class with properties initialized to the parameters passed to the cons" +
                "tructor.";
            this.cpDeclareClassWithProperties.NeedsSelection = false;
            this.cpDeclareClassWithProperties.ParentMenu = null;
            this.cpDeclareClassWithProperties.ProviderName = "Declare Class with Properties";
            this.cpDeclareClassWithProperties.Register = true;
            this.cpDeclareClassWithProperties.RequiresSubMenuChoice = false;
            this.cpDeclareClassWithProperties.SupportsAsyncMode = false;
            this.cpDeclareClassWithProperties.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpDeclareClassWithProperties_CheckAvailability);
            this.cpDeclareClassWithProperties.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.cpDeclareClassWithProperties_LanguageSupported);
            this.cpDeclareClassWithProperties.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpDeclareClassWithProperties_Apply);
            // 
            // cpVSDeclareClass
            // 
            this.cpVSDeclareClass.ActionHintText = "";
            this.cpVSDeclareClass.AutoActivate = true;
            this.cpVSDeclareClass.AutoUndo = true;
            this.cpVSDeclareClass.CodeIssueMessage = null;
            this.cpVSDeclareClass.Description = "Generates a class for the type reference with appropriate constructor.";
            this.cpVSDeclareClass.DisplayName = "Declare Class";
            this.cpVSDeclareClass.NeedsSelection = false;
            this.cpVSDeclareClass.ParentMenu = null;
            this.cpVSDeclareClass.ProviderName = "Declare Class (VS)";
            this.cpVSDeclareClass.Register = false;
            this.cpVSDeclareClass.RequiresSubMenuChoice = false;
            this.cpVSDeclareClass.SupportsAsyncMode = false;
            this.cpVSDeclareClass.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpVSDeclareClass_CheckAvailability);
            this.cpVSDeclareClass.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.cpVSCodeGenerators_LanguageSupported);
            this.cpVSDeclareClass.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpVSDeclareClass_Apply);
            // 
            // cpVSDeclareEnum
            // 
            this.cpVSDeclareEnum.ActionHintText = "";
            this.cpVSDeclareEnum.AutoActivate = true;
            this.cpVSDeclareEnum.AutoUndo = true;
            this.cpVSDeclareEnum.CodeIssueMessage = null;
            this.cpVSDeclareEnum.Description = "Generates an enumeration for the type reference.";
            this.cpVSDeclareEnum.DisplayName = "Declare Enum";
            this.cpVSDeclareEnum.NeedsSelection = false;
            this.cpVSDeclareEnum.ParentMenu = null;
            this.cpVSDeclareEnum.ProviderName = "Declare Enum (VS)";
            this.cpVSDeclareEnum.Register = false;
            this.cpVSDeclareEnum.RequiresSubMenuChoice = false;
            this.cpVSDeclareEnum.SupportsAsyncMode = false;
            this.cpVSDeclareEnum.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpVSDeclareEnum_CheckAvailability);
            this.cpVSDeclareEnum.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.cpVSCodeGenerators_LanguageSupported);
            this.cpVSDeclareEnum.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpVSDeclareEnum_Apply);
            // 
            // cpVSDeclareInterface
            // 
            this.cpVSDeclareInterface.ActionHintText = "";
            this.cpVSDeclareInterface.AutoActivate = true;
            this.cpVSDeclareInterface.AutoUndo = true;
            this.cpVSDeclareInterface.CodeIssueMessage = null;
            this.cpVSDeclareInterface.Description = "Generates an interface for the type reference.";
            this.cpVSDeclareInterface.DisplayName = "Declare Interface";
            this.cpVSDeclareInterface.NeedsSelection = false;
            this.cpVSDeclareInterface.ParentMenu = null;
            this.cpVSDeclareInterface.ProviderName = "Declare Interface (VS)";
            this.cpVSDeclareInterface.Register = false;
            this.cpVSDeclareInterface.RequiresSubMenuChoice = false;
            this.cpVSDeclareInterface.SupportsAsyncMode = false;
            this.cpVSDeclareInterface.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpVSDeclareInterface_CheckAvailability);
            this.cpVSDeclareInterface.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.cpVSCodeGenerators_LanguageSupported);
            this.cpVSDeclareInterface.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpVSDeclareInterface_Apply);
            // 
            // cpVSDeclareStruct
            // 
            this.cpVSDeclareStruct.ActionHintText = "";
            this.cpVSDeclareStruct.AutoActivate = true;
            this.cpVSDeclareStruct.AutoUndo = true;
            this.cpVSDeclareStruct.CodeIssueMessage = null;
            this.cpVSDeclareStruct.Description = "Generates a struct for the type reference with appropriate constructor.";
            this.cpVSDeclareStruct.DisplayName = "Declare Struct";
            this.cpVSDeclareStruct.NeedsSelection = false;
            this.cpVSDeclareStruct.ParentMenu = null;
            this.cpVSDeclareStruct.ProviderName = "Declare Struct (VS)";
            this.cpVSDeclareStruct.Register = false;
            this.cpVSDeclareStruct.RequiresSubMenuChoice = false;
            this.cpVSDeclareStruct.SupportsAsyncMode = false;
            this.cpVSDeclareStruct.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpVSDeclareStruct_CheckAvailability);
            this.cpVSDeclareStruct.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.cpVSCodeGenerators_LanguageSupported);
            this.cpVSDeclareStruct.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpVSDeclareStruct_Apply);
            // 
            // cpVSDeclareEnumElement
            // 
            this.cpVSDeclareEnumElement.ActionHintText = "";
            this.cpVSDeclareEnumElement.AutoActivate = true;
            this.cpVSDeclareEnumElement.AutoUndo = true;
            this.cpVSDeclareEnumElement.CodeIssueMessage = null;
            this.cpVSDeclareEnumElement.Description = "Generates an enum element for the active element reference.";
            this.cpVSDeclareEnumElement.DisplayName = "Declare Enum Element";
            this.cpVSDeclareEnumElement.NeedsSelection = false;
            this.cpVSDeclareEnumElement.ParentMenu = null;
            this.cpVSDeclareEnumElement.ProviderName = "Declare Enum Element (VS)";
            this.cpVSDeclareEnumElement.Register = false;
            this.cpVSDeclareEnumElement.RequiresSubMenuChoice = false;
            this.cpVSDeclareEnumElement.SupportsAsyncMode = false;
            this.cpVSDeclareEnumElement.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpVSDeclareEnumElement_CheckAvailability);
            this.cpVSDeclareEnumElement.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.cpVSCodeGenerators_LanguageSupported);
            this.cpVSDeclareEnumElement.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpVSDeclareEnumElement_Apply);
            // 
            // cpDeclareAttribute
            // 
            this.cpDeclareAttribute.ActionHintText = "Declare Attribute";
            this.cpDeclareAttribute.AutoActivate = true;
            this.cpDeclareAttribute.AutoUndo = false;
            this.cpDeclareAttribute.CodeIssueMessage = null;
            this.cpDeclareAttribute.Description = "Generates a new attribute class for an undeclared attribute.";
            this.cpDeclareAttribute.NeedsSelection = false;
            this.cpDeclareAttribute.ParentMenu = null;
            this.cpDeclareAttribute.ProviderName = "Declare Attribute";
            this.cpDeclareAttribute.Register = true;
            this.cpDeclareAttribute.RequiresSubMenuChoice = false;
            this.cpDeclareAttribute.SupportsAsyncMode = false;
            this.cpDeclareAttribute.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpDeclareAttribute_CheckAvailability);
            this.cpDeclareAttribute.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.cpDeclareType_LanguageSupported);
            this.cpDeclareAttribute.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpDeclareAttribute_Apply);
            // 
            // cpDeclareEventArgsDescendant
            // 
            this.cpDeclareEventArgsDescendant.ActionHintText = "Declare Class";
            this.cpDeclareEventArgsDescendant.AutoActivate = true;
            this.cpDeclareEventArgsDescendant.AutoUndo = false;
            this.cpDeclareEventArgsDescendant.CodeIssueMessage = null;
            this.cpDeclareEventArgsDescendant.Description = "Generates an EventArgs descendant class for the type reference.";
            this.cpDeclareEventArgsDescendant.NeedsSelection = false;
            this.cpDeclareEventArgsDescendant.ParentMenu = null;
            this.cpDeclareEventArgsDescendant.ProviderName = "Declare EventArgs Descendant";
            this.cpDeclareEventArgsDescendant.Register = true;
            this.cpDeclareEventArgsDescendant.RequiresSubMenuChoice = false;
            this.cpDeclareEventArgsDescendant.SupportsAsyncMode = false;
            this.cpDeclareEventArgsDescendant.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpDeclareEventArgsDescendant_CheckAvailability);
            this.cpDeclareEventArgsDescendant.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.cpDeclareType_LanguageSupported);
            this.cpDeclareEventArgsDescendant.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpDeclareEventArgsDescendant_Apply);
            // 
            // DeclareTypePlugIn
            // 
            this.BeforeClosingSolution += new DevExpress.CodeRush.Core.DefaultHandler(this.DeclareTypePlugIn_BeforeClosingSolution);
            this.OptionsChanged += new DevExpress.CodeRush.Core.OptionsChangedEventHandler(this.DeclareTypePlugIn_OptionsChanged);
            ((System.ComponentModel.ISupportInitialize)(this.cpDeclareClass)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpDeclareStruct)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpDeclareInterface)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpDeclareDelegate)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpDeclareDescendant)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpDeclareDescendantVirtual)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpDeclareImplementor)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpCreateBaseClass)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpDeclareEnum)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpDeclareEnumElement)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpCreateImplementorExplicit)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpDeclareClassWithProperties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpVSDeclareClass)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpVSDeclareEnum)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpVSDeclareInterface)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpVSDeclareStruct)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpVSDeclareEnumElement)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpDeclareAttribute)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpDeclareEventArgsDescendant)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        #endregion


        /// <summary>
        /// Same as the two-argument overload with attributes excluded, which is what every caller
        /// except the attribute checks needs.
        /// </summary>
        LanguageElement GetActiveReference(LanguageElement element)
        {
            return GetActiveReference(element, false);
        }
        /// <summary>
        /// Maps the element under the caret to the reference a declaration would be generated for.
        /// Example: for `new Foo(1)` the ObjectCreationExpression yields its ObjectType `Foo`. A
        /// type reference or element reference is returned as is, an attribute only when
        /// allowAttribute is true, and any other element, or null, gives null.
        /// </summary>
        LanguageElement GetActiveReference(LanguageElement element,  bool allowAttribute)
        {
            if (element == null)
                return null;
            LanguageElement activeRef = null;

            if (element is ObjectCreationExpression)
                activeRef = (element as ObjectCreationExpression).ObjectType;

            if (activeRef == null)
                activeRef = element as TypeReferenceExpression;

            if (activeRef == null)
                activeRef = element as ElementReferenceExpression;

            if (activeRef == null && allowAttribute)
                activeRef = element as Attribute;

            return activeRef;
        }

        /// <summary>
        /// Finds the enum that owns a qualified member reference. Example: for `Color.Purple` the
        /// qualifier `Color` is resolved, and the result is non-null only when it resolves to an
        /// enumeration. An unqualified reference gives null.
        /// </summary>
        IEnumerationElement GetEnumerationDeclaration(ElementReferenceExpression activeRef)
        {
            if (activeRef == null)
                return null;

            IHasQualifier qualifierHolder = activeRef;
            if (qualifierHolder == null)
                return null;

            Expression qualifier = qualifierHolder.Qualifier;
            if (qualifier == null)
                return null;

            return qualifier.Resolve(ParserServices.SourceTreeResolver) as IEnumerationElement;
        }

        /// <summary>
        /// Basic enum members are separated by line breaks alone, so no comma is put before a new
        /// member there; other languages get ",".
        /// </summary>
        string GetEnumElementSeparator()
        {
            if (CodeRush.Language.IsBasic)
                return string.Empty;
            return ",";
        }

        /// <summary>
        /// Builds the namespace list for a file created for a new type. The fixed base namespaces
        /// come first. System.Linq is added only when System.Linq.Queryable can be found. Then each
        /// type reference inside the new type is resolved and its parent namespace is added once.
        /// The namespace that will hold the new type is skipped. Unresolved references and types
        /// without a parent namespace add nothing. If either element is null, the list is empty.
        /// </summary>
        List<string> GetUsingsListForNewFile(LanguageElement activeElement, LanguageElement newTypeElement, Namespace sourceNamespace)
        {
            List<string> nsList = new List<string>();
            if (activeElement == null || newTypeElement == null)
                return nsList;
            nsList.Add("System");

            nsList.Add("System.Collections.Generic");
            if (CodeRush.Source.FindType("System.Linq.Queryable") != null)
                nsList.Add("System.Linq");
            nsList.Add("System.Text");

            // The new type is parented to the active file for the duration of the loop so its type
            // references resolve in that file's context; it is detached again before returning
            // because GetNewFileCode adds it to a new namespace or file afterwards.
            newTypeElement.SetParent(activeElement.FileNode);
            string sourceNamespaceFN = (sourceNamespace != null) ? sourceNamespace.FullName : null;
            foreach (LanguageElement el in new ElementEnumerable(newTypeElement, LanguageElementType.TypeReferenceExpression, true))
            {
                TypeReferenceExpression typeRefExp = el as TypeReferenceExpression;
                ITypeElement typeElement = ParserServices.SourceTreeResolver.ResolveExpression(typeRefExp) as ITypeElement;
                if (typeElement != null)
                {
                    INamespaceElement nsElement = typeElement.ParentNamespace;
                    if (nsElement != null)
                    {
                        string fn = nsElement.FullName;
                        if (!nsList.Contains(fn) && fn != sourceNamespaceFN)
                            nsList.Add(fn);
                    }
                }
            }
            newTypeElement.SetParent(null);

            return nsList;
        }
        /// <summary>
        /// Returns the namespace name relative to the project's root namespace when the project
        /// supports one. Example: root "MyApp", namespace "MyApp.Data" and a type access operator
        /// of "." give the prefix "MyApp." and the result "Data". A namespace equal to the root
        /// itself, "MyApp", lacks the trailing operator and is returned unchanged. A null namespace
        /// gives an empty string.
        /// </summary>
        string GetNamespaceFullName(Namespace namespaceElement)
        {
            if (namespaceElement == null)
                return string.Empty;
            IProjectElement project = namespaceElement.Project;
            string namespaceFullName = namespaceElement.FullName;
            if (project == null || !project.SupportsRootNamespace)
                return namespaceFullName;
            string rootNamespacePrefix = project.RootNamespace + ParserServices.LanguageService.TypeAccessOperator;

            if (string.IsNullOrEmpty(namespaceFullName) || !namespaceFullName.StartsWith(rootNamespacePrefix))
                return namespaceFullName;

            return namespaceFullName.Substring(rootNamespacePrefix.Length);
        }
        /// <summary>
        /// Produces the full text of a new source file: the using list from
        /// GetUsingsListForNewFile, then a namespace named by GetNamespaceFullName wrapping the new
        /// type, all generated by the active language.
        /// </summary>
        string GetNewFileCode(LanguageElement activeElement, LanguageElement newTypeElement)
        {
            if (activeElement == null || newTypeElement == null)
                return String.Empty;
            ElementBuilder builder = CodeRush.Language.GetActiveElementBuilder();

            // Don't add using statements when the type we are going to declare will be located in the
            // same namespace as the sourceNamespace and the sourceNamespace doesn't contain any types. 
            Namespace sourceNamespace = activeElement.GetParentNamespace();
            List<string> usings = GetUsingsListForNewFile(activeElement, newTypeElement, sourceNamespace);
            // The file's elements are built in a file of their own, so that each using knows the sibling after it.
            SourceFile newFile = new SourceFile();
            foreach (string us in usings)
                builder.AddNamespaceReference(newFile, us);

            // When the active element sits outside any namespace, no namespace is built and the
            // type is added straight to the file.
            Namespace newFileNamespace = null;
            if (sourceNamespace != null)
            {
                newFileNamespace = new Namespace(GetNamespaceFullName(sourceNamespace));
                builder.AddNode(newFile, newFileNamespace);
            }
            if (newFileNamespace != null)
            {
                newFileNamespace.AddNode(newTypeElement);
            }
            else
            {
                builder.AddNode(newFile, newTypeElement);
            }
            return CodeRush.Language.GenerateElement(newFile);
        }
        /// <summary>
        /// Names the file after the new type with preview tags removed, so tag text never reaches
        /// the file name. The extension is the first one registered for the active language, and
        /// the name is made unique in the active project. The file goes in the same directory as
        /// the active element's file.
        /// </summary>
        string GetNewFilePath(LanguageElement activeElement, LanguageElement newTypeElement)
        {
            ProjectElement project = CodeRush.Source.ActiveProject;
            string language = CodeRush.Language.Active;
            string ext = GetFileExtensionForLanguage(language);
            string typeName = newTypeElement.Name;
            CodeRush.StrUtil.RemoveTagsForPreview(ref typeName);
            string uniqueFileName = project.GenerateUniqueBaseFileName(typeName, ext);
            return System.IO.Path.Combine(System.IO.Path.GetDirectoryName(activeElement.FileNode.FilePath), System.IO.Path.ChangeExtension(uniqueFileName, ext));
        }
        /// <summary>
        /// Returns the new file's path and passes the generated code out; both are empty strings
        /// when either element is null, and then no path is computed.
        /// </summary>
        string CreateNewFile(LanguageElement activeElement, LanguageElement newTypeElement, out string newFileCode)
        {
            newFileCode = String.Empty;
            if (activeElement == null || newTypeElement == null)
                return String.Empty;

            // Setup the file path & file code
            newFileCode = GetNewFileCode(activeElement, newTypeElement);
            return GetNewFilePath(activeElement, newTypeElement);
        }
        /// <summary>
        /// Takes the first entry of the semicolon-separated extension list; an empty list string
        /// splits into one empty entry, so the result is also empty.
        /// </summary>
        string GetFileExtensionForLanguage(string language)
        {
            string extensions = CodeRush.Language.GetSupportedFileExtensions(language);
            if (extensions == null)
                return string.Empty;

            string[] splittedExtensions = extensions.Split(';');
            if (splittedExtensions == null)
                return string.Empty;

            return splittedExtensions[0];
        }
        /// <summary>
        /// Attached only while a declaration is being inserted. Each reparse invalidates the
        /// reparsed file's symbols in the project source model and resynchronises them, keeping the
        /// project's symbol cache in step with the inserted text. A parse result that is a node
        /// inside a file is traced back to its file; results without a project or source model are
        /// ignored.
        /// </summary>
        void EventNexus_AfterParse(AfterParseEventArgs ea)
        {
            LanguageElement parseResult = ea.ParseResult;
            if (parseResult == null)
                return;
            SourceFile file = parseResult as SourceFile;
            if (file == null)
                file = parseResult.FileNode;

            ProjectElement project = parseResult.Project as ProjectElement;
            if (project == null)
                return;
            ProjectSourceModelCache pmc = project.SourceModel;
            if (pmc == null)
                return;
            pmc.InvalidateProjectSymbols(file);
            pmc.SyncProjectSymbols();
        }
        /// <summary>
        /// Chooses where the generated type goes from CodeHelper.GetNewTypePosition: above or below
        /// in the current file share one path, and a separate file takes the other; values not
        /// listed insert nothing. The AfterParse handler lives only for this call, and the finally
        /// block removes it even when a guard returns early or an insertion throws.
        /// </summary>
        void InsertTypeDeclarationCode(string providerDisplayName, TextDocument textDocument, LanguageElement activeElement, DeclareObject declareObject, string typeDeclarationCode, LanguageElement newTypeElement, SourcePoint insertPoint, EditInCompoundActionHandler activeDocumentChanges, EditInCompoundActionHandler restMembersDeclaration)
        {
            try
            {
                if (textDocument == null || activeElement == null || string.IsNullOrEmpty(typeDeclarationCode) || newTypeElement == null)
                    return;

                EventNexus.AfterParse += new AfterParseEventHandler(EventNexus_AfterParse);

                NewTypePosition typePosition = CodeHelper.GetNewTypePosition(activeElement);
                switch (typePosition)
                {
                    case NewTypePosition.CurrentFileAbove:
                    case NewTypePosition.CurrentFileBelow:
                        InsertTypeDeclarationCodeInCurrentFile(providerDisplayName, textDocument, activeElement, declareObject, typeDeclarationCode, insertPoint, activeDocumentChanges, restMembersDeclaration);
                        break;
                    case NewTypePosition.SeparateFile:
                        InsertTypeDeclarationCodeInNewFile(providerDisplayName, textDocument, activeElement, newTypeElement, activeDocumentChanges, restMembersDeclaration);
                        break;
                }
            }
            finally
            {
                EventNexus.AfterParse -= new AfterParseEventHandler(EventNexus_AfterParse);
            }
        }

        /// <summary>
        /// Creating the file on disk and adding it to the project happen before the compound action
        /// starts. Inside it the steps run in order: active-document changes, then the new file's
        /// text, then the remaining member declarations. The file text comes from newTypeElement
        /// through CreateNewFile, not from the prepared declaration string.
        /// </summary>
        void InsertTypeDeclarationCodeInNewFile(string providerDisplayName, TextDocument textDocument, LanguageElement activeElement, LanguageElement newTypeElement, EditInCompoundActionHandler activeDocumentChanges, EditInCompoundActionHandler restMembersDeclaration)
        {
            string newFileCode;
            string newFilePath = CreateNewFile(activeElement, newTypeElement, out newFileCode);
            ProjectElement project = CodeRush.Source.ActiveProject;
            CodeRush.File.WriteTextFile(newFilePath);
            CodeRush.Solution.AddFileToProject(project.Name, newFilePath);

            CodeRush.UndoStack.RunInCompoundAction(providerDisplayName, true, delegate
            {
                if (activeDocumentChanges != null)
                    activeDocumentChanges();
                CodeRush.File.ChangeNewFileText(project, textDocument.FullName, newFilePath, newFileCode);
                if (restMembersDeclaration != null)
                    restMembersDeclaration();
            });
        }

        /// <summary>
        /// insertPoint is bound to the document before activeDocumentChanges runs, so edits such as
        /// added namespace references that shift lines are reflected where the code lands. The
        /// bindings are removed in the finally block even if insertion throws, and the remaining
        /// member declarations run only after a successful insert.
        /// </summary>
        void InsertTypeDeclarationCodeInCurrentFile(string providerDisplayName, TextDocument textDocument, LanguageElement activeElement, DeclareObject declareObject, string typeDeclarationCode, SourcePoint insertPoint, EditInCompoundActionHandler activeDocumentChanges, EditInCompoundActionHandler restMembersDeclaration)
        {
            CodeRush.UndoStack.RunInCompoundAction(providerDisplayName, true, delegate
            {
                try
                {
                    insertPoint.BindToCode(textDocument);
                    if (activeDocumentChanges != null)
                        activeDocumentChanges();

                    SourceRange insertedRange = CodeRush.TextExpansions.Insert(textDocument, insertPoint, typeDeclarationCode, false, true);

                    textDocument.ActiveView.MakeVisible(insertedRange.Start);

                    // For a delegate, the reference the user typed is added to the first
                    // linked-identifier group found in the inserted text, so the new declaration's
                    // name and the original reference stay linked.
                    if (declareObject == DeclareObject.Delegate)
                    {
                        ILinkedIdentifier[] ids = CodeRush.LinkedIdentifiers.Find(textDocument, insertedRange);
                        if (ids != null && ids.Length > 0)
                        {
                            ILinkedIdentifierList list = ids[0].List;
                            if (list != null)
                                list.Add(activeElement.NameRange);
                        }
                    }
                }
                finally
                {
                    insertPoint.RemoveAllBindings();
                }
                if (restMembersDeclaration != null)
                    restMembersDeclaration();
            });
        }
        /// <summary>
        /// Used only for Create Ancestor. The generated name still carries the caret and
        /// block-anchor text commands meant for expansion, so they are stripped before the active
        /// type is made to inherit a bare type of that name. The active element must be a
        /// TypeDeclaration, which the ancestor availability check makes sure of.
        /// </summary>
        void InheritCurrentTypeIfRequired(LanguageElement activeElement, DeclareObject declareObject, LanguageElement newType)
        {
            if (declareObject == DeclareObject.BaseClass)
            {
                string typeName = newType.Name;
                typeName = typeName.Replace(DevExpress.ZenmeRix.Constants.TextCommands.Caret, string.Empty);
                typeName = typeName.Replace(DevExpress.ZenmeRix.Constants.TextCommands.BlockAnchor, string.Empty);
                TypeDeclaration td = new TypeDeclaration(typeName);
                CodeRush.Source.InheritType(activeElement as TypeDeclaration, td);
            }
        }
        /// <summary>
        /// Shared Apply path for every declare and create provider except the enum element and VS
        /// ones. When the element is not a reference, such as a type declaration for descendants
        /// and ancestors, the element itself is used. The namespace-parse decision is taken before
        /// any edit changes the file. Code and insertion point come from CodeHelper, and
        /// GetInsertionPoint may rewrite the code through its ref argument. The two delegates run
        /// later inside the undo action.
        /// </summary>
        void DeclareTypeElement(TextDocument textDocument, LanguageElement activeElement, DeclareObject declareObject, string providerDisplayName)
        {
            // Get active reference, insert point & generate new type string
            LanguageElement activeReference = GetActiveReference(activeElement);
            if (activeReference == null)
                activeReference = activeElement;

            bool shouldParseBeforeNamespaceReferenceInsert = ShouldParseBeforeNamespaceReferenceInsert(activeElement);

            LanguageElement newType;
            List<string> nsReferences;
            string typeDeclarationCode = CodeHelper.GetTypeDeclarationCode(activeReference, declareObject, out newType, out nsReferences);
            SourcePoint insertPoint = CodeHelper.GetInsertionPoint(activeReference, declareObject, ref typeDeclarationCode);

            // Captured before any edit, so the marker and the follow-up member declarations use
            // the view where the command started, even when the code is written to another file.
            TextView originalView = textDocument.ActiveView;

            // Runs inside the compound action before the type text is inserted: it drops a return
            // marker, makes the active type inherit the new one for Create Ancestor, and adds the
            // needed namespace references.
            EditInCompoundActionHandler activeDocumentChanges = delegate
            {
                if (ShouldDropMarker(declareObject, typeDeclarationCode))
                    CodeRush.Markers.Drop(textDocument, originalView.Caret.SourcePoint, MarkerStyle.Selection, 0, false, true);
                if (CodeRush.Language.IsCPlusPlus)
                {
                    if (declareObject == DeclareObject.Descendant || declareObject == DeclareObject.DescendantVirtual || declareObject == DeclareObject.Implementor || declareObject == DeclareObject.ImplementorExplicit)
                        typeDeclarationCode = "\r\n" + CodeRush.StrUtil.RemoveLastLineTerminator(typeDeclarationCode);
                }

                InheritCurrentTypeIfRequired(activeElement, declareObject, newType);
                DeclareNamespaceReferences(shouldParseBeforeNamespaceReferenceInsert, nsReferences);
            };

            // Runs after the type text is in place: an enum gets its other referenced elements
            // declared, and class, struct, interface, class-with-properties and EventArgs
            // declarations get their other referenced members. Delegates, descendants,
            // implementers, ancestors and attributes get no follow-up.
            EditInCompoundActionHandler restMembersDeclaration = delegate
            {
                if (declareObject == DeclareObject.Enum)
                    DeepDeclareEngine.DeclareRestEnumElements(originalView);
                else if (declareObject == DeclareObject.Class || declareObject == DeclareObject.Struct ||
                  declareObject == DeclareObject.Interface || declareObject == DeclareObject.ClassWithProperties || declareObject == DeclareObject.EventArgsDescendant)
                    DeepDeclareEngine.DeclareRestMembers(originalView);
            };

            InsertTypeDeclarationCode(providerDisplayName, textDocument, activeElement, declareObject, typeDeclarationCode, newType, insertPoint, activeDocumentChanges, restMembersDeclaration);
            CodeHelper.FlagCriteria(declareObject);
        }
        /// <summary>
        /// The criteria key is the enum member's name, so DeclareObject.Struct is counted under
        /// "Struct".
        /// </summary>
        string GetCriteriaParameter(DeclareObject declareObject)
        {
            return declareObject.ToString();
        }
        /// <summary>
        /// Increments the "Declare" criteria counter under the key from GetCriteriaParameter.
        /// </summary>
        void FlagCriteria(DeclareObject declareObject)
        {
            string criteriaParameter = GetCriteriaParameter(declareObject);
            if (String.IsNullOrEmpty(criteriaParameter))
                return;
            CodeRush.Criteria.IncrementCriteriaValue("Declare", criteriaParameter);
        }
        /// <summary>
        /// Native C++ is skipped entirely. When the caller found a file with no namespace and no
        /// usings, the text is parsed first so the new references are added against the current
        /// source. "System" is always declared, then each collected namespace.
        /// </summary>
        private static void DeclareNamespaceReferences(bool shouldParseBeforeNamespaceReferenceInsert, List<string> nsReferences)
        {
            if (!CodeRush.Language.IsNativeCPlusPlus)
            {
                if (shouldParseBeforeNamespaceReferenceInsert)
                    CodeRush.Source.ParseIfTextChanged();

                CodeRush.Source.DeclareNamespaceReference("System");
                if (nsReferences != null)
                {
                    foreach (string ns in nsReferences)
                        CodeRush.Source.DeclareNamespaceReference(ns);
                }
            }
        }

        /// <summary>
        /// True when the type's primary ancestor is something other than an interface. For Basic,
        /// the full declaration is looked up in the project to cover partial parts; a missing
        /// project or class returns false at once, and the passed element's ancestor is used only
        /// when the found class has none. An ancestor that does not resolve gives null, which is
        /// not an interface, so the result is then true.
        /// </summary>
        bool InheritsAnotherType(ITypeElement typeElement)
        {
            if (typeElement == null)
                return false;

            ITypeReferenceExpression baseTypeReference = null;

            // C# resolves partials natively. But Basic doesn't. For Basic we need to take care of the partial declarations ourselves.
            // That's the reason why we should look for the class declaration manually
            if (CodeRush.Language.Active == "Basic")
            {
                IProjectElement project = typeElement.Project;
                if (project == null)
                    return false;

                IClassElement cls = project.FindElementByFullName(typeElement.FullName) as IClassElement;
                if (cls == null)
                    return false;

                baseTypeReference = cls.PrimaryAncestor;
            }

            // If class element has not been found in the project, use the passed element
            if (baseTypeReference == null)
                baseTypeReference = typeElement.PrimaryAncestor;

            if (baseTypeReference == null)
                return false;
            IMemberElement baseType = baseTypeReference.Resolve(ParserServices.SourceTreeResolver) as IMemberElement;
            return !(baseType is IInterfaceElement);
        }
        /// <summary>
        /// Rules for the providers that start from an existing type. The type is the declaration
        /// itself or what a type or element reference resolves to. Sealed types are allowed only
        /// for Create Ancestor, and static types never. Only classes and interfaces qualify, and
        /// structs are excluded. A selection must match the name exactly and the caret must lie in
        /// the name. Implementers need an interface, and interfaces allow only implementers.
        /// Example: caret on `IShape` offers only the implementer providers.
        /// </summary>
        bool IsDeclareDescendantAvailable(LanguageElement activeElement, SourcePoint caret, TextView activeView, DeclareObject declareObject)
        {
            if (!_CanStartRefactoring)
                return false;

            ITypeElement typeElement = activeElement as TypeDeclaration;
            if (typeElement == null)
            {
                if (activeElement is TypeReferenceExpression || activeElement is ElementReferenceExpression)
                    typeElement = activeElement.GetDeclaration(false) as ITypeElement;
            }
            if (typeElement == null)
                return false;
            if (typeElement.IsSealed && declareObject != DeclareObject.BaseClass)
                return false;
            if (typeElement.IsStatic)
                return false;

            if (typeElement is IClassElement || typeElement is IInterfaceElement)
            {
                if (!(typeElement is IStructElement))
                {
                    TextViewSelection selection = null;
                    if (activeView != null)
                        selection = activeView.Selection;

                    if (selection != null && selection.Exists && activeElement.NameRange != selection.LogicalRange)
                        return false;

                    if (!activeElement.NameRange.Contains(caret))
                        return false;

                    if (declareObject == DeclareObject.Implementor || declareObject == DeclareObject.ImplementorExplicit)
                    {
                        if (!(typeElement is IInterfaceElement))
                            return false;
                    }

                    if (typeElement is IInterfaceElement && declareObject != DeclareObject.Implementor && declareObject != DeclareObject.ImplementorExplicit)
                        return false;

                    // The virtual-overrides descendant is offered only when CodeHelper finds at
                    // least one member to override with these flags.
                    if (declareObject == DeclareObject.DescendantVirtual)
                    {
                        IElementCollection collection = new IElementCollection();
                        CodeHelper.CollectMembersToImplement(collection, typeElement, true, false, true);
                        return collection != null && collection.Count > 0;
                    }

                    // Create Ancestor is withheld when the type already has a non-interface base,
                    // since a class can inherit only one.
                    if (declareObject == DeclareObject.BaseClass && InheritsAnotherType(typeElement))
                        return false;

                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Convenience overload that excludes attributes.
        /// </summary>
        bool IsDeclareTypeAvailable(LanguageElement element, bool checkIfInterface)
        {
            return IsDeclareTypeAvailable(element, checkIfInterface, false);
        }

        /// <summary>
        /// The default checks are single-level reference and type-declared operator rules. The
        /// optional bits start clear, so the XOR sets them.
        /// </summary>
        bool IsDeclareTypeAvailable(LanguageElement element, bool checkIfInterface, bool allowAttribute)
        {
            CheckItems checkItems = CheckItems.CheckIfSingleLevel | CheckItems.IsTypeDeclared;
            if (checkIfInterface)
                checkItems ^= CheckItems.CheckIfInterface;
            if (allowAttribute)
                checkItems ^= CheckItems.AllowAttribute;

            return IsDeclareTypeAvailable(element, checkItems);
        }
        /// <summary>
        /// Besides the reference checks, rejects positions where a new type makes no sense:
        /// delegate slots, which have their own provider, qualified aliases, address-of operands,
        /// events, using-static directives and assignment targets. Example: in `total = 5` with
        /// `total` undeclared, the left side is not offered. Bare identifiers used as variables are
        /// rejected too, except when declaring an enum element.
        /// </summary>
        bool IsDeclareTypeAvailable(LanguageElement element, CheckItems checkItems)
        {
            if (!IsValidTypeReference(element, checkItems))
                return false;

            if (IsDelegateDeclaration(element))
                return false;

            if (element is IQualifiedAliasExpression)
                return false;

            LanguageElement parent = element.Parent;

            if (parent is AddressOfExpression)
                return false;

            if (parent is Event)
                return false;

            if (element.GetParent(LanguageElementType.UsingStatic) != null)
                return false;

            Assignment parentAssign = element.Parent as Assignment;
            if (parentAssign != null && parentAssign.LeftSide == element)
            {
                return false;
            }

            if (((checkItems & CheckItems.DeclaringEnum) != CheckItems.DeclaringEnum)
                && ReferenceIsUsedAsVariable(element))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// An element reference whose parent is not another reference expression is treated as a
        /// variable use, such as a lone identifier; one nested within another reference expression
        /// is not.
        /// </summary>
        private bool ReferenceIsUsedAsVariable(LanguageElement element)
        {
            ElementReferenceExpression elementRef = element as ElementReferenceExpression;
            if (elementRef == null)
                return false;

            return !(elementRef.Parent as ReferenceExpressionBase is ReferenceExpressionBase);
        }

        /// <summary>
        /// Detects references standing where a delegate type is needed: the type of a variable
        /// initialised with an anonymous method, the type of an event, or any reference in an
        /// assignment whose left side declares an event. For an initialised variable, the
        /// anonymous-method test alone decides the result.
        /// </summary>
        bool IsDelegateDeclaration(LanguageElement active)
        {
            if (active == null)
                return false;

            LanguageElement activeRef = GetActiveReference(active);
            if (activeRef == null)
                return false;
            LanguageElement parent = activeRef.Parent;

            InitializedVariable variable = parent as InitializedVariable;
            if (variable != null)
                return variable.Expression is AnonymousMethodExpression;

            Event ev = parent as Event;
            if (ev != null && ev.MemberTypeReference == activeRef)
                return true;

            Assignment assignment = parent as Assignment;
            if (assignment != null)
                return assignment.LeftSide.GetDeclaration() is Event;

            return false;
        }
        /// <summary>
        /// Interface naming convention: "I" followed by an upper-case letter. "IShape" passes,
        /// "Item" fails on the second letter, and "I" fails on length.
        /// </summary>
        bool IsInterfaceName(LanguageElement element)
        {
            if (element == null)
                return false;
            string name = element.Name;
            return name.Length >= 2 && name.StartsWith("I") && char.IsUpper(name[1]);
        }
        /// <summary>
        /// Common gate for undeclared type references. A selection must cover the reference or its
        /// whole object creation expression. The interface naming convention must agree with
        /// checkIfInterface, so Declare Interface appears only for I-names and the other declare
        /// providers only for other names. Example: `new IFoo()` offers only the interface
        /// provider. The single-level, name and parent rules follow, and a reference that already
        /// has a declaration always fails.
        /// </summary>
        bool IsValidTypeReference(LanguageElement element, CheckItems checkItems)
        {
            if (!_CanStartRefactoring)
                return false;

            bool allowAttribute = (checkItems & CheckItems.AllowAttribute) == CheckItems.AllowAttribute;
            bool checkIfInterface = (checkItems & CheckItems.CheckIfInterface) == CheckItems.CheckIfInterface;
            bool checkIfSingleLevel = (checkItems & CheckItems.CheckIfSingleLevel) == CheckItems.CheckIfSingleLevel;
            bool isTypeDeclared = (checkItems & CheckItems.IsTypeDeclared) == CheckItems.IsTypeDeclared;
            bool isEventArgsDescendant = (checkItems & CheckItems.EventArgsDescendant) == CheckItems.EventArgsDescendant;

            LanguageElement activeRef = GetActiveReference(element, allowAttribute);
            if (activeRef == null)
                return false;

            TextView view = CodeRush.TextViews.Active;
            if (view != null && view.Selection.Exists && (view.Selection.LogicalRange != activeRef.Range))
            {
                if (activeRef.Parent == null || !(activeRef.Parent is IObjectCreationExpression) || activeRef.Parent.Range != view.Selection.LogicalRange)
                    return false;
            }

            bool isInterfaceName = IsInterfaceName(activeRef);
            if (isInterfaceName && !checkIfInterface)
                return false;
            if (!isInterfaceName && checkIfInterface)
                return false;
            if (checkIfSingleLevel && !CodeHelper.IsSingleLevelReference(activeRef))
                return false;
            if (!IsValidReferenceName(activeRef, isEventArgsDescendant))
                return false;
            if (!IsValidReferenceParent(activeRef, isTypeDeclared))
                return false;
            if (CodeHelper.HasDeclaration(activeRef))
                return false;
            return true;
        }
        /// <summary>
        /// Names must be non-empty and not keywords. In EventArgs mode, a type argument of
        /// System.EventHandler`1 (generic EventHandler&lt;T&gt;) passes whatever its name;
        /// otherwise the name must end with "EventArgs". For example `MoveEventArgs` passes and
        /// `Move` fails.
        /// </summary>
        bool IsValidReferenceName(LanguageElement activeRef, bool isEventArgsDescendant)
        {
            if (activeRef == null)
                return false;

            string name = activeRef.Name;
            if (string.IsNullOrEmpty(name))
                return false;
            if (CodeRush.Language.IsKeyword(name))
                return false;

            if (isEventArgsDescendant)
            {
                TypeReferenceExpression typeRef = activeRef as TypeReferenceExpression;
                if (typeRef != null && typeRef.IsTypeArgument)
                {
                    TypeReferenceExpression parentTypeRef = typeRef.Parent as TypeReferenceExpression;
                    if (parentTypeRef != null)
                    {
                        IDelegateElement delegateElement = parentTypeRef.Resolve(ParserServices.SourceTreeResolver) as IDelegateElement;
                        if (delegateElement != null && delegateElement.FullName == "System.EventHandler`1")
                            return true;
                    }
                }

                return name.EndsWith("EventArgs");
            }

            return true;
        }
        /// <summary>
        /// Rejects references used as ref/out arguments, in namespace references, directly under an
        /// if, inside most operators when isTypeDeclared is set, and positional arguments after a
        /// named argument. A reference with no parent is rejected as well.
        /// </summary>
        bool IsValidReferenceParent(LanguageElement activeRef, bool isTypeDeclared)
        {
            if (activeRef == null)
                return false;
            LanguageElement activeParent = activeRef.Parent;
            if (activeParent == null)
                return false;


            if (activeParent is ArgumentDirectionExpression)
                return false;

            if (activeParent is NamespaceReference)
                return false;

            if (activeParent is If)
                return false;

            if (isTypeDeclared && !CanUseTypeInParentExpression(activeRef))
                return false;

            if (CodeHelper.IsArgumentAfterNamedArgument(activeRef))
                return false;

            return true;
        }
        /// <summary>
        /// A type may sit under a type check or a conditional cast such as `x is Foo` or `x as
        /// Foo`, or under no operator at all; any other operator, as in `a + Foo`, rules it out.
        /// </summary>
        bool CanUseTypeInParentExpression(LanguageElement element)
        {
            OperatorExpression operatorParent = GetParentOperatorExpression(element);
            if (operatorParent != null)
            {
                if (operatorParent is ITypeCheckExpression || operatorParent is IConditionalTypeCast)
                    return true;
            }
            return operatorParent == null;
        }

        /// <summary>
        /// Parentheses are skipped recursively, so `a + ((Foo))` finds the addition.
        /// </summary>
        OperatorExpression GetParentOperatorExpression(LanguageElement element)
        {
            if (element.Parent is ParenthesizedExpression)
                return GetParentOperatorExpression(element.Parent);
            return element.Parent as OperatorExpression;
        }
        /// <summary>
        /// True when the reference creates an object with arguments, either directly or as the
        /// declared type of a variable whose initialiser creates a type of the same name. Example:
        /// caret on the first `Foo` in `Foo f = new Foo(1, 2)` gives two arguments and true, while
        /// `new Foo()` gives false.
        /// </summary>
        bool HasConstructorArguments(LanguageElement element)
        {
            TypeReferenceExpression reference = element as TypeReferenceExpression;
            if (reference == null)
                return false;

            ObjectCreationExpression creation = reference.Parent as ObjectCreationExpression;
            if (creation == null)
            {
                InitializedVariable variable = reference.GetParent(LanguageElementType.InitializedVariable) as InitializedVariable;
                if (variable != null)
                    creation = variable.Expression as ObjectCreationExpression;

                if (creation == null)
                    return false;

                if (reference.Name != creation.ObjectType.Name)
                    return false;
            }

            return creation.ArgumentsCount > 0;
        }
        /// <summary>
        /// Descendants, implicit implementers, enums and interfaces always get a return marker;
        /// other kinds get one only when the generated code places the caret.
        /// </summary>
        bool ShouldDropMarker(DeclareObject declareObject, string code)
        {
            bool containsCaret = code.IndexOf(DevExpress.ZenmeRix.Constants.TextCommands.Caret) >= 0;
            return ((declareObject == DeclareObject.Descendant ||
                declareObject == DeclareObject.DescendantVirtual ||
                declareObject == DeclareObject.Implementor ||
                declareObject == DeclareObject.Enum ||
                declareObject == DeclareObject.Interface) | containsCaret);
        }
        /// <summary>
        /// True only for an element outside any namespace in a file with no using entries; any
        /// missing piece returns false, so no extra parse happens.
        /// </summary>
        bool ShouldParseBeforeNamespaceReferenceInsert(LanguageElement element)
        {
            if (element == null)
                return false;
            if (element.GetParentNamespace() != null)
                return false;
            SourceFile file = element.FileNode;
            if (file == null)
                return false;
            System.Collections.SortedList usingList = file.UsingList;
            if (usingList == null)
                return false;
            return usingList.Count == 0;
        }

        #region Refactoring engine
        /// <summary>
        /// Every language is supported except ASP languages and JavaScript.
        /// </summary>
        void cpDeclareType_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            ea.Handled = true;
            if (CodeHelper.IsAspLanguage(ea.LanguageID))
                ea.Handled = false;
            if (ea.LanguageID == "JavaScript")
                ea.Handled = false;
        }
        /// <summary>
        /// With checkIfInterface false, only names that do not follow the interface convention are
        /// offered, and never when the code-active element differs from the active element.
        /// </summary>
        void cpDeclareType_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            ea.Available = ((!ea.CodeActiveDiffersFromActiveElement) && IsDeclareTypeAvailable(ea.Element, false));
        }
        void cpDeclareType_Apply(object sender, ApplyContentEventArgs ea)
        {
            DeclareTypeElement(ea.TextDocument, ea.Element, DeclareObject.Class, "Declare Class");
        }
        void cpDeclareStruct_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            DeclareTypeElement(ea.TextDocument, ea.Element, DeclareObject.Struct, "Declare Struct");
        }
        void cpDeclareInterface_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            ea.Available = ((!ea.CodeActiveDiffersFromActiveElement) && IsDeclareTypeAvailable(ea.Element, true));
        }
        void cpDeclareInterface_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            DeclareTypeElement(ea.TextDocument, ea.Element, DeclareObject.Interface, cpDeclareInterface.DisplayName);
        }
        /// <summary>
        /// Uses only the single-level check, so the operator and position filters of
        /// IsDeclareTypeAvailable do not apply; the reference must stand in a delegate position
        /// from IsDelegateDeclaration. Leaving early keeps the availability unset.
        /// </summary>
        void cpDeclareDelegate_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            if (ea.CodeActiveDiffersFromActiveElement)
                return;

            CheckItems checkItems = CheckItems.CheckIfSingleLevel;
            if (!IsValidTypeReference(ea.Element, checkItems))
                return;

            if (!IsDelegateDeclaration(ea.Element))
                return;

            ea.Availability = RefactoringAvailability.Available;
        }
        void cpDeclareDelegate_Apply(object sender, ApplyContentEventArgs ea)
        {
            DeclareTypeElement(ea.TextDocument, ea.Element, DeclareObject.Delegate, cpDeclareDelegate.DisplayName);
        }
        void cpDeclareDescendant_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            ea.Available = ((!ea.CodeActiveDiffersFromActiveElement) && IsDeclareDescendantAvailable(ea.Element, ea.Caret, ea.TextView, DeclareObject.Descendant));
        }
        void cpDeclareDescendant_Apply(object sender, ApplyContentEventArgs ea)
        {
            DeclareTypeElement(ea.TextDocument, ea.Element, DeclareObject.Descendant, cpDeclareDescendant.DisplayName);
        }
        void cpDeclareDescendantVirtual_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            ea.Available = ((!ea.CodeActiveDiffersFromActiveElement) && IsDeclareDescendantAvailable(ea.Element, ea.Caret, ea.TextView, DeclareObject.DescendantVirtual));
        }
        void cpDeclareDescendantVirtual_Apply(object sender, ApplyContentEventArgs ea)
        {
            DeclareTypeElement(ea.TextDocument, ea.Element, DeclareObject.DescendantVirtual, cpDeclareDescendantVirtual.DisplayName);
        }
        /// <summary>
        /// The display name says "(implicit)"; outside C#, where the explicit provider is not
        /// supported, the menu caption is the plain name.
        /// </summary>
        void cpDeclareImplementor_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            if (!CodeRush.Language.IsCSharp)
                ea.MenuCaption = "Create Implementer";
            ea.Available = ((!ea.CodeActiveDiffersFromActiveElement) && IsDeclareDescendantAvailable(ea.Element, ea.Caret, ea.TextView, DeclareObject.Implementor));
        }
        void cpDeclareImplementor_Apply(object sender, ApplyContentEventArgs ea)
        {
            DeclareTypeElement(ea.TextDocument, ea.Element, DeclareObject.Implementor, cpDeclareImplementor.DisplayName);
        }
        /// <summary>
        /// Offered only on a type declaration, because any other element becomes null here and
        /// fails the descendant rules. The active language must also support inheriting a type, and
        /// Available is left unset otherwise.
        /// </summary>
        void cpCreateBaseClass_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            TypeDeclaration typeDeclaration = ea.Element as TypeDeclaration;
            if (!ea.CodeActiveDiffersFromActiveElement && IsDeclareDescendantAvailable(typeDeclaration, ea.Caret, ea.TextView, DeclareObject.BaseClass))
            {
                LanguageExtensionBase lang = CodeRush.Language.ActiveExtension;
                ea.Available = lang != null && lang.SupportsInheritType;
            }
        }
        void cpCreateBaseClass_Apply(object sender, ApplyContentEventArgs ea)
        {
            DeclareTypeElement(ea.TextDocument, ea.Element, DeclareObject.BaseClass, cpCreateBaseClass.DisplayName);
        }

        /// <summary>
        /// Enum declaration rules. The reference must be a plain element or type reference that
        /// passes the general checks and is not being created or taken by address. An element
        /// reference under a qualified parent is allowed only at the head of a two-part chain:
        /// `Color` in `Color.Red` passes, while `A` in `A.B.C` fails. Type references with type
        /// arguments or arity, or inside a using statement's initialisers, are rejected.
        /// </summary>
        bool IsDeclareEnumAvailable(LanguageElement element)
        {
            LanguageElement activeReference = GetActiveReference(element);
            if (activeReference == null)
                return false;

            if (!(activeReference is ElementReferenceExpression) && !(activeReference is TypeReferenceExpression))
                return false;

            if (!IsDeclareTypeAvailable(activeReference, false))
                return false;

            LanguageElement parent = activeReference.Parent;
            if (parent is ObjectCreationExpression)
                return false;
            if (parent is AddressOfExpression)
                return false;

            if (activeReference is ElementReferenceExpression)
            {
                if (parent is IHasQualifier)
                {
                    ElementReferenceExpression parentElRef = parent as ElementReferenceExpression;
                    if (parentElRef == null)
                        return false;

                    LanguageElement elementParent = parentElRef.Parent;
                    if (elementParent is IHasQualifier && ((IHasQualifier)elementParent).Qualifier == parentElRef)
                        return false;
                }
            }
            else if (activeReference is TypeReferenceExpression)
            {
                TypeReferenceExpression typeRef = activeReference as TypeReferenceExpression;

                if (typeRef.TypeArguments.Count > 0)
                    return false;
                
                if (typeRef.TypeArity > 0)
                    return false;

                UsingStatement usingDecl = typeRef.GetParent(LanguageElementType.UsingDeclaration) as UsingStatement;
                if (usingDecl != null && CodeHelper.IsParentedByInitializers(typeRef, usingDecl))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Offered for the member part of `Color.Purple` when `Color` resolves to an enum declared
        /// in source, not in a referenced assembly. Only the DeclaringEnum flag is passed, so the
        /// single-level and operator checks are skipped and the variable-use check is turned off. A
        /// reference that is itself a qualifier, or a selection not matching it, is rejected.
        /// </summary>
        bool IsDeclareEnumElementAvailable(CheckContentAvailabilityEventArgs ea)
        {
            ElementReferenceExpression activeRef = GetActiveReference(ea.Element) as ElementReferenceExpression;
            if (activeRef == null)
                return false;
            if (ea.SelectionExists && ea.SelectionRange != activeRef.Range)
                return false;

            CheckItems checkItems = CheckItems.DeclaringEnum;
            if (!IsDeclareTypeAvailable(activeRef, checkItems))
                return false;

            LanguageElement parent = activeRef.Parent;
            if (parent is IHasQualifier && ((IHasQualifier)parent).Qualifier == activeRef)
                return false;

            IEnumerationElement enumDecl = GetEnumerationDeclaration(activeRef);
            return (enumDecl != null && !enumDecl.InReferencedAssembly);
        }
        void cpDeclareEnum_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            ea.Available = ((!ea.CodeActiveDiffersFromActiveElement) && IsDeclareEnumAvailable(ea.Element));
        }
        void cpDeclareEnum_Apply(object sender, ApplyContentEventArgs ea)
        {
            DeclareTypeElement(ea.TextDocument, ea.Element, DeclareObject.Enum, cpDeclareEnum.DisplayName);
        }
        void cpDeclareEnumElement_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            ea.Available = IsDeclareEnumElementAvailable(ea);
        }
        /// <summary>
        /// Appends the referenced name to the resolving enum, which may be in another file, hence
        /// the multi-file compound action. With existing members, the separator, a line break, the
        /// caret command and the name go after the last member. In C#, adding Blue to {Red, Green}
        /// inserts ",", a line break, the caret and "Blue" after Green. An empty enum gets caret,
        /// name and line break at its block start.
        /// </summary>
        void cpDeclareEnumElement_Apply(object sender, ApplyContentEventArgs ea)
        {
            ElementReferenceExpression activeRef = GetActiveReference(ea.Element) as ElementReferenceExpression;
            if (activeRef == null)
                return;

            IEnumerationElement enumDecl = GetEnumerationDeclaration(activeRef);
            if (enumDecl == null)
                return;

            Enumeration enumElement = enumDecl.ToLanguageElement() as Enumeration;
            if (enumElement == null || enumElement.FileNode == null)
                return;

            SourcePoint insertPoint = SourcePoint.Empty;
            string text;
            int enumMembersCount = enumElement.NodeCount;
            if (enumMembersCount > 0)
            {
                LanguageElement lastEnumMember = enumElement.Nodes[enumMembersCount - 1] as LanguageElement;
                text = GetEnumElementSeparator() + "\r\n" + DevExpress.ZenmeRix.Constants.TextCommands.Caret + activeRef.Name;
                insertPoint = lastEnumMember.Range.End;
            }
            else
            {
                text = DevExpress.ZenmeRix.Constants.TextCommands.Caret + activeRef.Name + "\r\n";
                CodeRush.Language.GetCodeBlockStart(enumElement, ref insertPoint);
            }

            // The finally block closes the compound action even when activation or insertion
            // throws.
            ICompoundAction ca = CodeRush.TextBuffers.NewMultiFileCompoundAction(cpDeclareEnumElement.DisplayName, true);
            try
            {
                // Nested providers skip the marker and the scrolling, leaving navigation to the
                // provider that called them.
                if (!ea.IsNestedProvider)
                    CodeRush.Markers.Drop(ea.TextDocument, ea.Caret, MarkerStyle.Selection, 0, false, true);
                TextDocument textDocument = CodeRush.File.Activate(enumElement.FileNode.Name) as TextDocument;
                if (textDocument != null)
                {
                    // In an empty enum whose body is a blank line (a new enum's caret line), the name takes that line.
                    if (enumMembersCount == 0 && textDocument.GetLine(insertPoint.Line).Trim().Length == 0)
                        text = CodeRush.StrUtil.RemoveLastLineTerminator(text);
                    CodeRush.TextExpansions.Insert(textDocument, insertPoint, text, false, true);
                    if (!ea.IsNestedProvider && textDocument.ActiveView != null)
                        textDocument.ActiveView.MakeVisible(enumElement.Range);
                }
            }
            finally
            {
                if (ca != null)
                    ca.Close();
            }
        }

        /// <summary>
        /// From here on every availability check can pass its first gate.
        /// </summary>
        void EventNexus_SolutionParsed(object sender, EventArgs e)
        {
            _CanStartRefactoring = true;
        }
        void DeclareTypePlugIn_BeforeClosingSolution()
        {
            _CanStartRefactoring = false;
        }
        void cpCreateImplementorExplicit_Apply(object sender, ApplyContentEventArgs ea)
        {
            DeclareTypeElement(ea.TextDocument, ea.Element, DeclareObject.ImplementorExplicit, cpCreateImplementorExplicit.DisplayName);
        }
        /// <summary>
        /// The explicit implementer is offered only for C#.
        /// </summary>
        void cpCreateImplementorExplicit_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            ea.Handled = (ea.LanguageID == "CSharp");
        }
        /// <summary>
        /// Available is touched only when the reference creates an object with arguments; otherwise
        /// it keeps its prior value.
        /// </summary>
        void cpDeclareClassWithProperties_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            if (HasConstructorArguments(ea.Element))
                ea.Available = ((!ea.CodeActiveDiffersFromActiveElement) && IsDeclareTypeAvailable(ea.Element, false));
        }
        void cpDeclareClassWithProperties_Apply(object sender, ApplyContentEventArgs ea)
        {
            DeclareTypeElement(ea.TextDocument, ea.Element, DeclareObject.ClassWithProperties, cpDeclareClassWithProperties.DisplayName);
        }
        void cpDeclareClassWithProperties_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            ea.Handled = (ea.LanguageID == "CSharp");
        }

        #endregion

        #region VS Code Generators
        /// <summary>
        /// The VS providers are created with Register set to false and support only C# and Basic.
        /// Each reuses this class's own availability rules before asking Visual Studio whether its
        /// generator can run.
        /// </summary>
        void cpVSCodeGenerators_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            ea.Handled = (ea.LanguageID == "CSharp" || ea.LanguageID == "Basic");
        }
        void cpVSDeclareClass_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            if (!IsDeclareTypeAvailable(ea.Element, false))
                return;
            ea.Available = CodeRush.Content.VSFeatures.GenerateNewType.IsAvailable();
        }
        void cpVSDeclareClass_Apply(object sender, ApplyContentEventArgs ea)
        {
            CodeRush.Content.VSFeatures.GenerateNewType.Execute();
        }
        /// <summary>
        /// The enum provider uses the same Visual Studio new-type generator as the class, interface
        /// and struct providers.
        /// </summary>
        void cpVSDeclareEnum_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            if (!IsDeclareEnumAvailable(ea.Element))
                return;
            ea.Available = CodeRush.Content.VSFeatures.GenerateNewType.IsAvailable();
        }
        void cpVSDeclareEnum_Apply(object sender, ApplyContentEventArgs ea)
        {
            CodeRush.Content.VSFeatures.GenerateNewType.Execute();
        }

        void cpVSDeclareInterface_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            if (!IsDeclareTypeAvailable(ea.Element, true))
                return;
            ea.Available = CodeRush.Content.VSFeatures.GenerateNewType.IsAvailable();
        }
        void cpVSDeclareInterface_Apply(object sender, ApplyContentEventArgs ea)
        {
            CodeRush.Content.VSFeatures.GenerateNewType.Execute();
        }
        void cpVSDeclareStruct_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            if (!IsDeclareTypeAvailable(ea.Element, false))
                return;
            ea.Available = CodeRush.Content.VSFeatures.GenerateNewType.IsAvailable();
        }
        void cpVSDeclareStruct_Apply(object sender, ApplyContentEventArgs ea)
        {
            CodeRush.Content.VSFeatures.GenerateNewType.Execute();
        }
        void cpVSDeclareEnumElement_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            if (!IsDeclareEnumElementAvailable(ea))
                return;
            ea.Available = CodeRush.Content.VSFeatures.GenerateEnumMember.IsAvailable();
        }
        void cpVSDeclareEnumElement_Apply(object sender, ApplyContentEventArgs ea)
        {
            CodeRush.Content.VSFeatures.GenerateEnumMember.Execute();
        }
        #endregion

        /// <summary>
        /// The element must be the attribute itself; allowAttribute then lets GetActiveReference
        /// accept it as the reference.
        /// </summary>
        void cpDeclareAttribute_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            if (!(ea.Element is Attribute))
                return;
            ea.Available = ((!ea.CodeActiveDiffersFromActiveElement) && IsDeclareTypeAvailable(ea.Element, false, true));
        }
        void cpDeclareAttribute_Apply(object sender, ApplyContentEventArgs ea)
        {
            DeclareTypeElement(ea.TextDocument, ea.Element, DeclareObject.Attribute, cpDeclareAttribute.DisplayName);
        }

        /// <summary>
        /// Only the EventArgs flag is set, so the single-level and type-declared operator rules are
        /// skipped and the name must pass the EventArgs rule in IsValidReferenceName.
        /// </summary>
        void cpDeclareEventArgsDescendant_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            CheckItems checkItems = CheckItems.EventArgsDescendant;
            ea.Available = ((!ea.CodeActiveDiffersFromActiveElement) && IsDeclareTypeAvailable(ea.Element, checkItems));
        }

        void cpDeclareEventArgsDescendant_Apply(object sender, ApplyContentEventArgs ea)
        {
            DeclareTypeElement(ea.TextDocument, ea.Element, DeclareObject.EventArgsDescendant, cpDeclareEventArgsDescendant.DisplayName);
        }

        /// <summary>
        /// The cached options are cleared only when the declare-type options page is among the
        /// changed pages.
        /// </summary>
        private void DeclareTypePlugIn_OptionsChanged(OptionsChangedEventArgs ea)
        {
            // This is called when Options Dialog is closed.
            // Reload form options in engine.
            if (ea.OptionsPages.Contains(typeof(OptDeclareType)))
                CodeHelper.TypeDeclarationOptions = null;
        }
    }
}
