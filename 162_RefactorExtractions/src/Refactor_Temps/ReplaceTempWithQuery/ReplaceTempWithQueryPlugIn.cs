/*
 * Offers a refactoring that replaces a local variable with a call to a newly declared method or
 * property that returns the variable's initializing expression. The provider's CheckAvailability
 * handler runs a chain of checks on the declaration, its initializer and its references, and marks
 * the refactoring available only when every check passes. Apply stores the variable and
 * initializer in fields and builds the refactoring info. It then either inserts straight into ASP
 * script code or starts a modal target picker, whose selection runs ApplyRefactoring around
 * RefactoringLogic.Apply and clears the fields afterwards. PreparePreview and HidePreview build
 * and remove a painted preview, and the editor paint event is subscribed only while a preview
 * exists.
 */
using DevExpress.Refactor.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Common;
using System;
using System.ComponentModel;
using System.Collections;
using DevExpress.CodeRush.PlugInCore;
using Refactor_CreateMethodContract;
using DevExpress.CodeRush.Core.Replacement;


namespace Refactor_Temps.ReplaceTempWithQuery {
    /// <summary>
    /// Refactoring provider plug-in whose handlers share three cached fields (_Variable,
    /// _Initialiser, _RefactoringInfo); these hold meaningful values only between an Apply or
    /// PreparePreview call and the matching picker selection, picker cancel or HidePreview.
    /// </summary>
    public class ReplaceTempWithQueryPlugIn : StandardPlugIn {
        private TargetPicker tpPicker;
        private ActionHint achHint;
        private System.ComponentModel.IContainer components;
        private BigHint bigHint;
        private RefactoringProvider rpReplaceTempWithQuery;
        private BigFeedback fdbkReplaceTempWithQueryCancelled;
        private DevExpress.CodeRush.Core.ShortcutsHint keyHntReplaceTempWithMethod;
        /// <summary>
        /// Local variable being refactored, filled by InitializeVariable and reset by
        /// CleanUpVariables; Refactor re-initializes it when it is null.
        /// </summary>
        private DevExpress.CodeRush.StructuralParser.Variable _Variable = null;
        /// <summary>
        /// Expression that becomes the body of the generated query; null when the variable has no
        /// usable initializer, which makes Refactor do nothing.
        /// </summary>
        private DevExpress.CodeRush.StructuralParser.Expression _Initialiser = null;

