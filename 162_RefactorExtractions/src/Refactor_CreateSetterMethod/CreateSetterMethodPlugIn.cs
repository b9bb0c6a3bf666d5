/*
 * Adds a refactoring that generates a method assigning its single parameter to a field, inserts it
 * into the field's type, and then turns assignments to that field into calls to the new method.
 * The CheckAvailability handler runs a chain of checks on the variable under the caret. For a
 * declaration list such as "int a, b;" it can offer one submenu entry per field that still lacks a
 * setter. Apply resolves the chosen variable and then either starts the target picker, whose
 * TargetSelected handler resumes the work, or applies at once. Applying generates and inserts the
 * method inside one compound action, then gathers references and rewrites them automatically or
 * through the interactive change representor. Private fields carry state between these steps and
 * are reset on SetUp, TearDown, cancel and after each apply.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix;
using DevExpress.ZenmeRix.TextBuffers;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using Constants = DevExpress.ZenmeRix.Constants;

namespace Refactor_CreateSetterMethod {
    /// <summary>
    /// Summary description for CreateSetterMethodPlugIn.
    /// </summary>
    public class CreateSetterMethodPlugIn : StandardPlugIn {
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

        #region UI Localization
        /// <summary>
        /// Replaces the placeholder texts set in InitializeComponent with localized strings. The
        /// action names passed to ChangeBehaviorDescription must match the ActionName values of the
        /// four shortcut rows built there, or those rows keep their placeholder behavior text.
        /// </summary>
        public void LoadUserInterfaceText() {
            rpSetterMethod.Description = DevExpress.Refactor.Core.UI.CreateSetterMethod.Description;
            rpSetterMethod.DisplayName = DevExpress.Refactor.Core.UI.CreateSetterMethod.Name;

            actSetterMethod.Feature = SharedText.Refactoring;
            actSetterMethod.Text = DevExpress.Refactor.Core.UI.CreateSetterMethod.Name;

            keyHntSetterMethod.ChangeBehaviorDescription("Refactor Target Move Up", SharedText.MoveTargetPickerUp);
            keyHntSetterMethod.ChangeBehaviorDescription("Refactor Target Move Down", SharedText.MoveTargetPickerDown);
            keyHntSetterMethod.ChangeBehaviorDescription("Refactor Accept", DevExpress.Refactor.Core.UI.CreateSetterMethod.DeclareAtTarget);
            keyHntSetterMethod.ChangeBehaviorDescription("Refactor Cancel", SharedText.CancelThisRefactoring);

            keyHntSetterMethod.Key = DevExpress.Refactor.Core.UI.ShortCutHint.Key;
            keyHntSetterMethod.Behavior = DevExpress.Refactor.Core.UI.ShortCutHint.Behavior;
            keyHntSetterMethod.UndefinedText = DevExpress.Refactor.Core.UI.ShortCutHint.UndefinedText;
            keyHntSetterMethod.OrText = DevExpress.Refactor.Core.UI.ShortCutHint.OrText;

            keyHntSetterMethod.Title = DevExpress.Refactor.Core.UI.CreateSetterMethod.TargetingTitle;
        }
        #endregion

        #region InitializeComponent
        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CreateSetterMethodPlugIn));
            DevExpress.CodeRush.Core.InsertionPoint insertionPoint1 = new DevExpress.CodeRush.Core.InsertionPoint();
            DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow1 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow2 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow3 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow4 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            this.rpSetterMethod = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            this.actSetterMethod = new DevExpress.CodeRush.PlugInCore.ActionHint(this.components);
            this.tpSetterMethod = new DevExpress.CodeRush.PlugInCore.TargetPicker(this.components);
            this.keyHntSetterMethod = new DevExpress.CodeRush.Core.ShortcutsHint(this.components);
            this.fdBkSetterMethod = new DevExpress.CodeRush.Core.BigFeedback(this.components);
            this.crSetterMethod = new DevExpress.Refactor.Core.InteractiveChangeRepresentor();
            ((System.ComponentModel.ISupportInitialize)(this.rpSetterMethod)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actSetterMethod)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tpSetterMethod)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.crSetterMethod)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpSetterMethod
            // 
            this.rpSetterMethod.ActionHintText = "";
            this.rpSetterMethod.ApplicationSphere.CodeMoving = true;
            this.rpSetterMethod.ApplicationSphere.CodeSimplification = false;
            this.rpSetterMethod.ApplicationSphere.MemberSignature = true;
            this.rpSetterMethod.AutoActivate = false;
            this.rpSetterMethod.AutoUndo = false;
            this.rpSetterMethod.CodeIssueMessage = null;
            this.rpSetterMethod.Description = "$Generates an internal set method for private field.";
            this.rpSetterMethod.NeedsSelection = false;
            this.rpSetterMethod.ParentMenu = null;
            this.rpSetterMethod.ProviderName = "Create Setter Method";
            this.rpSetterMethod.Register = true;
            this.rpSetterMethod.RequiresSubMenuChoice = false;
            this.rpSetterMethod.SupportsAsyncMode = false;
            this.rpSetterMethod.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpSetterMethod_CheckAvailability);
            this.rpSetterMethod.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpSetterMethod_LanguageSupported);
            this.rpSetterMethod.SetUp += new DevExpress.Refactor.Core.SetUpRefactoringEventHandler(this.rpSetterMethod_SetUp);
            this.rpSetterMethod.TearDown += new DevExpress.Refactor.Core.TearDownRefactoringEventHandler(this.rpSetterMethod_TearDown);
            this.rpSetterMethod.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpSetterMethod_Apply);
            // 
            // actSetterMethod
            // 
            this.actSetterMethod.Color = System.Drawing.Color.Red;
            this.actSetterMethod.Feature = null;
            this.actSetterMethod.OptionsPath = null;
            this.actSetterMethod.ResetDisplayCountOnStartup = false;
            this.actSetterMethod.Text = "$Create Setter Method";
            // 
            // tpSetterMethod
            // 
            this.tpSetterMethod.BigHint = null;
            this.tpSetterMethod.Code = null;
            insertionPoint1.ArrowFillColor = System.Drawing.Color.Red;
            insertionPoint1.ArrowFillOpacity = 30;
            insertionPoint1.ArrowLineColor = System.Drawing.Color.Red;
            insertionPoint1.LineColor = System.Drawing.Color.Red;
            insertionPoint1.LineOpacity = 200;
            this.tpSetterMethod.InsertionPoint = insertionPoint1;
            this.tpSetterMethod.IsModalMode = false;
            this.tpSetterMethod.ShortcutsHint = this.keyHntSetterMethod;
            this.tpSetterMethod.TargetSelected += new DevExpress.CodeRush.PlugInCore.TargetSelectedEventHandler(this.tpSetterMethod_TargetSelected);
            this.tpSetterMethod.Canceled += new System.EventHandler(this.tpSetterMethod_Canceled);
            // 
            // keyHntSetterMethod
            // 
            this.keyHntSetterMethod.AnimationSpeed = DevExpress.CodeRush.Core.AnimationSpeed.Normal;
            this.keyHntSetterMethod.Behavior = "Behavior";
            this.keyHntSetterMethod.FeatureDetail = null;
            this.keyHntSetterMethod.Key = "Key";
            shortcutsHintRow1.ActionName = "Refactor Target Move Up";
            shortcutsHintRow1.Behavior = "$Move the target picker <b>up</b>.";
            shortcutsHintRow1.Icon = DevExpress.CodeRush.Core.BehaviorIcon.UpDownArrowsGray;
            shortcutsHintRow1.RowName = "";
            shortcutsHintRow1.RowStyle = DevExpress.CodeRush.Core.RowStyle.NormalWithArrows;
            shortcutsHintRow2.ActionName = "Refactor Target Move Down";
            shortcutsHintRow2.Behavior = "$Move the target picker <b>down</b>.";
            shortcutsHintRow2.Icon = DevExpress.CodeRush.Core.BehaviorIcon.UpDownArrowsGray;
            shortcutsHintRow2.RowName = "";
            shortcutsHintRow2.RowStyle = DevExpress.CodeRush.Core.RowStyle.ContinuationWithArrows;
            shortcutsHintRow3.ActionName = "Refactor Accept";
            shortcutsHintRow3.Behavior = "$<b>Declare Setter Method</b> at the target location.";
            shortcutsHintRow3.Icon = DevExpress.CodeRush.Core.BehaviorIcon.EnterGray;
            shortcutsHintRow3.RowName = "";
            shortcutsHintRow3.RowStyle = DevExpress.CodeRush.Core.RowStyle.NormalWithArrows;
            shortcutsHintRow4.ActionName = "Refactor Cancel";
            shortcutsHintRow4.Behavior = "$<b>Cancel</b> this refactoring.";
            shortcutsHintRow4.Icon = DevExpress.CodeRush.Core.BehaviorIcon.EscGray;
            shortcutsHintRow4.RowName = "";
            shortcutsHintRow4.RowStyle = DevExpress.CodeRush.Core.RowStyle.SeparatedWithArrows;
            this.keyHntSetterMethod.Shortcuts.Add(shortcutsHintRow1);
            this.keyHntSetterMethod.Shortcuts.Add(shortcutsHintRow2);
            this.keyHntSetterMethod.Shortcuts.Add(shortcutsHintRow3);
            this.keyHntSetterMethod.Shortcuts.Add(shortcutsHintRow4);
            this.keyHntSetterMethod.Title = "Create Setter Method -- Targeting";
            this.keyHntSetterMethod.UserGuidePage = null;
            // 
            // fdBkSetterMethod
            // 
            this.fdBkSetterMethod.Text = "$Create Setter Method\r\nCancelled";
            // 
            // crSetterMethod
            // 
            this.crSetterMethod.IsPaused = false;
            this.crSetterMethod.LeaveMarkers = false;
            this.crSetterMethod.Started += new System.EventHandler(this.crSetterMethod_Started);
            this.crSetterMethod.Stopped += new System.EventHandler(this.crSetterMethod_Stopped);
            this.crSetterMethod.PrepareForStart += new DevExpress.CodeRush.PlugInCore.ChangeRepresentorPrepareEventHandler(this.crSetterMethod_PrepareForStart);
            // 
            // CreateSetterMethodPlugIn
            // 
            this.OptionsChanged += new DevExpress.CodeRush.Core.OptionsChangedEventHandler(this.CreateSetterMethodPlugIn_OptionsChanged);
            ((System.ComponentModel.ISupportInitialize)(this.rpSetterMethod)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actSetterMethod)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tpSetterMethod)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.crSetterMethod)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        #endregion

        #region Constructor
        /// <summary>
        /// InitializeComponent must run first, because LoadUserInterfaceText writes into the
        /// components it creates.
        /// </summary>
        public CreateSetterMethodPlugIn() {
            InitializeComponent();
            LoadUserInterfaceText();
        }
        #endregion

        #region private members
        private   System.ComponentModel.IContainer                   components;
        private   DevExpress.Refactor.Core.RefactoringProvider       rpSetterMethod;
        private   DevExpress.CodeRush.PlugInCore.ActionHint          actSetterMethod;
        private   DevExpress.CodeRush.PlugInCore.TargetPicker        tpSetterMethod;
        private   DevExpress.CodeRush.Core.BigFeedback               fdBkSetterMethod;
        private   DevExpress.Refactor.Core.InteractiveChangeRepresentor crSetterMethod;
        private   DevExpress.CodeRush.Core.ShortcutsHint             keyHntSetterMethod;
        /// <summary>
        /// Location chosen in the target picker. Null means no pick has been made yet, which
        /// ExecuteRefactoring and CorrectMethod test for.
        /// </summary>
        private   TargetPickerLocation               _PickerLocation;
        /// <summary>
        /// Loaded lazily by the Options property. Setting it to null forces a reload on the next
        /// access.
        /// </summary>
        private   CreateSetterMethodOptions          _Options;
        /// <summary>
        /// Name range of the inserted setter, which ShowActionHint selects. While it is Empty, no
        /// hint is shown.
        /// </summary>
        private   SourceRange                        _SetterMethodNameRange;
        private   ElementBuilder                     _ElementBuilder;
        private   CodeReplacer                       _CodeReplacer;
        /// <summary>
        /// End of the last variable in the field's declaration list. It is handed to
        /// DeclarationsHelper when the method goes below the field.
        /// </summary>
        private   SourcePoint                        _FieldEndPoint;
        /// <summary>
        /// Variable being refactored. It is chosen by SetActiveVariable and found again by
        /// FindFieldVariable after the inserted method forces a reparse.
        /// </summary>
        private   Variable                           _ActiveVariable;
        /// <summary>
        /// Document from the Apply event. ShowActionHint returns early while it is null.
        /// </summary>
        private   TextDocument                       _Document;
        /// <summary>
        /// Name of the generated method. It is set by GenerateSetterMethod and later used to find
        /// the method, to skip references inside it, and to build the replacement calls.
        /// </summary>
        private   string                             _MethodName;
        private   string                             _FieldName;
        /// <summary>
        /// Name of the field picked from the submenu, or chosen in CheckAvailability when only one
        /// field in a list qualifies. It is cleared after each apply.
        /// </summary>
        private   string                             _SelectedItem;
        #endregion

        #region RefactoringProvider: CheckAvailability handler
        /// <summary>
        /// Rejects a field only when its initializer is an object creation with an object
        /// initializer. A field with no initializer, or with any other expression, passes.
        /// </summary>
        private bool IsValidExpression(Variable variable) {
            InitializedVariable initializedVariable = variable as InitializedVariable;
            if (initializedVariable == null)
                return true;

            Expression expression = initializedVariable.Expression;
            if (expression == null)
                return true;
 
            if (expression is ObjectCreationExpression) {
                ObjectCreationExpression objectCreationExpression = (ObjectCreationExpression)expression;
                if (objectCreationExpression.ObjectInitializer != null)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// The field must sit directly in a class, record, struct, type declaration, interface or
        /// union, and that parent must not be a typedef type declaration.
        /// </summary>
        private bool IsValidParent(Variable variable) {
            if (variable == null)
                return false;

            LanguageElement parent = variable.Parent;
            if (parent == null)
                return false;

            if (parent.ElementType != LanguageElementType.Class && 
                parent.ElementType != LanguageElementType.Record &&
                parent.ElementType != LanguageElementType.Struct && 
                parent.ElementType != LanguageElementType.TypeDeclaration && 
                parent.ElementType != LanguageElementType.Interface && 
                parent.ElementType != LanguageElementType.Union)
                return false;

            TypeDeclaration typeDeclaration = parent as TypeDeclaration;
            if (typeDeclaration != null)
                if (typeDeclaration.IsTypeDef)
                    return false;

            return true;
        }

        /// <summary>
        /// Availability needs an empty selection and the caret inside the field's name, inside its
        /// type, or inside the range GetStartWordRange returns for the variable.
        /// </summary>
        private bool IsValidSelection(RefactoringContext context, Variable variable) {
            if (context == null || variable == null)
                return false;
                 
            if (context.Selection.Exists)
                return false;

            SourcePoint caret = context.Caret.SourcePoint;

            SourceRange variableNameRange = variable.NameRange;
            if (variableNameRange.Contains(caret))
                return true;

            SourceRange variableTypeRange = variable.TypeRange;
            if (variableTypeRange.Contains(caret))
                return true;

            if (CodeRush.Source.GetStartWordRange(variable).Contains(caret))
                return true;

            return false;
        }

        /// <summary>
        /// A variable counts as constant if it is a Const element or an initialized variable
        /// flagged IsConst.
        /// </summary>
        private bool IsConstVariable(Variable variable) {
            if (variable == null)
                return false;

            if (variable is Const)
                return true;

            if (variable is InitializedVariable)
                if (((InitializedVariable)variable).IsConst)
                    return true;

            return false;
        }

        /// <summary>
        /// Builds the expected name from the configured prefix plus the name derived by the
        /// "PropertyNameFromField" string. For example, prefix "Set" and derived name "Count" give
        /// "SetCount". Any method of that name in the enclosing type counts, whatever its
        /// parameters.
        /// </summary>
        private bool IsAlreadyHasSetter(Variable variable) {
            if (variable == null)
                return false;

            string propertyName = CodeRush.Strings.Get("PropertyNameFromField", variable.Name);                     
            string methodName = string.Format("{0}{1}", Options.MethodPrefix, propertyName);
            
            if (FindSetterMethod(variable, methodName) == null)
                return false;                

            return true;
        }

        /// <summary>
        /// Array-typed fields are excluded. A field with no type reference is not treated as an
        /// array.
        /// </summary>
        private bool IsFieldHasArrayType(Variable variable) {
            if (variable == null || variable.MemberTypeReference == null)
                return false;
            
            if (variable.MemberTypeReference.IsArrayType)
                return true;
           
            return false;
        }

        /// <summary>
        /// Walks the whole declaration list from FirstVariable through NextVariable and counts the
        /// fields without a setter. The do-while assumes FirstVariable is not null.
        /// </summary>
        private int GetValidVariablesCount(Variable variable) {
            int count = 0;

            if (variable == null)
                return count;

            Variable var = variable.FirstVariable;
            do {
                if (!IsAlreadyHasSetter(var)) {
                    count++;
                }

                var = var.NextVariable;
            } while (var != null);

            return count;
        }

        private void SetupDisplayName(CheckAvailabilityEventArgs ea, string variableName) {
            if (ea == null || variableName == null)
                return;
           
            string displayName = string.Format("{0}: {1}", DevExpress.Refactor.Core.UI.CreateSetterMethod.Name, variableName);
            ea.MenuCaption = displayName;
            ea.HintCaption = DevExpress.Refactor.Core.UI.CreateSetterMethod.Name;
        }

        /// <summary>
        /// With two or more qualifying fields, one submenu item is added per field. With exactly
        /// one, that field's name goes into _SelectedItem, the menu caption names it, and the
        /// method returns at once. For example, in "int a, b, c;" where b already has a setter, the
        /// count is 2 and the submenu lists a and c. If only c qualifies, there is no submenu and
        /// the caption ends in ": c".
        /// </summary>
        private bool SetupSubMenuItems(CheckAvailabilityEventArgs ea, Variable variable) {
            if (ea == null || variable == null)
                return false;            
 
            int validVariablesCount = GetValidVariablesCount(variable);
            if (validVariablesCount < 1)
                return false;

            Variable temp = variable.FirstVariable;
            do {
                if (!IsAlreadyHasSetter(temp)) {
                    if (validVariablesCount >= 2) {
                        ea.AddSubMenuItem(temp.Name);
                    }
                    else {
                        _SelectedItem = temp.Name;
                        SetupDisplayName(ea, temp.Name);
                        return true;
                    }
                }

                temp = temp.NextVariable;
            } while (temp != null);

            return true;
        }

        /// <summary>
        /// The submenu path applies only when the caret is on the type shared by a declaration
        /// list. Otherwise the single active field just has to lack a setter.
        /// </summary>
        private bool CanCreateSetterMethod(CheckAvailabilityEventArgs ea, Variable variable, LanguageElement active) {
            if (ea == null || variable == null || active == null)
                return false;
          
            if (variable.IsInDeclarationList && active is TypeReferenceExpression)
                return SetupSubMenuItems(ea, variable);

            else if (!IsAlreadyHasSetter(variable))
                return true;
            
            return false;
        }

        /// <summary>
        /// Each failed check returns Unavailable straight away, so the order only affects which
        /// check stops first. An active target picker blocks a second run until the first ends.
        /// </summary>
        private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea, RefactoringContext context) {
            if (!DevExpress.CodeRush.Core.CodeRush.Editor.HasFocus || context == null || tpSetterMethod.IsActive)
                return RefactoringAvailability.Unavailable;

            Variable activeVariable = DeclarationsHelper.GetActiveVariable(context.Element);
            if (activeVariable == null)
                return RefactoringAvailability.Unavailable;

            if (activeVariable.IsReadOnly)
                return RefactoringAvailability.Unavailable;

            if (activeVariable.IsTypeDef)
                return RefactoringAvailability.Unavailable;

            if (activeVariable.IsFixedSizeBuffer)
                return RefactoringAvailability.Unavailable;

            if (activeVariable.IsWithEvents)
                return RefactoringAvailability.Unavailable;

            if (!IsValidParent(activeVariable))
                return RefactoringAvailability.Unavailable;

            if (IsConstVariable(activeVariable))
                return RefactoringAvailability.Unavailable;

            // A type reference that is itself const-qualified also makes the field unsuitable.
            TypeReferenceExpression typeRef = activeVariable.MemberTypeReference;
            if (typeRef != null && 
                typeRef.TypeReferenceType == TypeReferenceType.Normal &&
                typeRef.IsConst)
                return RefactoringAvailability.Unavailable;

            if (!IsValidSelection(context, activeVariable))
                return RefactoringAvailability.Unavailable;

            if (!IsValidExpression(activeVariable))
                return RefactoringAvailability.Unavailable;

            if (IsFieldHasArrayType(activeVariable))
                return RefactoringAvailability.Unavailable;

            if (CanCreateSetterMethod(ea, activeVariable, context.Element))
                return RefactoringAvailability.Available;
          
            return RefactoringAvailability.Unavailable;
        }

        #endregion

        #region RefactoringProvider: Apply handler
        /// <summary>
        /// Uses the field's own type reference when present, otherwise builds one from MemberType.
        /// The expression is rendered in the active language's syntax.
        /// </summary>
        private string GetMethodParamType(Variable variable) {
            if (variable == null)
                return string.Empty;
          
            TypeReferenceExpression expTypeRef = variable.MemberTypeReference;
            if (expTypeRef == null)
                expTypeRef = new TypeReferenceExpression(variable.MemberType);
            else 
                expTypeRef = (TypeReferenceExpression)expTypeRef.Clone();
                    
            return CodeRush.Language.GenerateExpressionCode(expTypeRef);
        }

        /// <summary>
        /// The name comes from _FieldName, not from the argument, so ApplyRefactoring must set
        /// _FieldName first. The field name is turned into a property-style name and then formatted
        /// as a parameter name.
        /// </summary>
        private string GetMethodParamName(Variable variable) {
            if (variable == null)
                return string.Empty;
            
            string paramName = CodeRush.Strings.Get("PropertyNameFromField", _FieldName);
            return CodeRush.Strings.Get("FormatParamName", paramName);
        }

        private Expression GetAssignmentLeftside(Variable variable, string fieldName, string paramName) {
            // When a name is missing, the bare field name is returned without the caret text
            // command.
            if (variable == null || fieldName == string.Empty || paramName == string.Empty)
                return new SnippetExpression(fieldName);

            bool isCaseSensitive = CodeRush.Language.IsCaseSensitive;
            // When the parameter name differs from the field name, the bare field name is
            // unambiguous. When they match, ignoring case if the language does, the field is
            // qualified with the type name for static members and with this/Me
            // otherwise.
            if (String.Compare(fieldName, paramName, !isCaseSensitive) != 0)
                return new SnippetExpression(Constants.TextCommands.Caret + fieldName);

            string activeTypeName = string.Empty;

            // For a static field named "count" in type "Counter" with parameter "count", the left
            // side becomes the caret command, "Counter", the language's PointerAccessOperator and
            // "count". If no type can be found, the type name stays empty and only the operator
            // and field remain.
            if (variable.IsStatic) {
                LanguageElement activeType = variable.GetParentTypeDeclaration(); 
                if (activeType == null)
                    activeType = CodeRush.Source.ActiveType;
                if (activeType != null)
                    activeTypeName = activeType.Name;              
            }
            else {
                ThisReferenceExpression thisReferenceExpression = new ThisReferenceExpression();
                activeTypeName = CodeRush.Language.GenerateElement(thisReferenceExpression);
            }

              return new SnippetExpression(Constants.TextCommands.Caret + activeTypeName + CodeRush.Language.PointerAccessOperator + fieldName);
        }

        /// <summary>
        /// Returns Empty when nothing has been picked. If there is an element below the picked
        /// spot, the picker's Position is used. Otherwise the method goes after the last comment of
        /// the member above, if it has one, or else at the picked SourcePoint.
        /// </summary>
        private SourcePoint GetPositionPointPicker(Variable variable) {         
            if (variable == null)
                return SourcePoint.Empty;
            
            if (_PickerLocation != null && _PickerLocation.SourcePoint != SourcePoint.Empty) {               
                if (_PickerLocation.BottomElement != null)
                     return _PickerLocation.Position;
                
                Member member = _PickerLocation.TopElement as Member;
                if (member != null && member.CommentCount > 0)
                    return member.Comments[member.CommentCount - 1].Range.End; 

                return _PickerLocation.SourcePoint;
            }

            return SourcePoint.Empty;
        }
        
        /// <summary>
        /// Fields inside a union are placed relative to the whole union. An Empty result makes
        /// InsertSetterMethod abort without inserting anything.
        /// </summary>
        private SourcePoint GetMethodInsertionPoint(Variable variable) {
            if (variable == null)
                return SourcePoint.Empty;

            Union union = variable.GetParent(LanguageElementType.Union) as Union;            
          
            switch (Options.MethodPosition) {
                case MemberPosition.Above:
                    if (union != null)
                        return union.Range.Start;
                    else 
                        return DeclarationsHelper.GetPositionPointType(variable);
                case MemberPosition.Below:
                    if (union != null)
                        return union.Range.End;
                    else {
                        // DeclarationsHelper reads FieldEndPoint when computing the Below
                        // position, so it has to be assigned before that call.
                        DeclarationsHelper.FieldEndPoint = _FieldEndPoint;                        
                        return DeclarationsHelper.GetPositionPointBelow(variable);                    
                    }
                case MemberPosition.PickLocation:
                    return GetPositionPointPicker(variable);
                default: 
                    return SourcePoint.Empty;
            }
        }

        /// <summary>
        /// If the field's type resolves to a nested type declared directly inside the field's own
        /// type, that nested type's visibility is used, so the method is no more visible than its
        /// parameter type. For example, a field of private nested type Node in class List gets a
        /// private setter. In every other case the visibility comes from the options.
        /// </summary>
        private MemberVisibility GetSetterMethodVisibility(Variable variable) {
            if (variable != null) {
                TypeReferenceExpression typeRef = variable.MemberTypeReference;
                if (typeRef != null) {
                    ITypeElement type = typeRef.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
                    if (type != null && type.IsNestedType) {
                        ITypeElement parentType = variable.GetParentTypeDeclaration() as ITypeElement;
                        if (parentType != null) {
                            if (type.ParentType != null && parentType.FullName == type.ParentType.FullName) {
                                return type.Visibility;
                            }
                        }
                    }
                }
            }

            return DeclarationsHelper.GetMethodVisibility(Options.MethodVisibility);
        }

        private Assignment GetAssignment(Variable variable, string paramName) {
            if (variable == null)
                return null;

            Assignment assignment = new Assignment();
            Expression leftEx = GetAssignmentLeftside(variable, _FieldName, paramName);
            SnippetExpression rightEx = new SnippetExpression(paramName);
            assignment.LeftSide = leftEx;
            assignment.Expression = rightEx;

            return assignment;
        }

        /// <summary>
        /// When the method goes below the field, or at a picked spot with nothing beneath it, a
        /// line break is added in front and the trailing line terminator is removed. Picked spots
        /// with an element below keep the text as generated.
        /// </summary>
        private string CorrectMethod(string method) {
            if (method == string.Empty)
                return string.Empty;

            if (Options.MethodPosition == MemberPosition.Below || 
               (_PickerLocation != null && _PickerLocation.BottomElement == null))
                return "\r\n" + CodeRush.StrUtil.RemoveLastLineTerminator(method);
            
            return method;
        }

        /// <summary>
        /// The method copies the field's static flag and holds exactly one parameter and one
        /// assignment statement. The text is rendered in the active language before line breaks are
        /// adjusted.
        /// </summary>
        private string GenerateSetterMethod(Variable variable, string methodName, string paramName, string paramType) {
            if (variable == null || methodName == null || paramName == null || paramType == null)
                return string.Empty;
           
            Method method = new Method(methodName);
            method.MethodType = MethodTypeEnum.Normal;
            method.IsStatic = variable.IsStatic;
            method.Visibility = GetSetterMethodVisibility(variable);
            method.Parameters.Add(new Param(paramType, paramName));
            method.AddNode(GetAssignment(variable, paramName));

            return CorrectMethod(CodeRush.Language.GenerateElement(method));
        }

        private string GenerateSetterMethod(Variable variable) {
            if (variable == null)
                return string.Empty;

            // Storing _MethodName here is a needed side effect, because FindSetterMethod,
            // IsReferenceInSetterMethod and GetReplaceText all read it later.
            string methodName = _MethodName = DeclarationsHelper.GetMethodName(variable, Options.MethodPrefix);
            string paramType = GetMethodParamType(variable);
            string paramName = GetMethodParamName(variable);

            return GenerateSetterMethod(variable, methodName, paramName, paramType);
        }

        private void InsertSetterMethod(Variable variable, string method) {
            TextDocument document = CodeRush.Documents.ActiveTextDocument;
            if (document == null || variable == null || method == string.Empty)
                return;

            // The point is bound to the code so it follows the field's name when text is inserted
            // above it. The marker is dropped at that tracked position and the binding is removed
            // afterwards.
            SourcePoint caretSelectPoint = variable.NameRange.Start; 
            caretSelectPoint.BindToCode(document);

            SourcePoint point = GetMethodInsertionPoint(variable);
            if (point == SourcePoint.Empty)
                return;

            SourceRange insertedRange = document.ExpandText(point, method);
            // Formatting reaches one line past the inserted range, so the line after the new
            // method is formatted as well.
            document.Format(new SourceRange(insertedRange.Start.Line, insertedRange.Start.Offset, insertedRange.End.Line + 1, insertedRange.End.Offset));

            CodeRush.Markers.Drop(document, caretSelectPoint, MarkerStyle.Error, 0, false, true);          
            caretSelectPoint.RemoveAllBindings();
        }

        /// <summary>
        /// Finds the field in the declaration list whose name matches the submenu choice. If none
        /// matches, or the field is not in a list, it falls back to the active variable.
        /// </summary>
        private Variable GetActiveVariableByName(LanguageElement active, string selectedItem) {
            Variable activeVariable = DeclarationsHelper.GetActiveVariable(active);
            if (active == null || selectedItem == null)
                return activeVariable;

            if (!activeVariable.IsInDeclarationList) {
                return activeVariable;
            }
                     
            Variable firstVariable = activeVariable.FirstVariable;
            do {
                if (firstVariable.Name == selectedItem) {
                    return firstVariable;
                }
                firstVariable = firstVariable.NextVariable;
            } while (firstVariable != null);

            return activeVariable;
        }

        /// <summary>
        /// Only direct child nodes of the active type are searched, by name. A field nested deeper,
        /// such as inside a union, is not found and leaves _ActiveVariable null.
        /// </summary>
        private Variable FindFieldVariable() {
            LanguageElement activeType = CodeRush.Source.ActiveType;
            if (activeType == null)
                return null;

            for (int i = 0; i < activeType.NodeCount; i++) {
                Variable variable = activeType.Nodes[i] as Variable;
                if (variable != null && variable.Name == _FieldName)
                    return variable;
            }

            return null;
        }

        /// <summary>
        /// Looks for a method of that name among the direct children of the enclosing type
        /// declaration. The first match wins.
        /// </summary>
        private Method FindSetterMethod(LanguageElement active, string methodName) {
            if (active == null || methodName == null)
                return null;

            LanguageElement activeType = active.GetParentTypeDeclaration();
            if (activeType == null)
                return null;

            for (int i = 0; i < activeType.NodeCount; i++) {
                Method method = activeType.Nodes[i] as Method;
                if (method != null && method.Name == methodName)
                    return method;
            }

            return null;
        }

        private Method FindSetterMethod() {
            return FindSetterMethod(_ActiveVariable, _MethodName);
        }

        /// <summary>
        /// Reparses first, so the newly inserted method appears in the source tree. The field is
        /// looked up again by name, and the method's name range is recorded for ShowActionHint.
        /// </summary>
        private void PrepareForReplacement() {
            CodeRush.Source.ParseIfTextChanged();

            _ActiveVariable = FindFieldVariable();

            Method setterMethod = FindSetterMethod();
            if (setterMethod != null)
                _SetterMethodNameRange = setterMethod.NameRange;
        }

        private void ReplaceReferencesAutomatic() {
            if (_CodeReplacer == null)
                return;

            _CodeReplacer.ExecuteAllChanges();
        }

        private void ReplaceReferencesManual() {
            if (_CodeReplacer == null)
                return;

            crSetterMethod.Start();
        }

        /// <summary>
        /// With the Destroy option, no references are rewritten. Otherwise the tree is refreshed,
        /// the changes are collected, and they are then applied at once or walked through
        /// interactively.
        /// </summary>
        private void ReplaceReferences() {
            if (Options.ReplaceMethod == ReplaceMethod.Destroy)
                return;

            PrepareForReplacement();

            _CodeReplacer = GetCodeReplacer();      
            if (_CodeReplacer == null) 
                return;

            if (Options.ReplaceMethod == ReplaceMethod.Automatic)
                ReplaceReferencesAutomatic();            
            else if (Options.ReplaceMethod == ReplaceMethod.Interactive)
                ReplaceReferencesManual();  
        }

        /// <summary>
        /// A reference is skipped when its text appears, as a substring, in any entry of the
        /// containing method's Handles list.
        /// </summary>
        private bool IsReferenceInHandlesMethod(LanguageElement reference) {
            if (reference == null)
                return false;

            Method method = reference.GetParentMethod();
            if (method != null) {
                StringCollection handles = method.Handles;
                for (int i = 0; i < handles.Count; i++) {
                    if (handles[i].IndexOf(reference.ToString()) != -1)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Fields passed by out or ref cannot be replaced with a method call, so they are skipped.
        /// </summary>
        private bool IsReferenceInArgumentDirection(LanguageElement reference) {
            if (reference == null)
                return false;

            LanguageElement parent = reference.Parent;
            if (parent == null)
                return false;

            if (parent is ArgumentDirectionExpression) {
                ArgumentDirectionExpression ada = (ArgumentDirectionExpression)parent;
                if (ada.Direction == ArgumentDirection.Out || ada.Direction == ArgumentDirection.Ref)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Looks at the nearest enclosing assignment at any depth and ignores references on its
        /// left side. An assignment whose two sides have the same name, such as "x = x", is treated
        /// as self-assignment and skipped. If both sides are qualified, the qualifiers must match
        /// too, so "this.x = this.x" is skipped but "this.x = other.x" is not. If only one side is
        /// qualified, it is not self-assignment.
        /// </summary>
        private bool IsReferenceSelfInitialized(LanguageElement reference) {
            if (reference == null)
                return false;

            
            Assignment assignment = reference.GetParent(LanguageElementType.Assignment) as Assignment;
            if (assignment == null)
                return false;

            Expression leftEx = assignment.LeftSide;
            Expression rightEx = assignment.Expression;
            if (leftEx == null || rightEx == null)
                return false;

            if (leftEx.Range.Contains(reference.Range))
                return false;

            if (leftEx.Name == rightEx.Name) {
                if (leftEx is IWithSource && rightEx is IWithSource) {
                    Expression leftSource = ((IHasQualifier)leftEx).Source;
                    Expression rightSource = ((IHasQualifier)rightEx).Source;

                    if (leftSource == null && rightSource != null)
                        return false;

                    if (leftSource != null && rightSource == null)
                        return false;

                    if (leftSource == null && rightSource == null)
                        return true;

                    bool isSelf = (leftSource.Name == rightSource.Name);
                    return isSelf;                    
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Keeps the new setter's own assignment to the field from being rewritten into a call to
        /// itself. The check is by method name only.
        /// </summary>
        private bool IsReferenceInSetterMethod(LanguageElement reference) {
            if (reference == null)
                return false;

            Method method = reference.GetParentMethod();
            if (method != null && method.Name == _MethodName)
                return true;

            return false;
        }

        /// <summary>
        /// Assignments inside struct constructors stay direct, since those constructors must assign
        /// the fields themselves.
        /// </summary>
        private bool IsReferenceInStructConstructor(LanguageElement reference) {
            if (reference == null)
                return false;

            if (reference.GetParentTypeDeclaration() is Struct) {
                Method method = reference.GetParentMethod();
                return method != null && method.IsConstructor;
            }

            return false;
        }

        /// <summary>
        /// A reference is rewritten only if it passes all five exclusions.
        /// </summary>
        private bool IsValidReference(LanguageElement reference) {
            if (reference == null)
                return false;

            if (IsReferenceInSetterMethod(reference))
                return false;

            if (IsReferenceInHandlesMethod(reference))
                return false;
            
            if (IsReferenceInArgumentDirection(reference))
                return false;

            if (IsReferenceInStructConstructor(reference))
                return false;

            if (IsReferenceSelfInitialized(reference))
                return false;

            return true;
        }

        private Expression GetSetterMethodArgument(Assignment assignment) {
            // A plain "=" passes its right side through unchanged. A null assignment yields an
            // empty snippet.
            Expression expr = new SnippetExpression(string.Empty);
            if (assignment == null)
                return expr;
           
            expr = assignment.Expression;
            SourceTextRange assignOp = assignment.Operator;
            // A compound operator such as "+=" turns into a binary expression on the field. For
            // example, "x += 5" becomes the argument "x + 5". The trailing "=" is dropped, so a
            // multi-character operator like "<<=" yields "<<".
            if (assignOp.Text.Length > 1) {
                expr = new BinaryOperatorExpression(new SnippetExpression(_FieldName), assignOp.Text.Substring(0, assignOp.Text.Length - 1), assignment.Expression);
            }

            return expr;
        }

        /// <summary>
        /// Only references whose direct parent is an assignment to the field produce text. Reads
        /// and other uses return empty and are later dropped. For example, "count = 5" becomes a
        /// call to the setter with the argument 5, without a line terminator.
        /// </summary>
        private string GetReplaceText(LanguageElement reference) {
            if (reference == null)
                return string.Empty;

            Assignment assignment = reference.Parent as Assignment;
            if (assignment == null)
                return string.Empty;

            if (assignment.LeftSide != null)
                if (assignment.LeftSide.Name != _FieldName)
                    return string.Empty;

            _ElementBuilder = CodeRush.Language.GetActiveElementBuilder();
            MethodCall methodCall = _ElementBuilder.BuildMethodCall(_MethodName);
            Expression methodArgument = GetSetterMethodArgument(assignment);
            methodCall.Arguments.Add(methodArgument);
            
            return CodeRush.StrUtil.RemoveLastLineTerminator(CodeRush.Language.GenerateElement(methodCall));        
        }

        private SetTextChange GetTextChange(DocChangeElement docChange, LanguageElement reference) {
            if (docChange == null || reference == null || reference.Parent == null)
                return null;

            // The range runs from the start of the field's name to the end of the assignment, so
            // any qualifier stays in place. For example, "this.count = 5" becomes "this." followed
            // by the setter call.
            SourceRange replaceRange = new SourceRange(reference.NameRange.Start, reference.Parent.Range.End);
            string replaceText = GetReplaceText(reference);
            if (replaceRange == SourceRange.Empty || replaceText == null || replaceText == string.Empty)
                return null;

            return new SetTextChange(docChange, replaceRange, replaceText);
        }

        /// <summary>
        /// Open files are edited through their TextDocument, and files without one through a source
        /// file proxy. Null is returned when the reference yields no text change, so reads add
        /// nothing to the replacer.
        /// </summary>
        private DocChangeElement GetDocChangeElement(LanguageElement element) {
            DocChangeElement docChange = null;
            if (element == null)
                return docChange;

            if (element.Document == null) {
                docChange = new DocChangeElement(SourceModelUtils.GetSourceFileProxy(element));
            }
            else {
                docChange = new DocChangeElement((TextDocument)element.Document);
            }

            SetTextChange setTextChange = GetTextChange(docChange, element);
            if (setTextChange == null)
                return null;

            docChange.AddChange(setTextChange);
            return docChange;
        }

        /// <summary>
        /// A private field outside a union is searched only within its own type. Any other field is
        /// searched across the whole solution.
        /// </summary>
        private LanguageElement GetFieldScope() {
            if (_ActiveVariable == null)
                return null;

            if (_ActiveVariable.Visibility == MemberVisibility.Private && !(_ActiveVariable.Parent is Union)) 
                return _ActiveVariable.GetParentTypeDeclaration();

            return _ActiveVariable.Solution as LanguageElement;
        }

        /// <summary>
        /// The replacer is returned even when it holds no changes. In that case the action hint is
        /// shown right away, because no later step would show it.
        /// </summary>
        private CodeReplacer GetCodeReplacer(LanguageElementCollection references) {
            if (references == null || references.Count == 0) 
                return null;

            bool validReferenceExists = false;
            CodeReplacer cr = new CodeReplacer();
  
            for (int i = 0; i < references.Count; i++) {
                LanguageElement reference = references[i];
                if (reference != null && IsValidReference(reference)) {
                    DocChangeElement docChange = GetDocChangeElement(reference);
                    if (docChange != null) {
                        validReferenceExists = true;
                        cr.AddChangeElement(docChange);
                    }
                }
            }
                         
            if (!validReferenceExists) {
                ShowActionHint();
            }
            
            return cr;
        }

        /// <summary>
        /// Returns null when there is no field, no scope or no reference, which makes
        /// ReplaceReferences stop.
        /// </summary>
        private CodeReplacer GetCodeReplacer() {
            if (_ActiveVariable == null)
                return null;

            LanguageElement fieldScope = GetFieldScope();
            if (fieldScope == null)
                return null;

            IElementCollection references = _ActiveVariable.FindAllReferences(fieldScope);
            if (references == null || references.Count == 0)
                return null;

            LanguageElementCollection languageElements = references.ToLanguageElementCollection();
            if (languageElements == null || languageElements.Count == 0)
                return null;

            return GetCodeReplacer(languageElements);
        }

        /// <summary>
        /// The picker is anchored at the first variable of the declaration list, or at the union
        /// itself when the field belongs to an unnamed union.
        /// </summary>
        private void StartTargetPicker(LanguageElement element) {
            if (element == null)
                return;
        
            _PickerLocation = null;
            LanguageElement firstVarInList = DeclarationsHelper.GetFirstVariableFromList(element);                
            if (element.Parent is Union && CodeRush.StrUtil.IsNullOrEmpty(element.Parent.Name))
                firstVarInList = element.Parent;
            
            tpSetterMethod.Start(CodeRush.TextViews.Active, firstVarInList ?? element);
        }

        /// <summary>
        /// Generating and inserting the method are grouped into one compound action, which is
        /// closed in the finally block even if an exception is thrown. Reference replacement runs
        /// after that action is closed, so it is not part of that group.
        /// </summary>
        private void ApplyRefactoring(Variable variable) {
            if (variable == null)
                return;
        
            _FieldName = variable.Name;
            _FieldEndPoint = DeclarationsHelper.GetLastVariableFromList(variable).Range.End;

            ICompoundAction cm = CodeRush.TextBuffers.NewMultiFileCompoundAction(rpSetterMethod.DisplayName, true);
            try {
                string method = GenerateSetterMethod(variable);
                InsertSetterMethod(variable, method);
            }
            finally {
                cm.Close();
            }

            ReplaceReferences();
        }

        private void InitializePicker() {
            _ActiveVariable = null;
            _PickerLocation = null;
        }

        /// <summary>
        /// Clearing _Options makes the next Options access reload settings from the options page.
        /// </summary>
        private void InitializeFields() {
            _Options = null;
            _Document = null;
            _ElementBuilder = null;
            _FieldName = string.Empty;
            _MethodName = string.Empty;
            _FieldEndPoint = SourcePoint.Empty;
            _SetterMethodNameRange = SourceRange.Empty;
        }

        /// <summary>
        /// Needs a recorded document and method name range. It switches to the recorded document if
        /// another one is active, then selects the setter's name in that document's view.
        /// </summary>
        private void ShowActionHint() {
            if (_Document == null || _SetterMethodNameRange == SourceRange.Empty || CodeRush.Documents.ActiveTextDocument == null)
                return;

            if (CodeRush.Documents.ActiveTextDocument.FullName != _Document.FullName)               
                _Document.Activate();
                            
            TextView view = _Document.ActiveView;
            if (view != null)  
                view.Selection.Set(_SetterMethodNameRange.End, _SetterMethodNameRange.Start);
        }

        /// <summary>
        /// In Interactive mode the hint is shown instead by crSetterMethod_Stopped, once the user
        /// has finished. The finally block clears the submenu choice, deactivates the provider and
        /// resets picker state even if applying fails.
        /// </summary>
        private void ApplyAndDeactiveRefactoring() {
            try {
                ApplyRefactoring(_ActiveVariable);
                
                if (Options.ReplaceMethod != ReplaceMethod.Interactive) 
                    ShowActionHint();
            }
            finally {
                _SelectedItem = string.Empty;
                rpSetterMethod.Deactivate();  
                InitializePicker();
            }
        }

        private void SetActiveVariable(LanguageElement active) {
            if (active == null)  
                return;
            
            // A submenu choice only matters when the refactoring starts from the type shared by a
            // declaration list.
            if (active is TypeReferenceExpression && !CodeRush.StrUtil.IsNullOrEmpty(_SelectedItem))  {
                _ActiveVariable = GetActiveVariableByName(active, _SelectedItem);  
                return;
            }              
            
            _ActiveVariable = DeclarationsHelper.GetActiveVariable(active);
                        
            // Steps forward through the declaration list past fields that already have a setter,
            // capped at ten steps.
            int forCheck = 10;   
            while (IsAlreadyHasSetter(_ActiveVariable) && forCheck > 0) {
               forCheck--;
               _ActiveVariable = _ActiveVariable.NextVariable;
            }            
        }

        /// <summary>
        /// If the options say to pick a location and none is known yet, the provider is activated
        /// and the target picker started, and the work resumes in tpSetterMethod_TargetSelected.
        /// When called from Apply, _PickerLocation has just been reset to null, so in the other
        /// case the provider is activated here before applying.
        /// </summary>
        private void ExecuteRefactoring(LanguageElement active) {
            if (active == null)
                return;

            SetActiveVariable(active);
           
            if (Options.MethodPosition == MemberPosition.PickLocation && 
               (_PickerLocation == null ||_PickerLocation.SourcePoint == SourcePoint.Empty) ) {
                rpSetterMethod.Activate();
                StartTargetPicker(_ActiveVariable);
                return;
            }
                    
            if (_PickerLocation == null) {
                rpSetterMethod.Activate();
            }

            ApplyAndDeactiveRefactoring();
        }
        #endregion

        #region Options
        private  void LoadOptions() {
            _Options = OptCreateSetterMethod.LoadOptions();
        }

        /// <summary>
        /// Loads the options on first use, or after anything has reset _Options to null.
        /// </summary>
        public CreateSetterMethodOptions Options {
            get { 
                if (_Options == null) 
                    LoadOptions();
  
                return _Options; 
            }
        }
        #endregion

        #region Events
        #region RefactoringProvider: CheckAvailability handler
        private void rpSetterMethod_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
            RefactoringContext context = new RefactoringContext(ea);
            ea.Availability = GetAvailability(ea, context);
        }
        #endregion

        #region RefactoringProvider: Apply handler
        /// <summary>
        /// Resets picker state before each run and keeps the event's document for ShowActionHint. A
        /// chosen submenu item replaces any name stored during CheckAvailability.
        /// </summary>
        private void rpSetterMethod_Apply(object sender, ApplyRefactoringEventArgs ea) {
            InitializePicker();
            _Document = ea.TextDocument;

            if (ea.SelectedSubMenuItem != null)
                _SelectedItem = ea.SelectedSubMenuItem.Name;

             ExecuteRefactoring(ea.Element); 
        }
        #endregion

        #region RefactoringProvider: SetUp handler
        private void rpSetterMethod_SetUp(object sender, SetUpRefactoringEventArgs ea) {
            InitializeFields();
        }
        #endregion

        #region RefactoringProvider: TearDown handler
        private void rpSetterMethod_TearDown(object sender, TearDownRefactoringEventArgs ea) {
            InitializeFields();
        }
        #endregion

        #region TargetPicker: Canceled handler
        /// <summary>
        /// Cancelling the picker deactivates the provider and clears all per-run state, so nothing
        /// is inserted.
        /// </summary>
        private void tpSetterMethod_Canceled(object sender, EventArgs e) {
            rpSetterMethod.Deactivate();  
            InitializeFields();
            InitializePicker();
        }
        #endregion

        #region TargetPicker: TargetSelected handler
        /// <summary>
        /// Records the chosen location, which GetPositionPointPicker and CorrectMethod read, then
        /// applies the refactoring.
        /// </summary>
        private void tpSetterMethod_TargetSelected(object sender, TargetSelectedEventArgs ea) {
            _PickerLocation = ea.Location;        
            ApplyAndDeactiveRefactoring();            
        }
        #endregion

        #region OptionsChanged handler
        /// <summary>
        /// Options are reloaded only when this refactoring's own options page changed.
        /// </summary>
        private void CreateSetterMethodPlugIn_OptionsChanged(OptionsChangedEventArgs ea) {
            if (ea.OptionsPages.Contains(typeof(OptCreateSetterMethod)))
                LoadOptions();            
        }
        #endregion

        #region InteractiveChangeRepresentor: PrepareForStart handler
        /// <summary>
        /// Hands the changes collected by GetCodeReplacer to the interactive representor when it
        /// starts.
        /// </summary>
        private void crSetterMethod_PrepareForStart(object sender, out DevExpress.CodeRush.Core.Replacement.IDocChangeElementCollection docChanges) {
             docChanges = _CodeReplacer.ValidDocChangeElements;
        }
        #endregion

        #region InteractiveChangeRepresentor: Started handler
        private void crSetterMethod_Started(object sender, EventArgs e) {
        }
        #endregion

        #region InteractiveChangeRepresentor: Stopped handler

        /// <summary>
        /// Once interactive replacement ends, the replacer is released and the new setter's name is
        /// selected.
        /// </summary>
        private void crSetterMethod_Stopped(object sender, EventArgs e) {
            _CodeReplacer = null;
            ShowActionHint();
        }
        #endregion

        #region LanguageSupported
        /// <summary>
        /// The refactoring is offered for every language except JavaScript.
        /// </summary>
        private void rpSetterMethod_LanguageSupported(DevExpress.CodeRush.Core.LanguageSupportedEventArgs ea) {
            ea.Handled = !CodeRush.Language.IsJavaScriptLanguage(ea.LanguageID);
        }
        #endregion

        #endregion
    }
}
