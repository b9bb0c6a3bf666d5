/*
 * The plug-in offers an interactive refactoring that reorders a method's parameters and updates
 * calls to match. Availability checks decide whether the provider is offered at the caret.
 * Applying it starts a selector on the active parameter, and each selector move, animated or not,
 * rewrites the method's parameter list through a ParamReorderRefactoring object inside one
 * compound action. On commit, the interactive edits are rolled back to the saved undo position and
 * the cascade changes begun at activation are applied; on cancel, code, caret and word wrapping
 * are restored. The call order is rpReorderParam_Execute, InitializeVariables,
 * ActivateRefactoring, the selector events, and then ApplyRefactoring or StopRefactoring.
 */
#region

using System;
using System.Windows.Forms;
using System.Collections;
using System.ComponentModel;
using System.Drawing;

using DevExpress.ZenmeRix;
using DevExpress.ZenmeRix.TextBuffers;

using DevExpress.CodeRush.Extensions;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;
using DevExpress.CodeRush.Interop.VSIP;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.MethodCallReplacement;
using DevExpress.CodeRush.Common;

using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.General;
using DevExpress.CodeRush.Core.Replacement;
using static DevExpress.Refactor.Core.UI;

#endregion

namespace Refactor_ReorderParams
{
    /// <summary>
    /// Holds one reorder session at a time: a non-null _Refactoring marks the session, and
    /// _Persistence keeps what is needed to undo it.
    /// </summary>
    public class ParamReorderRefactoringPlugIn : StandardPlugIn
    {
        #region fields

        /// <summary>
        /// Set by ehSolutionParsed and cleared after the solution closes; GetAvailability withholds
        /// the refactoring while it is false for methods that NeedsParsedSolution reports as
        /// needing the whole solution parsed.
        /// </summary>
        private bool _SolutionIsParsed;

        /// <summary>
        /// Non-null only between a successful ActivateRefactoring and StopRefactoring; many
        /// handlers return early or rely on it being set.
        /// </summary>
        private ParamReorderRefactoring _Refactoring;
        /// <summary>
        /// When null, chrReplaceCalls_PrepareForStart hands back no document changes.
        /// </summary>
        private MethodCallReorderingReplacer _MethodCallReplacer;
        /// <summary>
        /// Recreated for every session by InitializeVariables; stores the undo position, caret,
        /// screen state and word-wrap setting that StopRefactoring and ApplyRefactoring restore.
        /// </summary>
        private Persistence _Persistence;
        /// <summary>
        /// Created on first use by the ReorderAnimation property;
        /// EventNexus_EditorValidateClipRegion reads the field directly, so painting never creates
        /// an animation.
        /// </summary>
        private ParamReorderAnimation _ReorderAnimation;
        /// <summary>
        /// Created at activation and set to null when the hint closes, after which
        /// ShowCodeRangeHint does nothing for the rest of the session.
        /// </summary>
        private CodeRangeChangedHint _CodeRangeChangedHint;

        /// <summary>
        /// Signature data handed to the method-call replacer in chrReplaceCalls_PrepareForStart;
        /// InitializeVariables resets these fields at each session start.
        /// </summary>
        private string _NewMethodName;
        private string _InitialReturnParamName;
        private int _NewReturnParamNumber;
        private ArrayList _NewParamsOrder;
        private ILinkedIdentifierList _NewNameLinkList;

        /// <summary>
        /// Read from the "Flags" storage section by LoadOptions, with defaults true, true and
        /// false.
        /// </summary>
        private bool _UseAnimation;
        private bool _UseCodeHint;
        private bool _LeaveChanges;

        private BigHint ReorderHint;
        private BigHint CodeRangeHint;
        private ReorderSelector roSelector;
        private ActionHint actParamReorder;
        private RefactoringProvider rpReorderParam;
        private System.ComponentModel.IContainer components = null;
        private DevExpress.CodeRush.Core.ShortcutsHint keyHntReordering;
        private DevExpress.CodeRush.Core.BigFeedback bfbParamReorderCancelled;

        private TestProvider tpTests;
        private InteractiveChangeRepresentor chrReplaceCalls;

        /// <summary>
        /// Creates the animation on first access, bound to roSelector, and subscribes
        /// AnimationStarted only at that moment, so the handler is attached once; the getter never
        /// returns null.
        /// </summary>
        private ParamReorderAnimation ReorderAnimation
        {
            get
            {
                if (_ReorderAnimation == null)
                {
                    _ReorderAnimation = new ParamReorderAnimation(roSelector);
                    _ReorderAnimation.AnimationStarted += _ReoderAnimation_AnimationStarted;
                }
                return _ReorderAnimation;
            }
        }

        #endregion

        /// <summary>
        /// Builds the designer components first, since LoadUserInterfaceText writes into them.
        /// </summary>
        public ParamReorderRefactoringPlugIn()
            : base()
        {
            InitializeComponent();
            LoadUserInterfaceText();
        }

        #region Initialization

        /// <summary>
        /// Replaces the '$'-prefixed designer texts with UI resource strings; the action names
        /// passed here match the ActionName values of the six shortcut rows built in
        /// InitializeComponent.
        /// </summary>
        public void LoadUserInterfaceText()
        {
            rpReorderParam.Description = UI.ReorderParameters.Description;
            rpReorderParam.DisplayName = UI.ReorderParameters.Name;

            keyHntReordering.ChangeBehaviorDescription("Refactor Target Move Left", UI.ReorderParameters.MoveParameterLeft);
            keyHntReordering.ChangeBehaviorDescription("Refactor Target Move Right", UI.ReorderParameters.MoveParameterRight);
            keyHntReordering.ChangeBehaviorDescription("Refactor Focus Next", SharedText.SelectNextParameter);
            keyHntReordering.ChangeBehaviorDescription("Refactor Focus Previous", SharedText.SelectPreviousParameter);
            keyHntReordering.ChangeBehaviorDescription("Refactor Accept", SharedText.CommitChanges);
            keyHntReordering.ChangeBehaviorDescription("Refactor Cancel", SharedText.CancelChanges);

            keyHntReordering.Key = UI.ShortCutHint.Key;
            keyHntReordering.Behavior = UI.ShortCutHint.Behavior;
            keyHntReordering.UndefinedText = UI.ShortCutHint.UndefinedText;
            keyHntReordering.OrText = UI.ShortCutHint.OrText;
            // Reuses the provider name so the shortcuts hint and the refactoring carry the same
            // title.
            keyHntReordering.Title = rpReorderParam.ProviderName;
        }

