/*
 * Declares a missing method from the call or method reference at the caret, as a plain stub, an
 * abstract method, or an event handler shaped by the delegate it is assigned or passed to. It also
 * offers the stub as a paste suggestion after a copy. Availability handlers clear cached state and
 * run IsAvailable, whose CanDeclareElement also sets _DeclareObject. Apply handlers set
 * _DeclareMethodMode, then either insert directly or start the target picker, whose TargetSelected
 * handler re-enters ApplyRefactoring. ApplyRefactoring resolves the target type, generates code,
 * skips duplicates recorded in _TypeMembersHash and inserts everything inside one compound undo
 * action.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.Extensions;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Constants;
using DevExpress.ZenmeRix.TextBuffers;
using DevExpress.Refactor.Core;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;

namespace Refactor_CreateMethodStub 
{
    /// <summary>
    /// Holds the designer components plus per-run state shared between handlers. Some of that state
    /// is set during the availability check and read later by Apply: _DeclareObject is written only
    /// by CheckDelegateMethodDeclaration. An availability check (or the copy handler's IsAvailable
    /// call) must therefore run on the same reference before generation.
    /// </summary>
    public class CreateMethodStubPlugIn : StandardPlugIn
    {
        /// <summary>
        /// Context name checked in IsSmartPasteAvailable; the paste suggestion is withheld unless
        /// the host reports this context as true.
        /// </summary>
        const string STR_OnEmptyLine = "Editor\\Line\\OnEmptyLine";
        /// <summary>
        /// Compared with the lower-cased return type text in SetMethodType; a match, or the exact
        /// text System.Void, makes the generated method a procedure rather than a function.
        /// </summary>
        const string STR_Void = "void";

        #region Designer Fields
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Main provider. Its availability, apply and cancel events drive the plain stub, and its
        /// DisplayName also names the compound undo action opened in ApplyRefactoring.
        /// </summary>
        private DevExpress.CodeRush.Core.CodeProvider rpCreateMethodStub;
        /// <summary>
        /// Target picker shared by all three providers; each Apply handler swaps in its own
        /// shortcuts hint before the picker can start.
        /// </summary>
        private DevExpress.CodeRush.PlugInCore.TargetPicker tpCreateMethodStub;
        /// <summary>
        /// Paste extension whose suggestion handler consumes the state armed by the copy command
        /// handler.
        /// </summary>
        private DevExpress.CodeRush.Extensions.SmartPasteExtension spCreateMethodStub;
        #endregion

        #region Private fields
        /// <summary>
        /// Cached options. The Options property loads them on first use, OptionsChanged reloads
        /// them when their page changes, and FinalizePlugIn drops them.
        /// </summary>
        private DeclareMethodStubOptions _Options;
        /// <summary>
        /// Location the user chose in the picker. It is null until TargetSelected fires and is
        /// reset by InitializeFields in every availability check. Whether it is set decides whether
        /// GetInsertionPoint uses it for a type target, and whether CorrectElementCode forces a
        /// leading line break.
        /// </summary>
        private DevExpress.CodeRush.PlugInCore.TargetPickerLocation _PickerLocation;
        /// <summary>
        /// The call being declared. It is held across the gap between starting the picker and
        /// TargetSelected. ApplyRefactoring and the paste handler set it back to null when they
        /// finish.
        /// </summary>
        private DevExpress.CodeRush.StructuralParser.LanguageElement _ActiveElementReference;
        /// <summary>
        /// Backing field of the lazily created Resolver; InitializeFields clears it, so each
        /// availability check builds a new resolver.
        /// </summary>
        private DevExpress.CodeRush.StructuralParser.SourceTreeResolver _Resolver;
        /// <summary>
        /// Set by the copy handler when the copied location holds a declarable call. The paste
        /// handler does nothing unless it is set. Cancelling the refactoring clears it, and so does
        /// the paste handler's finally block.
        /// </summary>
        private bool _WaitingForSmartPaste;
        /// <summary>
        /// True when the call's qualifier resolves to a type. With BelowSource positioning, only an
        /// unqualified call forces the leading line break in CorrectElementCode.
        /// </summary>
        private bool _HasTypeQualifier;
        /// <summary>
        /// Remembers ea.IsNestedProvider between starting the picker and TargetSelected, whose
        /// event args do not carry it.
        /// </summary>
        private bool _IsNestedProvider;
        /// <summary>
        /// Backing field of the ElementBuilder property for the active language; reset per
        /// availability check.
        /// </summary>
        private DevExpress.CodeRush.StructuralParser.ElementBuilder _ElementBuilder;
        /// <summary>
        /// Start of the node that was active at copy time. It is bound to the document so it
        /// follows edits until the paste handler reads it back through GetNodeAt.
        /// </summary>
        private DevExpress.CodeRush.StructuralParser.SourcePoint _ActiveStart;
        /// <summary>
        /// Fallback insertion point. It receives the qualifier type's code block start when that
        /// type has no element to anchor the picker. When not empty it also makes InsertElementCode
        /// ask for formatting.
        /// </summary>
        private DevExpress.CodeRush.StructuralParser.SourcePoint _TargetPoint;
        /// <summary>
        /// Return type text cached by the first GenerateMethod call of a run, so interface
        /// descendant stubs generated in the same apply reuse the same type. InitializeFields
        /// clears it.
        /// </summary>
        private string _ElementType;
        private DevExpress.CodeRush.Core.CodeProvider rpCreateMethodStubAbstract;
        /// <summary>
        /// Chooses what GenerateElement builds; CheckDelegateMethodDeclaration sets it to Method or
        /// MethodDelegate during availability checks.
        /// </summary>
        private DeclareObject _DeclareObject;
        /// <summary>
        /// Members generated so far, per target type. SameAlreadyAdded consults it, so a second
        /// apply for the same name and signature in that type inserts nothing. InitializeFields
        /// does not clear it.
        /// </summary>
        private Dictionary<TypeDeclaration, List<LanguageElement>> _TypeMembersHash = new Dictionary<TypeDeclaration, List<LanguageElement>>();
        /// <summary>
        /// Which of the three providers is running; Usial is the plain stub.
        /// </summary>
        private enum DeclareMethodMode { Usial, Abstract, EventHandler }
        private ShortcutsHint keyHntDeclareMethod;
        private DevExpress.CodeRush.Core.CodeProvider cpDeclareEventHandler;
        private DevExpress.CodeRush.Core.ShortcutsHint keyHntDeclareEventHandler;
        /// <summary>
        /// Set by each Apply handler and by the paste handler before generation. Abstract omits the
        /// body, makes the method abstract and protected, and suppresses the marker drop.
        /// </summary>
        private DeclareMethodMode _DeclareMethodMode;
        #endregion 

        /// <summary>
        /// InitializeComponent must run first because LoadUserInterfaceText writes into the
        /// components it creates. The code issue message is set last, replacing the null the
        /// designer assigns.
        /// </summary>
        public CreateMethodStubPlugIn()
        {
            // The InitializeComponent() call is required for Visual Designer support.
            InitializeComponent();
            LoadUserInterfaceText();
            rpCreateMethodStub.CodeIssueMessage = "Undeclared element";
        }
        
        #region LoadUserInterfaceText()
        /// <summary>
        /// Replaces designer placeholder texts with the shared UI strings.
        /// ChangeBehaviorDescription is keyed by the same row keys that InitializeComponent adds to
        /// Shortcuts, so renaming a key requires changing both places.
        /// </summary>
        void LoadUserInterfaceText()
        {
            rpCreateMethodStub.ActionHintText = DevExpress.Refactor.Core.UI.DeclareMethod.Name;
            rpCreateMethodStub.DisplayName = DevExpress.Refactor.Core.UI.DeclareMethod.Name;
            rpCreateMethodStub.Description = DevExpress.Refactor.Core.UI.DeclareMethod.Description;

            cpDeclareEventHandler.DisplayName = DevExpress.Refactor.Core.UI.DeclareMethod.EventHandlerName;
            cpDeclareEventHandler.Description = DevExpress.Refactor.Core.UI.DeclareMethod.EventHandlerDescription;

            //shortcuts hint descriptions
            keyHntDeclareMethod.ChangeBehaviorDescription("Refactor Target Move Up", DevExpress.Refactor.Core.SharedText.MoveTargetPickerUp);
            keyHntDeclareMethod.ChangeBehaviorDescription("Refactor Target Move Down", DevExpress.Refactor.Core.SharedText.MoveTargetPickerDown);
            keyHntDeclareMethod.ChangeBehaviorDescription("Refactor Accept", DevExpress.Refactor.Core.UI.DeclareMethod.Name + " at target location.");
            keyHntDeclareMethod.ChangeBehaviorDescription("Refactor Cancel", DevExpress.Refactor.Core.SharedText.CancelThisRefactoring);

            // Header texts of the hint replace the placeholders "Key" and "Behavior" that the
            // designer sets.
            keyHntDeclareMethod.Key      = DevExpress.Refactor.Core.UI.ShortCutHint.Key;
            keyHntDeclareMethod.Behavior = DevExpress.Refactor.Core.UI.ShortCutHint.Behavior;
            keyHntDeclareMethod.UndefinedText = DevExpress.Refactor.Core.UI.ShortCutHint.UndefinedText;
            keyHntDeclareMethod.OrText   = DevExpress.Refactor.Core.UI.ShortCutHint.OrText;
            keyHntDeclareMethod.Title    = DevExpress.Refactor.Core.UI.DeclareMethod.Name+" -- Targeting";

            keyHntDeclareEventHandler.ChangeBehaviorDescription("Refactor Target Move Up", DevExpress.Refactor.Core.SharedText.MoveTargetPickerUp);
            keyHntDeclareEventHandler.ChangeBehaviorDescription("Refactor Target Move Down", DevExpress.Refactor.Core.SharedText.MoveTargetPickerDown);
            keyHntDeclareEventHandler.ChangeBehaviorDescription("Refactor Accept", DevExpress.Refactor.Core.UI.DeclareMethod.EventHandlerName + " at target location.");
            keyHntDeclareEventHandler.ChangeBehaviorDescription("Refactor Cancel", DevExpress.Refactor.Core.SharedText.CancelThisRefactoring);
            keyHntDeclareEventHandler.Key = DevExpress.Refactor.Core.UI.ShortCutHint.Key;
            keyHntDeclareEventHandler.Behavior = DevExpress.Refactor.Core.UI.ShortCutHint.Behavior;
            keyHntDeclareEventHandler.UndefinedText = DevExpress.Refactor.Core.UI.ShortCutHint.UndefinedText;
            keyHntDeclareEventHandler.OrText = DevExpress.Refactor.Core.UI.ShortCutHint.OrText;
            keyHntDeclareEventHandler.Title = DevExpress.Refactor.Core.UI.DeclareMethod.EventHandlerName + " -- Targeting";
        }
        #endregion

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }
        /// <summary>
        /// Dropping the cached options means the Options property reloads them on its next access.
        /// </summary>
        public override void FinalizePlugIn()
        {
            _Options = null;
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateMethodStubPlugIn));
            this.rpCreateMethodStub = new DevExpress.CodeRush.Core.CodeProvider(this.components);
            this.tpCreateMethodStub = new DevExpress.CodeRush.PlugInCore.TargetPicker(this.components);
            this.keyHntDeclareMethod = new DevExpress.CodeRush.Core.ShortcutsHint(this.components);
            this.spCreateMethodStub = new DevExpress.CodeRush.Extensions.SmartPasteExtension(this.components);
            this.rpCreateMethodStubAbstract = new DevExpress.CodeRush.Core.CodeProvider(this.components);
            this.cpDeclareEventHandler = new DevExpress.CodeRush.Core.CodeProvider(this.components);
            this.keyHntDeclareEventHandler = new DevExpress.CodeRush.Core.ShortcutsHint(this.components);

            ((System.ComponentModel.ISupportInitialize)(this.rpCreateMethodStub)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tpCreateMethodStub)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.spCreateMethodStub)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpCreateMethodStubAbstract)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpDeclareEventHandler)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();

            // 
            // rpCreateMethodStub
            // 
            this.rpCreateMethodStub.ActionHintText = "";
            this.rpCreateMethodStub.ApplicationSphere.CodeSimplification = false;
            this.rpCreateMethodStub.ApplicationSphere.MemberSignature = true;
            this.rpCreateMethodStub.AutoActivate = false;
            this.rpCreateMethodStub.AutoUndo = false;
            this.rpCreateMethodStub.CodeIssueMessage = null;
            this.rpCreateMethodStub.Description = "Generates a method for the method call with appropriate parameters.";
            this.rpCreateMethodStub.NeedsSelection = false;
            this.rpCreateMethodStub.ParentMenu = null;
            this.rpCreateMethodStub.ProviderName = "Create Method Stub";
            this.rpCreateMethodStub.Register = true;
            this.rpCreateMethodStub.RequiresSubMenuChoice = false;
            this.rpCreateMethodStub.SupportsAsyncMode = false;
            this.rpCreateMethodStub.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpCreateMethodStub_CheckAvailability);
            this.rpCreateMethodStub.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpCreateMethodStub_LanguageSupported);
            this.rpCreateMethodStub.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpCreateMethodStub_Apply);
            this.rpCreateMethodStub.Cancelled += new DevExpress.Refactor.Core.RefactoringCancelledEventHandler(this.rpCreateMethodStub_Cancelled);
            // 
            // tpCreateMethodStub
            // 
            this.tpCreateMethodStub.BigHint = null;
            this.tpCreateMethodStub.CenterLocationAfterSelect = true;
            this.tpCreateMethodStub.Code = null;
            this.tpCreateMethodStub.InsertionPoint = new DevExpress.CodeRush.Core.InsertionPoint(Color.Red, 200, 30, Color.Red, Color.Red);
            this.tpCreateMethodStub.IsModalMode = true;
            this.tpCreateMethodStub.ShortcutsHint = this.keyHntDeclareMethod;
            this.tpCreateMethodStub.TargetSelected += new DevExpress.CodeRush.PlugInCore.TargetSelectedEventHandler(this.tpCreateMethodStub_TargetSelected);
            this.tpCreateMethodStub.Canceled += new System.EventHandler(this.tpCreateMethodStub_Cancelled);
            // 
            // keyHntDeclareMethod
            // 
            this.keyHntDeclareMethod.AnimationSpeed = DevExpress.CodeRush.Core.AnimationSpeed.None;
            this.keyHntDeclareMethod.Behavior = "Behavior";
            this.keyHntDeclareMethod.FeatureDetail = null;
            this.keyHntDeclareMethod.Key = "Key";
            this.keyHntDeclareMethod.Shortcuts.Add(new DevExpress.CodeRush.Core.ShortcutsHintRow("Refactor Target Move Up", "$Move the target picker <b>up</b>.", DevExpress.CodeRush.Core.BehaviorIcon.Action, "", DevExpress.CodeRush.Core.RowStyle.Normal));
            this.keyHntDeclareMethod.Shortcuts.Add(new DevExpress.CodeRush.Core.ShortcutsHintRow("Refactor Target Move Down", "$Move the target picker <b>down</b>.", DevExpress.CodeRush.Core.BehaviorIcon.Action, "", DevExpress.CodeRush.Core.RowStyle.Dark));
            this.keyHntDeclareMethod.Shortcuts.Add(new DevExpress.CodeRush.Core.ShortcutsHintRow("Refactor Accept", "<b>Place the Method</b> at the target location.", DevExpress.CodeRush.Core.BehaviorIcon.Go, "", DevExpress.CodeRush.Core.RowStyle.Normal));
            this.keyHntDeclareMethod.Shortcuts.Add(new DevExpress.CodeRush.Core.ShortcutsHintRow("Refactor Cancel", "$<b>Cancel</b> this refactoring.", DevExpress.CodeRush.Core.BehaviorIcon.Escape, "", DevExpress.CodeRush.Core.RowStyle.Disabled));
            this.keyHntDeclareMethod.Title = "Declare Method -- Targeting";
            this.keyHntDeclareMethod.UserGuidePage = null;
            // 
            // spCreateMethodStub
            // 
            this.spCreateMethodStub.Description = "Generates a method for the method call with appropriate parameters.";
            this.spCreateMethodStub.ExtensionName = "Declare Method Stub Intelligent Paste";
            this.spCreateMethodStub.Register = true;
            this.spCreateMethodStub.GetSmartPasteSuggestions += new DevExpress.CodeRush.Extensions.GetSmartPasteSuggestionsHandler(this.spCreateMethodStub_GetSmartPasteSuggestions);
            // 
            // rpCreateMethodStubAbstract
            // 
            this.rpCreateMethodStubAbstract.ActionHintText = "";
            this.rpCreateMethodStubAbstract.ApplicationSphere.CodeSimplification = false;
            this.rpCreateMethodStubAbstract.ApplicationSphere.MemberSignature = false;
            this.rpCreateMethodStubAbstract.AutoActivate = false;
            this.rpCreateMethodStubAbstract.AutoUndo = false;
            this.rpCreateMethodStubAbstract.CodeIssueMessage = null;
            this.rpCreateMethodStubAbstract.Description = "Generates an abstract method for the selected method reference with appropriate pa" + "rameters.";
            this.rpCreateMethodStubAbstract.NeedsSelection = false;
            this.rpCreateMethodStubAbstract.ParentMenu = null;
            this.rpCreateMethodStubAbstract.ProviderName = "Declare Method (abstract)";
            this.rpCreateMethodStubAbstract.Register = true;
            this.rpCreateMethodStubAbstract.RequiresSubMenuChoice = false;
            this.rpCreateMethodStubAbstract.SupportsAsyncMode = false;
            this.rpCreateMethodStubAbstract.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpCreateMethodStubAbstract_CheckAvailability);
            this.rpCreateMethodStubAbstract.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpCreateMethodStub_LanguageSupported);
            this.rpCreateMethodStubAbstract.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpCreateMethodStubAbstract_Apply);
            // 
            // cpDeclareEventHandler
            // 
            this.cpDeclareEventHandler.ActionHintText = "";
            this.cpDeclareEventHandler.ApplicationSphere.CodeSimplification = false;
            this.cpDeclareEventHandler.ApplicationSphere.MemberSignature = false;
            this.cpDeclareEventHandler.AutoActivate = false;
            this.cpDeclareEventHandler.AutoUndo = false;
            this.cpDeclareEventHandler.CodeIssueMessage = null;
            this.cpDeclareEventHandler.Description = "Generates a method for the method call with appropriate parameters.";
            this.cpDeclareEventHandler.DisplayName = "Declare Event Handler";
            this.cpDeclareEventHandler.NeedsSelection = false;
            this.cpDeclareEventHandler.ParentMenu = null;
            this.cpDeclareEventHandler.ProviderName = "Declare Method (Event Handler)";
            this.cpDeclareEventHandler.Register = true;
            this.cpDeclareEventHandler.RequiresSubMenuChoice = false;
            this.cpDeclareEventHandler.SupportsAsyncMode = false;
            this.cpDeclareEventHandler.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpDeclareEventHandler_CheckAvailability);
            this.cpDeclareEventHandler.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpCreateMethodStub_LanguageSupported);
            this.cpDeclareEventHandler.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpDeclareEventHandler_Apply);
            this.cpDeclareEventHandler.Cancelled += new DevExpress.Refactor.Core.RefactoringCancelledEventHandler(this.rpCreateMethodStub_Cancelled);
            this.keyHntDeclareEventHandler.AnimationSpeed = DevExpress.CodeRush.Core.AnimationSpeed.None;
            this.keyHntDeclareEventHandler.Behavior = "Behavior";
            this.keyHntDeclareEventHandler.FeatureDetail = null;
            this.keyHntDeclareEventHandler.Key = "Key";
            this.keyHntDeclareEventHandler.Shortcuts.Add(new DevExpress.CodeRush.Core.ShortcutsHintRow("Refactor Target Move Up", "$Move the target picker <b>up</b>.", DevExpress.CodeRush.Core.BehaviorIcon.Action, "", DevExpress.CodeRush.Core.RowStyle.Normal));
            this.keyHntDeclareEventHandler.Shortcuts.Add(new DevExpress.CodeRush.Core.ShortcutsHintRow("Refactor Target Move Down", "$Move the target picker <b>down</b>.", DevExpress.CodeRush.Core.BehaviorIcon.Action, "", DevExpress.CodeRush.Core.RowStyle.Dark));
            this.keyHntDeclareEventHandler.Shortcuts.Add(new DevExpress.CodeRush.Core.ShortcutsHintRow("Refactor Accept", "<b>Place the Method</b> at the target location.", DevExpress.CodeRush.Core.BehaviorIcon.Go, "", DevExpress.CodeRush.Core.RowStyle.Normal));
            this.keyHntDeclareEventHandler.Shortcuts.Add(new DevExpress.CodeRush.Core.ShortcutsHintRow("Refactor Cancel", "$<b>Cancel</b> this refactoring.", DevExpress.CodeRush.Core.BehaviorIcon.Escape, "", DevExpress.CodeRush.Core.RowStyle.Disabled));
            this.keyHntDeclareEventHandler.Title = "Declare Event Handler -- Targeting";
            this.keyHntDeclareEventHandler.UserGuidePage = null;
            // 
            // CreateMethodStubPlugIn
            // 
            this.CommandExecuting += new DevExpress.CodeRush.Core.CommandExecutingEventHandler(this.CreateMethodStubPlugIn_CommandExecuting);
            this.OptionsChanged += new DevExpress.CodeRush.Core.OptionsChangedEventHandler(this.CreateMethodStubPlugIn_OptionsChanged);
            ((System.ComponentModel.ISupportInitialize)(this.rpCreateMethodStub)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tpCreateMethodStub)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.spCreateMethodStub)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpCreateMethodStubAbstract)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpDeclareEventHandler)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion

        #region Check and Apply
        #region CanDeclareElement()
        /// <summary>
        /// Runs the declaration filters in order and rejects on the first failure. Order matters:
        /// CheckDelegateMethodDeclaration must run before the EventHandler test because it sets
        /// _DeclareObject, which that test reads. Example: in event handler mode, a bare reference
        /// passed where a delegate is expected makes _DeclareObject MethodDelegate and passes; a
        /// plain call leaves Method and is rejected.
        /// </summary>
        bool CanDeclareElement(LanguageElement activeReference, DeclareMethodMode mode)
        {
            if (activeReference == null)
                return false;
            if (!IsValidReferenceName(activeReference))
                return false;
            if (!IsValidReferenceParent(activeReference))
                return false;
            if (!IsValidReferenceLevel(activeReference, mode))
                return false;
            // A reference that already has a declaration is not offered again.
            if (HasDeclaration(activeReference))
                return false;
            if (!HasValidArguments(activeReference))
                return false;
            // A name that already resolves to a delegate, or to a local of delegate type, counts
            // as existing.
            if (IsExistingDelegateMethod(activeReference))
                return false;
            if (!CheckDelegateMethodDeclaration(activeReference))
                return false;
            if (!IsValidDeclarationTarget(activeReference))
                return false;
            // The event handler action qualifies only when a delegate or event shape was inferred
            // for the reference.
            if (mode == DeclareMethodMode.EventHandler && _DeclareObject != DeclareObject.MethodDelegate )
                return false;
            // The abstract action requires the type that encloses the reference to be abstract; a
            // missing enclosing type also rejects it.
            if (mode == DeclareMethodMode.Abstract)
            {
                TypeDeclaration typeDeclaration = activeReference.GetParentTypeDeclaration() as TypeDeclaration;
                if (typeDeclaration == null || !typeDeclaration.IsAbstract)
                    return false;
            }
            return true;
        }
        #endregion
        #region IsValidDeclarationTarget()
        /// <summary>
        /// Rejects when the qualifier resolves to a delegate type, which cannot take a new member.
        /// An unqualified reference, or one whose qualifier does not resolve, passes.
        /// </summary>
        bool IsValidDeclarationTarget(LanguageElement activeReference)
        {
            TypeDeclaration qualifierTypeDeclaration = GetTypeFromQualifier(activeReference);
            if (qualifierTypeDeclaration != null)
            {
                // Delegate types are told apart by element type, since they also come back as
                // TypeDeclaration.
                if (qualifierTypeDeclaration.ElementType == LanguageElementType.Delegate)
                    return false;
            }
            return true;
        }
        #endregion
        #region CheckDelegateMethodDeclaration()
        /// <summary>
        /// Decides between a plain method and a delegate-shaped method and records the choice in
        /// _DeclareObject. Anything other than an ElementReferenceExpression, such as a call,
        /// yields Method and passes. A bare reference becomes MethodDelegate when a delegate or
        /// event can be inferred from its context. Otherwise it is accepted inside an implements
        /// clause only when the enclosing member is a method, and elsewhere only in languages with
        /// parenthesis-less calls.
        /// </summary>
        bool CheckDelegateMethodDeclaration(LanguageElement activeReference)
        {
            if (activeReference == null)
                return false;

            // Reset first so a MethodDelegate left by an earlier check does not carry over to this
            // reference.
            _DeclareObject = DeclareObject.Method;
            if (!(activeReference is ElementReferenceExpression))
                return true;

            if (GetDelegateDeclaration(activeReference) != null)
            {
                _DeclareObject = DeclareObject.MethodDelegate;
                return true;
            }

            Member parentMember = activeReference.GetParentMethodOrPropertyOrEvent() as Member;
            // Inside an implements clause the name refers to an interface member, so only a method
            // parent can be matched by the cloned method that GenerateMethod produces.
            if (parentMember != null && IsInsideImplementsExpressions(parentMember, activeReference))
                return parentMember is Method;

            // Without a delegate context a bare name can only be a call in languages that allow
            // calls without parentheses.
            return CodeRush.Language.SupportsParenslessCalls();
        }
        #endregion
        #region HasDeclaration()
        /// <summary>
        /// Inside an address-of expression, only a resolved method declaration counts as existing.
        /// A declaration of another kind with the same name still lets the method be declared.
        /// </summary>
        bool HasDeclaration(LanguageElement activeReference)
        {
            if (activeReference.Parent is AddressOfExpression)
                return activeReference.GetDeclaration() is DevExpress.CodeRush.StructuralParser.IMethodElement;

            return CodeRush.CodeMod.HasDeclaration(activeReference);
        }
        #endregion
        #region HasValidArguments()
        /// <summary>
        /// Rejects a call when any argument resolves to a variable whose type name is pin_ptr.
        /// Unresolved arguments pass, because a null declaration is not a Variable, and calls
        /// without arguments pass as well.
        /// </summary>
        bool HasValidArguments(LanguageElement activeReference)
        {
            if (activeReference == null)
                return false;
            ExpressionCollection arguments = GetMethodCallArguments(activeReference);
            if (arguments == null || arguments.Count == 0)
                return true;
            foreach (Expression expression in arguments)
            {
                IElement declaration = expression.GetDeclaration();
                LanguageElement element = null;
                if (declaration != null)
                    element = declaration.ToLanguageElement();
                if (!IsValidArgumentDeclaration(element))
                    return false;
            }
            return true;
        }
        #endregion
        #region IsVBOperator()
        /// <summary>
        /// True for Visual Basic XML names and their direct children, which parse as references but
        /// are not calls; other languages never match.
        /// </summary>
        bool IsVBOperator(LanguageElement element)
        {
            if (element == null)
                return false;

            // Checked against the element's own language, not the global language flag, so mixed
            // documents are judged per element.
            if (CodeRush.Language.GetActiveLanguageID(element) != "Basic")
                return false;

            if (element.ElementType == LanguageElementType.SimplifiedXmlName)
                return true;

            if (element.Parent != null && element.Parent.ElementType == LanguageElementType.SimplifiedXmlName)
                return true;

            return false;
        }
        #endregion
        /// <summary>
        /// Shared by the three availability checks and by the copy handler. Syntactic tests come
        /// first, then CanDeclareElement with its resolving checks, and the macro test last.
        /// CanDeclareElement leaves _DeclareObject set for the Apply or paste that follows.
        /// </summary>
        bool IsAvailable(LanguageElement active, DevExpress.CodeRush.Core.TextDocument document, bool selectionExists, SourceRange selectionRange, SourcePoint caret, DeclareMethodMode mode)
        {
            if (active == null || document == null)
                return false;
            // Maps the caret element to a call or bare reference; anything else makes every action
            // unavailable.
            LanguageElement activeReference = GetActiveMethodCall(active);
            if (activeReference == null)
                return false;
            if (IsVBOperator(activeReference))
                return false;
            if (!IsValidSelection(document, selectionExists, selectionRange, activeReference, caret))
                return false;
            if (!CanDeclareElement(activeReference, mode))
                return false;
            // Rejected when CodeMod reports the caret inside a macro in this file.
            if (CodeRush.CodeMod.IsInsideMacro(active.FileNode, caret))
                return false;
            return true;
        }
        #region IsExistingDelegateMethod()
        /// <summary>
        /// Resolves the method reference, or the element itself, to its first declaration. It
        /// reports true when that is a delegate, or a variable whose declared type resolves to a
        /// delegate, so calling a delegate-typed local is not taken for an undeclared method.
        /// </summary>
        bool IsExistingDelegateMethod(LanguageElement activeReference)
        {
            if (activeReference == null)
                return false;

            DevExpress.CodeRush.StructuralParser.Expression exp = GetMethodReferenceExpression(activeReference);
            if (exp == null)
                exp = activeReference as DevExpress.CodeRush.StructuralParser.Expression;
            if (exp == null)
                return false;
            IElement declaration = Resolver.FindFirstDeclaration(exp);
            if (declaration == null)
                return false;
            if (declaration is IDelegateElement)
                return true;
            if (declaration is IVariableDeclarationStatement)
                if (Resolver.ResolveType(((IVariableDeclarationStatement)declaration).Type) is IDelegateElement)
                    return true;
            return false;
        }
        #endregion
        #region IsValidArgumentDeclaration()
        /// <summary>
        /// Only a Variable whose type name is pin_ptr, compared in lower case, is rejected; null
        /// and every other declaration are accepted.
        /// </summary>
        bool IsValidArgumentDeclaration(IElement declaration)
        {
            if (declaration is Variable)
            {
                TypeReferenceExpression memberTypeReference = ((Variable)declaration).MemberTypeReference;
                if (memberTypeReference != null)
                {
                    string value = memberTypeReference.Name;
                    if (value != null && value.ToLower() == "pin_ptr")
                        return false;
                }
            }
            return true;
        }
        #endregion
        #region IsInsideImplementsExpressions()
        /// <summary>
        /// True when the reference's range lies within one of the member's implements clauses, for
        /// example a method name listed after Implements.
        /// </summary>
        bool IsInsideImplementsExpressions(Member parentMember, LanguageElement activeReference)
        {
            if (parentMember == null || activeReference == null)
                return false;

            ExpressionCollection expressions = parentMember.ImplementsExpressions;
            if (expressions == null)
                return false;
            SourceRange range = activeReference.Range;
            foreach (Expression expression in expressions)
                if (expression.Range.Contains(range))
                    return true;
            return false;
        }
        #endregion
        #region IsValidReferenceLevel()
        /// <summary>
        /// Accepts unqualified references (Level 1) and those qualified by this. Any other
        /// qualifier passes only when it resolves to a type declared in source (FileNode set), and
        /// never in abstract mode. Example: foo.Bar() with foo of a source class passes in plain
        /// mode but fails in abstract mode.
        /// </summary>
        bool IsValidReferenceLevel(LanguageElement activeReference, DeclareMethodMode mode)
        {
            if (activeReference == null)
                return false;

            bool inside_Abstract_Class = (mode == DeclareMethodMode.Abstract);

            Expression exp = GetMethodReferenceExpression(activeReference);
            if (exp == null)
                exp = activeReference as DevExpress.CodeRush.StructuralParser.Expression;
            if (exp == null)
                return false;

            // Level 1 means the reference has no qualifier chain, so the stub goes into the
            // current type.
            if (exp.Level == 1)
                return true;

            if (!(exp is IHasQualifier))
                return false;

            if (((IHasQualifier) exp).Qualifier is ThisReferenceExpression )
                return true;
            
            TypeDeclaration typeDeclaration = GetTypeFromQualifier(activeReference);
            if (typeDeclaration != null && typeDeclaration.FileNode != null && !inside_Abstract_Class)
                return true;

            return false;
        }
        #endregion
        #region IsFirstLevelReference()
        /// <summary>
        /// For calls, looks at the call's Source: a call with no source, or whose source has no
        /// qualifier, is first level. Other elements are first level when they have no qualifier.
        /// Used to reject Basic keywords only when they stand unqualified.
        /// </summary>
        bool IsFirstLevelReference(LanguageElement activeReference)
        {
            IMethodCallStatement methodCallStatement = activeReference as IMethodCallStatement;
            IMethodCallExpression methodCallExpression = activeReference as IMethodCallExpression;
            if (methodCallExpression != null || methodCallStatement != null)
            {
                IHasQualifier hasQualifier = activeReference as IHasQualifier;
                if (hasQualifier.Source == null)
                    return true;
                IHasQualifier hasSourceQualifier = hasQualifier.Source as IHasQualifier;
                return (hasSourceQualifier == null || hasSourceQualifier.Qualifier == null);
            }
            IHasQualifier hasQualifierExpression = activeReference as IHasQualifier;
            return (hasQualifierExpression == null || hasQualifierExpression.Qualifier == null);
        }
        #endregion
        #region IsValidReferenceName()
        /// <summary>
        /// In Basic, iif and if in any case are never declarable, and other keywords are rejected
        /// only when unqualified. Anything that
        /// SourceModelUtils.IsCSharpUndokumentedKeywordExpression accepts is also rejected.
        /// </summary>
        bool IsValidReferenceName(LanguageElement activeReference)
        {
            if (activeReference == null)
                return false;

            string name = activeReference.Name;
            if (CodeRush.Language.IsBasic)
            {
                if (name.ToLower() == "iif" || name.ToLower() == "if")
                    return false;
            }
            if (CodeRush.Language.IsBasic && CodeRush.Language.IsKeyword(name) && IsFirstLevelReference(activeReference))
                return false;
            if (SourceModelUtils.IsCSharpUndokumentedKeywordExpression(activeReference as IExpression))
                return false;
            return true;
        }
        #endregion
        #region IsNamedParameter()
        /// <summary>
        /// True for a named argument inside an attribute call, whose name is not a method
        /// reference.
        /// </summary>
        public bool IsNamedParameter(LanguageElement parent)
        {
            AttributeVariableInitializer attributeVariableInitializer = parent as AttributeVariableInitializer;
            if (attributeVariableInitializer == null)
                return false;
            LanguageElement attributeParent = attributeVariableInitializer.Parent;
            return attributeParent is MethodCall || attributeParent is MethodCallExpression;
        }
        #endregion
        #region IsAfterNamedArgument()
        /// <summary>
        /// True when the reference is an argument that follows a named attribute argument in its
        /// parent's list. The reference is found by identity; if it is not among the arguments, the
        /// result is false. Example: for (A = 1, Foo), Foo is at index 1 and argument 0 is an
        /// initializer, so the result is true.
        /// </summary>
        public bool IsAfterNamedArgument(LanguageElement reference)
        {
            if (reference == null)
                return false;
            IWithArguments argablesParent = reference.Parent as IWithArguments;
            if (argablesParent == null)
                return false;
            IExpressionCollection arguments = argablesParent.Args;
            if (arguments == null || arguments.Count == 0)
                return false;

            int referenceIndex = -1;
            for (int index = 0; index < arguments.Count; index++)
            {
                if (arguments[index] == reference)
                {
                    referenceIndex = index;
                    break;
                }
            }

            if (referenceIndex < 0)
                return false;

            for (int index = 0; index < referenceIndex; index++)
            {
                if (arguments[index] is IAttributeVariableInitializer)
                    return true;
            }

            return false;
        }
        #endregion
        #region IsValidReferenceParent()
        /// <summary>
        /// Rejects references inside a throw or a switch, in or after named attribute arguments,
        /// and on the left side of an enclosing assignment.
        /// </summary>
        bool IsValidReferenceParent(LanguageElement activeReference)
        {
            if (activeReference == null)
                return false;

            if (activeReference.GetParent(LanguageElementType.Throw) != null)
                return false;

            if (IsNamedParameter(activeReference.Parent) || IsAfterNamedArgument(activeReference))
                return false;

            if (activeReference.GetParent(LanguageElementType.Switch) != null)
                return false;

            // The left side of an assignment is a target, not a call, so a method stub cannot
            // stand there.
            Assignment parentAssignment = activeReference.GetParent(LanguageElementType.Assignment) as Assignment;
            if (parentAssignment != null && parentAssignment.LeftSide != null)
            {
                if (parentAssignment.LeftSide.Range.Contains(activeReference.Range))
                    return false;
            }

            return true;
        }
        #endregion
        #region IsValidSelection()
        /// <summary>
        /// Without a selection, the caret must lie in the reference range extended by the statement
        /// terminator length, so a caret right after Foo(); still counts. With a selection, it must
        /// equal the whole reference, its name, or the range ending one terminator short of the
        /// original end. Example: terminator length 1 and end offset 10 give a caret range ending
        /// at 11, and the last test compares against an end of 9.
        /// </summary>
        bool IsValidSelection(DevExpress.CodeRush.Core.TextDocument document, bool selectionExists, SourceRange selectionRange, LanguageElement activeReference, SourcePoint caret)
        {
            if (document == null || activeReference == null)
                return false;
            SourceRange activeReferenceRange = activeReference.Range;
            int statementTerminatorLength = CodeRush.Language.StatementTerminator.Length;
            SourcePoint activeReferenceEnd = activeReferenceRange.End;
            activeReferenceEnd.Offset += statementTerminatorLength;

            if (!selectionExists)
            {
                SourceRange range = new SourceRange(activeReferenceRange.Start, activeReferenceEnd);
                return range.Contains(caret);
            }

            // A Basic Call statement's range begins at the Call keyword. The selection start is
            // moved there so a selection of just the called text still matches.
            if (CodeRush.Language.IsBasic && document.GetText(activeReferenceRange).ToLower().StartsWith(@"call "))
                selectionRange.Start = activeReferenceRange.Start;

            if (selectionRange == activeReferenceRange)
                return true;
            if (selectionRange == activeReference.NameRange)
                return true;

            // Undoes the earlier extension and steps one more terminator back, accepting a
            // selection that leaves off the final character of the reference range.
            activeReferenceEnd.Offset -= statementTerminatorLength * 2;
            activeReferenceRange = new SourceRange(activeReferenceRange.Start, activeReferenceEnd);
            if (selectionRange == activeReferenceRange)
                return true;

            return false;
        }
        #endregion
        #region GetAvailability()
        /// <summary>
        /// Turns IsAvailable into the availability enum, using the event's document, element,
        /// selection and caret.
        /// </summary>
        RefactoringAvailability GetAvailability(DevExpress.Refactor.Core.CheckAvailabilityEventArgs ea, DeclareMethodMode mode)
        {
            var document = ea.TextDocument;
            var element = ea.Element;
            var caret = ea.Caret;
            if (IsAvailable(element, document, ea.SelectionExists, ea.SelectionRange, caret, mode))
                return RefactoringAvailability.Available;
            return RefactoringAvailability.NotAvailable;
        }
        #endregion
        #endregion

        private void DeclareNamespaceReference()
        {
        }

        #region GenerateElement()
        /// <summary>
        /// Dispatches on _DeclareObject as left by the last availability check. For delegate-shaped
        /// methods, any subscriber to DelegateMethodGenerated may rewrite the code, which is read
        /// back from args.DelegateCode. Other kinds yield an empty string, which later steps treat
        /// as nothing to insert.
        /// </summary>
        string GenerateElement(LanguageElement activeReference, TypeDeclaration typeDeclaration, out LanguageElement elementDeclaration)
        {
            elementDeclaration = null;
            switch (_DeclareObject)
            {
                case DeclareObject.Method:
                    // Links are requested only when the target type is an interface.
                    return GenerateMethod(activeReference, typeDeclaration, String.Empty, true, (typeDeclaration is IInterfaceElement), out elementDeclaration);
                case DeclareObject.MethodDelegate:
                    string code = GenerateMethodDelegate(activeReference, typeDeclaration, out elementDeclaration);
                    if (EventNexus.DelegateMethodGeneratedHasHandler)
                    {
                        DelegateMethodGeneratedEventArgs args = new DelegateMethodGeneratedEventArgs(code);
                        EventNexus.OnDelegateMethodGenerated(args);
                        code = args.DelegateCode;
                    }
                    return code;
                default:
                    return String.Empty;
            }
        }
        #endregion
        #region GetActiveMethodCall()
        /// <summary>
        /// Maps the caret element to the node to declare. A bare ElementReferenceExpression that is
        /// not a QualifiedAliasExpression is returned as is. A method reference climbs to its
        /// parent call, and an initialized value uses its expression. The result must be a call;
        /// otherwise null.
        /// </summary>
        LanguageElement GetActiveMethodCall(LanguageElement active)
        {
            if (active == null)
                return null;
            LanguageElement activeReference = active;
            if (active is ElementReferenceExpression && !(active is QualifiedAliasExpression))
                return active;
            if (active is MethodReferenceExpression)
                activeReference = active.Parent;
            else if (active is InitializedValue)
                activeReference = (active as InitializedValue).Expression;

            if (activeReference is MethodCall || activeReference is MethodCallExpression)
                return activeReference;
            return null;
        }
        #endregion
        #region GetDelegateDeclarationFromObjectCreation()
        /// <summary>
        /// Infers the delegate type from a constructor argument. For an address-of argument, the
        /// search moves up one level so the address-of node itself is the argument. The argument
        /// index selects a parameter of each constructor of the resolved type, and the first
        /// parameter type that resolves to a delegate wins. Example: new Worker(Foo) checks
        /// parameter 0 of every constructor.
        /// </summary>
        IElement GetDelegateDeclarationFromObjectCreation(LanguageElement element, LanguageElement parent)
        {
            if (element == null || parent == null)
                return null;

            ObjectCreationExpression objectCreation = parent as ObjectCreationExpression;
            if (objectCreation == null && parent is AddressOfExpression)
            {
                objectCreation = parent.Parent as ObjectCreationExpression;
                element = parent;
            }

            if (objectCreation == null || objectCreation.Arguments == null)
                return null;

            // Position of the argument in the constructor call; it must be found by identity,
            // otherwise there is no parameter to read.
            int argumentIndex = objectCreation.Arguments.IndexOf(element);
            if (argumentIndex < 0)
                return null;

            TypeReferenceExpression objectType = objectCreation.ObjectType;
            if (objectType == null)
                return null;

            ITypeElement typeElement = Resolver.ResolveExpression(objectType) as ITypeElement;
            if (typeElement == null)
                return null;

            foreach (IElement constructorElement in SourceModelUtils.GetElementEnumerator(typeElement, ElementFilters.Constructor))
            {
                IMethodElement method = constructorElement as IMethodElement;
                if (method != null)
                {
                    IExpression expressionToResolveDelegate = GetExpressionToResolveDelegateFromMethod(method, argumentIndex);
                    if (expressionToResolveDelegate != null)
                    {
                        IDelegateElement delegateElement = expressionToResolveDelegate.Resolve(Resolver) as IDelegateElement;
                        if (delegateElement != null)
                            return delegateElement;
                    }
                }
            }

            return null;
        }
        #endregion
        #region GetDelegateDeclaration()
        /// <summary>
        /// Tries the context-derived type expressions first. It returns the first that resolves to
        /// a delegate, or an event declared without a type when the expression does not resolve. It
        /// then falls back to constructor arguments. Null means no delegate shape could be
        /// inferred, which leaves the reference a plain method.
        /// </summary>
        IElement GetDelegateDeclaration(LanguageElement activeReference)
        {
            if (activeReference == null)
                return null;
            IElement returnElement = null;
            LanguageElement parent = activeReference.Parent;
            if (parent == null)
                return null;

            IExpressionCollection expressionsToResolveDelegate = GetExpressionToResolveDelegate(activeReference, parent);
            if (expressionsToResolveDelegate != null && expressionsToResolveDelegate.Count > 0)
            {
                foreach (IExpression expression in expressionsToResolveDelegate)
                {
                    returnElement = Resolver.ResolveExpression(expression);
                    if (returnElement is IDelegateElement)
                        return returnElement as IDelegateElement;

                    if (returnElement == null)
                    {
                        // When resolution fails, an event without a declared type still supplies
                        // parameters through IEventElement in AddMethodDelegateParameters.
                        IEventElement eventElement = expression.GetDeclaration(false) as IEventElement;
                        if (eventElement != null && eventElement.Type == null)
                            return eventElement;
                    }
                }
            }

            returnElement = GetDelegateDeclarationFromObjectCreation(activeReference, parent);
            if (returnElement != null)
                return returnElement;

            return null;
        }
        #endregion
        #region GetExpressionToResolveDelegateFromMethod()
        /// <summary>
        /// Maps an argument index to the parameter's type expression; extension methods shift by
        /// one for their receiver parameter. Example: argument 1 of an extension method reads
        /// parameter 2. Out-of-range or untyped parameters give null.
        /// </summary>
        IExpression GetExpressionToResolveDelegateFromMethod(IMethodElement method, int argumentIndex)
        {
            if (method == null || method.Parameters == null)
                return null;
            int parameterIndex = argumentIndex + (method.IsExtensionMethod() ? 1 : 0);
            if (method.Parameters.Count <= parameterIndex)
                return null;
            IParameterElement parameterElement = method.Parameters[parameterIndex];
            if (parameterElement == null || parameterElement.Type == null)
                return null;

            return parameterElement.Type;
        }
        #endregion
        #region GetExpressionToResolveDelegateFromMethodCall()
        /// <summary>
        /// Collects the parameter type expression at the argument's index from every overload found
        /// for the call's source and arguments, so each overload can supply a delegate type.
        /// Returns null for non-calls or when no overload supplies one.
        /// </summary>
        IExpressionCollection GetExpressionToResolveDelegateFromMethodCall(LanguageElement element, LanguageElement parent)
        {
            if (element == null || parent == null)
                return null;
            if (!(parent is MethodCall) && !(parent is MethodCallExpression))
                return null;
            ExpressionCollection args = (parent as IHasArguments).Arguments;
            IExpression source = (parent as IWithSource).Source;
            if (args == null && source == null)
                return null;

            int argumentIndex = args.IndexOf(element);
            if (argumentIndex < 0)
                return null;

            // Overload lookup uses the argument list itself, so the reference being declared takes
            // part in matching.
            IElementCollection methodDeclarations = ParserServices.SourceTreeResolver.FindMethodDeclarations(source, args, false, false);
            if (methodDeclarations == null || methodDeclarations.Count == 0)
                return null;

            ExpressionCollection expressionsToResolveDelegate = new ExpressionCollection();
            foreach (object methodDeclaration in methodDeclarations)
            {
                IMethodElement method = (methodDeclaration as IElement) as IMethodElement;
                if (method != null)
                {
                    IExpression expressionToResolveDelegate = GetExpressionToResolveDelegateFromMethod(method, argumentIndex);
                    if (expressionToResolveDelegate != null)
                        expressionsToResolveDelegate.Add(expressionToResolveDelegate);
                }
            }
            if (expressionsToResolveDelegate.Count <= 0)
                return null;
            return expressionsToResolveDelegate;
        }
        #endregion
        #region GetExpressionToResolveDelegate()
        /// <summary>
        /// Finds the type expressions whose resolution gives the delegate the reference must match,
        /// based on the parent. The candidates are a variable's declared type, an assignment's left
        /// side, a created object's type, or a call's parameters. For address-of, it checks
        /// AddHandler or RemoveHandler events, then calls, then collection initializers, and
        /// finally recurses one level up with the address-of node as the element.
        /// </summary>
        IExpressionCollection GetExpressionToResolveDelegate(LanguageElement element, LanguageElement parent)
        {
            if (element == null || parent == null)
                return null;

            if (parent is Variable)
                return new ExpressionCollection { (parent as Variable).MemberTypeReference };

            if (parent is Assignment)
                return new ExpressionCollection { (parent as Assignment).LeftSide };

            if (parent is ObjectCreationExpression)
                return new ExpressionCollection { (parent as ObjectCreationExpression).ObjectType };

            if (parent is AssignmentExpression)
                return new ExpressionCollection { (parent as AssignmentExpression).LeftSide };

            if (parent is AddressOfExpression)
            {
                // In AddHandler and RemoveHandler statements, the event expression supplies the
                // delegate the handler must match.
                LanguageElement addSideElement = parent.GetParent(LanguageElementType.AddHandler);
                if (addSideElement != null)
                    return new ExpressionCollection { (addSideElement as AddHandler).Expression };
                addSideElement = parent.GetParent(LanguageElementType.RemoveHandler);
                if (addSideElement != null)
                    return new ExpressionCollection { (addSideElement as RemoveHandler).Expression };

                LanguageElement grandParent = parent.Parent;
                IExpressionCollection expressions = GetExpressionToResolveDelegateFromMethodCall(parent, grandParent);
                if (expressions != null)
                    return expressions;

                // Inside an inner { a, b } initializer of a collection creation, the element's
                // position picks the matching type argument. Example: with two type arguments,
                // position 1 takes the second one; a position at or beyond the type argument count
                // gives nothing.
                ArrayInitializerExpression ofArray = grandParent as ArrayInitializerExpression;
                if (ofArray != null &&
                    grandParent.Parent is ObjectCollectionInitializer)
                {
                    ObjectCreationExpression objectCreation = grandParent.GetParent(LanguageElementType.ObjectCreation) as ObjectCreationExpression;
                    if (objectCreation != null && objectCreation.ObjectType != null)
                    {
                        int typeArgsCount = objectCreation.ObjectType.TypeArguments.Count;
                        int initializerIndex = ofArray.Initializers.IndexOf(parent);
                        if (initializerIndex >= 0 && typeArgsCount > 0 && initializerIndex < typeArgsCount)
                            return new ExpressionCollection { objectCreation.ObjectType.TypeArguments[initializerIndex] };
                    }
                }

                // Climbs one level with the address-of node as the element, so wrappers such as
                // parentheses or conversions reach a context that is recognized above.
                return GetExpressionToResolveDelegate(parent, grandParent);
            }

            if (parent is MethodCallExpression || parent is MethodCall)
                return GetExpressionToResolveDelegateFromMethodCall(element, parent);

            return null;
        }
        #endregion
        #region GetInsertionPoint()
        /// <summary>
        /// For an unqualified call, the point comes from the enclosing member, or for JavaScript
        /// the top-level element, otherwise the enclosing statement or variable. It is that
        /// element's start for TopOfType, its end for BelowSource, and the picker's location
        /// otherwise. For a type target, the picker location is used when set, else _TargetPoint.
        /// An empty point makes DeclareElement insert nothing.
        /// </summary>
        SourcePoint GetInsertionPoint(LanguageElement activeReference, TypeDeclaration typeDeclaration)
        {
            if (activeReference == null)
                return SourcePoint.Empty;
            if (typeDeclaration == null)
            {
                LanguageElement el = activeReference.GetParentMethodOrPropertyOrEvent();
                if (el == null)
                {
                    if (CodeRush.Language.IsJavaScript)
                        el = GetParentFollowedBySourceFile(activeReference);
                    else
                        el = activeReference.GetParentStatementOrVariable();
                }

                if (el == null)
                    return SourcePoint.Empty;
                switch (Options.MethodPosition)
                {
                    case MemberPosition.TopOfType:
                        return el.Range.Start;
                    case MemberPosition.BelowSource:
                        return el.Range.End;
                    default :
                        return _PickerLocation.SourcePoint;
               }
            }
            // A type-qualified target always goes through StartTargetPicker, which either sets the
            // picker location or fills _TargetPoint.
            if (_PickerLocation != null)
                return _PickerLocation.SourcePoint;

            return _TargetPoint;
        }
        #endregion
        #region GetMethodCallArguments()
        /// <summary>
        /// Null for elements without arguments, which HasValidArguments treats as valid.
        /// </summary>
        ExpressionCollection GetMethodCallArguments(LanguageElement methodCall)
        {
            if (!(methodCall is IHasArguments))
                return null;
            return (methodCall as IHasArguments).Arguments;
        }
        #endregion
        #region GetMethodReferenceExpression()
        DevExpress.CodeRush.StructuralParser.MethodReferenceExpression GetMethodReferenceExpression(LanguageElement methodCall)
        {
            if (methodCall == null)
                return null;
            // The source model holds a call's method reference as its qualifier (a detail node).
            if (methodCall.NodeCount < 1)
                return (methodCall is IHasQualifier ? ((IHasQualifier)methodCall).Qualifier : null) as DevExpress.CodeRush.StructuralParser.MethodReferenceExpression;
            return methodCall.Nodes[0] as DevExpress.CodeRush.StructuralParser.MethodReferenceExpression;
        }
        #endregion
        #region GetParentMember()
        Member GetParentMember(LanguageElement element)
        {
            if (element != null)
                return element.GetParentMethodOrPropertyOrEvent() as Member;
            return null;
        }
        #endregion
        #region GetTargetSourceFile()
        /// <summary>
        /// An unqualified call is declared in the active file; a type-qualified one in the file of
        /// its type.
        /// </summary>
        SourceFile GetTargetSourceFile(TypeDeclaration typeDeclaration)
        {
            if (typeDeclaration == null)
                return CodeRush.Source.ActiveSourceFile;
            else
                return typeDeclaration.FileNode;
        }
        #endregion
        #region GetTypeFromNameQualifier()
        /// <summary>
        /// C++ only: resolves the enclosing member's name qualifier to a type declaration, so a
        /// member defined outside its class still targets that class. Other languages give null.
        /// </summary>
        TypeDeclaration GetTypeFromNameQualifier(LanguageElement activeReference)
        {
            if (activeReference == null)
                return null;

            if (CodeRush.Language.IsCPlusPlus)
            {
                Member parentMember = activeReference.GetParentMethodOrPropertyOrEvent() as Member;
                if (parentMember != null && parentMember.NameQualifier != null)
                {
                    IElement declaration = parentMember.NameQualifier.Resolve(Resolver);
                    if (declaration != null)
                        return declaration.ToLanguageElement() as TypeDeclaration;
                }
            }
            return null;
        }
        #endregion
        #region GetTypeFromQualifier()
        /// <summary>
        /// Determines the type a qualified call targets. No qualifier, or a this qualifier, falls
        /// back to the C++ name qualifier (null elsewhere), so such calls target the current
        /// location rather than a picked type. Any other qualifier is resolved to a type
        /// declaration.
        /// </summary>
        TypeDeclaration GetTypeFromQualifier(LanguageElement activeReference)
        {
            Expression methodReferenceExpression = GetMethodReferenceExpression(activeReference);
            if (methodReferenceExpression == null)
                methodReferenceExpression = activeReference as DevExpress.CodeRush.StructuralParser.Expression;
            if (methodReferenceExpression == null)
                return null;
            if (!(methodReferenceExpression is IHasQualifier))
                return null;

            Expression qualifier = ((IHasQualifier)methodReferenceExpression).Qualifier;
            if (qualifier == null)
                return GetTypeFromNameQualifier(activeReference);

            if (qualifier is ThisReferenceExpression)
                return GetTypeFromNameQualifier(activeReference);

            return ResolveQualifier(qualifier);
        }
        #endregion
        #region GetTypePickerStartElement()
        /// <summary>
        /// Picks the anchor for the picker and for descendant insertion. It is the first method in
        /// AllMethods whose name sorts after the new name (ignoring case when the language does),
        /// otherwise the last method, otherwise the type's first node. Example: adding Bar to a
        /// type with Alpha and Cart returns Cart, since Cart compares greater than Bar.
        /// </summary>
        LanguageElement GetTypePickerStartElement(TypeDeclaration typeDeclaration, LanguageElement methodCall)
        {
            if (methodCall == null)
                return null;
            bool ignoreCase = !CodeRush.Language.IsCaseSensitive;
            string targetName = methodCall.Name;
            LanguageElement lastElement = null;
            foreach (LanguageElement element in typeDeclaration.AllMethods)
            {
                lastElement = element;
                if (string.Compare(element.Name, targetName, ignoreCase) > 0)
                    return element;
            }
            if (lastElement != null)
                return lastElement;
            // A type with no nodes has no anchor; callers then use the type's code block start.
            if (typeDeclaration.NodeCount == 0)
                return null;
            return typeDeclaration.Nodes[0] as LanguageElement;
        }
        #endregion
        #region IsAssignmentReference()
        bool IsAssignmentReference(LanguageElement activeReference)
        {
            if (activeReference == null)
                return false;
            Assignment parentAssignment = activeReference.GetParent(LanguageElementType.Assignment) as Assignment;
            if (parentAssignment == null)
                return false;
            Expression leftSide = parentAssignment.LeftSide;
            if (leftSide == null)
                return false;
            return leftSide.Range.Contains(activeReference.Range);
        }
        #endregion
        #region IsNativeCPlusPlus()
        bool IsNativeCPlusPlus()
        {
            if (!CodeRush.Language.IsCPlusPlus)
                return false;
            ProjectElement activeProject = CodeRush.Source.ActiveProject;
            if (activeProject != null && EnvDTEUtils.IsMiscProject(activeProject.Kind))
                return true;
            return (activeProject != null && activeProject.HasNativeCompileOptions);
        }
        #endregion
        #region IsSmartPasteAvailable()
        /// <summary>
        /// Requires a copy (not a cut) that has an anchor or a document, from the active document.
        /// The caret must be in code, satisfy the STR_OnEmptyLine context, be outside comments and
        /// strings, and sit inside a type body but not inside a method or accessor.
        /// </summary>
        bool IsSmartPasteAvailable(ClipboardEntry entry)
        {
            if (entry == null)
                return false;
            if (entry.Operation != ClipboardOperation.Copy)
                return false;
            if (!entry.HasAnchor && !entry.HasDocument)
                return false;
            if (CodeRush.Context.Satisfied(STR_OnEmptyLine) != ContextResult.True)
                return false;
            if (CodeRush.Documents.ActiveTextDocument != entry.Document)
                return false;
            if (!CodeRush.Caret.InsideCode)
                return false;
            if (CodeRush.Caret.InsideComment || CodeRush.Caret.InsideString)
                return false;
            if (!CodeRush.Source.InsideClassInterfaceStructOrModule || CodeRush.Source.InsideMethodOrPropertyAccessor)
                return false;
            return true;
        }
        #endregion
        #region ResolveQualifier()
        /// <summary>
        /// When the qualifier resolves to a type with several declarations, such as partial parts,
        /// they are sorted by file name and the first is taken, so repeated runs pick the same
        /// part. A resolved type reference instead has its base type resolved.
        /// </summary>
        TypeDeclaration ResolveQualifier(Expression qualifier)
        {
            if (qualifier == null)
                return null;
            IElement element = qualifier.Resolve(Resolver);
            if (element is ITypeElement)
            {
                LanguageElementCollection declarations = LanguageElementRestorer.ConvertToLanguageElements(element);
                if (declarations != null)
                {
                    if (declarations.Count > 1)
                    {
                        declarations.Sort(new FileNameSorter());
                        return declarations[0] as TypeDeclaration;
                    }
                    else if (declarations.Count > 0)
                        return declarations[0] as TypeDeclaration;
                }
                return null;
            }

            if (element is ITypeReferenceExpression)
            {
                ITypeReferenceExpression typeReference = (ITypeReferenceExpression)element;
                if (typeReference.BaseType != null)
                {
                    IElement declaration = typeReference.BaseType.Resolve(Resolver);
                    if (declaration is ITypeElement)
                        return declaration.ToLanguageElement() as TypeDeclaration;
                }
            }
            return null;
        }
        #endregion
        #region CorrectElementCode()
        /// <summary>
        /// Forces a leading line break when the method goes below the source member without a type
        /// qualifier, or when the picked location has no element below it. Example: picking below a
        /// type's last member gives a null BottomElement, so the code becomes "\r\n" plus the code
        /// without its final terminator.
        /// </summary>
        string CorrectElementCode(string elementCode)
        {
            if (elementCode == String.Empty)
                return String.Empty;
           bool forceCorrect = ((Options.MethodPosition == MemberPosition.BelowSource && !_HasTypeQualifier) || (_PickerLocation != null && _PickerLocation.BottomElement == null));
           return CorrectElementCode(elementCode, forceCorrect);
        }
        #endregion
        #region CorrectElementCode()
        /// <summary>
        /// When forced, it prefixes a line break and drops the trailing one, so the stub starts on
        /// its own line after the anchor. Otherwise it only makes sure the code ends with a line
        /// terminator.
        /// </summary>
        string CorrectElementCode(string elementCode, bool forceCorrect)
        {
            if (elementCode == String.Empty)
                return String.Empty;
            if (forceCorrect)
                return "\r\n" + CodeRush.StrUtil.RemoveLastLineTerminator(elementCode);
            return CodeRush.StrUtil.AddLineTerminatorIfNecessery(elementCode);
        }
        #endregion
        #region GetElementName()
        /// <summary>
        /// Uses the method reference's name when the call has one, else the element's own name, so
        /// a qualified call yields only its last part.
        /// </summary>
        string GetElementName(LanguageElement activeReference)
        {
            if (activeReference == null)
                return String.Empty;
            DevExpress.CodeRush.StructuralParser.MethodReferenceExpression methodReference = GetMethodReferenceExpression(activeReference);
            if (methodReference != null)
                return methodReference.Name;
            else
                return activeReference.Name;
        }
        #endregion
        #region SetMemberGenericParameters()
        /// <summary>
        /// Chooses type parameters for the new member in priority order. First come explicit type
        /// arguments at the call: Foo&lt;int, T&gt;() gives two parameters named after the
        /// arguments. Next, the enclosing member's generic modifier is cloned when a call argument
        /// resolves to a name among its type parameters. Last, type arguments of parameter types
        /// that resolve to type parameters are used. Each path returns once it sets a modifier.
        /// </summary>
        void SetMemberGenericParameters(TypeDeclaration targetTypeDeclaration, Member member, LanguageElement parent, LanguageElement activeReference)
        {
            if (member == null || parent == null || activeReference == null)
                return;
            DevExpress.CodeRush.StructuralParser.MethodReferenceExpression methodReference = GetMethodReferenceExpression(activeReference);
            AccessSpecifiedElement parentAccessSpecified = parent as AccessSpecifiedElement;
            if (methodReference != null && methodReference.TypeArguments != null && methodReference.TypeArguments.Count > 0)
            {
                TypeParameterCollection typeParameters = new TypeParameterCollection();
                foreach (TypeReferenceExpression typeReference in methodReference.TypeArguments)
                    typeParameters.Add(new TypeParameter(typeReference.Name));
                member.SetGenericModifier(new GenericModifier(typeParameters));
                return;
            }
            if (parentAccessSpecified != null && parentAccessSpecified.GenericModifier != null && methodReference != null && methodReference.TypeArguments != null)
            {
                if (methodReference.TypeArguments.Count > 0)
                {
                    member.SetGenericModifier(parentAccessSpecified.GenericModifier.Clone() as GenericModifier);
                    return;
                }
                else
                {
                    TypeParameterCollection typeParameters = parentAccessSpecified.GenericModifier.TypeParameters;
                    IWithArguments parentReference = methodReference.Parent as IWithArguments;
                    if (typeParameters != null && parentReference != null && parentReference.Args != null)
                    {
                        foreach (object argument in parentReference.Args)
                        {
                            IExpression argumentExpression = argument as IExpression;
                            if (argumentExpression != null)
                            {
                                IElement type = Resolver.ResolveExpression(argumentExpression);
                                if (type != null && typeParameters.Any(tp => (string.Compare(tp.Name, type.Name) == 0)))
                                {
                                    member.SetGenericModifier(parentAccessSpecified.GenericModifier.Clone() as GenericModifier);
                                    return;
                                }
                            }
                        }
                    }
                }
            }
            Method method = member as Method;
            if (method != null )
            {
                TypeParameterCollection typeParameters = new TypeParameterCollection();
                foreach (Param param in method.Parameters)
                {
                    TypeReferenceExpression memberTypeReference = param.MemberTypeReference;
                    if (memberTypeReference != null)
                    {
                        TypeReferenceExpression typeRefExp = CodeRush.Source.GetTypeRefExpression(memberTypeReference.Name);
                        if (typeRefExp != null && typeRefExp.TypeArguments != null)
                        {
                            foreach (TypeReferenceExpression paramTypeArg in typeRefExp.TypeArguments)
                            {
                                // Parenting to the call lets the type argument resolve in the
                                // call's scope, where the enclosing type parameters are visible.
                                paramTypeArg.SetParent(activeReference);
                                if (paramTypeArg.GetDeclaration(false) is ITypeParameter)
                                {
                                    typeParameters.Add(new TypeParameter(paramTypeArg.Name));
                                    continue;
                                }
                            }
                        }
                    }
                }
                // A method whose parameter types mention no type parameters stays non-generic.
                if (typeParameters.Count > 0)
                    member.SetGenericModifier(new GenericModifier(typeParameters)); 
                return;
            }
        }
        #endregion
        #region SetMemberParameters()
        /// <summary>
        /// Applies visibility, procedure or function kind, static, unsafe, const and generic
        /// settings from the call's context. The context is the enclosing method or property, else
        /// the enclosing statement or variable, as in a field initializer.
        /// </summary>
        void SetMemberParameters(Member member, string type, LanguageElement activeReference, TypeDeclaration typeDeclaration)
        {
            if (member == null || type == null || activeReference == null)
                return;
            SetMemberVisibility(member, typeDeclaration);
            SetMethodType(member as Method, type);
            LanguageElement parent = activeReference.GetParentMethodOrProperty();
            if (parent == null)
                parent = activeReference.GetParentStatementOrVariable();
            SetMemberStaticProperty(member, parent, activeReference);
            SetMemberUnsafeProperty(member, parent, activeReference);
            SetMemberConstProperty(member, parent, activeReference, typeDeclaration);
            SetMemberGenericParameters(typeDeclaration, member, parent, activeReference);
        }
        #endregion
        #region SetMemberParent()
        void SetMemberParent(Member member, LanguageElement parent)
        {
            if (member == null || parent == null)
                return;
            member.SetParent(parent);
        }
        #endregion
        #region SetMemberConstProperty()
        /// <summary>
        /// C++ const member functions: an unqualified call from a const method yields a const
        /// method, since a const member function may only call const members. A type-qualified
        /// target is left unchanged.
        /// </summary>
        void SetMemberConstProperty(Member member, LanguageElement parent, LanguageElement activeReference, TypeDeclaration typeDeclaration)
        {
            if (activeReference == null)
                return;

            if (typeDeclaration != null)
                return;

            if (!(member is Method))
                return;

            if (!(parent is Method))
                return;

            ((Method)member).IsMemberFunctionConst = ((Method)parent).IsMemberFunctionConst;
        }
        #endregion
        #region InFieldInitializer()
        /// <summary>
        /// True when the element sits in a field's initializer, which SetMemberStaticProperty
        /// treats as a static context.
        /// </summary>
        bool InFieldInitializer(LanguageElement element)
        {
            if (element == null)
                return false;
            BaseVariable fieldInitializer = element.GetParent(LanguageElementType.FieldInitializer) as BaseVariable;
            if (fieldInitializer == null)
                return false;
            return fieldInitializer.IsField;
        }
        #endregion
        #region SetMemberStaticProperty()
        /// <summary>
        /// Unqualified calls copy staticness from context: a static member or a field initializer
        /// gives static, and an anonymous method gives static only inside a Module; otherwise
        /// instance. Calls qualified by this, base or object creation leave the default. Any other
        /// qualifier makes the method static only when it resolves to a type, as in Helper.Foo()
        /// versus helper.Foo().
        /// </summary>
        void SetMemberStaticProperty(Member member, LanguageElement parent, LanguageElement activeReference)
        {
            if (member == null || activeReference == null)
                return;

            // Constructor declarations are left untouched here.
            if (_DeclareObject == DeclareObject.MethodConstructor)
                return;

            Expression methodReference = GetMethodReferenceExpression(activeReference);
            if (methodReference == null)
                methodReference = activeReference as DevExpress.CodeRush.StructuralParser.Expression;
            if (methodReference == null)
                return;

            Expression qualifier = null;
            if (methodReference is IHasQualifier)
                qualifier = ((IHasQualifier)methodReference).Qualifier;

            if (qualifier == null)
            {
                Member parentMember = parent as Member;
                if ((parentMember != null && parentMember.IsStatic) || InFieldInitializer(activeReference))
                {
                    member.IsStatic = true;
                    return;
                }
                if (activeReference.Parent is AnonymousMethodExpression)
                {
                    LanguageElement parentElement = parent.GetParentClassInterfaceStructOrModule();
                    member.IsStatic = (parentElement != null && parentElement.ElementType == LanguageElementType.Module);
                    return;
                }
                member.IsStatic = false;

                return;
            }

            if (qualifier is ThisReferenceExpression)
                return;

            if (qualifier is BaseReferenceExpression)
                return;

            if (qualifier is ObjectCreationExpression)
                return;

            // A qualifier that resolves to a type, rather than to a variable or value, means a
            // static call.
            ITypeElement qualifierTypeElement = qualifier.GetDeclaration() as ITypeElement;
            member.IsStatic = (qualifierTypeElement != null);
        }
        #endregion
        #region SetMemberUnsafeProperty()
        /// <summary>
        /// Copies unsafe from the enclosing member, then forces it when the call sits inside an
        /// unsafe block.
        /// </summary>
        void SetMemberUnsafeProperty(Member member, LanguageElement parent, LanguageElement activeReference)
        {
            if (member == null || parent == null || activeReference == null)
                return;

            if (parent is Member)
                member.IsUnsafe = ((Member)parent).IsUnsafe;

            if (activeReference.GetParent(LanguageElementType.Unsafe) != null)
                member.IsUnsafe = true;
        }
        #endregion
        #region SetMemberVisibility()
        /// <summary>
        /// Members added to another type, and constructors, are public so the call site can reach
        /// them. Members in the current type take the code style scope for properties or for
        /// methods.
        /// </summary>
        void SetMemberVisibility(Member member, TypeDeclaration typeDeclaration)
        {
            if (member == null)
                return;
            if (typeDeclaration != null || _DeclareObject == DeclareObject.MethodConstructor)
            {
                member.Visibility = MemberVisibility.Public;
                return;
            }

            MemberVisibility visibility = MemberVisibility.Public;
            if (member is DevExpress.CodeRush.StructuralParser.Property)
                visibility = CodeRush.CodeStyle.ScopeProperty;
            else
                visibility = CodeRush.CodeStyle.ScopeMethod;
            member.Visibility = visibility;
        }
        #endregion
        #region AddMethodBody()
        /// <summary>
        /// Native C++ gets no body; a parameterless name is wrapped in caret and block anchor
        /// markers. Elsewhere the body is the language's throw statement. Without parameters, that
        /// statement is turned into text so the caret and block anchor can surround it.
        /// </summary>
        void AddMethodBody(SourceFile targetFile, Method method, bool useTextFields)
        {
            if (method == null)
                return;
            bool hasParameters = method.ParameterCount > 0;
            if (IsNativeCPlusPlus())
            {
                if (!hasParameters)
                    method.Name = TextCommands.Caret + method.Name + TextCommands.BlockAnchor;
                return;
            }
            // The throw element comes from CodeHelper for the target file, with text fields when
            // requested.
            LanguageElement snippetElement = CodeHelper.GetThrowStatement(targetFile, useTextFields);
            LanguageElement bodyElement;
            if (hasParameters)
                bodyElement = snippetElement;
            else
            {
                string code = CodeRush.CodeMod.GenerateCode(snippetElement);
                if (useTextFields)
                    bodyElement = new DevExpress.CodeRush.StructuralParser.SnippetCodeElement(TextCommands.Caret + code + TextCommands.BlockAnchor + "\r\n");
                else
                    bodyElement = new DevExpress.CodeRush.StructuralParser.SnippetCodeElement(code + "\r\n");
            }
            method.AddNode(bodyElement);
        }
        #endregion
        #region AddMethodDelegateParameters()
        /// <summary>
        /// Copies the name, type, direction, implicit and optional flags of each delegate or event
        /// parameter. Types are rebuilt for the target file by GetParamTypeFromTypeReference. A
        /// delegate without parameters leaves the method without parameters.
        /// </summary>
        void AddMethodDelegateParameters(Method method, IElement delegateDeclaration, SourceFile targetFile)
        {
            if (method == null || delegateDeclaration == null)
                return;
            IParameterElementCollection parameters = null;
            if (delegateDeclaration is IDelegateElement)
                parameters = ((IDelegateElement)(delegateDeclaration as IDelegateElement)).Parameters;
            else if (delegateDeclaration is IEventElement)
                parameters = ((IEventElement)(delegateDeclaration as IEventElement)).Parameters;
            if (parameters == null || parameters.Count == 0)
                return;
            foreach ( IParameterElement parameter in parameters)
            {
                Param param = new Param(parameter.Name);
                param.MemberTypeReference = GetParamTypeFromTypeReference(targetFile, parameter.Type);
                param.Direction = parameter.Direction;
                param.IsImplicit = parameter.IsImplicit;
                param.IsOptional = parameter.IsOptional;
                method.Parameters.Add(param);
            }
        }
        #endregion
        #region AddMethodParameters()
        /// <summary>
        /// Parameters are derived from the call's arguments against the target type's file, or the
        /// call's own file, so type names are written for that file.
        /// </summary>
        void AddMethodParameters(TypeDeclaration typeDeclaration, Method method, LanguageElement methodCall, bool useTextFields, bool useLinks)
        {
            SourceFile targetFile = typeDeclaration != null ? typeDeclaration.FileNode : methodCall.FileNode;
                CodeRush.CodeMod.AddMethodParameters(targetFile, method, methodCall, useTextFields, useLinks);
        }
        #endregion
        #region GetParamTypeFromTypeReference()
        /// <summary>
        /// Without a target file, falls back to the language's object type. Otherwise it resolves
        /// the type and keeps the raw reference when that fails. The reference is then simplified
        /// for the target file and generated as code with namespaces stripped where StripNamespace
        /// allows.
        /// </summary>
        TypeReferenceExpression GetParamTypeFromTypeReference(SourceFile targetFile, ITypeReferenceExpression paramType)
        {
            if (targetFile == null)
                return CodeRush.Language.GetObjectTypeReferenceExpression();
            
            ITypeElement typeElement = null;
            if (paramType != null)
                typeElement = paramType.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
            IElement element = typeElement;
            if (element == null)
                element = paramType;
            TypeReferenceExpression typeReference = SourceModelUtils.SimplifyTypeReference(targetFile, SourceModelUtils.CreateTypeReferenceExpression(element));
            return new TypeReferenceExpression(CodeRush.Source.StripNamespace(targetFile, CodeRush.Language.GenerateExpressionCode(typeReference)));
        }
        #endregion
        #region SetMethodType()
        void SetMethodType(Method method, string type)
        {
            if (method == null || String.IsNullOrEmpty(type))
                return;
            if (type.ToLower() == STR_Void || type == "System.Void")
                method.MethodType = MethodTypeEnum.Procedure;
            else
                method.MethodType = MethodTypeEnum.Function;
        }
        #endregion
        #region GenerateMethodDelegate()
        /// <summary>
        /// Builds a method that matches the inferred delegate. Its return type is the delegate's
        /// type, or System.Void when nothing was inferred or the source is an event. Parameters are
        /// copied from the delegate, the body always uses text fields, and the member is parented
        /// to the target type before its text is generated.
        /// </summary>
        string GenerateMethodDelegate(LanguageElement activeReference, TypeDeclaration typeDeclaration, out LanguageElement elementDeclaration)
        {
            elementDeclaration = null;
            if (activeReference == null)
                return string.Empty;

            SourceFile targetFile = GetTargetSourceFile(typeDeclaration);
            IElement delegateDeclaration = GetDelegateDeclaration(activeReference);
            TypeReferenceExpression type = new TypeReferenceExpression("System.Void");
            // An event's Type names its delegate type rather than a return type, so events keep
            // System.Void.
            if (delegateDeclaration != null && !(delegateDeclaration is IEventElement))
                type = SourceModelUtils.SimplifyTypeReference(targetFile, SourceModelUtils.CreateTypeReferenceExpression(((IHasType)(delegateDeclaration as IHasType)).Type));
            string name = GetElementName(activeReference);
            string elementType = CodeRush.Language.GenerateExpressionCode(type);
            Method method = ElementBuilder.BuildMethod(elementType, name);
            SetMemberParameters(method, elementType, activeReference, typeDeclaration);
            AddMethodDelegateParameters(method, delegateDeclaration, targetFile);
            AddMethodBody(targetFile, method, true);
            SetMemberParent(method, typeDeclaration);
            elementDeclaration = method;
            return CorrectElementCode(CodeRush.Language.GenerateElement(method));
        }
        #endregion
        #region GenerateMethod()
        /// <summary>
        /// Inside an implements clause, the enclosing member is cloned with the new name and its
        /// implements clauses cleared, so the signature repeats. Otherwise the return type comes
        /// from _ElementType, computed once from the call's usage. Parameters, settings, body and
        /// parent follow. Abstract mode omits the body and makes the method abstract and protected;
        /// a target interface name adds an implements clause.
        /// </summary>
        string GenerateMethod(LanguageElement methodCall, TypeDeclaration typeDeclaration, string targetInterfaceName, bool useTextFields, bool useLinks, out LanguageElement elementDeclaration)
        {
            elementDeclaration = null;
            if (methodCall == null)
                return string.Empty;
            Member parentMember = GetParentMember(methodCall);
            if (IsInsideImplementsExpressions(parentMember, methodCall))
            {
                Member implementedMember = (Member)(parentMember).Clone();
                implementedMember.Name = methodCall.Name;
                implementedMember.SetParent(typeDeclaration);
                implementedMember.ImplementsExpressions.Clear();
                elementDeclaration = implementedMember;
                return CorrectElementCode(CodeRush.Language.GenerateElement(implementedMember));
            }
            string name = GetElementName(methodCall);
            string elementType;
            // Reusing the cached type keeps the call-site stub and any descendant stubs generated
            // in the same apply identical in return type.
            if (!CodeRush.StrUtil.IsNullOrEmpty(_ElementType))
                elementType = _ElementType;
            else
            {
                string typeName = CodeRush.CodeMod.GetElementType(methodCall);
                LanguageElement node = typeDeclaration == null ? (LanguageElement)methodCall.FileNode : (LanguageElement)typeDeclaration.FileNode;
                // The type name is stripped of namespaces for the file that will receive the
                // method.
                elementType = _ElementType = CodeRush.Source.StripNamespace(node as SourceFile, typeName, true);
            }
            Method method = ElementBuilder.BuildMethod(elementType, name);
            AddMethodParameters(typeDeclaration, method, methodCall, useTextFields, useLinks);
            SetMemberParameters(method, elementType, methodCall, typeDeclaration);
            if (_DeclareMethodMode != DeclareMethodMode.Abstract)
                AddMethodBody(GetTargetSourceFile(typeDeclaration), method, useTextFields);
            SetMemberParent(method, typeDeclaration);
            if (_DeclareMethodMode == DeclareMethodMode.Abstract)
            {
                method.IsAbstract = true;
                method.Visibility = MemberVisibility.Protected;
            }

            // Set only by AddInterfaceDescendantsChanges; GenerateElement passes an empty name.
            if (!string.IsNullOrEmpty(targetInterfaceName))
            {
                ElementReferenceExpression implementsExpression = ElementBuilder.BuildQualifiedElementReference(targetInterfaceName, methodCall.Name);
                method.AddImplementsExpression(implementsExpression);
            }
            elementDeclaration = method;
            return CorrectElementCode(CodeRush.Language.GenerateElement(method));
        }
        #endregion
        #region SetupInterfaceImplementationChanges()
        /// <summary>
        /// When the stub goes into an interface, queues a matching method for each source class or
        /// module among the interface's descendants. It is skipped when the reference is itself
        /// inside an implements clause.
        /// </summary>
        void SetupInterfaceImplementationChanges(FileChangeCollection changes, LanguageElement activeReference, TypeDeclaration typeDeclaration)
        {
            if (activeReference == null)
                return;
            Interface interfaceDeclaration = typeDeclaration as Interface;
            if (interfaceDeclaration == null)
                return;
            Member parentMember = GetParentMember(activeReference);
            if (IsInsideImplementsExpressions(parentMember, activeReference))
                return;
            ITypeElement[] descendants = interfaceDeclaration.GetDescendants();
            if (descendants == null || descendants.Length == 0)
                return;
            AddInterfaceDescendantsChanges(changes, activeReference, descendants, interfaceDeclaration.Name);
        }
        #endregion
        #region GetTypeDeclaration()
        /// <summary>
        /// For a type split across files, prefers a declaration whose file is not a designer file
        /// and falls back to the first. Single-file types and types in referenced assemblies
        /// convert directly.
        /// </summary>
        TypeDeclaration GetTypeDeclaration(ITypeElement type)
        {
            if (type.InReferencedAssembly || type.Files.Count == 1)
                return type.ToLanguageElement() as TypeDeclaration;
            LanguageElementCollection declarations = LanguageElementRestorer.ConvertToLanguageElements(type);
            foreach (TypeDeclaration d in declarations)
            {
                if (!SourceModelUtils.IsDesignerFile(d.FileNode))
                    return d;
            }
            return declarations[0] as TypeDeclaration;
        }
        #endregion
        #region AddInterfaceDescendantsChanges()
        /// <summary>
        /// Each descendant gets a method generated without text fields but with links, inserted
        /// before the anchor from GetTypePickerStartElement in its own file. Descendants in
        /// referenced assemblies, types other than classes and modules, and types without a file or
        /// an insertion point are skipped.
        /// </summary>
        void AddInterfaceDescendantsChanges(FileChangeCollection changes, LanguageElement activeReference, ITypeElement[] descendants, string targetInterfaceName)
        {
            if (activeReference == null || descendants == null)
                return;

            foreach (ITypeElement descendantType in descendants)
            {
                if (descendantType.ElementType != LanguageElementType.Class && descendantType.ElementType != LanguageElementType.Module)
                    continue;
                if (descendantType.InReferencedAssembly)
                    continue;
                TypeDeclaration descendantTypeDeclaration = GetTypeDeclaration(descendantType);
                if (descendantTypeDeclaration == null || descendantTypeDeclaration.FileNode == null)
                    continue;

                SourcePoint insertionPoint = GetInsertionPointInTypeDeclaration(activeReference, descendantTypeDeclaration);
                if (insertionPoint.IsEmpty)
                    continue;

                LanguageElement declaration;
                string newElementCode = GenerateMethod(activeReference, descendantTypeDeclaration, targetInterfaceName, false, true, out declaration);
                FileChange fileChange = new FileChange(descendantTypeDeclaration.FileNode.Name, insertionPoint, newElementCode);
                changes.Add(fileChange);
            }
        }
        #endregion
        #region GetInsertionPointInTypeDeclaration()
        /// <summary>
        /// Before the anchor element's full block range, or at the type's code block start when
        /// there is no anchor.
        /// </summary>
        SourcePoint GetInsertionPointInTypeDeclaration(LanguageElement activeReference, TypeDeclaration typeDeclarationElement)
        {
            SourcePoint insertPoint = SourcePoint.Empty;
            LanguageElement methodCall = GetTypePickerStartElement(typeDeclarationElement, activeReference);
            if (methodCall != null)
                insertPoint = methodCall.GetFullBlockRange().Start;
            else
                CodeRush.Language.GetCodeBlockStart(typeDeclarationElement, ref insertPoint);
            return insertPoint;
        }
        #endregion
        #region InsertElementCode()
        /// <summary>
        /// For a type target, activates that type's file and edits its document instead of the
        /// active one. Queued interface descendant changes are applied before the stub text is
        /// inserted. Formatting is requested when _TargetPoint was set or the picked type sits on
        /// one line.
        /// </summary>
        void InsertElementCode(DevExpress.CodeRush.Core.TextDocument document, LanguageElement activeReference, TypeDeclaration typeDeclaration, SourcePoint insertPoint, string elementCode, bool isNestedProvider)
        {
            if (document == null || activeReference == null || CodeRush.StrUtil.IsNullOrEmpty(elementCode))
                return;
            var docT = document;
            FileChangeCollection changes;
            if (typeDeclaration != null && typeDeclaration.FileNode != null)
            {
                SourceFile file = typeDeclaration.FileNode;
                docT = (DevExpress.CodeRush.Core.TextDocument) CodeRush.File.Activate(file.Name);
            }
            changes = new FileChangeCollection();
            // Bound before ApplyChanges: a descendant edit above the point in the same file would
            // otherwise leave it at a stale position. The binding is removed in finally.
            insertPoint.BindToCode(docT);
            try
            {
                SetupInterfaceImplementationChanges(changes, activeReference, typeDeclaration);
                CodeRush.File.ApplyChanges(changes, true, true);
                // Below a type's last member the target stands at the start of the closing brace's line, where the
                // lines follow column 1: they take the indent of the member above.
                if (insertPoint.Offset == 1 && _PickerLocation != null && _PickerLocation.TopElement != null)
                {
                    // Example: if the top element's line starts with eight spaces, every line of
                    // the stub gets eight leading spaces, and the code ends with one line break.
                    string indent = CodeRush.StrUtil.GetLeadingWhiteSpace(docT.GetLine(_PickerLocation.TopElement.StartLine));
                    elementCode = indent + CodeRush.StrUtil.RemoveLastLineTerminator(elementCode).Replace("\r\n", "\r\n" + indent) + "\r\n";
                }
                // In a type with no members the target is its code block's start (the margin, or the opening brace's
                // line), and in a type written on one line it is on that line: the language's formatter lays the stub
                // (and the type) out there.
                LanguageElement pickedType = _PickerLocation != null && _PickerLocation.TopElement != null ? _PickerLocation.TopElement.Parent : null;
                bool oneLineType = pickedType != null && pickedType.Range.Start.Line == pickedType.Range.End.Line;
                CodeRush.TextExpansions.Insert(docT, insertPoint, elementCode, leadingSpacesPreserved: false, ignoreExpansion: true, format: !_TargetPoint.IsEmpty || oneLineType);
            }
            finally
            {
                insertPoint.RemoveBinding();
            }
        }
        #endregion
        #region DeclareElement()
        /// <summary>
        /// Drops a marker at the reference name before inserting, so the user can navigate back to
        /// the call; abstract mode and nested providers skip it. Nothing happens for an empty
        /// point, null code or no active document.
        /// </summary>
        void DeclareElement(LanguageElement activeReference, TypeDeclaration typeDeclaration, SourcePoint insertPoint, string elementCode, bool isNestedProvider)
        {
            if (activeReference == null || insertPoint == SourcePoint.Empty || elementCode == null)
                return;
            DevExpress.CodeRush.Core.TextDocument document = CodeRush.Documents.ActiveTextDocument;
            if ( document == null )
                return;
            if (_DeclareMethodMode != DeclareMethodMode.Abstract && !isNestedProvider )
            {
                SourcePoint namePosition = activeReference.NameRange.Start;
                CodeRush.Markers.Drop((DevExpress.CodeRush.Core.TextDocument)activeReference.Document, namePosition);
            }
            InsertElementCode(document, activeReference, typeDeclaration, insertPoint, elementCode, isNestedProvider);
        }
        #endregion
        #region StartTargetPicker
        /// <summary>
        /// Chooses where the picker begins. Unqualified calls start from the enclosing member, or
        /// the top-level element, or the statement. A type-qualified call activates that type's
        /// file and starts at GetTypePickerStartElement. A type without an anchor stores its code
        /// block start in _TargetPoint and applies at once without the picker, as does any case
        /// without a start element.
        /// </summary>
        void StartTargetPicker(DevExpress.CodeRush.Core.TextView view, bool isNestedProvider)
        {
            if (view == null)
                return;

            LanguageElement parentElement = null;
            DevExpress.CodeRush.Core.TextView parentView = view;
            TypeDeclaration qualifierTypeDeclaration = GetTypeFromQualifier(_ActiveElementReference);
            if (qualifierTypeDeclaration == null)
            {
                parentElement = _ActiveElementReference.GetParentMethodOrPropertyOrEvent();
                if (parentElement == null)
                {
                    if (CodeRush.Language.IsJavaScript)
                        parentElement = GetParentFollowedBySourceFile(_ActiveElementReference);
                    else
                        parentElement = _ActiveElementReference.GetParentStatementOrVariable();
                }
            }
            else
            {
                // Activating the file supplies the view the picker runs in when the target type
                // lives in another document.
                parentView = (((CodeRush.File.Activate(qualifierTypeDeclaration.FileNode.Name)) as DevExpress.CodeRush.Core.TextDocument)).ActiveView;
                parentElement = GetTypePickerStartElement(qualifierTypeDeclaration, _ActiveElementReference);
                if (parentElement == null)
                {
                    CodeRush.Language.GetCodeBlockStart(qualifierTypeDeclaration, ref _TargetPoint);
                    ApplyRefactoring(_ActiveElementReference, isNestedProvider);
                    return;
                }
            }

            if (parentElement == null)
            {
                ApplyRefactoring(_ActiveElementReference, isNestedProvider);
                return;
            }
            // Nested providers insert after the block start; otherwise the stub goes after the
            // lower member.
            InsertCode location = isNestedProvider ? InsertCode.AfterBlockStart : InsertCode.AfterLowerMember;
            tpCreateMethodStub.Start(view, parentView, parentElement, location, null);
        }
        #endregion
        #region GetParentFollowedBySourceFile()
        /// <summary>
        /// Climbs to the ancestor directly below the source file, used for JavaScript top-level
        /// code. The walk returns null after 100 steps without reaching the file, as it does for an
        /// element without a parent.
        /// </summary>
        LanguageElement GetParentFollowedBySourceFile(LanguageElement element)
        {
            LanguageElement parent = element.Parent;
            if (parent != null)
            {
                LanguageElement grandParent = parent.Parent;
                for (int index = 0; index < 100; index++)
                {
                    if (grandParent == null || grandParent is SourceFile)
                        return parent;
                    parent = grandParent;
                    grandParent = parent.Parent;
                }
            }
            return null;
        }
        #endregion
        #region ApplyRefactoring()
        /// <summary>
        /// Wraps all edits, across files, in one compound action named after the provider and
        /// groups linked identifiers, so one undo reverts the stub and any descendant stubs. The
        /// steps are: resolve the target type, set _HasTypeQualifier, compute the point, generate,
        /// skip if an equal member was already added to this type, record it, insert.
        /// </summary>
        void ApplyRefactoring(LanguageElement activeReference, bool isNestedProvider)
        {
            if (activeReference == null)
                return;
            ICompoundAction multiServerAction = CodeRush.TextBuffers.NewMultiFileCompoundAction(rpCreateMethodStub.DisplayName, openNoneExistingForWrite: true);
            CodeRush.LinkedIdentifiers.OpenMultiLidContainerGroup();
            try
            {
                TypeDeclaration typeDeclaration = GetTypeFromQualifier(activeReference);
                // Must precede GenerateElement, because CorrectElementCode reads it during
                // generation.
                _HasTypeQualifier = typeDeclaration != null;
                SourcePoint insertPoint = GetInsertionPoint(activeReference, typeDeclaration);
                LanguageElement elementDeclaration;
                string elementCode = GenerateElement(activeReference, typeDeclaration, out elementDeclaration);
                // The early return still runs finally, which closes the action and clears the
                // reference.
                if (SameAlreadyAdded(typeDeclaration, elementDeclaration))
                    return;
                AddMemberToType(typeDeclaration, elementDeclaration);
                DeclareElement(activeReference, typeDeclaration, insertPoint, elementCode, isNestedProvider);
                DeclareNamespaceReference();
            }
            finally
            {
                multiServerAction.Close();
                CodeRush.LinkedIdentifiers.CloseMultiLidContainerGroup();
                // Cleared so a later picker or paste cannot reuse a stale reference.
                _ActiveElementReference = null;
            }
        }
        #endregion
        #region AddMemberToType()
        /// <summary>
        /// Records the generated member per type; Contains keeps the list free of the same instance
        /// twice.
        /// </summary>
        void AddMemberToType(TypeDeclaration typeDeclaration, LanguageElement elementDeclaration)
        {
            if (typeDeclaration == null || elementDeclaration == null)
                return;

            List<LanguageElement> elements;
            if (!_TypeMembersHash.TryGetValue(typeDeclaration, out elements))
            {
                elements = new List<LanguageElement>();
                _TypeMembersHash.Add(typeDeclaration, elements);
            }

            if (!elements.Contains(elementDeclaration))
                elements.Add(elementDeclaration);
        }
        #endregion
        #region SameAlreadyAdded()
        /// <summary>
        /// Matches by element type and name. A candidate without a parameter list matches on name
        /// alone; otherwise SignaturesMatch decides. Example: Foo(int) recorded, then Foo(string)
        /// requested: the names match but the signatures differ, so the result is false and the
        /// overload is inserted.
        /// </summary>
        bool SameAlreadyAdded(TypeDeclaration typeDeclaration, LanguageElement elementDeclaration)
        {
            if (typeDeclaration == null || elementDeclaration == null)
                return false;
            List<LanguageElement> elements;
            if (!_TypeMembersHash.TryGetValue(typeDeclaration, out elements))
                return false;
            if (elements == null || elements.Count == 0)
                return false;
            for (int index = 0; index < elements.Count; index++)
            {
                LanguageElement el = elements[index];
                if (el.ElementType != elementDeclaration.ElementType)
                    continue;
                if (el.Name != elementDeclaration.Name)
                    continue;
                IWithParameters declarationParams = elementDeclaration as IWithParameters;
                if (declarationParams == null)
                    return true;
                IWithParameters elParams = el as IWithParameters;
                if (elParams != null)
                {
                    if (SignatureHelper.SignaturesMatch(ParserServices.SourceTreeResolver, declarationParams, elParams))
                        return true;
                }
            }

            return false;
        }
        #endregion
        #region InitializeFields()
        /// <summary>
        /// Called at the start of each availability check so the resolver, builder, picker
        /// location, return type, qualifier flag and target point from an earlier run do not carry
        /// over. _DeclareObject and _TypeMembersHash are not reset here.
        /// </summary>
        void InitializeFields()
        {
            _Resolver = null;
            _ElementBuilder = null;
            _PickerLocation = null;
            _ElementType = null;
            _HasTypeQualifier = false;
            _TargetPoint = SourcePoint.Empty;
        }
        #endregion

        #region ElementBuilder
        /// <summary>
        /// Built on first use for the active language; the cache is cleared per availability check,
        /// so a language change gets a new builder on the next check.
        /// </summary>
        private DevExpress.CodeRush.StructuralParser.ElementBuilder ElementBuilder
        {
            get
            {
                if (_ElementBuilder == null)
                    _ElementBuilder = CodeRush.Language.GetActiveElementBuilder();
                return _ElementBuilder;
            }
        }
        #endregion
        #region LoadOptions()
        void LoadOptions()
        {
            _Options = OptDeclareMethodStub.LoadOptions();
        }
        #endregion
        #region Options
        /// <summary>
        /// Loaded on first access; OptionsChanged reloads it when its page is among the changed
        /// ones.
        /// </summary>
        public DeclareMethodStubOptions Options
        {
            get
            {
                if (_Options == null)
                    LoadOptions();
                return _Options;
            }
        }
        #endregion
        #region Resolver
        DevExpress.CodeRush.StructuralParser.SourceTreeResolver Resolver
        {
            get
            {
                if (_Resolver == null)
                    _Resolver = new DevExpress.CodeRush.StructuralParser.SourceTreeResolver(new SourceTreeResolverOptions());
                return _Resolver;
            }
        }
        #endregion
        
        /// <summary>
        /// Shared by the three Apply handlers after they set the mode. Uses the picker when the
        /// options say UsePicker or the call is qualified by a type; otherwise it inserts at once.
        /// _IsNestedProvider is saved only on the picker path, because TargetSelected has no event
        /// args that carry it.
        /// </summary>
        void ApplyDeclareMethod(DevExpress.CodeRush.Core.ApplyContentEventArgs ea)
        {
            _ActiveElementReference = GetActiveMethodCall(ea.Element);
            if (_ActiveElementReference == null)
                return;
            if (Options.MethodPosition == MemberPosition.UsePicker || GetTypeFromQualifier(_ActiveElementReference) != null)
            {
                _IsNestedProvider = ea.IsNestedProvider;
                StartTargetPicker(ea.TextView, ea.IsNestedProvider);
            }
            else
                ApplyRefactoring(_ActiveElementReference, ea.IsNestedProvider);
        }
        #region Refactoring Events
        #region rpCreateMethodStub_CheckAvailability
        /// <summary>
        /// Availability starts as NotAvailable and stays so in Razor views; fields are reset before
        /// the check so it works on fresh caches.
        /// </summary>
        private void rpCreateMethodStub_CheckAvailability(object sender, DevExpress.CodeRush.Core.CheckContentAvailabilityEventArgs ea)
        {
            ea.Availability = RefactoringAvailability.NotAvailable;
            InitializeFields();

            if (CodeRush.Language.IsRazorView)
                return;

            ea.Availability = GetAvailability(ea, DeclareMethodMode.Usial);
        }
        #endregion
        #region rpCreateMethodStub_Apply
        /// <summary>
        /// Mode and hint are set before ApplyDeclareMethod, since generation and the picker read
        /// them.
        /// </summary>
        private void rpCreateMethodStub_Apply(object sender, DevExpress.CodeRush.Core.ApplyContentEventArgs ea)
        {
            _DeclareMethodMode = DeclareMethodMode.Usial;
            tpCreateMethodStub.ShortcutsHint = keyHntDeclareMethod;
            ApplyDeclareMethod(ea);
        }
        #endregion
        #region rpCreateMethodStub_Cancelled
        /// <summary>
        /// Cancelling abandons any pending paste suggestion.
        /// </summary>
        private void rpCreateMethodStub_Cancelled(object sender, RefactoringCancelledEventArgs ea)
        {
            _WaitingForSmartPaste = false;
        }
        #endregion
        #region tpCreateMethodStub_TargetSelected
        /// <summary>
        /// Stores the chosen location, which GetInsertionPoint and CorrectElementCode read, and
        /// resumes with the reference saved when the picker started.
        /// </summary>
        private void tpCreateMethodStub_TargetSelected(object sender, TargetSelectedEventArgs ea)
        {
            _PickerLocation = ea.Location;
            ApplyRefactoring(_ActiveElementReference, _IsNestedProvider);
        }
        #endregion
        #region tpCreateMethodStub_Cancelled
        private void tpCreateMethodStub_Cancelled(object sender, EventArgs e)
        {
        }
        #endregion
        /// <summary>
        /// Paste accepts only unqualified calls, or this-qualified calls at Level 2, since the
        /// suggestion lands in the current type. Elements without a method reference are rejected.
        /// </summary>
        bool IsValidMethodLevel(LanguageElement methodCall)
        {
            if (methodCall == null)
                return false;
            DevExpress.CodeRush.StructuralParser.MethodReferenceExpression methodReference = GetMethodReferenceExpression(methodCall);
            if (methodReference == null)
                return false;
            if (methodReference.Level == 1)
                return true;
            if (methodReference.Level == 2 && methodReference.Qualifier is ThisReferenceExpression)
                return true;
            return false;
        }
        #region spCreateMethodStub_GetSmartPasteSuggestions
        /// <summary>
        /// Offers the stub as a paste suggestion after a copy armed by CommandExecuting. The
        /// reference is found again from the bound _ActiveStart, and the code loses its final line
        /// break for pasting. An exception is logged instead of breaking the paste. Once past the
        /// first three checks, finally disarms the state.
        /// </summary>
        private void spCreateMethodStub_GetSmartPasteSuggestions(object aSender, GetSmartPasteSuggestionsEventArgs ea)
        {
            if (!Options.EnableSmartPaste)
                return;
            if (!CodeRush.Editor.HasFocus)
                return;
            if (!_WaitingForSmartPaste)
                return;
            try
            {
                ClipboardEntry clipboardEntry = CodeRush.Clipboard.LastEntry;
                if (!IsSmartPasteAvailable(clipboardEntry))
                    return;
                LanguageElement originalLocation = CodeRush.Source.GetNodeAt(_ActiveStart);
                _ActiveElementReference = GetActiveMethodCall(originalLocation);
                if (_ActiveElementReference == null)
                    return;
                if (!IsValidMethodLevel(_ActiveElementReference))
                    return;
                TypeDeclaration typeDeclaration = GetTypeFromQualifier(_ActiveElementReference);
                // Mode is forced to Usial; _DeclareObject still comes from the IsAvailable call
                // made when copying.
                _DeclareMethodMode = DeclareMethodMode.Usial;
                LanguageElement elementDeclaration;
                string elementCode = GenerateElement(_ActiveElementReference, typeDeclaration, out elementDeclaration);
                elementCode = CodeRush.StrUtil.RemoveLastLineTerminator(elementCode);
                ea.AddSuggestion(elementCode, true, spCreateMethodStub.ExtensionName, CodeRush.Options.GetFullName(typeof(OptDeclareMethodStub)));
            }
            catch (Exception exc)
            {
                DevExpress.CodeRush.Diagnostics.General.Log.SendException("Declare Method Stub Intelligent Paste has failed.", exc);
            }
            finally
            {
                _ActiveElementReference = null;
                _WaitingForSmartPaste = false;
            }
        }
        #endregion

        #region CreateMethodStubPlugIn_CommandExecuting
        /// <summary>
        /// Arms smart paste on Edit.Copy. It records and binds the start of the active node, and
        /// sets _WaitingForSmartPaste only when the plain stub would be available for the current
        /// selection and caret. Other commands leave the state alone.
        /// </summary>
        private void CreateMethodStubPlugIn_CommandExecuting(DevExpress.CodeRush.Core.CommandExecutingEventArgs ea)
        {
            if (!Options.EnableSmartPaste)
                return;
            string commandName = ea.CommandName;
            if (commandName != "Edit.Copy")
                return;
            // Disarmed first, so any early return below leaves no pending suggestion from an
            // earlier copy.
            _WaitingForSmartPaste = false;
            DevExpress.CodeRush.Core.TextDocument document = CodeRush.Documents.ActiveTextDocument;
            if (document == null)
                return;
            DevExpress.CodeRush.Core.TextView view = CodeRush.Documents.ActiveTextView;
            if (view == null)
                return;
            TextViewSelection selection = view.Selection;
            if (selection == null)
                return;
            LanguageElement activeNode = CodeRush.Source.Active;
            if (activeNode == null)
                return;
            // The previous binding is removed before rebinding, so the old point stops tracking
            // edits.
            _ActiveStart.RemoveBinding();
            _ActiveStart = activeNode.Range.Start;
            _ActiveStart.BindToCode(document);
            _ActiveElementReference = GetActiveMethodCall(activeNode);
            if (_ActiveElementReference == null)
                return;
            _WaitingForSmartPaste = IsAvailable(activeNode, document, selection.Exists, selection.LogicalRange, CodeRush.Caret.SourcePoint, DeclareMethodMode.Usial);
        }
        #endregion
        #region CreateMethodStubPlugIn_OptionsChanged
        private void CreateMethodStubPlugIn_OptionsChanged(DevExpress.CodeRush.Core.OptionsChangedEventArgs ea)
        {
            if (ea.OptionsPages.Contains(typeof(OptDeclareMethodStub)))
                LoadOptions();
        }
        #endregion

        #region rpCreateMethodStub_LanguageSupported
        /// <summary>
        /// Supported in every language except the listed markup languages and JavaScript, for which
        /// Handled is turned off.
        /// </summary>
        private void rpCreateMethodStub_LanguageSupported(DevExpress.CodeRush.Core.LanguageSupportedEventArgs ea)
        {
            ea.Handled = true;
            switch (ea.LanguageID)
            {
                case "HTML":
                case "HTML/XML":
                case "XML":
                case "XAML":
                case "JavaScript":
                    ea.Handled = false;
                    break;
            }
        }
        #endregion

        #region Additional refacgoring
        #region rpCreateMethodStubAbstract_CheckAvailability
        /// <summary>
        /// Same flow as the plain check, but Abstract mode adds the abstract-type and same-type
        /// qualifier rules.
        /// </summary>
        private void rpCreateMethodStubAbstract_CheckAvailability(object sender, DevExpress.CodeRush.Core.CheckContentAvailabilityEventArgs ea)
        {
            ea.Availability = RefactoringAvailability.NotAvailable;
            InitializeFields();

            if (CodeRush.Language.IsRazorView)
                return;

            ea.Availability = GetAvailability(ea, DeclareMethodMode.Abstract);
        }
        #endregion
        #region rpCreateMethodStubAbstract_Apply
        /// <summary>
        /// Abstract mode reuses the plain hint, since its targeting keys are the same.
        /// </summary>
        private void rpCreateMethodStubAbstract_Apply(object sender, DevExpress.CodeRush.Core.ApplyContentEventArgs ea)
        {
            _DeclareMethodMode = DeclareMethodMode.Abstract;
            tpCreateMethodStub.ShortcutsHint = keyHntDeclareMethod;
            ApplyDeclareMethod(ea);
        }
        #endregion
        #region rpCreateMethodStub_Cancelled
        private void rpCreateMethodStub_Cancelled(object sender, DevExpress.CodeRush.Core.ContentCancelledEventArgs ea)
        {
        }
        #endregion
        #region cpDeclareEventHandler_CheckAvailability
        /// <summary>
        /// Same flow as the plain check; EventHandler mode requires an inferred delegate shape.
        /// </summary>
        private void cpDeclareEventHandler_CheckAvailability(object sender, DevExpress.CodeRush.Core.CheckContentAvailabilityEventArgs ea)
        {
            ea.Availability = RefactoringAvailability.NotAvailable;
            InitializeFields();

            if (CodeRush.Language.IsRazorView)
                return;

            ea.Availability = GetAvailability(ea, DeclareMethodMode.EventHandler);
        }
        #endregion
        #region cpDeclareEventHandler_Apply
        /// <summary>
        /// Switches the picker to the event handler hint before targeting starts.
        /// </summary>
        private void cpDeclareEventHandler_Apply(object sender, DevExpress.CodeRush.Core.ApplyContentEventArgs ea)
        {
            _DeclareMethodMode = DeclareMethodMode.EventHandler;
            tpCreateMethodStub.ShortcutsHint = keyHntDeclareEventHandler;
            ApplyDeclareMethod(ea);
        }
        #endregion
        #endregion
        #endregion
    }
}