        private DevExpress.CodeRush.Core.ShortcutsHint keyHntReplaceTempWithProperty;
        #region Constructors and Destructors
        /// <summary>
        /// InitializeComponent must run first because LoadUserInterfaceText writes to the provider,
        /// hint and picker components it creates; reversing the calls would dereference null
        /// fields.
        /// </summary>
        public ReplaceTempWithQueryPlugIn() {
            InitializeComponent();	 //******** Must be called for design support to initialize components ******** 
            LoadUserInterfaceText(); //******** If you work in non-English, please overwrite this method using the Localization tool ********
        }
        /// <summary>
        /// Replaces the designer's placeholder texts with the UI resource strings; the two shortcut
        /// hints get the same rows except for the Accept row, which describes declaring a method
        /// for one and a property for the other.
        /// </summary>
        public void LoadUserInterfaceText() {
            rpReplaceTempWithQuery.Description = DevExpress.Refactor.Core.UI.ReplaceTempWithQuery.Description;
            rpReplaceTempWithQuery.DisplayName = DevExpress.Refactor.Core.UI.ReplaceTempWithQuery.Name;
            achHint.Feature = SharedText.Refactoring;
            achHint.Text = DevExpress.Refactor.Core.UI.ReplaceTempWithQuery.Name;

            keyHntReplaceTempWithMethod.Title = DevExpress.Refactor.Core.UI.ReplaceTempWithQuery.Name;
            // The first argument must match an ActionName of a row added in InitializeComponent,
            // or no row description is changed.
            keyHntReplaceTempWithMethod.ChangeBehaviorDescription("Refactor Target Move Up", SharedText.MoveTargetPickerUp);
            keyHntReplaceTempWithMethod.ChangeBehaviorDescription("Refactor Target Move Down", SharedText.MoveTargetPickerDown);
            keyHntReplaceTempWithMethod.ChangeBehaviorDescription("Refactor Accept", DevExpress.Refactor.Core.UI.ReplaceTempWithQuery.DeclarateMethodAtTargetLocation);
            keyHntReplaceTempWithMethod.ChangeBehaviorDescription("Refactor Cancel", SharedText.CancelThisRefactoring);
            keyHntReplaceTempWithMethod.Key = DevExpress.Refactor.Core.UI.ShortCutHint.Key;
            keyHntReplaceTempWithMethod.Behavior = DevExpress.Refactor.Core.UI.ShortCutHint.Behavior;
            keyHntReplaceTempWithMethod.UndefinedText = DevExpress.Refactor.Core.UI.ShortCutHint.UndefinedText;
            keyHntReplaceTempWithMethod.OrText = DevExpress.Refactor.Core.UI.ShortCutHint.OrText;

            bigHint.Feature = SharedText.Refactoring;
            bigHint.Title = DevExpress.Refactor.Core.UI.ReplaceTempWithQuery.Name;
            bigHint.Text = DevExpress.Refactor.Core.UI.ReplaceTempWithQuery.BigHintText;

            keyHntReplaceTempWithProperty.Title = DevExpress.Refactor.Core.UI.ReplaceTempWithQuery.Name;
            keyHntReplaceTempWithProperty.ChangeBehaviorDescription("Refactor Target Move Up", SharedText.MoveTargetPickerUp);
            keyHntReplaceTempWithProperty.ChangeBehaviorDescription("Refactor Target Move Down", SharedText.MoveTargetPickerDown);
            keyHntReplaceTempWithProperty.ChangeBehaviorDescription("Refactor Accept", DevExpress.Refactor.Core.UI.ReplaceTempWithQuery.DeclaratePropertyAtTargetLocation);
            keyHntReplaceTempWithProperty.ChangeBehaviorDescription("Refactor Cancel", SharedText.CancelThisRefactoring);
            keyHntReplaceTempWithProperty.Key = DevExpress.Refactor.Core.UI.ShortCutHint.Key;
            keyHntReplaceTempWithProperty.Behavior = DevExpress.Refactor.Core.UI.ShortCutHint.Behavior;
            keyHntReplaceTempWithProperty.UndefinedText = DevExpress.Refactor.Core.UI.ShortCutHint.UndefinedText;
            keyHntReplaceTempWithProperty.OrText = DevExpress.Refactor.Core.UI.ShortCutHint.OrText;
        }
        public override void InitializePlugIn() {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn() {
            base.FinalizePlugIn();
        }
        #endregion
        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReplaceTempWithQueryPlugIn));
            DevExpress.CodeRush.Core.InsertionPoint insertionPoint1 = new DevExpress.CodeRush.Core.InsertionPoint();
            DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow1 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow2 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow3 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow4 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow5 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow6 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow7 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow8 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            this.rpReplaceTempWithQuery = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            this.tpPicker = new DevExpress.CodeRush.PlugInCore.TargetPicker(this.components);
            this.keyHntReplaceTempWithMethod = new DevExpress.CodeRush.Core.ShortcutsHint(this.components);
            this.bigHint = new DevExpress.CodeRush.PlugInCore.BigHint(this.components);
            this.achHint = new DevExpress.CodeRush.PlugInCore.ActionHint(this.components);
            this.fdbkReplaceTempWithQueryCancelled = new DevExpress.CodeRush.Core.BigFeedback(this.components);
            this.keyHntReplaceTempWithProperty = new DevExpress.CodeRush.Core.ShortcutsHint(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpReplaceTempWithQuery)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tpPicker)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bigHint)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.achHint)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpReplaceTempWithQuery
            // 
            this.rpReplaceTempWithQuery.ActionHintText = "";
            this.rpReplaceTempWithQuery.AutoActivate = true;
            this.rpReplaceTempWithQuery.AutoUndo = false;
            this.rpReplaceTempWithQuery.CodeIssueMessage = null;
            this.rpReplaceTempWithQuery.Description = "$Replaces each reference to this local variable with a call to an extracted method" +
                ", which returns the initial value assigned to this local.";
            this.rpReplaceTempWithQuery.Image = ((System.Drawing.Bitmap)(resources.GetObject("rpReplaceTempWithQuery.Image")));
            this.rpReplaceTempWithQuery.NeedsSelection = false;
            this.rpReplaceTempWithQuery.ProviderName = "Replace Temp with Query";
            this.rpReplaceTempWithQuery.Register = true;
            this.rpReplaceTempWithQuery.RequiresSubMenuChoice = false;
            this.rpReplaceTempWithQuery.SupportsAsyncMode = false;
            this.rpReplaceTempWithQuery.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpReplaceTempWithQuery_CheckAvailability);
            this.rpReplaceTempWithQuery.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpReplaceTempWithQuery_LanguageSupported);
            this.rpReplaceTempWithQuery.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpReplaceTempWithQuery_Execute);
            this.rpReplaceTempWithQuery.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpReplaceTempWithQuery_PreparePreview);
            this.rpReplaceTempWithQuery.HidePreview += new DevExpress.Refactor.Core.HideRefactoringPreviewEventHandler(this.rpReplaceTempWithQuery_HidePreview);
            // 
            // tpPicker
            // 
            this.tpPicker.BigHint = null;
            this.tpPicker.Code = null;
            insertionPoint1.ArrowFillColor = System.Drawing.Color.Red;
            insertionPoint1.ArrowFillOpacity = ((short)(30));
            insertionPoint1.ArrowLineColor = System.Drawing.Color.Red;
            insertionPoint1.LineColor = System.Drawing.Color.Red;
            insertionPoint1.LineOpacity = ((short)(200));
            this.tpPicker.InsertionPoint = insertionPoint1;
            this.tpPicker.IsModalMode = true;
            this.tpPicker.ShortcutsHint = this.keyHntReplaceTempWithMethod;
            this.tpPicker.ShowHint = true;
            this.tpPicker.TargetSelected += new DevExpress.CodeRush.PlugInCore.TargetSelectedEventHandler(this.tpPicker_TargetSelected);
            this.tpPicker.Canceled += new System.EventHandler(this.tpPicker_Canceled);
            // 
            // keyHntReplaceTempWithMethod
            // 
            this.keyHntReplaceTempWithMethod.AnimationSpeed = DevExpress.CodeRush.Core.AnimationSpeed.Normal;
            this.keyHntReplaceTempWithMethod.Behavior = "Behavior";
            this.keyHntReplaceTempWithMethod.FeatureDetail = null;
            this.keyHntReplaceTempWithMethod.Key = "Key";
            shortcutsHintRow1.ActionName = "Refactor Target Move Up";
            shortcutsHintRow1.Behavior = "$Move the target picker <b>up</b>.";
            shortcutsHintRow1.Icon = DevExpress.CodeRush.Core.BehaviorIcon.None;
            shortcutsHintRow1.RowName = "";
            shortcutsHintRow1.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
            shortcutsHintRow2.ActionName = "Refactor Target Move Down";
            shortcutsHintRow2.Behavior = "$Move the target picker <b>down</b>.";
            shortcutsHintRow2.Icon = DevExpress.CodeRush.Core.BehaviorIcon.None;
            shortcutsHintRow2.RowName = "";
            shortcutsHintRow2.RowStyle = DevExpress.CodeRush.Core.RowStyle.Shaded;
            shortcutsHintRow3.ActionName = "Refactor Accept";
            shortcutsHintRow3.Behavior = "$<b>Declare a new method</b> at the target location.";
            shortcutsHintRow3.Icon = DevExpress.CodeRush.Core.BehaviorIcon.PerformAction;
            shortcutsHintRow3.RowName = "";
            shortcutsHintRow3.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
            shortcutsHintRow4.ActionName = "Refactor Cancel";
            shortcutsHintRow4.Behavior = "$<b>Cancel</b> this refactoring.";
            shortcutsHintRow4.Icon = DevExpress.CodeRush.Core.BehaviorIcon.Cancel;
            shortcutsHintRow4.RowName = "";
            shortcutsHintRow4.RowStyle = DevExpress.CodeRush.Core.RowStyle.Alt;
            this.keyHntReplaceTempWithMethod.Shortcuts.Add(shortcutsHintRow1);
            this.keyHntReplaceTempWithMethod.Shortcuts.Add(shortcutsHintRow2);
            this.keyHntReplaceTempWithMethod.Shortcuts.Add(shortcutsHintRow3);
            this.keyHntReplaceTempWithMethod.Shortcuts.Add(shortcutsHintRow4);
            this.keyHntReplaceTempWithMethod.Title = "$Replace Temp with Query";
            this.keyHntReplaceTempWithMethod.UserGuidePage = "";
            // 
            // bigHint
            // 
            this.bigHint.Color = System.Drawing.Color.DarkGray;
            this.bigHint.DisableOnDismiss = false;
            this.bigHint.Feature = "$Refactoring";
            this.bigHint.IsSingleton = false;
            this.bigHint.OptionsPath = null;
            this.bigHint.ResetDisplayCountOnStartup = false;
            this.bigHint.Text = "$Select a target location and press Enter to create a new query, or press Escape " +
                "to cancel.";
            this.bigHint.Title = "$Replace Temp with Query";
            this.bigHint.UserGuidePage = "";
            // 
            // achHint
            // 
            this.achHint.Color = System.Drawing.Color.Red;
            this.achHint.Feature = "$Refactoring";
            this.achHint.OptionsPath = null;
            this.achHint.ResetDisplayCountOnStartup = false;
            this.achHint.Text = "$Replace Temp With Query";
            // 
            // fdbkReplaceTempWithQueryCancelled
            // 
            this.fdbkReplaceTempWithQueryCancelled.Text = "$Replace Temp\nwith Query\nCancelled";
            // 
            // keyHntReplaceTempWithProperty
            // 
            this.keyHntReplaceTempWithProperty.AnimationSpeed = DevExpress.CodeRush.Core.AnimationSpeed.Normal;
            this.keyHntReplaceTempWithProperty.Behavior = "Behavior";
            this.keyHntReplaceTempWithProperty.FeatureDetail = null;
            this.keyHntReplaceTempWithProperty.Key = "Key";
            shortcutsHintRow5.ActionName = "Refactor Target Move Up";
            shortcutsHintRow5.Behavior = "$Move the target picker <b>up</b>.";
            shortcutsHintRow5.Icon = DevExpress.CodeRush.Core.BehaviorIcon.None;
            shortcutsHintRow5.RowName = "";
            shortcutsHintRow5.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
            shortcutsHintRow6.ActionName = "Refactor Target Move Down";
            shortcutsHintRow6.Behavior = "$Move the target picker <b>down</b>.";
            shortcutsHintRow6.Icon = DevExpress.CodeRush.Core.BehaviorIcon.None;
            shortcutsHintRow6.RowName = "";
            shortcutsHintRow6.RowStyle = DevExpress.CodeRush.Core.RowStyle.Shaded;
            shortcutsHintRow7.ActionName = "Refactor Accept";
            shortcutsHintRow7.Behavior = "$<b>Declare a new property</b> at the target location.";
            shortcutsHintRow7.Icon = DevExpress.CodeRush.Core.BehaviorIcon.PerformAction;
            shortcutsHintRow7.RowName = "";
            shortcutsHintRow7.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
            shortcutsHintRow8.ActionName = "Refactor Cancel";
            shortcutsHintRow8.Behavior = "$<b>Cancel</b> this refactoring.";
            shortcutsHintRow8.Icon = DevExpress.CodeRush.Core.BehaviorIcon.Cancel;
            shortcutsHintRow8.RowName = "";
            shortcutsHintRow8.RowStyle = DevExpress.CodeRush.Core.RowStyle.Alt;
            this.keyHntReplaceTempWithProperty.Shortcuts.Add(shortcutsHintRow5);
            this.keyHntReplaceTempWithProperty.Shortcuts.Add(shortcutsHintRow6);
            this.keyHntReplaceTempWithProperty.Shortcuts.Add(shortcutsHintRow7);
            this.keyHntReplaceTempWithProperty.Shortcuts.Add(shortcutsHintRow8);
            this.keyHntReplaceTempWithProperty.Title = "$Replace Temp with Query";
            this.keyHntReplaceTempWithProperty.UserGuidePage = "";
            ((System.ComponentModel.ISupportInitialize)(this.rpReplaceTempWithQuery)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tpPicker)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bigHint)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.achHint)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion
        
        #region Helper methods
        /// <summary>
        /// Resolves the element under the caret to its local variable declaration; null when the
        /// caret is not on a local.
        /// </summary>
        private DevExpress.CodeRush.StructuralParser.Variable GetActiveVariable() {
            return GetDeclaration(CodeRush.Source.CodeActive);
        }

        /// <summary>
        /// Both fields are set together; when no variable is found GetInitialiser receives null and
        /// returns null, so both end up null.
        /// </summary>
        private void InitializeVariable() {
            _Variable = GetActiveVariable();
            _Initialiser = GetInitialiser(_Variable);
        }

        /// <summary>
        /// Clearing _RefactoringInfo as well forces the next run to rebuild it instead of reusing
        /// info for a variable that no longer exists in that form.
        /// </summary>
        private void CleanUpVariables() {
            _Variable = null;
            _Initialiser = null;
            _RefactoringInfo = null;
        }

        /// <summary>
        /// Climbs from the target's parent upward and returns the first ancestor that is a member,
        /// property or event element, which becomes the picker's starting point; for a local inside
        /// a method body it returns that method. If the climb reaches the source file first, it
        /// returns the topmost element below the file, and a null target gives null.
        /// </summary>
        private static LanguageElement GetTargetPickerStart(LanguageElement target) {
            if (target == null)
                return null;
            LanguageElement result = target;
            LanguageElement current;
            do {
                current = result.Parent;
                if ((current == null) || (current is SourceFile)) {
                    break;
                }
                result = current;
            }
            while (!((current is IMemberElement) || (current is IPropertyElement) || (current is IEventElement) || (current == null)));
            return result;
        }

        /// <summary>
        /// Only primitive literals count as simple, so an initializer like 42 or "abc" is not worth
        /// a query, while 40 + 2 is.
        /// </summary>
        private bool IsSimpleExpression(Expression expression) {
            return expression is PrimitiveExpression;
        }
        /// <summary>
        /// stackalloc arrays are rejected because their memory belongs to the declaring method's
        /// stack frame and cannot be returned from a separate query.
        /// </summary>
        private bool IsStackAllocCreation(Expression expression) {
            if (expression == null) {
                return false;
            }
            ArrayCreateExpression creation = expression as ArrayCreateExpression;
            if (creation == null) {
                return false;
            }
            return creation.IsStackAlloc;
        }

        /// <summary>
        /// True when the reference is the qualifier of a member access that is the left side of an
        /// assignment statement or expression; for p.X = 5 the reference p has parent p.X, which is
        /// the assignment's LeftSide.
        /// </summary>
        private bool IsFirstLevelMemberAssignment(LanguageElement reference) {
            if (reference == null) {
                return false;
            }
            ElementReferenceExpression parentReference = reference.Parent as ElementReferenceExpression;
            if (parentReference == null) {
                return false;
            }
            Assignment assignment = parentReference.Parent as Assignment;
            if (assignment != null) {
                return (assignment.LeftSide == parentReference);
            }
            AssignmentExpression assignmentExpression = parentReference.Parent as AssignmentExpression;
            return ((assignmentExpression != null) && (assignmentExpression.LeftSide == parentReference));
        }

        /// <summary>
        /// Resolves the declared type of the target and asks the default value generator whether it
        /// is a value type; any target that is not an InitializedVariable, or has no type
        /// reference, counts as not a value type.
        /// </summary>
        private bool IsValueType(RefactoringInfo info) {
            bool result = false;

            InitializedVariable initializedVariable = info.Target as InitializedVariable;
            if (initializedVariable == null)
                return result;
            ITypeReferenceExpression memberType = initializedVariable.MemberTypeReference;
            if (memberType == null) {
                return result;
            }
            return DevExpress.CodeRush.StructuralParser.CodeAnalysis.DefaultValueGenerator.IsValueType(memberType.GetDeclaration() as ITypeElement);


        }

        /// <summary>
        /// Accepts any non-null initializer except literals, stackalloc arrays, object creations
        /// and array initializers; each call of a query built from a creation would yield a new
        /// instance, unlike the single shared instance the local held.
        /// </summary>
        private bool CanBeReplacedWithQuery(Expression expression) {
            if (expression == null) {
                return false;
            }
            // it's too simple
            if (IsSimpleExpression(expression) || IsStackAllocCreation(expression)) {
                return false;
            }
            // it's a new object creation or a new array creation or an array initializer (new object[] {})
            if (expression is ObjectCreationExpression || expression is ArrayInitializerExpression) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Null info blocks the refactoring, while a variable with no references passes. Each
        /// reference is checked for indexed access and, for value types, for assignment to one of
        /// its members, because with a value type that assignment would change only the copy
        /// returned by the query.
        /// </summary>
        private bool CheckParentsOfReferences(RefactoringInfo info) {
            if (info == null) {
                return false;
            }
            ArrayList refs = info.References;
            if ((refs == null) || (refs.Count == 0)) {
                return true;
            }
            bool isValueType = IsValueType(info);
            for (int i = 0; i < refs.Count; i++) {
                LanguageElement reference = refs[i] as LanguageElement;
                if (reference == null) {
                    continue;
                }
                LanguageElement location = reference.Parent;
                // location.Parent is read without a null check, so an IndexerExpression parent is
                // assumed to have its own parent.
                if ((location is IndexerExpression) && (location.Parent.ElementType == LanguageElementType.ElementReference)) {
                    // reference like : arr[0]
                    return false;
                }
                if (isValueType && IsFirstLevelMemberAssignment(reference)) {
                    // reference like : arr.Property = value
                    return false;
                }
            }
            return true;
        }

		/// <summary>
		/// True only for an element in an ASP file that is not already inside a script method; such
		/// elements get the query inserted by InsertAspScriptCode instead of through the target
		/// picker.
		/// </summary>
		private bool NeedToAddScript(LanguageElement node){

			if(node == null || node.FileNode == null)
				return false;

			SourceFile file = node.FileNode;
			return  file != null
				&& file.IsAspFile
				&& node.GetParent(LanguageElementType.AspScriptMethod) == null;
		}

		/// <summary>
		/// Computes the insertion point directly from the active element, moving up to the parent
		/// of an HTML element, and stores it in the document before applying. The edit therefore
		/// goes there without asking the user, and isScript is passed as true.
		/// </summary>
		private void InsertAspScriptCode(LanguageElement active){

			TextDocument document = CodeRush.Documents.ActiveTextDocument;

			LanguageElement location = active;
			if(active is HtmlElement) location = location.Parent;

			TargetPickerOptions options = new TargetPickerOptions();
			TargetPickerLocation pickerLocation = new TargetPickerLocation(location, options);
			EnvDTE.EditPoint point = pickerLocation.DropTargetEditPoint(document);
			document.StoreInsertionPoint(new SourcePoint(point.Line, point.LineCharOffset));

			// Insert the extracted code.
			ApplyRefactoring(pickerLocation, true);
		}

        /// <summary>
        /// Re-initializes the cached variable when Apply did not set it and returns silently when
        /// no variable or initializer exists. The refactoring info is rebuilt only when missing or
        /// when its target is a different object from _Variable, compared by reference.
        /// </summary>
        private void Refactor(TargetPickerLocation location, bool isScript) {

            if (_Variable == null || _Initialiser == null) {
                InitializeVariable();
            }

            if (_Variable == null || _Initialiser == null) {
                return;
            }

            DevExpress.Refactor.Diagnostics.Log.SendMsg("Target:{0}", _Variable.Name);
            TextDocument document = CodeRush.Documents.ActiveTextDocument;

            if (_RefactoringInfo == null || !ReferenceEquals(_RefactoringInfo.Target, _Variable)) {
                RefactoringInfoBuilder infoBuilder = new RefactoringInfoBuilder(document, _Variable);
                _RefactoringInfo = infoBuilder.BuildRefactoringInfo(true);
            }
            RefactoringLogic logic = new RefactoringLogic();
            logic.Apply(document, _Variable, location, _RefactoringInfo, isScript);
        }

        private void ApplyRefactoring(TargetPickerLocation location) {
            ApplyRefactoring(location, false);
        }

        /// <summary>
        /// All edits run inside one multi-file compound action named after the refactoring, so a
        /// single undo reverts them. The finally block closes the linked-identifier group and
        /// compound action, deactivates the provider, restores listing settings, ends the source
        /// update and unlocks deletes, undoing the opening steps in reverse order. It also clears
        /// the cached state, even when Refactor throws.
        /// </summary>
        private void ApplyRefactoring(TargetPickerLocation location, bool isScript) {
            CodeRush.LinkedIdentifiers.LockDelete();
            CodeRush.Source.BeginUpdate();
            CodeRush.VSSettings.SuppressVBPrettyListing();
            DevExpress.ZenmeRix.TextBuffers.ICompoundAction compoundAction = CodeRush.TextBuffers.NewMultiFileCompoundAction(rpReplaceTempWithQuery.DisplayName, true);
            IMultiLidContainerGroup group = CodeRush.LinkedIdentifiers.OpenMultiLidContainerGroup();
            try {
                Refactor(location, isScript);
            }
            finally {
                group.Close();
                compoundAction.Close();
                rpReplaceTempWithQuery.Deactivate();
                CodeRush.VSSettings.RestoreVBPrettyListing();
                CodeRush.Source.EndUpdate();
                CodeRush.LinkedIdentifiers.UnlockDelete();
                CleanUpVariables();
            }
        }

        /// <summary>
        /// Scans the parameters the generated query would need and returns true at the first out or
        /// ref parameter; a null or empty collection gives false.
        /// </summary>
        private bool HasOutOrRefParameters(LanguageElementCollection parameters) {
            if ((parameters == null) || (parameters.Count == 0)) {
                return false;
            }
            foreach (Param p in parameters) {
                if (p.IsOutParam || p.IsReferenceParam) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Only the method form restricts references; when the info is not a method every reference
        /// is accepted, and a null reference list passes too.
        /// </summary>
        private bool CanReplaceReferences(RefactoringInfo info) {
            if (!info.IsMethod) {
                return true;
            }
            ArrayList references = info.References;
            if (references == null) {
                return true;
            }
            int count = references.Count;
            for (int i = 0; i < count; i++) {
                LanguageElement reference = references[i] as LanguageElement;
                if ((reference != null) && !CanReplaceReferenceByMethod(reference)) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// A method call result is not a variable, so a reference used with ++ or -- could not be
        /// replaced by a call; any other parent is allowed.
        /// </summary>
        private bool CanReplaceReferenceByMethod(LanguageElement reference) {
            if (reference == null) {
                return false;
            }

            if (reference.Parent is UnaryIncrement) {
                return false;
            }
            if (reference.Parent is UnaryDecrement) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Looks for an element of the given type at the initializer itself first, then through
        /// FindChildByElementType; null info or a missing initializer gives false.
        /// </summary>
        private bool ContainsSpecificElements(RefactoringInfo info, LanguageElementType type) {
            if (info == null) {
                return false;
            }

            LanguageElement element = info.Initializer;
            if (element == null) {
                return false;
            }

            if (element.ElementType == type) {
                return true;
            }
            return (element.FindChildByElementType(type) != null);
        }

        private bool ContainsAssignmentExpressions(RefactoringInfo info) {
            return ContainsSpecificElements(info, LanguageElementType.AssignmentExpression);
        }

        private bool ContainsAwaitExpressions(RefactoringInfo info) {
            return ContainsSpecificElements(info, LanguageElementType.AwaitExpression);
        }

        /// <summary>
        /// True when every assignment has the same parent object, compared by reference, so two
        /// assignments in one block pass but one at method level plus one inside an if fail. A null
        /// list gives false, while an empty list gives true because the loop never runs.
        /// </summary>
        private bool CheckInsideSameParent(ArrayList assignments) {
            if (assignments == null) {
                return false;
            }
            LanguageElement parent = null;
            foreach (object item in assignments) {
                LanguageElement element = item as LanguageElement;
                if (parent == null) {
                    parent = element.Parent;
                }
                else if (!ReferenceEquals(parent, element.Parent)) {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Rejects declarations whose assignments sit under different parents. When a second
        /// assignment exists, the active element must end before it, so a caret on a reference
        /// after the variable is reassigned disables the refactoring; with no second assignment any
        /// position passes.
        /// </summary>
        private bool CanBeAnabledFormActive(LanguageElement targetDeclaration, LanguageElement active) {

            if (targetDeclaration == null || active == null) {
                return false;
            }

            ArrayList assignments = RefactoringLogic.CollectAssignments(targetDeclaration);
            // check that first assignment is not in different block (inside if, while, for etc...)
            if (assignments != null && assignments.Count > 0) {
                if (!CheckInsideSameParent(assignments)) {
                    return false;
                }
            }

            LanguageElement second = RefactoringLogic.GetSecondAssignment(targetDeclaration);
            if (second == null) {
                return true;
            }
            return (active.EndsBefore(second));
        }

        /// <summary>
        /// Uses the declaration's own expression unless it is a short initialize. Otherwise it
        /// takes the expression of the first collected assignment, returning null when there are no
        /// assignments or the first one is not an Assignment.
        /// </summary>
        internal static Expression GetInitialiser(LanguageElement element) {
            if (element == null) {
                return null;
            }

            Variable variable = GetDeclaration(element);

            if (variable is InitializedVariable) {
                InitializedVariable initVar = variable as InitializedVariable;
                if (!initVar.IsShortInitialize) {
                    return initVar.Expression;
                }
            }

            ArrayList list = CodeRush.Refactoring.CollectAssignments(variable);
            if (list.Count > 0) {
                Assignment assignment = list[0] as Assignment;
                if (assignment == null) {
                    return null;
                }
                return assignment.Expression;
            }

            return null;
        }

        /// <summary>
        /// Returns null for any element whose declaration is not an ILocalDeclaration, so fields
        /// and other non-local declarations never make the refactoring available.
        /// </summary>
        private static Variable GetDeclaration(LanguageElement element) {
            if (element == null) {
                return null;
            }
            //get the declaration node
            ILocalDeclaration idecl = element.GetDeclaration(false) as ILocalDeclaration;
            if (idecl == null) {
                return null;
            }
            return idecl.ToLanguageElement() as Variable;
        }
        #endregion
        #region Provider Events

        /// <summary>
        /// Availability starts as None and each guard returns early, so only passing every check
        /// reaches Available. The syntactic checks come first, and the RefactoringInfoBuilder,
        /// which analyses the references, is created only once they have all passed.
        /// </summary>
        private void rpReplaceTempWithQuery_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
            ea.Availability = RefactoringAvailability.None;
            if (ea.TextView == null) {
                return;
            }
            if (CodeRush.Language.IsRazorView) {
                return;
            }
            // find the active element
            LanguageElement active = ea.CodeActive;
            if (active == null) {
                return;
            }
            // check selection.
            TextViewSelection selection = ea.TextView.Selection;
            // With a selection, it must cover exactly the name of the active element; any wider or
            // partial selection hides the refactoring.
            if (selection.Exists && (selection.LogicalRange != active.NameRange)) {
                return;
            }

            // find the variable declaration.
            Variable variable = GetDeclaration(active);
            if (variable == null) {
                return;
            }

            if (variable.IsDetailNode) {
                return;
            }
            LanguageElement body = active.GetParentCodeBlock();
            if (body == null || body.DetailNodes.Contains(variable)) {
                // we don't need to process inline variables            
                return;
            }

            Expression initialiser = GetInitialiser(active);
            if (initialiser == null) {
                return;
            }
            // Anonymous method initializers are excluded before the general initializer check.
            if (initialiser is AnonymousMethodExpression) {
                return;
            }

            // check initializer
            if (!CanBeReplacedWithQuery(initialiser)) {
                return;
            }
            // check that cursor is inside method's body.
            // and it's located before variable declaration.
            if (!CanBeAnabledFormActive(variable, active)) {
                return;
            }
            RefactoringInfoBuilder infoBuilder = new RefactoringInfoBuilder(ea.TextDocument, variable);
            RefactoringInfo info = infoBuilder.BuildRefactoringInfo(false);
            if (!CheckParentsOfReferences(info)) {
                return;
            }
            if (ContainsAssignmentExpressions(info)) {
                return;
            }
            if (ContainsAwaitExpressions(info)) {
                // it's not supported for now.
                return;
            }
            if (ParametersHelper.HasPinPtrPointers(info.ReturnType, info.Parameters)) {
                return;
            }

            if (CodeRush.Source.ContainsAnonymousType(info.ReturnType)) {
                return;
            }
            if (CodeRush.Source.ContainsAnonymousType(info.Parameters)) {
                return;
            }
            if (HasOutOrRefParameters(info.Parameters)) {
                return;
            }

            if (!CanReplaceReferences(info)) {
                return;
            }

            // everything is ready for refactoring now.
            ea.Availability = RefactoringAvailability.Available;
        }

        /// <summary>
        /// The provider is activated before anything else. On an exception the catch deactivates it
        /// and rethrows; on success it stays active until the picker's selection or cancel handler
        /// deactivates it.
        /// </summary>
        private void rpReplaceTempWithQuery_Execute(object sender, ApplyRefactoringEventArgs ea) {
            rpReplaceTempWithQuery.Activate();
            try {

                InitializeVariable();

                // Set before the picker starts so the picker's options apply to this run.
                tpPicker.Options.UseFullBlock = true;

                TextView textView = ea.TextView;
                if (textView == null) {
                    return;
                }

                RefactoringInfoBuilder builder = new RefactoringInfoBuilder(textView.TextDocument, _Variable);
                // Built here so that Refactor can reuse it when its target is still the same
                // variable object.
                _RefactoringInfo = builder.BuildRefactoringInfo(true);

                if (NeedToAddScript(_Variable)) {
                    InsertAspScriptCode(ea.Element);
                }
                else {
                    // The picker's hint is chosen from the info so the Accept row describes
                    // declaring a property or a method to match what will be generated.
                    if (_RefactoringInfo.IsProperty) {
                        tpPicker.ShortcutsHint = keyHntReplaceTempWithProperty;
                    }
                    else {
                        tpPicker.ShortcutsHint = keyHntReplaceTempWithMethod;
                    }
                    // Starts the picker at the member that encloses the variable; the refactoring
                    // continues in tpPicker_TargetSelected or tpPicker_Canceled.
                    tpPicker.Start(textView, GetTargetPickerStart(_Variable), InsertCode.ExtractMethod);
                }
            }
            catch {
                rpReplaceTempWithQuery.Deactivate();
                throw;
            }
        }

        #endregion
        #region Target Picker Events

        /// <summary>
        /// Applies at the chosen location with isScript false; ApplyRefactoring deactivates the
        /// provider and clears cached state afterwards.
        /// </summary>
        private void tpPicker_TargetSelected(object sender, TargetSelectedEventArgs ea) {
            ApplyRefactoring(ea.Location);
        }

        /// <summary>
        /// Cancel performs the same cleanup as a completed run but makes no edits.
        /// </summary>
        private void tpPicker_Canceled(object sender, System.EventArgs e) {
            CleanUpVariables();
            rpReplaceTempWithQuery.Deactivate();
        }
        #endregion

        /// <summary>
        /// Records whether the paint handler is subscribed so repeated previews subscribe once and
        /// HidePreview unsubscribes only when needed.
        /// </summary>
        private bool _HandlingEditorForegroundPaint;
        private PreviewHelper _PreviewHelper;
		private RefactoringInfo _RefactoringInfo;


		/// <summary>
		/// Rebuilds the cached state from the caret and asks RefactoringLogic for the file changes
		/// without applying them. The paint handler is hooked once and a fresh PreviewHelper
		/// replaces any earlier one; with no variable or no changes nothing is shown.
		/// </summary>
		private void rpReplaceTempWithQuery_PreparePreview(object sender, PrepareRefactoringPreviewEventArgs ea) {
            InitializeVariable();
            if (_Variable == null) {
                return;
            }
            RefactoringInfoBuilder infoBuilder = new RefactoringInfoBuilder(ea.TextDocument, _Variable);
            _RefactoringInfo = infoBuilder.BuildRefactoringInfo(true);
            RefactoringLogic logic = new RefactoringLogic();
            FileChangeCollection changes = logic.GetChanges(_RefactoringInfo, true);
            if (changes == null) {
                return;
            }
            if (!_HandlingEditorForegroundPaint) {
                _HandlingEditorForegroundPaint = true;
                EventNexus.EditorPaintForeground += new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
            }
            _PreviewHelper = new PreviewHelper();
            _PreviewHelper.PreparePreview(changes);
        }

        /// <summary>
        /// Hides any preview, unhooks the paint handler if it was hooked, and drops the helper so
        /// the paint handler stops drawing.
        /// </summary>
        private void rpReplaceTempWithQuery_HidePreview(object sender, HideRefactoringPreviewEventArgs ea) {
            if (_PreviewHelper != null) {
                _PreviewHelper.HidePreview();
            }
            if (_HandlingEditorForegroundPaint) {
                _HandlingEditorForegroundPaint = false;
                // Removing a new delegate instance works because delegates compare equal when they
                // have the same target and method.
                EventNexus.EditorPaintForeground -= new EditorPaintEventHandler(EventNexus_EditorPaintForeground);
            }
            _PreviewHelper = null;
        }

        /// <summary>
        /// Draws the prepared preview on every foreground paint while a helper exists.
        /// </summary>
        private void EventNexus_EditorPaintForeground(EditorPaintEventArgs ea) {
            if (_PreviewHelper == null) {
                return;
            }
            _PreviewHelper.Paint(ea.TextView);
        }

        /// <summary>
        /// Delegates the language check to ProductManager, keyed by the provider name.
        /// </summary>
        private void rpReplaceTempWithQuery_LanguageSupported(DevExpress.CodeRush.Core.LanguageSupportedEventArgs ea) {
            ea.Handled = ProductManager.IsLanguageSupported(rpReplaceTempWithQuery.ProviderName, ea.LanguageID);
        }
    }
}