        /// <summary>
        /// Subscribes to solution-parse and clip-region events and loads options; FinalizePlugIn
        /// removes the same handlers, which works with new delegate instances because delegate
        /// equality compares target and method.
        /// </summary>
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
            EventNexus.SolutionParsed += new EventHandler(ehSolutionParsed);
            EventNexus.EditorValidateClipRegion += new EditorValidateClipRegionEventHandler(EventNexus_EditorValidateClipRegion);
            LoadOptions();
        }

        public override void FinalizePlugIn()
        {
            EventNexus.SolutionParsed -= new EventHandler(ehSolutionParsed);
            EventNexus.EditorValidateClipRegion -= new EditorValidateClipRegionEventHandler(EventNexus_EditorValidateClipRegion);
            base.FinalizePlugIn();
        }

        /// <summary>
        /// Designer setup that creates the components and wires their events: CheckAvailability,
        /// LanguageSupported, Apply (to rpReorderParam_Execute) and Cancelled on the provider, the
        /// six selector events, PrepareForStart on the change representor, and the document,
        /// solution, options and paint events of the plug-in.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ParamReorderRefactoringPlugIn));
            DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow1 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow2 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow3 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow4 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow5 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            DevExpress.CodeRush.Core.ShortcutsHintRow shortcutsHintRow6 = new DevExpress.CodeRush.Core.ShortcutsHintRow();
            this.actParamReorder = new DevExpress.CodeRush.PlugInCore.ActionHint(this.components);
            this.rpReorderParam = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            this.roSelector = new DevExpress.CodeRush.PlugInCore.ReorderSelector(this.components);
            this.ReorderHint = new DevExpress.CodeRush.PlugInCore.BigHint(this.components);
            this.CodeRangeHint = new DevExpress.CodeRush.PlugInCore.BigHint(this.components);
            this.keyHntReordering = new DevExpress.CodeRush.Core.ShortcutsHint(this.components);
            this.bfbParamReorderCancelled = new DevExpress.CodeRush.Core.BigFeedback(this.components);
            this.tpTests = new DevExpress.CodeRush.Extensions.TestProvider(this.components);
            this.chrReplaceCalls = new DevExpress.Refactor.Core.InteractiveChangeRepresentor();
            ((System.ComponentModel.ISupportInitialize)(this.actParamReorder)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpReorderParam)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.roSelector)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ReorderHint)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.CodeRangeHint)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tpTests)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.chrReplaceCalls)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // actParamReorder
            // 
            this.actParamReorder.Color = System.Drawing.Color.DarkGray;
            this.actParamReorder.Feature = null;
            this.actParamReorder.OptionsPath = null;
            this.actParamReorder.ResetDisplayCountOnStartup = false;
            this.actParamReorder.Text = null;
            // 
            // rpReorderParam
            // 
            this.rpReorderParam.ActionHintText = "";
            this.rpReorderParam.AutoActivate = true;
            this.rpReorderParam.AutoUndo = false;
            this.rpReorderParam.ApplicationSphere.MemberSignature = true;
            this.rpReorderParam.CodeIssueMessage = null;
            this.rpReorderParam.Description = "$Reorders parameters in the current method, and then updates calling code to refl" +
    "ect the new order.";
            this.rpReorderParam.NeedsSelection = false;
            this.rpReorderParam.ParentMenu = null;
            this.rpReorderParam.ProviderName = "Reorder Parameters";
            this.rpReorderParam.Register = true;
            this.rpReorderParam.RequiresSubMenuChoice = false;
            this.rpReorderParam.SupportsAsyncMode = false;
            this.rpReorderParam.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpReorderParam_CheckAvailability);
            this.rpReorderParam.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpReorderParam_LanguageSupported);
            this.rpReorderParam.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpReorderParam_Execute);
            this.rpReorderParam.Cancelled += new DevExpress.Refactor.Core.RefactoringCancelledEventHandler(this.rpReorderParam_Cancel);
            // 
            // roSelector
            // 
            this.roSelector.IsModalMode = false;
            this.roSelector.SelectedRange = ((DevExpress.CodeRush.StructuralParser.SourceRange)(resources.GetObject("roSelector.SelectedRange")));
            this.roSelector.SelectorArrowType = DevExpress.CodeRush.PlugInCore.SelectorArrowType.DoubleArrow;
            this.roSelector.SelectorPosition = DevExpress.CodeRush.PlugInCore.SelectorPosition.Left;
            this.roSelector.ShowArrows = true;
            this.roSelector.BeforeMove += new DevExpress.CodeRush.PlugInCore.SelectorMovedEventHandler(this.roSelector_BeforeMove);
            this.roSelector.AfterMove += new System.EventHandler(this.roSelector_AfterMove);
            this.roSelector.SelectorMoved += new DevExpress.CodeRush.PlugInCore.SelectorMovedEventHandler(this.roSelector_SelectorMoved);
            this.roSelector.SelectorChanged += new DevExpress.CodeRush.PlugInCore.SelectorMovedEventHandler(this.roSelector_SelectorChanged);
            this.roSelector.Canceled += new System.EventHandler(this.roSelector_Canceled);
            this.roSelector.Commited += new System.EventHandler(this.roSelector_Commited);
            // 
            // ReorderHint
            // 
            this.ReorderHint.Color = System.Drawing.Color.DarkGray;
            this.ReorderHint.Feature = null;
            this.ReorderHint.IsSingleton = false;
            this.ReorderHint.OptionsPath = null;
            this.ReorderHint.ResetDisplayCountOnStartup = false;
            this.ReorderHint.Text = null;
            this.ReorderHint.Title = null;
            this.ReorderHint.UserGuidePage = null;
            // 
            // CodeRangeHint
            // 
            this.CodeRangeHint.Color = System.Drawing.Color.DarkGray;
            this.CodeRangeHint.Feature = null;
            this.CodeRangeHint.IsSingleton = false;
            this.CodeRangeHint.OptionsPath = null;
            this.CodeRangeHint.ResetDisplayCountOnStartup = false;
            this.CodeRangeHint.Text = null;
            this.CodeRangeHint.Title = null;
            this.CodeRangeHint.UserGuidePage = null;
            // 
            // keyHntReordering
            // 
            this.keyHntReordering.AnimationSpeed = DevExpress.CodeRush.Core.AnimationSpeed.Normal;
            this.keyHntReordering.Behavior = "Behavior";
            this.keyHntReordering.FeatureDetail = null;
            this.keyHntReordering.Key = "Key";
            shortcutsHintRow1.ActionName = "Refactor Target Move Left";
            shortcutsHintRow1.Behavior = "$Move the parameter <b>left</b>.";
            shortcutsHintRow1.Icon = DevExpress.CodeRush.Core.BehaviorIcon.Down;
            shortcutsHintRow1.RowName = "";
            shortcutsHintRow1.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
            shortcutsHintRow2.ActionName = "Refactor Target Move Right";
            shortcutsHintRow2.Behavior = "$Move the parameter <b>right</b>.";
            shortcutsHintRow2.Icon = DevExpress.CodeRush.Core.BehaviorIcon.Down;
            shortcutsHintRow2.RowName = "";
            shortcutsHintRow2.RowStyle = DevExpress.CodeRush.Core.RowStyle.ZebraRow;
            shortcutsHintRow3.ActionName = "Refactor Focus Next";
            shortcutsHintRow3.Behavior = "$Select the <b>next</b> parameter.";
            shortcutsHintRow3.Icon = DevExpress.CodeRush.Core.BehaviorIcon.Down;
            shortcutsHintRow3.RowName = "";
            shortcutsHintRow3.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
            shortcutsHintRow4.ActionName = "Refactor Focus Previous";
            shortcutsHintRow4.Behavior = "$Select the <b>previous</b> parameter.";
            shortcutsHintRow4.Icon = DevExpress.CodeRush.Core.BehaviorIcon.Down;
            shortcutsHintRow4.RowName = "";
            shortcutsHintRow4.RowStyle = DevExpress.CodeRush.Core.RowStyle.ZebraRow;
            shortcutsHintRow5.ActionName = "Refactor Accept";
            shortcutsHintRow5.Behavior = "$<b>Commit</b> changes.";
            shortcutsHintRow5.Icon = DevExpress.CodeRush.Core.BehaviorIcon.Ok;
            shortcutsHintRow5.RowName = "";
            shortcutsHintRow5.RowStyle = DevExpress.CodeRush.Core.RowStyle.Normal;
            shortcutsHintRow6.ActionName = "Refactor Cancel";
            shortcutsHintRow6.Behavior = "$<b>Cancel</b> changes.";
            shortcutsHintRow6.Icon = DevExpress.CodeRush.Core.BehaviorIcon.Cancel;
            shortcutsHintRow6.RowName = "";
            shortcutsHintRow6.RowStyle = DevExpress.CodeRush.Core.RowStyle.Footer;
            this.keyHntReordering.Shortcuts.Add(shortcutsHintRow1);
            this.keyHntReordering.Shortcuts.Add(shortcutsHintRow2);
            this.keyHntReordering.Shortcuts.Add(shortcutsHintRow3);
            this.keyHntReordering.Shortcuts.Add(shortcutsHintRow4);
            this.keyHntReordering.Shortcuts.Add(shortcutsHintRow5);
            this.keyHntReordering.Shortcuts.Add(shortcutsHintRow6);
            this.keyHntReordering.Title = "$Reorder Parameters";
            this.keyHntReordering.UserGuidePage = null;
            // 
            // bfbParamReorderCancelled
            // 
            this.bfbParamReorderCancelled.Text = "$Reorder\r\nParameters\r\nCanceled";
            // 
            // tpTests
            // 
            this.tpTests.Description = "";
            this.tpTests.ProviderName = "InternalParamReorderTests";
            this.tpTests.Register = true;
            this.tpTests.Target = this;
            // 
            // chrReplaceCalls
            // 
            this.chrReplaceCalls.IsPaused = false;
            this.chrReplaceCalls.LeaveMarkers = false;
            this.chrReplaceCalls.PrepareForStart += new DevExpress.CodeRush.PlugInCore.ChangeRepresentorPrepareEventHandler(this.chrReplaceCalls_PrepareForStart);
            // 
            // ParamReorderRefactoringPlugIn
            // 
            this.DocumentClosing += new DevExpress.CodeRush.Core.DocumentEventHandler(this.ParamReorderRefactoringPlugIn_DocumentClosing);
            this.AfterClosingSolution += new DevExpress.CodeRush.Core.DefaultHandler(this.ParamReorderRefactoringPlugIn_AfterClosingSolution);
            this.OptionsChanged += new DevExpress.CodeRush.Core.OptionsChangedEventHandler(this.ParamReorderRefactoringPlugIn_OptionsChanged);
            this.EditorPaintBackground += new DevExpress.CodeRush.Core.EditorPaintEventHandler(this.ParamReorderRefactoringPlugIn_EditorPaintBackground);
            ((System.ComponentModel.ISupportInitialize)(this.actParamReorder)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rpReorderParam)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.roSelector)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ReorderHint)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.CodeRangeHint)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tpTests)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.chrReplaceCalls)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }

        /// <summary>
        /// Resets per-session state and reloads options before each session; the selector goes into
        /// modal mode here and StopSelector takes it out again.
        /// </summary>
        private void InitializeVariables()
        {
            _Persistence = new Persistence();
            _NewMethodName = string.Empty;
            _InitialReturnParamName = string.Empty;
            _NewReturnParamNumber = -2;
            _NewParamsOrder = null;
            _NewNameLinkList = null;
            LoadOptions();
            roSelector.IsModalMode = true;
        }

        /// <summary>
        /// The using block disposes the storage object once the three flags are read.
        /// </summary>
        private void LoadOptions()
        {
            using (DecoupledStorage storage = OptParamReorder.Storage)
            {
                _UseAnimation = storage.ReadBoolean("Flags", "UseAnimation", true);
                _UseCodeHint = storage.ReadBoolean("Flags", "UseCodeHint", true);
                _LeaveChanges = storage.ReadBoolean("Flags", "LeaveChanges", false);
            }
        }

        #endregion

        #region Refactoring

        /// <summary>
        /// Readies the editor before the refactoring object is built: word wrapping is saved and
        /// switched off, Basic code is formatted, and the source is reparsed so the tree matches
        /// the text.
        /// </summary>
        private void PrepareForStart(LanguageElement active)
        {
            Method method = RefactorUtils.GetActiveMethod(active);
            if (method == null)
                return;

            _Persistence.SaveWordWrapping();
            ForbidWordWrapping();

            TextDocument document = CodeRush.Documents.ActiveTextDocument;
            TextView view = CodeRush.Documents.ActiveTextView;
            SourcePoint caret = view.Caret.SourcePoint;
            // In Basic the method range is formatted first; the caret point is bound to the code
            // so that it follows its text while formatting shifts lines.
            if (CodeRush.Language.IsBasic)
            {
                caret.BindToCode(document);
                try
                {
                    document.Format(method.Range);
                }
                finally
                {
                    // Runs in finally so the caret is moved back and its binding removed even if
                    // formatting throws.
                    view.Caret.MoveTo(caret);
                    caret.RemoveAllBindings();
                }
            }
            // Reparse after formatting so ParamReorderRefactoring.FromCaret works on a tree that
            // matches the edited text.
            CodeRush.Source.ParseIfTextChanged();
        }

        /// <summary>
        /// The editor command toggles the setting, so it runs only while wrapping is on; otherwise
        /// it would turn wrapping on.
        /// </summary>
        private void ForbidWordWrapping()
        {
            if (CodeRush.VSSettings.TextEditor.ActiveLanguage.WordWrap)
                CodeRush.Command.Execute("Edit.ToggleWordWrap");
        }

        private void ActivateRefProvider()
        {
            rpReorderParam.Activate();
        }

        private void DeactivateRefProvider()
        {
            rpReorderParam.Deactivate();
        }

        /// <summary>
        /// Checks run in order and the first failure returns None: parse state, caret position, the
        /// prototype, then the implementation.
        /// </summary>
        private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea)
        {
            Method method = RefactorUtils.GetActiveMethod(ea.Element);
            if (!_SolutionIsParsed && NeedsParsedSolution(method))
                return RefactoringAvailability.None;
            if (!GetCaretAvailability(method, ea))
                return RefactoringAvailability.None;

            // Get method Signature
            Method prototypeMethod = RefactorUtils.GetMethodPrototype(method);
            Method implementationMethod = RefactorUtils.GetFirstMethodImplementation(method);
            // With no separate prototype, the first implementation serves as the signature, so a
            // method declared only once is checked against itself.
            if (prototypeMethod == null)
                prototypeMethod = implementationMethod;
            if (!GetMethodPrototypeAvailability(ea, prototypeMethod))
                return RefactoringAvailability.None;

            // Get method Implementation
            if (!GetMethodImplementationAvailability(implementationMethod))
                return RefactoringAvailability.None;

            return RefactoringAvailability.Full;
        }

        /// <summary>
        /// Returns true for constructors, methods with a name qualifier and non-private methods in
        /// a real project; null, private methods and miscellaneous-file projects never need the
        /// solution parsed.
        /// </summary>
        private bool NeedsParsedSolution(Method method)
        {
            if (method == null)
                return false;
            ProjectElement project = method.Project as ProjectElement;
            if (project == null || project.IsMiscProject)
                return false;
            if (method.ElementType == LanguageElementType.Constructor ||
                method.NameQualifier != null)
                return true;
            return method.Visibility != MemberVisibility.Private;
        }

        /// <summary>
        /// Returns true when reordering gives nothing to move. A return parameter makes the method
        /// movable; a partial method with at most one parameter does not. The loop counts
        /// parameters that are neither param arrays nor optional and returns false on the second
        /// one. Example: an extension method (this string s, int a, params int[] rest) starts at
        /// index 1, counts only a, and so falls through with one movable parameter. Then the result
        /// is true for yield methods, Function or Sub, and otherwise depends on whether
        /// AssignmentAnalysis says that parameter can become a return value.
        /// </summary>
        private bool HasSingleCanNotBeMovedParameter(Method method, bool containsYields)
        {
            if (method == null)
                return true;

            if (RefactorUtils.HasReturnParameter(method))
                return false;

            if (method.IsPartial && method.ParameterCount <= 1)
                return true;

            int count = 0;
            Param moveParam = null;
            int startIndex = 0;
            // The receiver parameter of an extension method is skipped, so it is not counted as
            // movable.
            if (method.HasCharacteristics(MethodCharacteristics.IsExtension))
                startIndex++;
            for (int i = startIndex; i < method.ParameterCount; i++)
            {
                Param param = method.Parameters[i] as Param;
                if (param == null)
                    continue;
                if (RefactorUtils.IsParamArray(param) || param.IsOptional)
                    continue;
                count++;
                moveParam = param;
                if (count > 1)
                    return false;
            }

            if (moveParam == null || count == 0)
                return true;

            if (containsYields)
                return true;

            if (method.MethodType == MethodTypeEnum.Function || method.MethodType == MethodTypeEnum.Sub)
                return true;

            return !AssignmentAnalysis.ParamererCanBeReturn(moveParam);
        }

        /// <summary>
        /// Without a cascade manager the element counts as local; otherwise the result is the
        /// negation of applying AnalizeInstruction, whose AnalyzeTarget accepts every target.
        /// </summary>
        private bool InReferencedAssembly(CheckAvailabilityEventArgs ea, LanguageElement element)
        {
            CascadeReplacementManager cascadeManager = ea.GetCascadeManager();
            if (cascadeManager == null)
                return false;
            return !cascadeManager.ApplyAnalyzeInstruction(element, new AnalizeInstruction());
        }

        /// <summary>
        /// Rejects a missing prototype, private, abstract or implicitly implemented methods,
        /// DllImport declarations and methods that InReferencedAssembly reports as referenced.
        /// </summary>
        private bool GetMethodPrototypeAvailability(CheckAvailabilityEventArgs ea, Method method)
        {
            if (method == null || method.HasCharacteristics(MethodCharacteristics.Private | MethodCharacteristics.Abstract | MethodCharacteristics.ImplicitImplementation))
                return false;
            if (method.HasDllImportAttribute)
                return false;
            if (InReferencedAssembly(ea, method))
                return false;
            return true;
        }

        /// <summary>
        /// Checks the method body: nothing movable, a JavaScript method with at most one parameter,
        /// or one parameter without ref/out all make the refactoring unavailable. The one exception
        /// is an Event method without yields, which still passes.
        /// </summary>
        private bool GetMethodImplementationAvailability(Method method)
        {
            if (method == null)
                return false;

            bool containsYields = RefactorUtils.ContainsYields(method);
            if (HasSingleCanNotBeMovedParameter(method, containsYields))
                return false;

            if (method.ParameterCount <= 1 && CodeRush.Language.IsJavaScript)
                return false;

            if (method.Parameters.Count <= 1 && !RefactorUtils.HasRefOutParameters(method))
            {
                if (method.MethodType != MethodTypeEnum.Event || containsYields)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Returns true when the caret falls inside any macro range of the file, so the refactoring
        /// is not offered inside macros.
        /// </summary>
        private bool CaretIsInsideMacro(TextDocument document, SourcePoint caret)
        {
            if (document == null)
                return false;
            SourceFile file = document.FileNode as SourceFile;
            if (file == null)
                return false;

            MacroInfoCollection macroList = file.MacroRanges;
            if (macroList == null || macroList.Count == 0)
                return false;
            foreach (MacroInfo macroInfo in macroList.Values)
            {
                if (macroInfo.MacroFullRange.Contains(caret))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Collects the range of the type and of each BaseType in its chain; null input yields
        /// null, which GetCaretAvailability treats as unavailable.
        /// </summary>
        private ArrayList GetTypeReferenceRanges(TypeReferenceExpression type)
        {
            if (type == null)
                return null;
            ArrayList typeRangeList = new ArrayList();
            for (TypeReferenceExpression curType = type; curType != null; curType = curType.BaseType)
                typeRangeList.Add(curType.Range);
            return typeRangeList;
        }

        private ArrayList GetParamAvailabilityRanges(Param param)
        {
            ArrayList ranges = new ArrayList();
            if (param == null)
                return ranges;
            if (!param.NameRange.IsEmpty)
                ranges.Add(param.NameRange);
            if (!param.TypeRange.IsEmpty)
                ranges.Add(param.TypeRange);

            ArrayList typeRanges = GetTypeReferenceRanges(param.MemberTypeReference);
            if (typeRanges != null)
                ranges.AddRange(typeRanges);
            return ranges;
        }

        /// <summary>
        /// An empty caret or a null or empty list gives false; otherwise true when any range
        /// contains the caret.
        /// </summary>
        private bool CaretInAvailabilityRanges(SourcePoint caret, ArrayList ranges)
        {
            if (caret.IsEmpty || ranges == null || ranges.Count == 0)
                return false;
            for (int i = 0; i < ranges.Count; i++)
            {
                if (((SourceRange)ranges[i]).Contains(caret))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// True when the caret is inside the range and touches text on at least one side. Example:
        /// in "int |x" the left char is a space that trims to empty, but the right char is 'x', so
        /// the result is true; between two spaces both sides trim to empty and it is false.
        /// </summary>
        private bool CaretOnKeyword(TextView view, SourceRange range)
        {
            if (view == null || range.IsEmpty)
                return false;

            SourcePoint caret = view.Caret.SourcePoint;
            if (caret.IsEmpty || !range.Contains(caret))
                return false;

            string leftChar = new string(view.Caret.LeftChar, 1);
            string rightChar = new string(view.Caret.RightChar, 1);

            leftChar = leftChar.Trim();
            rightChar = rightChar.Trim();

            return !CodeRush.StrUtil.IsNullOrEmpty(leftChar) || !CodeRush.StrUtil.IsNullOrEmpty(rightChar);
        }

        private bool InAnonymousMethodExpression(LanguageElement e)
        {
            if (e == null)
                return false;
            return e.GetParent(LanguageElementType.AnonymousMethod) != null;
        }

        /// <summary>
        /// With a parameter at the caret, implicitly typed lambda parameters whose parent is not a
        /// method and parameters inside anonymous methods are rejected. The refactoring is
        /// available when the selection covers the parameter exactly, or is a point touching its
        /// text. Without a parameter, the selection must be a point on the method name or on the
        /// return-type chain.
        /// </summary>
        private bool GetCaretAvailability(Method method, CheckAvailabilityEventArgs ea)
        {
            TextView textView = ea.TextView;
            TextDocument document = ea.TextDocument;
            if (textView == null || document == null || method == null)
                return false;
            SourceRange selectionRange = textView.Selection.LogicalRange;
            SourcePoint caretPos = textView.Caret.SourcePoint;
            if (CaretIsInsideMacro(document, caretPos))
                return false;

            Param param = RefactorUtils.GetActiveParam(ea.Element);
            if (param != null)
            {
                if (param is LambdaImplicitlyTypedParam && !(param.Parent is Method))
                    return false;
                if (InAnonymousMethodExpression(param))
                    return false;
                return selectionRange == param.Range || (selectionRange.IsPoint && CaretOnKeyword(textView, param.Range));
            }

            if (!selectionRange.IsPoint)
                return false;

            if (method.NameRange.Contains(selectionRange))
                return true;

            ArrayList rangeList = GetTypeReferenceRanges(method.MemberTypeReference);
            if (rangeList == null)
                return false;
            return CaretInAvailabilityRanges(caretPos, rangeList);
        }

        #endregion

        #region Methods

        private void ActivateParamReorderHint()
        {
            keyHntReordering.Show();
        }

        private void CloseParamReorderHint()
        {
            CodeRush.Hints.HideShortcutsHint();
        }

        private void CreateCodeRangeHint()
        {
            _CodeRangeChangedHint = new CodeRangeChangedHint();
            _CodeRangeChangedHint.Closed += CodeRangeChangedHint_Closed;
        }

        /// <summary>
        /// Shows the hint only while the code differs from the initial code, the hint still exists
        /// and the option allows it. It is placed at the point the refactoring supplies and pulled
        /// back inside the view with a 5-pixel gap. Example: with Bottom 800, Y 700 and height 150,
        /// 850 exceeds 800, so the offset is 800-(700+150+5) = -55 and Y becomes 645.
        /// </summary>
        private void ShowCodeRangeHint()
        {
            if (_Refactoring == null || _Refactoring.CodeIsEqualToInitial || _CodeRangeChangedHint == null || !_UseCodeHint)
                return;

            Point point = _Refactoring.GetCodeRangeHintPoint();
            if (point == Point.Empty)
                return;

            int gap = 5;
            TextView view = _Refactoring.TextView;
            Rectangle viewBounds = view.ScreenBounds;
            // Converted to screen coordinates before it is compared with ScreenBounds, which is in
            // screen space.
            point = view.ToScreenPoint(point);
            // Size is set before clamping because the clamp uses Height and Width.
            _CodeRangeChangedHint.SetOptimalSize();
            if (viewBounds.Bottom < point.Y + _CodeRangeChangedHint.Height)
                point.Offset(0, viewBounds.Bottom - (point.Y + _CodeRangeChangedHint.Height + gap));
            if (viewBounds.Right < point.X + _CodeRangeChangedHint.Width)
                point.Offset(viewBounds.Right - (point.X + _CodeRangeChangedHint.Width + gap), 0);
            _CodeRangeChangedHint.Location = point;
            CodeRangeHint.StickToTextView(_CodeRangeChangedHint, view, point);
            _CodeRangeChangedHint.Show();
        }

        private void HideCodeRangeHint()
        {
            if (_CodeRangeChangedHint != null)
            {
                _CodeRangeChangedHint.Hide();
                CodeRangeHint.UnstickFromTextView();
            }
        }

        private void CloseAllHints()
        {
            CloseParamReorderHint();
            HideCodeRangeHint();
        }

        /// <summary>
        /// Stops a running animation. With finishExpectedResult, the one-step move that the
        /// animation depicted is applied, so the code matches what was shown; the new range and
        /// position are discarded.
        /// </summary>
        private void StopAnimation(bool finishExpectedResult)
        {
            if (ReorderAnimation == null || !ReorderAnimation.IsActive)
                return;
            ReorderAnimation.Stop();
            if (finishExpectedResult && roSelector != null)
            {
                // Assume that animation was finished.
                SourceRange newRange;
                SelectorPosition newSelectorPosition;
                MoveParameter(ReorderAnimation.Direction, 1, out newRange, out newSelectorPosition);
            }
        }

        private void GetSelectorParameters(out SourceRange range, out SelectorPosition position)
        {
            range = _Refactoring.ActiveParameterRange;
            position = _Refactoring.ActiveParameterPosition;
        }

        /// <summary>
        /// Any failure while moving is logged and ends the session with code restored.
        /// </summary>
        private void MoveSelector(MoveDirection direction, int stepCount)
        {
            try
            {
                roSelector.RefactorTargetMove(direction, stepCount);
            }
            catch (Exception e)
            {
                Log.SendException("Param Reordering", e);
                StopRefactoring();
            }
        }

        /// <summary>
        /// Used by BeforeMove when animation is off or already running. Without animation it moves
        /// one step. When a running animation is stopped and the new move goes the same way, it
        /// moves two steps, the interrupted step plus the new one. A move the other way moves
        /// nothing, so the two cancel out.
        /// </summary>
        private void ForceSelectorMotion(MoveDirection direction)
        {
            if (!_UseAnimation)
            {
                MoveSelector(direction, 1);
                return;
            }
            if (ReorderAnimation.IsActive)
            {
                ReorderAnimation.Stop();
                if (direction == ReorderAnimation.Direction)
                    MoveSelector(direction, 2);
            }
        }

        /// <summary>
        /// Modal mode is cleared before Stop, and Stop is called only on an active selector, so
        /// this can also run after a failed activation.
        /// </summary>
        private void StopSelector()
        {
            roSelector.IsModalMode = false;
            if (roSelector.IsActive)
                roSelector.Stop();
        }

        private void GetNewMethodSignature()
        {
            if (_Refactoring == null)
                return;
            _Refactoring.GetNewMethodSignature(out _NewMethodName, out _NewReturnParamNumber, out _NewParamsOrder);
            _InitialReturnParamName = _Refactoring.GetInitialReturnParamName();
        }

        private void GetNewMethodNameLinkList()
        {
            if (_Refactoring == null)
                return;
            _NewNameLinkList = _Refactoring.NewNameLinkList;
        }

        public void StartMethodCallChanging()
        {
            chrReplaceCalls.Start();
        }

        #endregion

        #region Refactoring Methods

        /// <summary>
        /// PrepareForStart runs first so FromCaret sees reparsed code. With no refactoring object,
        /// only the modal selector set by InitializeVariables is undone. The undo position, caret
        /// and screen are saved before any edit so that both commit and cancel can roll back to
        /// them.
        /// </summary>
        private void ActivateRefactoring(ApplyRefactoringEventArgs ea)
        {
            PrepareForStart(ea.Element); // Fix for DX11810  There may be an extra space at the end of the return type after Reorder Parameters refactoring.
            _Refactoring = ParamReorderRefactoring.FromCaret(ea.Element);
            if (_Refactoring == null)
            {
                StopSelector();
                return;
            }

            _Refactoring.BeginCascadeChanges(ea.GetCascadeManager(), ea.CodeActive);
            _Persistence.SaveUndoPos();
            _Persistence.SaveCaretPos(ea.Caret);
            _Persistence.SaveScreenState(ea.Caret, ea.TextView);

            ActivateRefProvider();
            try
            {
                SourceFile fileNode = ea.TextDocument != null ? ea.TextDocument.FileNode as SourceFile : null;
                SccStatus status;
                // A file whose source-control status forbids edits throws here, so the catch block
                // logs the error and StopRefactoring ends the session.
                if (!CanModifyFileUnderSourceControl(fileNode, out status))
                    throw new Exception(String.Format("Cannot change item {0}. Status: {1}", fileNode.Name, status));
                CreateCodeRangeHint();
                _Refactoring.MakeActiveParameterVisible();

                // Started on the range and side that the refactoring reports for its active
                // parameter, made visible just before.
                roSelector.Start(CodeRush.TextViews.Active, _Refactoring.ActiveParameterRange, _Refactoring.ActiveParameterPosition);

                // Closing any shortcuts hint first means only this refactoring's hint is shown.
                CloseParamReorderHint();
                ActivateParamReorderHint();
            }
            catch (Exception exc)
            {
                Log.SendException("ParamReordering : ActivateRefactoring", exc);
                StopRefactoring();
            }
        }

        /// <summary>
        /// The out values stay Empty and Left when there is no session or the move fails. The model
        /// move, the method code rewrite and the read of the new selector range are grouped into
        /// one compound action closed in finally.
        /// </summary>
        private void MoveParameter(MoveDirection direction, int posCount, out SourceRange newRange, out SelectorPosition newSelectorPosition)
        {
            newRange = SourceRange.Empty;
            newSelectorPosition = SelectorPosition.Left;
            if (_Refactoring == null)
                return;

            ICompoundAction compoundDoc = CodeRush.Documents.ActiveTextDocument.NewCompoundAction(rpReorderParam.DisplayName, true);
            try
            {
                HideCodeRangeHint();
                _Refactoring.MoveActiveParameter(direction, posCount);
                _Refactoring.ChangeActiveMethodCode();
                GetSelectorParameters(out newRange, out newSelectorPosition);
            }
            catch (Exception exc)
            {
                StopRefactoring();
                Log.SendException("Reorder Parameters refactoring has failed.", exc);
            }
            finally
            {
                compoundDoc.Close();
            }
        }

        /// <summary>
        /// Rolls back the interactive edits to the saved undo position, then applies the final
        /// changes in one multi-file compound action. StopRefactoring(false) then ends the session
        /// without rolling back again; a failure is logged and the session still ends.
        /// </summary>
        private void ApplyRefactoring()
        {
            CloseAllHints();
            _Persistence.GoToUndoPos();
            _Persistence.RestoreCaretPos();
            ICompoundAction doc = CodeRush.TextBuffers.NewMultiFileCompoundAction("Apply Reorder Parameters refactoring", true);
            try
            {
                _Refactoring.EndCascadeChanges();
            }
            catch (Exception exc)
            {
                Log.SendException("Param Reorder refactoring has failed!", exc);
            }
            finally
            {
                doc.Close();
                StopRefactoring(false);
            }
        }

        private void StopRefactoring()
        {
            StopRefactoring(true);
        }
        /// <summary>
        /// Hint and selector errors are logged, while the finally block always deactivates the
        /// provider. When restoreCode is set it also rolls back to the undo position and restores
        /// links. It always clears the refactoring object and restores word wrapping, so later
        /// handlers see no session.
        /// </summary>
        private void StopRefactoring(bool restoreCode)
        {
            try
            {
                CloseAllHints();
                StopSelector();
            }
            catch
            {
                Log.SendError("Reorder Parameters - trying to close not active MethodCallSelector");
            }
            finally
            {
                DeactivateRefProvider();

                if (restoreCode && _Persistence != null)
                {
                    _Persistence.GoToUndoPos();
                    _Persistence.RestoreCaretPos();
                }

                if (_Refactoring != null)
                {
                    _Refactoring.RedrawEmptyReturnType();
                    _Refactoring.RestoreInitialMethodExpansion();
                    if (restoreCode)
                        _Refactoring.RestoreInitialMethodLinks();
                    _Refactoring.ClearFields();
                    _Refactoring = null;
                }
                if (_Persistence != null)
                    _Persistence.RestoreWordWrapping();
            }
        }

        #endregion

        #region Refactoring Event Handlers

        /// <summary>
        /// Handled becomes true only for CSharp, Basic and C/C++, and only when the product manager
        /// allows the provider for that language; JavaScript and any other ID leave it false.
        /// </summary>
        private void rpReorderParam_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            ea.Handled = false;
            if (!ProductManager.IsLanguageSupported(rpReorderParam.ProviderName, ea.LanguageID))
                return;

            if (ea.LanguageID == "CSharp")
            {
                ea.Handled = true;
                return;
            }
            if (ea.LanguageID == "Basic")
            {
                ea.Handled = true;
                return;
            }
            if (ea.LanguageID == "C/C++")
            {
                ea.Handled = true;
                return;
            }
            if (ea.LanguageID == "JavaScript")
            {
                ea.Handled = false; // Bug with Language Supported event
                return;
            }
        }

        private void rpReorderParam_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            ea.Availability = GetAvailability(ea);
        }

        /// <summary>
        /// For a controlled file, editing is allowed when the status equals NEWERINREMOTE or has
        /// every TFS_PROPERTY1_MASK bit set. For an uncontrolled status, editing needs all three of
        /// the INDEXOUTOFDATE, CHECKEDOUT and LOCKEDOTHER bits.
        /// </summary>
        private bool CanModifyFileUnderTFS(SccStatus status)
        {
            if ((status & SccStatus.SCC_STATUS_CONTROLLED) == SccStatus.SCC_STATUS_CONTROLLED)
            {
                if (status == SccStatus.SCC_STATUS_NEWERINREMOTE)
                    return true;
                if ((status & SccStatus.SCC_STATUS_TFS_PROPERTY1_MASK) == SccStatus.SCC_STATUS_TFS_PROPERTY1_MASK)
                    return true;
            }
            else
            {
                SccStatus mask = SccStatus.SCC_STATUS_INDEXOUTOFDATE | SccStatus.SCC_STATUS_CHECKEDOUT | SccStatus.SCC_STATUS_LOCKEDOTHER;
                if ((status & mask) == mask)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Exact equality, so a status combining other flags with these values does not match.
        /// </summary>
        private bool CanModifyFileUnderMercurial(SccStatus status)
        {
            if (status == SccStatus.SCC_STATUS_MERCURIAL_CHECKEDOUT ||
                status == SccStatus.SCC_STATUS_MERCURIAL_NOCHECKOUT)
                return true;
            return false;
        }

        private bool CanModifyFileUnderDXVCS(SccStatus status)
        {
            if (status == SccStatus.SCC_STATUS_DXVCS_CHECKEDOUT)
                return true;
            return false;
        }

        /// <summary>
        /// A null file gives false with status None; a file whose status is None, not under source
        /// control, gives true; otherwise any one of the three provider checks allows the edit.
        /// </summary>
        private bool CanModifyFileUnderSourceControl(SourceFile fileNode, out SccStatus status)
        {
            status = SccStatus.SCC_STATUS_None;
            if (fileNode == null)
                return false;
            status = (SccStatus)SCCUtils.GetFileSccStatus(fileNode);
            if (status == SccStatus.SCC_STATUS_None)
                return true;
            if (CanModifyFileUnderTFS(status))
                return true;
            if (CanModifyFileUnderMercurial(status))
                return true;
            if (CanModifyFileUnderDXVCS(status))
                return true;
            return false;
        }

        /// <summary>
        /// InitializeVariables must run before ActivateRefactoring because it creates the
        /// _Persistence that activation writes to.
        /// </summary>
        private void rpReorderParam_Execute(object sender, ApplyRefactoringEventArgs ea)
        {
            EventNexus.OnFeatureInvoked("Refactoring", "Reorder Parameters");

            InitializeVariables();
            ActivateRefactoring(ea);     
        }

        private void rpReorderParam_Cancel(object sender, RefactoringCancelledEventArgs e)
        {
            StopRefactoring();
        }

        /// <summary>
        /// With animation on and idle, a move starts the animation; otherwise ForceSelectorMotion
        /// handles it. If starting the animation throws, the move is made directly by one step.
        /// </summary>
        private void roSelector_BeforeMove(object sender, SelectorMovedEventArgs ea)
        {
            if (!_UseAnimation || ReorderAnimation.IsActive)
            {
                ForceSelectorMotion(ea.Direction);
                return;
            }
            try
            {
                ReorderAnimation.Animate(ea.Direction);
            }
            catch (Exception exc)
            {
                Log.SendException("Param Reorder animation", exc);
                MoveSelector(ea.Direction, 1);
            }
        }

        private void roSelector_Canceled(object sender, EventArgs e)
        {
            StopRefactoring();
        }

        /// <summary>
        /// Any running animation is finished first, so its step is part of the applied result.
        /// </summary>
        private void roSelector_Commited(object sender, EventArgs e)
        {
            StopAnimation(true);
            ApplyRefactoring();
        }

        /// <summary>
        /// Moves focus to the next movable parameter without editing code; the finally block writes
        /// the refactoring's current range and side back so the selector stays aligned even when
        /// the focus change throws.
        /// </summary>
        private void roSelector_SelectorChanged(object sender, SelectorMovedEventArgs ea)
        {
            try
            {
                _Refactoring.ChangeActiveMoveableParameter(ea.Direction);
                TextView view = CodeRush.TextViews.Active;
                if (view != null)
                    view.EnsureSpanIsVisible(_Refactoring.ActiveParameterRange);
            }
            finally
            {
                ea.NewRange = _Refactoring.ActiveParameterRange;
                ea.SelectorPosition = _Refactoring.ActiveParameterPosition;
            }
        }

        /// <summary>
        /// Reformatting is suspended while the parameter list is rewritten and restored in finally,
        /// so the moved text keeps its layout.
        /// </summary>
        private void roSelector_SelectorMoved(object sender, SelectorMovedEventArgs ea)
        {
            SourceRange newRange = _Refactoring.ActiveParameterRange;
            SelectorPosition newSelectorPosition = _Refactoring.ActiveParameterPosition;
            Persistence.ForbidReformatting();
            try
            {
                MoveParameter(ea.Direction, ea.PositionsCount, out newRange, out newSelectorPosition);
                ea.NewRange = newRange;
                ea.SelectorPosition = newSelectorPosition;
            }
            finally
            {
                Persistence.RestoreReformatting();
            }
        }

        /// <summary>
        /// Scrolls the moved parameter into view, then shows the code-range hint, which appears
        /// only if the code now differs from the initial code.
        /// </summary>
        private void roSelector_AfterMove(object sender, EventArgs e)
        {
            TextView view = CodeRush.Documents.ActiveTextView;
            if (view != null)
                view.EnsureSpanIsVisible(_Refactoring.ActiveParameterRange);
            ShowCodeRangeHint();
        }

        /// <summary>
        /// Fills the animation arguments with descriptions of the source and destination parameters
        /// and of their commas for the requested direction.
        /// </summary>
        private void _ReoderAnimation_AnimationStarted(object sender, AnimationEventArgs ea)
        {
            AnimationDescription srcDescription;
            AnimationDescription destDescription;
            AnimationDescription srcCommaDescription;
            AnimationDescription destCommaDescription;
            _Refactoring.GetReplacementDescriptions(ea.MoveDirection, out srcDescription, out destDescription, out srcCommaDescription, out destCommaDescription);
            ea.TextView = _Refactoring.TextView;
            ea.SrcDescription = srcDescription;
            ea.DestDescription = destDescription;
            ea.SrcCommaDescription = srcCommaDescription;
            ea.DestCommaDescription = destCommaDescription;
        }

        /// <summary>
        /// Setting the field to null ends hint display for this session; CreateCodeRangeHint makes
        /// a new one at the next activation.
        /// </summary>
        private void CodeRangeChangedHint_Closed(object sender, EventArgs e)
        {
            CodeRangeHint.UnstickFromTextView();
            _CodeRangeChangedHint = null;
        }

        /// <summary>
        /// Closing the document that holds the session ends it and restores the code.
        /// </summary>
        private void ParamReorderRefactoringPlugIn_DocumentClosing(DocumentEventArgs ea)
        {
            if (_Refactoring == null)
                return;
            if (_Refactoring.Document == ea.Document)
                StopRefactoring();
        }

        /// <summary>
        /// Paints only while this provider is the active refactoring and a session exists.
        /// </summary>
        private void ParamReorderRefactoringPlugIn_EditorPaintBackground(EditorPaintEventArgs ea)
        {
            if (CodeRush.Refactoring.Active != rpReorderParam)
                return;
            if (_Refactoring == null)
                return;
            _Refactoring.PaintEmptyObjectType(ea);
        }

        private void ParamReorderRefactoringPlugIn_OptionsChanged(OptionsChangedEventArgs ea)
        {
            // Options are reloaded here only during an active session. Otherwise the next session
            // start already uses stored values, because InitializeVariables loads them.
            if (_Refactoring == null)
                return;
            // Reacts only to this plug-in's options page; the view is invalidated so painting uses
            // the new values at once.
            if (ea.OptionsPages.Contains(typeof(OptParamReorder)))
            {
                LoadOptions();
                TextView view = CodeRush.Documents.ActiveTextView;
                if (view != null)
                    view.Invalidate();
            }
        }

        /// <summary>
        /// Reads the field rather than the property and acts only while an animation runs with
        /// non-empty bounds.
        /// </summary>
        private void EventNexus_EditorValidateClipRegion(EditorValidateClipRegionEventArgs ea)
        {
            if (_ReorderAnimation == null || !_ReorderAnimation.IsActive || _ReorderAnimation.AnimationBounds.IsEmpty)
                return;
            ea.ValidateRectangle(_ReorderAnimation.AnimationBounds);
        }

        #endregion

        #region Change Representor Methods

        /// <summary>
        /// The link list and return-parameter name are set before Initialize, which takes the new
        /// name, return-parameter number and order; with no replacer, docChanges stays null.
        /// </summary>
        private void chrReplaceCalls_PrepareForStart(object sender, out IDocChangeElementCollection docChanges)
        {
            docChanges = null;
            if (_MethodCallReplacer == null)
                return;

            _MethodCallReplacer.SetNameLinkList(_NewNameLinkList);
            _MethodCallReplacer.SetReturnParamName(_InitialReturnParamName);
            _MethodCallReplacer.Initialize(_NewMethodName, _NewReturnParamNumber, _NewParamsOrder);
            docChanges = _MethodCallReplacer.ValidDocChangeElements;
        }

        #endregion

        #region Internal Events

        private void ehSolutionParsed(object sender, EventArgs e)
        {
            _SolutionIsParsed = true;
        }

        private void ParamReorderRefactoringPlugIn_AfterClosingSolution()
        {
            _SolutionIsParsed = false;
        }

        #endregion

        #region Additional VS Refactoring Availability

        private bool CheckAdditionalVSRefactoringAvailability(CheckContentAvailabilityEventArgs ea)
        {
            Method method = RefactorUtils.GetActiveMethod(ea.Element);
            if (method == null)
                return false;
            int paramCount = method.ParameterCount;
            if (method.IsExtensionMethod() && paramCount < 3)
                return false;
            if (paramCount < 2)
                return false;
            return true;
        }

        #endregion

        /// <summary>
        /// Accepts every target; InReferencedAssembly negates the result of applying it through the
        /// cascade manager.
        /// </summary>
        private class AnalizeInstruction : ElementInstruction, IElementAnalyzeInstruction
        {
            public bool AnalyzeTarget(SourceTreeResolver resolver, IElement declaration, IElement target)
            {
                return true;
            }
        }
    }
}
