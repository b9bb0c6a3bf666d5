/*
 * Replaces a numeric or string literal under the caret with a named constant through two
 * refactoring providers that share one engine and differ by IntroduceConstantType. The Usial type
 * declares the constant next to the first usage inside the current member. The Local type places
 * the declaration according to the user options (type top, above the member, target picker, region
 * or method start) or, for C++, in a class, globally or as a #define macro. CheckAvailability and
 * PreparePreview run before Apply, and Apply saves the literal, collects matching literals as
 * document-bound ranges, binds an insertion point, generates a uniquely named declaration and
 * edits the text inside one compound action. Remaining matches are replaced at once or stepped
 * through an interactive replace session that walks _ReplaceRanges with _RangeIndex, and
 * StopRefactoring resets the shared per-run fields.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using static DevExpress.Refactor.Core.UI;
using DevExpress.Refactor.Diagnostics;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.ZenmeRix.Constants;
using DevExpress.ZenmeRix.TextBuffers;

namespace Refactor_IntroduceConstant
{
    public class IntroduceConstantPlugIn : StandardPlugIn
    {
        #region Constants

        /// <summary>
        /// Appended to suggested names that are too short, for example "A_" becomes "A_Constant" in
        /// ConvertConstantName.
        /// </summary>
        const string STR_DefaultConstantName = "Constant";
        /// <summary>
        /// Name of the designer-generated method whose literals are never offered or replaced.
        /// </summary>
        const string STR_InitializeComponent = "InitializeComponent";
        /// <summary>
        /// The three submenu names below are compared against the selected submenu item to choose
        /// the C++ declaration location.
        /// </summary>
        const string STR_SubMenuClass = "Class";
        const string STR_SubMenuGlobal = "Global";
        const string STR_SubMenuMacro = "Preprocessor Macro";
        #endregion

        #region Fields

        /// <summary>
        /// Position in _ReplaceRanges during the interactive replace session; -1 stands for the
        /// active element's own range in GetCurrentRange, GetNextRange and GetPrevRange.
        /// </summary>
        private int _RangeIndex;
        /// <summary>
        /// Counts ranges replaced one by one through the interactive session; reset to zero by
        /// InitializeFields.
        /// </summary>
        private int _ReplacesCount;
        /// <summary>
        /// Set by GetLastConstantEndPoint when the type already holds constants, and read by
        /// ReformatDeclarationForType to prefix a line break, so a position must be computed before
        /// the declaration text is reformatted.
        /// </summary>
        private bool _ClassHasConsts;
        /// <summary>
        /// Set when automatic replacing was requested but the literal is numeric-only, so
        /// DoRefactoring opens the interactive replace session instead of stopping.
        /// </summary>
        private bool _ShouldStartReplaceDialog;
        /// <summary>
        /// True once the target picker has reported a location; it keeps StartRefactoring from
        /// reopening the picker.
        /// </summary>
        private bool _LocationSelected;
        /// <summary>
        /// Constant name used as replacement text by every interactive replace step.
        /// </summary>
        private string _ConstantName;
        /// <summary>
        /// Leading text (indentation) of the line inside a region, prefixed to the declaration by
        /// ReformatDeclarationForRegion.
        /// </summary>
        private string _StartStringOfRegion;
        /// <summary>
        /// Document text of the saved active element, tested by IsPossibleToReplaceAutomatic to
        /// decide between automatic and dialog replacement.
        /// </summary>
        private string _ActiveElementText;
        /// <summary>
        /// Document-bound ranges of the other matching literals, excluding the active one; filled
        /// by ReplaceConstants and read by the position finders and replace handlers.
        /// </summary>
        ArrayList _ReplaceRanges;
        /// <summary>
        /// Range of the most recently written constant name, updated after every replacement.
        /// </summary>
        SourceRange _LastConstantRange;
        /// <summary>
        /// Clone of the active element's range bound to the document, so it still points at the
        /// constant after earlier edits shift the text.
        /// </summary>
        SourceRange _ActiveElementRange;
        SourceRange _FirstReplacedElementRange;
        /// <summary>
        /// Active element saved at start; it may be the unary parent of the literal, as chosen by
        /// GetExpressionName.
        /// </summary>
        LanguageElement _ActiveElement;
        /// <summary>
        /// Linked-identifier list that ties the declaration name to every replaced usage so later
        /// renames edit them together.
        /// </summary>
        ILinkedIdentifierList _Links;
        private RefactoringProvider rpIntroduceConstant;
        private ActionHint ahIntroduceConstant;
        private IContainer components;
        IntroduceConstantOptions _Options;
        private TargetPicker tPicker;
        private TargetPickerLocation _PickerLocation;
        private InteractiveTextChange tcsIntroduceConstant;
        private ShortcutsHint keyHntIntroduceConstant;
        /// <summary>
        /// Where a C++ constant goes; None also covers all non-C++ cases and makes
        /// GetDeclarationPosition use the option-driven positions.
        /// </summary>
        private CPPConstantLocation _ConstantLocation;
        private RefactoringProvider rpIntroduceConstantLocal;
        /// <summary>
        /// Cached document; cleared on every availability check and set from the apply arguments so
        /// edits target the document of the refactoring.
        /// </summary>
        TextDocument _Document;
        /// <summary>
        /// Language identifier from the apply arguments, used to generate the declaration text in
        /// that language.
        /// </summary>
        string _LanguageID;
        #endregion

        #region Initialization

        /// <summary>
        /// InitializeComponent must run first because it creates the components that
        /// InitializeFields and LoadUserInterfaceText then touch.
        /// </summary>
        public IntroduceConstantPlugIn()
        {
            InitializeComponent();
            InitializeFields();
            LoadUserInterfaceText();
        }

        /// <summary>
        /// Overwrites the designer texts with resource strings; the first argument of each
        /// ChangeBehaviorDescription call must equal an ActionName given to a shortcut row in
        /// InitializeComponent.
        /// </summary>
        public void LoadUserInterfaceText()
        {
            rpIntroduceConstant.Description = IntroduceConstant.Description;
            rpIntroduceConstant.DisplayName = IntroduceConstant.Name;
            rpIntroduceConstant.ActionHintText = IntroduceConstant.Name;
            ahIntroduceConstant.Feature = SharedText.Refactoring;
            ahIntroduceConstant.Text = IntroduceConstant.Name;
            keyHntIntroduceConstant.ChangeBehaviorDescription("Refactor Target Move Up", SharedText.MoveTargetPickerUp);
            keyHntIntroduceConstant.ChangeBehaviorDescription("Refactor Target Move Down", SharedText.MoveTargetPickerDown);
            keyHntIntroduceConstant.ChangeBehaviorDescription("Refactor Accept", IntroduceConstant.IntroduceConstantAtTargetLocation);
            keyHntIntroduceConstant.ChangeBehaviorDescription("Refactor Cancel", SharedText.CancelThisRefactoring);
            keyHntIntroduceConstant.Key = ShortCutHint.Key;
            keyHntIntroduceConstant.Behavior = ShortCutHint.Behavior;
            keyHntIntroduceConstant.UndefinedText = ShortCutHint.UndefinedText;
            keyHntIntroduceConstant.OrText = ShortCutHint.OrText;
            keyHntIntroduceConstant.Title = IntroduceConstant.TargetingTitle;
            tcsIntroduceConstant.Title = SharedText.ReplaceExpressions;
            rpIntroduceConstantLocal.Description = IntroduceConstantLocal.Description;
            rpIntroduceConstantLocal.DisplayName = IntroduceConstantLocal.Name;
            rpIntroduceConstantLocal.ActionHintText = IntroduceConstantLocal.ActionHintText;
        }

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }

        /// <summary>
        /// Creates the providers, picker, shortcut hint and interactive replace component, fills
        /// the four shortcut rows and wires every event handler, all between BeginInit and EndInit
        /// pairs.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ShortcutsHintRow rowMoveUp = new ShortcutsHintRow();
            ShortcutsHintRow rowMoveDown = new ShortcutsHintRow();
            ShortcutsHintRow rowAccept = new ShortcutsHintRow();
            ShortcutsHintRow rowCancel = new ShortcutsHintRow();
            this.rpIntroduceConstant = new RefactoringProvider(this.components);
            this.ahIntroduceConstant = new ActionHint(this.components);
            this.tPicker = new TargetPicker(this.components);
            this.keyHntIntroduceConstant = new ShortcutsHint(this.components);
            this.tcsIntroduceConstant = new InteractiveTextChange(this.components);
            this.rpIntroduceConstantLocal = new RefactoringProvider(this.components);
            ((ISupportInitialize)(this.rpIntroduceConstant)).BeginInit();
            ((ISupportInitialize)(this.ahIntroduceConstant)).BeginInit();
            ((ISupportInitialize)(this.tPicker)).BeginInit();
            ((ISupportInitialize)(this.tcsIntroduceConstant)).BeginInit();
            ((ISupportInitialize)(this.rpIntroduceConstantLocal)).BeginInit();
            ((ISupportInitialize)(this)).BeginInit();
            // 
            // rpIntroduceConstant
            // 
            this.rpIntroduceConstant.ActionHintText = "";
            this.rpIntroduceConstant.AutoActivate = true;
            this.rpIntroduceConstant.AutoUndo = false;
            this.rpIntroduceConstant.Description = "$Declares a new constant initialized to the value of the string or number under the caret.";
            this.rpIntroduceConstant.ProviderName = "Introduce Constant";
            this.rpIntroduceConstant.Register = true;
            this.rpIntroduceConstant.CheckAvailability += new CheckAvailabilityEventHandler(this.rpIntroduceConstant_CheckAvailability);
            this.rpIntroduceConstant.PreparePreview += new PrepareRefactoringPreviewEventHandler(this.rpIntroduceConstant_PreparePreview);
            this.rpIntroduceConstant.Cancelled += new RefactoringCancelledEventHandler(this.rpIntroduceConstant_Cancel);
            this.rpIntroduceConstant.Apply += new ApplyRefactoringEventHandler(this.rpIntroduceConstant_Execute);
            // 
            // ahIntroduceConstant
            // 
            this.ahIntroduceConstant.Color = Color.Red;
            this.ahIntroduceConstant.Feature = null;
            this.ahIntroduceConstant.OptionsPath = null;
            this.ahIntroduceConstant.ResetDisplayCountOnStartup = false;
            this.ahIntroduceConstant.Text = "$Introduce Constant";
            // 
            // tPicker
            // 
            this.tPicker.BigHint = null;
            this.tPicker.IsModalMode = false;
            this.tPicker.ShortcutsHint = this.keyHntIntroduceConstant;
            this.tPicker.TargetSelected += new TargetSelectedEventHandler(this.tPicker_TargetSelected);
            this.tPicker.Canceled += new EventHandler(this.tPicker_Canceled);
            // 
            // keyHntIntroduceConstant
            // 
            this.keyHntIntroduceConstant.AnimationSpeed = AnimationSpeed.Normal;
            this.keyHntIntroduceConstant.Behavior = "Behavior";
            this.keyHntIntroduceConstant.FeatureDetail = null;
            this.keyHntIntroduceConstant.Key = "Key";
            rowMoveUp.ActionName = "Refactor Target Move Up";
            rowMoveUp.Behavior = "$Move the target picker <b>up</b>.";
            rowMoveUp.Icon = BehaviorIcon.None;
            rowMoveUp.RowName = "";
            rowMoveUp.RowStyle = RowStyle.Normal;
            rowMoveDown.ActionName = "Refactor Target Move Down";
            rowMoveDown.Behavior = "$Move the target picker <b>down</b>.";
            rowMoveDown.Icon = BehaviorIcon.None;
            rowMoveDown.RowName = "";
            rowMoveDown.RowStyle = RowStyle.EndOfGroup;
            rowAccept.ActionName = "Refactor Accept";
            rowAccept.Behavior = "$<b>Introduce the constant</b> at the target location.";
            rowAccept.Icon = BehaviorIcon.Accept;
            rowAccept.RowName = "";
            rowAccept.RowStyle = RowStyle.Normal;
            rowCancel.ActionName = "Refactor Cancel";
            rowCancel.Behavior = "$<b>Cancel</b> this refactoring.";
            rowCancel.Icon = BehaviorIcon.Cancel;
            rowCancel.RowName = "";
            rowCancel.RowStyle = RowStyle.LastRow;
            this.keyHntIntroduceConstant.Shortcuts.Add(rowMoveUp);
            this.keyHntIntroduceConstant.Shortcuts.Add(rowMoveDown);
            this.keyHntIntroduceConstant.Shortcuts.Add(rowAccept);
            this.keyHntIntroduceConstant.Shortcuts.Add(rowCancel);
            this.keyHntIntroduceConstant.Title = "$Introduce Constant -- Targeting";
            this.keyHntIntroduceConstant.UserGuidePage = null;
            // 
            // tcsIntroduceConstant
            // 
            this.tcsIntroduceConstant.InSuspendState = false;
            this.tcsIntroduceConstant.IsModalMode = true;
            this.tcsIntroduceConstant.MoveCaret = true;
            this.tcsIntroduceConstant.ShowHint = false;
            this.tcsIntroduceConstant.Title = "";
            this.tcsIntroduceConstant.ShowNextCall += new TextChangeSelectorMovedEventHandler(this.tcsIntroduceConstant_ShowNextCall);
            this.tcsIntroduceConstant.Commited += new TextChangeSelectorMovedEventHandler(this.tcsIntroduceConstant_Commited);
            this.tcsIntroduceConstant.Stopped += new EventHandler(this.tcsIntroduceConstant_Stopped);
            this.tcsIntroduceConstant.Canceled += new EventHandler(this.tcsIntroduceConstant_Canceled);
            this.tcsIntroduceConstant.ShowPreviousCall += new TextChangeSelectorMovedEventHandler(this.tcsIntroduceConstant_ShowPreviousCall);
            this.tcsIntroduceConstant.AllCommited += new EventHandler(this.tcsIntroduceConstant_AllCommited);
            // 
            // rpIntroduceConstantLocal
            // 
            this.rpIntroduceConstantLocal.ActionHintText = "Introduce Constant (local)";
            this.rpIntroduceConstantLocal.AutoActivate = true;
            this.rpIntroduceConstantLocal.AutoUndo = false;
            this.rpIntroduceConstantLocal.Description = "Declares a new constant initialized to the value of the string or number under the caret.";
            this.rpIntroduceConstantLocal.ProviderName = "Introduce Constant (local)";
            this.rpIntroduceConstantLocal.Register = true;
            this.rpIntroduceConstantLocal.CheckAvailability += new CheckAvailabilityEventHandler(this.rpIntroduceConstantLocal_CheckAvailability);
            this.rpIntroduceConstantLocal.PreparePreview += new PrepareRefactoringPreviewEventHandler(this.rpIntroduceConstantLocal_PreparePreview);
            this.rpIntroduceConstantLocal.Cancelled += new RefactoringCancelledEventHandler(this.rpIntroduceConstant_Cancel);
            this.rpIntroduceConstantLocal.Apply += new ApplyRefactoringEventHandler(this.rpIntroduceConstantLocal_Apply);
            // 
            // IntroduceConstantPlugIn
            // 
            this.OptionsChanged += new OptionsChangedEventHandler(this.IntroduceConstantPlugIn_OptionsChanged);
            ((ISupportInitialize)(this.rpIntroduceConstant)).EndInit();
            ((ISupportInitialize)(this.ahIntroduceConstant)).EndInit();
            ((ISupportInitialize)(this.tPicker)).EndInit();
            ((ISupportInitialize)(this.tcsIntroduceConstant)).EndInit();
            ((ISupportInitialize)(this.rpIntroduceConstantLocal)).EndInit();
            ((ISupportInitialize)(this)).EndInit();
        }
        #endregion

        #region Properties

        /// <summary>
        /// Reads the saved options page into _Options; called lazily by Options and again whenever
        /// that options page changes.
        /// </summary>
        void LoadOptions()
        {
            _Options = OptIntroduceConstant.LoadOptions();
        }

        /// <summary>
        /// Loads the options on first read, so callers never see null once
        /// OptIntroduceConstant.LoadOptions returns a value.
        /// </summary>
        public IntroduceConstantOptions Options
        {
            get
            {
                if (_Options == null)
                    LoadOptions();
                return _Options;
            }
        }
        /// <summary>
        /// Falls back to the active text document when no document was set by ApplyRefactoring; the
        /// value stays cached until CheckAvailability clears it.
        /// </summary>
        TextDocument Document
        {
            get
            {
                if (_Document == null)
                    _Document = CodeRush.Documents.ActiveTextDocument;
                return _Document;
            }
        }
        #endregion

        #region Introduce Constant operations

        #region Event handlers

        /// <summary>
        /// Clears the cached document and active element before each check so no state from an
        /// earlier run leaks into the answer.
        /// </summary>
        void rpIntroduceConstant_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            _Document = null;
            _ActiveElement = null;
            ea.Availability = GetAvailability(ea, IntroduceConstantType.Usial);
        }

        void rpIntroduceConstant_Execute(object sender, ApplyRefactoringEventArgs ea)
        {
            ApplyRefactoring(ea, IntroduceConstantType.Usial);
        }

        void rpIntroduceConstant_Cancel(object sender, RefactoringCancelledEventArgs e)
        {
            StopRefactoring();
        }

        /// <summary>
        /// Called after the user picks a location; the flags are set before the restart so
        /// StartRefactoring does not reopen the picker, and any failure clears them again and is
        /// logged.
        /// </summary>
        void tPicker_TargetSelected(object sender, TargetSelectedEventArgs ea)
        {
            try
            {
                _LocationSelected = true;
                _PickerLocation = ea.Location;
                // Restarts with the Usial type and the element that is active at this moment.
                StartRefactoring(IntroduceConstantType.Usial, CodeRush.Source.CodeActive);
            }
            catch
            {
                _LocationSelected = false;
                _PickerLocation = null;
                Log.SendError("Introduce Constant : can not start refactoring");
            }

        }

        /// <summary>
        /// Picking was abandoned, so the saved location is dropped and nothing is inserted.
        /// </summary>
        void tPicker_Canceled(object sender, EventArgs e)
        {
            _PickerLocation = null;
            _LocationSelected = false;
        }

        /// <summary>
        /// Replaces every remaining range at once, puts the selection back on the active constant
        /// and ends the run.
        /// </summary>
        void OnAllCommited()
        {
            ReplaceExpressionsAutomatic(_ReplaceRanges, _ConstantName);
            ShowActionHint(_ActiveElementRange);
            StopRefactoring();
        }

        /// <summary>
        /// Writes the constant into the range under the session's cursor; after the last range the
        /// run ends, otherwise the session is handed the next range and the same name. With three
        /// ranges, a commit at index 2 stops the run.
        /// </summary>
        void tcsIntroduceConstant_Commited(object sender, TextChangeArgs ea)
        {
            SourceRange rngCurrent = GetCurrentRange();
            ReplaceCurrentRange(rngCurrent, _ConstantName);
            if (_RangeIndex == _ReplaceRanges.Count - 1)
            {
                ShowActionHint(_ActiveElementRange);
                StopRefactoring();
                return;
            }
            ea.Range = GetNextRange();
            ea.NewText = _ConstantName;

        }

        /// <summary>
        /// Moves the session forward; running past the last range (Empty) ends the refactoring
        /// instead of showing a range.
        /// </summary>
        void tcsIntroduceConstant_ShowNextCall(object sender, TextChangeArgs ea)
        {
            SourceRange rngNext = GetNextRange();
            if (rngNext == SourceRange.Empty)
            {
                StopRefactoring();
                return;
            }
            _LastConstantRange = rngNext;
            ea.Range = rngNext;
            ea.NewText = _ConstantName;

        }

        /// <summary>
        /// Moves the session back one range; index -1 yields the active element's range.
        /// </summary>
        void tcsIntroduceConstant_ShowPreviousCall(object sender, TextChangeArgs ea)
        {
            SourceRange rngPrev = GetPrevRange();
            if (rngPrev == SourceRange.Empty)
            {
                StopRefactoring();
            }
            _LastConstantRange = rngPrev;
            ea.Range = rngPrev;
            ea.NewText = _ConstantName;
        }

        /// <summary>
        /// Canceling and stopping the session both keep the edits made so far, reselect the active
        /// constant and reset the run state.
        /// </summary>
        void tcsIntroduceConstant_Canceled(object sender, EventArgs e)
        {
            ShowActionHint(_ActiveElementRange);
            StopRefactoring();
        }

        void tcsIntroduceConstant_AllCommited(object sender, EventArgs e)
        {
            OnAllCommited();
        }

        void tcsIntroduceConstant_Stopped(object sender, EventArgs e)
        {
            ShowActionHint(_ActiveElementRange);
            StopRefactoring();
        }

        /// <summary>
        /// Reloads options only when the changed pages include this refactoring's page.
        /// </summary>
        void IntroduceConstantPlugIn_OptionsChanged(OptionsChangedEventArgs ea)
        {
            if (ea.OptionsPages.Contains(typeof(OptIntroduceConstant)))
                LoadOptions();
        }

        void rpIntroduceConstant_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            PreparePreview(ea, IntroduceConstantType.Usial);
        }

        /// <summary>
        /// The local provider has no Cancel handler of its own; it shares
        /// rpIntroduceConstant_Cancel, wired in InitializeComponent.
        /// </summary>
        void rpIntroduceConstantLocal_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            ea.Availability = GetAvailability(ea, IntroduceConstantType.Local);
        }

        void rpIntroduceConstantLocal_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            ApplyRefactoring(ea, IntroduceConstantType.Local);
        }

        void rpIntroduceConstantLocal_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            PreparePreview(ea, IntroduceConstantType.Local);
        }

        #endregion // Event handlers

        #region Preview

        /// <summary>
        /// Returns the ranges the preview strikes through: only the active literal when ReplaceOnce
        /// is set, or when the text is numeric-only and no dialog will run; otherwise every match
        /// in the replace scope plus the active literal.
        /// </summary>
        ArrayList GetPreviewRanges(LanguageElement active, IntroduceConstantType icType)
        {
            ArrayList ranges = new ArrayList();
            if (active == null)
                return ranges;
            // The text is read from a clone so the original range is left untouched.
            SourceRange activeRange = active.Range.Clone();
            string activeText = Document.GetText(activeRange);
            // For "42" with automatic replacing and no dialog, only the active literal is shown,
            // because ReplaceRangesWithConst never auto-replaces numeric-only text.
            if (Options.ReplaceOnce || !IsPossibleToReplaceAutomatic(activeText) && !Options.ReplaceWithDialog)
            {
                ranges.Add(active.Range);
                return ranges;
            }
            // GetExpressionName may swap active for its unary parent, so "-5" is searched as a
            // whole.
            string expressionName = GetExpressionName(ref active);
            LanguageElementCollection expressions;
            ranges = GetRangesToReplace(active, expressionName, out expressions, icType);
            if (ranges != null)
                ranges.Add(active.Range);
            return ranges;
        }

        /// <summary>
        /// Shows the name the constant would get, running the same suggestion, short-name fix and
        /// uniqueness steps as StartRefactoring, at the top of the active range.
        /// </summary>
        void CreateCodePreviewWindow(PrepareContentPreviewEventArgs ea, IntroduceConstantType icType)
        {
            LanguageElement active = ea.CodeActive;
            if (active == null)
                return;
            ExpressionServices services = new ExpressionServices();
            string expressionName = GetExpressionName(ref active);
            string constantType = services.GetPrimitiveExpressionType(active);
            string constantName = services.GetSuggestedConstantName(active, expressionName, constantType);
            constantName = ConvertConstantName(constantName);
            constantName = GetUniqueConstantName(active, constantName, constantType, expressionName, icType);
            ea.AddCodePreview(active.Range.Top, constantName);
        }

        /// <summary>
        /// _ConstantLocation is set from the submenu before the name preview because
        /// GetUniqueConstantName switches to macro naming when it is Macro.
        /// </summary>
        void PreparePreview(PrepareContentPreviewEventArgs ea, IntroduceConstantType icType)
        {
            ArrayList ranges = GetPreviewRanges(ea.CodeActive, icType);
            if (ranges == null || ranges.Count == 0)
                return;
            SubMenuItem selectedSubmenu = ea.SelectedSubMenuItem;
            if (selectedSubmenu != null && selectedSubmenu.Name == STR_SubMenuMacro)
                _ConstantLocation = CPPConstantLocation.Macro;
            else
                _ConstantLocation = CPPConstantLocation.None;
            CreateCodePreviewWindow(ea, icType);
            // Each range gets an insertion marker at its start and a strikethrough over its text.
            for (int i = 0; i < ranges.Count; i++)
            {
                SourceRange range = (SourceRange)ranges[i];
                ea.AddInsertSymbol(range.Top);
                ea.AddStrikethrough(range);
            }
        }

        #endregion // Preview

        #region GetActiveScope
        /// <summary>
        /// Works from the element active in the editor, not from any argument; a method element is
        /// returned as is, otherwise its parent method or null.
        /// </summary>
        Method GetActiveMethod()
        {
            LanguageElement active = CodeRush.Source.CodeActive;
            if (active == null)
                return null;
            if (active is Method)
                return active as Method;
            return active.GetParentMethod();
        }

        /// <summary>
        /// Returns the active type element itself or its nearest enclosing class, interface, struct
        /// or module; null when there is none or no active element.
        /// </summary>
        LanguageElement GetActiveClassInterfaceStructOrModule()
        {
            LanguageElement activeAsIElement = CodeRush.Source.CodeActive;
            if (activeAsIElement == null)
                return null;
            if (activeAsIElement is ITypeElement)
                return activeAsIElement;
            else
                return activeAsIElement.GetParentClassInterfaceStructOrModule();
        }

        /// <summary>
        /// Returns the first macro whose name range contains the point, or null when the file has
        /// no macros or the point is empty.
        /// </summary>
        MacroInfo GetMacroInfo(SourceFile fileNode, SourcePoint point)
        {
            if (fileNode == null || point.IsEmpty)
                return null;
            MacroInfoCollection macros = fileNode.MacroRanges;
            if (macros == null || macros.Count == 0)
                return null;
            foreach (MacroInfo macro in macros.Values)
            {
                if (macro.MacroNameRange.Contains(point))
                    return macro;
            }
            return null;
        }

        /// <summary>
        /// Used by GetAvailability to refuse the refactoring when the caret is on a macro name.
        /// </summary>
        bool InsideMacro(TextDocument document, SourcePoint caret)
        {
            if (document == null)
                return false;
            SourceFile fileNode = document.FileNode as SourceFile;
            return GetMacroInfo(fileNode, caret) != null;
        }

        #endregion // GetActiveScope

        #region Refactoring availability
        /// <summary>
        /// Decides whether the refactoring is offered; every check is a rejection, and only an
        /// element that passes all of them is Available. For the Local type in C++ it also adds the
        /// Class, Global and Macro submenu items.
        /// </summary>
        RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea, IntroduceConstantType icType)
        {
            if (InsideMacro(ea.TextDocument, ea.Caret))
                return RefactoringAvailability.Unavailable;

            LanguageElement active = ea.CodeActive;
            if (active == null)
                return RefactoringAvailability.Unavailable;
            // The code element must be the very element under the caret.
            if (ea.Element != active)
                return RefactoringAvailability.Unavailable;
            // Only literals and unary expressions qualify; a logical inversion is excluded even
            // though it is unary.
            if (!(active is PrimitiveExpression) && !(active is DevExpress.CodeRush.StructuralParser.UnaryOperatorExpression) || active is LogicalInversion)
                return RefactoringAvailability.Unavailable;
            // The Usial type needs an enclosing method, property or event and refuses ASP block
            // directives, optional parameter defaults and attributes.
            if (icType == IntroduceConstantType.Usial)
            {
                if (active.GetParentMethodOrPropertyOrEvent() == null)
                    return RefactoringAvailability.Unavailable;
                if (active.GetParent(LanguageElementType.AspBlockDirective) != null)
                    return RefactoringAvailability.Unavailable;
                Param param = active.GetParent(LanguageElementType.Param) as Param;
                if (param != null && param.IsOptional)
                    return RefactoringAvailability.Unavailable;
                if (active.GetParent(LanguageElementType.Attribute) != null)
                    return RefactoringAvailability.Unavailable;
            }

            // Outside C++ and HTML/XML the literal must sit inside a type.
            if (!CodeRush.Language.IsCPlusPlus && !CodeRush.Language.IsHTML_XML && active.GetParentClassInterfaceStructOrModule() == null)
                return RefactoringAvailability.Unavailable;
            if (!CodeRush.Language.SupportsConstantDeclarations)
                return RefactoringAvailability.Unavailable;

            bool isString = (active is PrimitiveExpression) && (active as PrimitiveExpression).PrimitiveType == PrimitiveType.String;

            // For the Usial type in C++, string literals are refused unless the active project has
            // native compile options.
            if (CodeRush.Language.IsCPlusPlus && (active is PrimitiveExpression) && icType == IntroduceConstantType.Usial)
            {
                isString = (active as PrimitiveExpression).PrimitiveType == PrimitiveType.String;
                ProjectElement project = CodeRush.Source.ActiveProject;
                //this checking used in case where IntroduceConstant = NativeCompile + UnmanagedString
                if (project != null && !project.HasNativeCompileOptions)
                {
                    if (isString)
                        return RefactoringAvailability.Unavailable;
                }
            }

            Method method = active.GetParentMethod();
            if (method != null && method.Name == STR_InitializeComponent)
                return RefactoringAvailability.Unavailable;

            // A literal whose text is two double quotes is never offered.
            if (ea.TextDocument.GetText(active.Range) == "\"\"")
                return RefactoringAvailability.Unavailable;

            RefactoringContext context = new RefactoringContext(ea);
            if (!ConstantsHelper.IsValidSelection(context))
                return RefactoringAvailability.Unavailable;
            if (!ConstantsHelper.IsValidParentElement(active))
                return RefactoringAvailability.Unavailable;
            if (!ConstantsHelper.IsValidExpression(active))
                return RefactoringAvailability.Unavailable;

            // String literals only get the Macro item; Class also needs an enclosing type.
            if (CodeRush.Language.IsCPlusPlus && icType != IntroduceConstantType.Usial)
            {
                if (active.GetParentClassInterfaceStructOrModule() != null && !isString)
                    ea.AddSubMenuItem(STR_SubMenuClass);
                if (!isString)
                    ea.AddSubMenuItem(STR_SubMenuGlobal);
                ea.AddSubMenuItem(STR_SubMenuMacro);

            }

            return RefactoringAvailability.Available;
        }
        #endregion

        #region GetActiveScope

        /// <summary>
        /// Gives the method or property when the method position is chosen, otherwise the enclosing
        /// type, falling back to the file when there is none.
        /// </summary>
        LanguageElement GetActiveScope(LanguageElement element)
        {
            LanguageElement scope = null;
            if (element == null)
                return scope;
            if (Options.PositionMethod)
                scope = element.GetParentMethodOrProperty();
            else
            {
                scope = element.GetParentClassInterfaceStructOrModule();
                if (scope == null)
                    return element.FileNode;
            }
            return scope;
        }
        #endregion GetActiveScope

        #region FindAllReferences

        /// <summary>
        /// Adds every local reference to the declaration inside the active type to _Links; does
        /// nothing when no type or declaration exists or nothing references it.
        /// </summary>
        void LinkAllReferencesIfExist(LanguageElement declaration)
        {
            LanguageElement activeClass = GetActiveClassInterfaceStructOrModule();
            if (activeClass == null || declaration == null)
                return;
            ArrayList references = CodeRush.Refactoring.FindAllLocalReferences(activeClass, declaration);
            if (references == null || references.Count == 0)
                return;

            for (int i = 0; i < references.Count; i++)
            {
                LanguageElement element = references[i] as LanguageElement;
                if (element != null)
                {
                    SourceRange range = element.Range;
                    _Links.Add(range, true);
                }
            }
        }
        #endregion FindAllReferences

        #region Get/test Const declaration

        /// <summary>
        /// Looks only at the direct child nodes of the scope, so constants nested deeper are not
        /// found.
        /// </summary>
        bool CheckConstElementsInScope(LanguageElement scope, string name)
        {
            if (scope == null || name == string.Empty)
                return false;

            for (int i = 0; i < scope.NodeCount; i++)
            {
                Const constNode = scope.Nodes[i] as Const;
                if (constNode != null && constNode.Name == name)
                    return true;
            }
            return false;
        }

        bool CheckConstElements(LanguageElement scope, string name)
        {
            if (scope == null || name == string.Empty)
                return false;
            return CheckConstElementsInScope(scope, name);
        }

        /// <summary>
        /// True when a constant named name already sits directly inside the scope where this run
        /// would declare it; PutDeclarationIfNeeded then skips insertion and links the existing
        /// one.
        /// </summary>
        bool CheckForDeclarationExistence(LanguageElement active, string name, IntroduceConstantType icType)
        {
            if (active == null || name == string.Empty)
                return false;
            LanguageElement scope = GetDeclarationScope(active, icType);
            if (scope == null)
                return false;
            if (CheckConstElements(scope, name))
                return true;
            return false;
        }

        /// <summary>
        /// Builds a constant whose name is wrapped as a linked field for the text expansion and
        /// whose value is the literal text as is.
        /// </summary>
        Const GetConstDeclaration(LanguageElement active, string name,
            string type, string initValue, IntroduceConstantType icType)
        {
            if (active == null || name == string.Empty || type == string.Empty ||
                initValue == string.Empty)
                return null;

            Const constDeclaration = new Const(type, TextCommands.Link(name), new SnippetExpression(initValue));
            // Visibility is set only for the Local type with a non-method position inside a type,
            // and C++ members are also made static.
            if (!Options.PositionMethod)
            {
                if (icType != IntroduceConstantType.Usial)
                {
                    // local const (in class or global)
                    if (GetActiveClassInterfaceStructOrModule() != null)
                    {
                        constDeclaration.Visibility = CodeRush.CodeStyle.ScopeConstant;
                        if (CodeRush.Language.IsCPlusPlus)
                            constDeclaration.IsStatic = true;
                    }
                }
            }
            return constDeclaration;
        }

        #endregion Get/test Const declaration

        #region Get unique declaration

        /// <summary>
        /// Returns the earliest of the active literal and the first collected range by start line,
        /// or just the active range when ReplaceOnce is set. Only ranges[0] is compared, so the
        /// order of the list matters.
        /// </summary>
        SourceRange GetFirstExpressionRange(ArrayList ranges, LanguageElement active)
        {
            SourceRange firstRange = SourceRange.Empty;
            if (active == null)
                return firstRange;
            if (Options.ReplaceOnce)
                return active.Range;
            if (ranges != null && ranges.Count != 0)
            {
                firstRange = (SourceRange)ranges[0];
                SourceRange activeRange = active.Range;
                if (activeRange.Start.Line < firstRange.Start.Line)
                    firstRange = active.Range;
            }
            else firstRange = active.Range;
            return firstRange;
        }

        /// <summary>
        /// When the type already has constants, a line break is put before the text and its last
        /// line terminator removed, so the declaration starts on a new line after the existing
        /// constants.
        /// </summary>
        string ReformatDeclarationForType(string result)
        {
            string lineTerminator = string.Empty;
            LanguageElement activeClass = GetActiveClassInterfaceStructOrModule();
            if (CodeRush.StrUtil.IsNullOrEmpty(result) || activeClass == null)
                return result;
            lineTerminator = result;
            if (_ClassHasConsts)
                lineTerminator = CodeRush.StrUtil.RemoveLastLineTerminator(string.Concat("\r\n" + lineTerminator));

            return lineTerminator;
        }

        string ReformatDeclarationForAbove(ArrayList ranges, LanguageElement active, string result)
        {
            if (result == null || result.Length == 0)
                return result;
            SourceRange firstRange = GetFirstExpressionRange(ranges, active);
            GetMethodOfFirstRange(firstRange);
            return result;
        }

        /// <summary>
        /// Applies only after a picker location was chosen; with no bottom element the text is
        /// kept, otherwise it gets a leading line break and loses its trailing terminator.
        /// </summary>
        string ReformatDeclarationForPicker(string result)
        {
            if (_PickerLocation == null)
                return result;
            LanguageElement activeElement = _PickerLocation.ActiveElement;
            LanguageElement bottomElement = _PickerLocation.BottomElement;
            string reformattedStr = result;
            if (result == string.Empty || !_LocationSelected)
                return reformattedStr;
            if (activeElement == null)
                return reformattedStr;

            string blankString = string.Empty;
            if (bottomElement != null)
                reformattedStr = string.Concat(blankString + reformattedStr + blankString);
            else
                reformattedStr = string.Concat("\r\n" + blankString + CodeRush.StrUtil.RemoveLastLineTerminator(reformattedStr));

            return reformattedStr;
        }

        /// <summary>
        /// Prefixes the region's line indentation captured earlier by GetPositionForRegion or
        /// GetStartStringOfRegion.
        /// </summary>
        string ReformatDeclarationForRegion(string result)
        {
            if (result == string.Empty)
                return string.Empty;
            return string.Concat(_StartStringOfRegion + result);
        }

        string ReformatDeclarationForMethod(string result)
        {
            return result;
        }

        /// <summary>
        /// Builds a #define whose name is linked and whose body is the literal text; type is
        /// checked but not used in the result.
        /// </summary>
        LanguageElement GetMacroDeclaration(LanguageElement active, string name, string type, string initValue)
        {
            if (active == null || CodeRush.StrUtil.IsNullOrEmpty(name) ||
                CodeRush.StrUtil.IsNullOrEmpty(type) || initValue == null)
                return null;
            DefineDirective macroDeclaration = new DefineDirective();
            macroDeclaration.Name = TextCommands.Link(name);
            macroDeclaration.Expression = initValue;
            return macroDeclaration;
        }

        /// <summary>
        /// Generates the declaration text in _LanguageID and ends it with a line terminator, then
        /// adjusts it for the position option. The Usial type skips that adjustment, and the option
        /// order here must match GetDeclarationPosition so the text suits the chosen position.
        /// </summary>
        string GetConstantDeclaration(ArrayList ranges, LanguageElement active,
            string name, string type, string initValue, IntroduceConstantType icType)
        {
            string result = string.Empty;
            if (active == null || name == string.Empty || type == string.Empty ||
                initValue == string.Empty)
                return result;
            LanguageElement element = null;
            if (_ConstantLocation == CPPConstantLocation.Macro)
                element = GetMacroDeclaration(active, name, type, initValue);
            else
                element = GetConstDeclaration(active, name, type, initValue, icType);
            result = CodeRush.StrUtil.AddLineTerminatorIfNecessery(CodeRush.Language.GenerateElement(element, _LanguageID));
            if (icType == IntroduceConstantType.Usial)
                return ReformatDeclarationForMethod(result);
            if (Options.PositionClass)
                result = ReformatDeclarationForType(result);
            else if (Options.PositionAbove)
                result = ReformatDeclarationForAbove(ranges, active, result);
            else if (Options.PositionPicker)
                result = ReformatDeclarationForPicker(result);
            else if (Options.PositionRegion)
                result = ReformatDeclarationForRegion(result);
            else if (Options.PositionMethod)
                result = ReformatDeclarationForMethod(result);
            return result;
        }

        /// <summary>
        /// True when a direct child constant with this name also has a value whose document text
        /// equals initValue.
        /// </summary>
        bool FindDeclarationWithSameExpressionInScope(LanguageElement scope, string name, string initValue)
        {
            if (scope == null || name == string.Empty || initValue == string.Empty)
                return false;

            for (int i = 0; i < scope.NodeCount; i++)
            {
                Const constNode = scope.Nodes[i] as Const;
                if (constNode != null && constNode.Name == name)
                {
                    if (Document.GetText(constNode.Value.Range) == initValue)
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Lets GetUniqueConstantName keep a string constant's name when an identical declaration
        /// exists, so it is reused instead of getting a new name.
        /// </summary>
        bool FindDeclarationWithSameExpression(LanguageElement active, string name,
            string initValue, IntroduceConstantType icType)
        {
            if (active == null || name == string.Empty || initValue == string.Empty)
                return false;
            LanguageElement scope = GetDeclarationScope(active, icType);
            if (scope == null)
                return false;
            return FindDeclarationWithSameExpressionInScope(scope, name, initValue);
        }

        /// <summary>
        /// Matches by exact name; every item in the collection is cast to DefineDirective.
        /// </summary>
        bool DirectiveExists(LanguageElementCollection directives, string name)
        {
            if (directives == null || CodeRush.StrUtil.IsNullOrEmpty(name))
                return false;
            foreach (DefineDirective directive in directives)
                if (directive.Name == name)
                    return true;
            return false;
        }

        /// <summary>
        /// Returns a macro name not used by any #define in the active file or its embedded ASP
        /// code. On each collision the counter is appended to the current name, for at most 99
        /// tries.
        /// </summary>
        string GetUniqueMacroName(string name)
        {
            if (CodeRush.StrUtil.IsNullOrEmpty(name))
                return string.Empty;
            LanguageElement node = CodeRush.Source.ActiveSourceFile;
            if (node == null)
                return name;
            // For an ASP source file, the embedded code node is searched instead of the file
            // itself.
            if (node is IAspSourceFile && (node as IAspSourceFile).Code != null)
                node = (node as IAspSourceFile).Code;
            LanguageElementCollection defineDirectives = CodeRush.Refactoring.FindAllDefineDirectives(node);
            if (defineDirectives == null || defineDirectives.Count < 1)
                return name;
            int index = 1;
            for (int i = index; i < 100; i++)
            {
                if (!DirectiveExists(defineDirectives, name))
                    break;
                name += index.ToString();
                index++;
            }

            return name;
        }

        /// <summary>
        /// Macros use the file-wide #define check; string constants keep their name when the same
        /// value is already declared under it; otherwise the name is made unique in the method
        /// (Usial or method position), else the type, else the file.
        /// </summary>
        string GetUniqueConstantName(LanguageElement active, string name,
            string type, string initValue, IntroduceConstantType icType)
        {
            if (_ConstantLocation == CPPConstantLocation.Macro)
                return GetUniqueMacroName(name);
            if (type.ToLower() == "string")
                if (FindDeclarationWithSameExpression(active, name, initValue, icType))
                    return name;
            LanguageElement scope = active.GetParentClassInterfaceStructOrModule();
            if (Options.PositionMethod || icType == IntroduceConstantType.Usial)
                scope = active.GetMethod();
            if (scope == null)
                scope = active.FileNode;
            return NameCollision.GetUniqueNameInsideScope(scope, name);
        }

        /// <summary>
        /// The unique name is returned through constantName because the caller needs it for the
        /// replacements as well as for the declaration.
        /// </summary>
        string GetUniqueDeclaration(ArrayList ranges, LanguageElement active,
            string name, string type, string initValue, ref string constantName, IntroduceConstantType icType)
        {
            if (active == null || name == string.Empty || type == string.Empty ||
                initValue == string.Empty)
                return string.Empty;
            constantName = GetUniqueConstantName(active, name, type, initValue, icType);
            return GetConstantDeclaration(ranges, active, constantName, type, initValue, icType);
        }

        #endregion Get/test const declaration

        #region Declaration position

        /// <summary>
        /// An HTML script block wins; then the method or property for the Usial type or method
        /// position, else the active type. It must match GetUniqueConstantName's scope so existence
        /// checks and naming agree.
        /// </summary>
        LanguageElement GetDeclarationScope(LanguageElement active, IntroduceConstantType icType)
        {
            if (active == null)
                return null;
            HtmlScriptDefinition scriptDef = active.GetParent(LanguageElementType.HtmlScriptDefinition) as HtmlScriptDefinition;
            if (scriptDef != null)
                return scriptDef;
            if (Options.PositionMethod || icType == IntroduceConstantType.Usial)
                return active.GetParentMethodOrProperty();
            return GetActiveClassInterfaceStructOrModule();
        }

        /// <summary>
        /// Only initialized variables and constants have a name range; any other element yields
        /// Empty and is not linked.
        /// </summary>
        SourceRange GetDeclarationNameRange(LanguageElement element)
        {
            if (element == null)
                return SourceRange.Empty;
            if (element is InitializedVariable)
                return (element as InitializedVariable).NameRange;
            if (element is Const)
                return (element as Const).NameRange;
            return SourceRange.Empty;
        }

        /// <summary>
        /// Ties an existing declaration's name to this run: any linked list already on that name is
        /// cleared, the name is added to _Links, and its references in the enclosing type are
        /// added.
        /// </summary>
        void LinkElementName(LanguageElement declaration)
        {
            if (declaration == null || _Links == null)
                return;
            SourceRange nameRange = GetDeclarationNameRange(declaration);
            if (nameRange == SourceRange.Empty)
                return;
            ClearExistingLinkedIdentifierList(nameRange, Document);
            _Links.Add(nameRange, true);
            CreateNewLinkedIdentifierList(declaration);
        }

        /// <summary>
        /// Links every direct child constant with the given name; in practice the one existing
        /// declaration that made insertion unnecessary.
        /// </summary>
        void FindAndLinkDeclarationNameOther(LanguageElement scope, string name)
        {
            if (scope == null || name == string.Empty)
                return;
            for (int i = 0; i < scope.NodeCount; i++)
            {
                Const constNode = scope.Nodes[i] as Const;
                if (constNode != null && constNode.Name == name)
                    LinkElementName(constNode);
            }
        }

        /// <summary>
        /// Only the first linked identifier found at the range has its list cleared.
        /// </summary>
        void ClearExistingLinkedIdentifierList(SourceRange nameRange, TextDocument document)
        {
            if (nameRange == SourceRange.Empty || document == null)
                return;
            ILinkedIdentifier[] existingIdentifierLists = CodeRush.LinkedIdentifiers.Find(document, nameRange);
            if (existingIdentifierLists.Length < 1)
                return;
            ILinkedIdentifierList list = existingIdentifierLists[0].List;
            if (list != null)
                list.Clear();
        }

        /// <summary>
        /// Adds the range of every non-null reference, then refreshes the list display.
        /// </summary>
        void FillLinkedIdentifierList(LanguageElementCollection references)
        {
            if (references == null || _Links == null)
                return;
            for (int i = 0; i < references.Count; i++)
            {
                LanguageElement element = references[i];
                if (element != null)
                {
                    SourceRange range = element.Range;
                    _Links.Add(range, true);
                }
            }
            _Links.Invalidate();
        }

        void CreateNewLinkedIdentifierList(LanguageElement declaration)
        {
            if (declaration == null)
                return;
            LanguageElement activeClass = declaration.GetParentClassInterfaceStructOrModule();

            // References are searched in the declaration's enclosing type.
            LanguageElementCollection references = new ReferenceSearcher().FindReferences(activeClass, declaration);
            FillLinkedIdentifierList(references);
        }

        void FindAndLinkDeclarationName(LanguageElement active, string constantName, IntroduceConstantType icType)
        {
            if (active == null || constantName == string.Empty)
                return;
            LanguageElement scope = GetDeclarationScope(active, icType);
            if (scope == null)
                return;
            FindAndLinkDeclarationNameOther(scope, constantName);
        }

        /// <summary>
        /// Inserts the new declaration unless a constant with this name already exists in the
        /// declaration scope, in which case that one is linked instead. An Empty position falls
        /// back to the type position and its line-break formatting, which must be computed in that
        /// order.
        /// </summary>
        void PutDeclarationIfNeeded(LanguageElement active, SourcePoint position,
            string declaration, string constantName, IntroduceConstantType icType)
        {
            if (active == null)
                return;
            if (!CheckForDeclarationExistence(active, constantName, icType))
            {
                if (position == SourcePoint.Empty)
                {
                    position = GetPositionForType(active);
                    declaration = ReformatDeclarationForType(declaration);
                }
                InsertDeclaration(position, declaration);
            }
            else FindAndLinkDeclarationName(active, constantName, icType);
        }

        /// <summary>
        /// Captures the text from column 1 up to the region's offset on the line after the point,
        /// which is the indentation used for the declaration; Basic uses none.
        /// </summary>
        void GetStartStringOfRegion(SourcePoint regionPoint)
        {
            if (regionPoint == SourcePoint.Empty)
                return;
            _StartStringOfRegion = Document.GetText(regionPoint.Line + 1, 1, regionPoint.Line + 1, regionPoint.Offset);
            if (CodeRush.Language.Active == "Basic")
                _StartStringOfRegion = string.Empty;
        }

        /// <summary>
        /// For a block with delimiters the point is column 1 of the line after the opening
        /// delimiter, otherwise the scope's start.
        /// </summary>
        SourcePoint GetCodeBlockStart(LanguageElement scope)
        {
            if (scope == null)
                return SourcePoint.Empty;
            SourcePoint regionPoint = scope.Range.Start;
            if (scope is DelimiterCapableBlock)
            {
                SourceRange blockStartRange = (scope as DelimiterCapableBlock).BlockStart;
                regionPoint = new SourcePoint(blockStartRange.Start.Line + 1, 1);
            }
            return regionPoint;
        }

        /// <summary>
        /// Pushes the point below the type's ancestor list when that list ends on or after the
        /// point's line, using the last secondary ancestor, or the primary one when there is none.
        /// </summary>
        SourcePoint ConvertAncestorType(LanguageElement scope, SourcePoint regionPoint)
        {
            if (scope == null)
                return regionPoint;
            TypeDeclaration declaration = scope as TypeDeclaration;
            if (declaration == null)
                return regionPoint;
            TypeReferenceExpression reference = declaration.PrimaryAncestorType;
            TypeReferenceExpressionCollection references = declaration.SecondaryAncestorTypes;
            if (references.Count > 0)
                reference = references[references.Count - 1];
            if (reference == null)
                return regionPoint;
            SourceRange range = reference.Range;
            if (range.End.Line >= regionPoint.Line)
            {
                range = reference.Range;
                return new SourcePoint(range.End.Line + 1, 1);
            }
            return regionPoint;
        }

        /// <summary>
        /// Inserts the region text at the type's code block start, one line lower or after the last
        /// implemented type when there is one, then returns the start of the line inside the new
        /// region.
        /// </summary>
        SourcePoint InsertNewRegion(string regionDeclaration, bool isImplements)
        {
            LanguageElement activeClass = GetActiveClassInterfaceStructOrModule();
            if (regionDeclaration == null || activeClass == null)
                return SourcePoint.Empty;
            SourcePoint scopeStart = GetCodeBlockStart(activeClass);
            int lineNumber = scopeStart.Line + (!isImplements ? 0 : 1);
            scopeStart = new SourcePoint(lineNumber, scopeStart.Offset);
            if (isImplements)
            {
                TypeDeclaration declaration = activeClass as TypeDeclaration;
                if (declaration != null)
                {
                    TypeReferenceExpression reference = declaration.SecondaryAncestorTypes[declaration.SecondaryAncestorTypes.Count - 1];
                    SourceRange range = reference.Range;
                    scopeStart = new SourcePoint(range.End.Line + 1, 1);
                }
            }
            scopeStart = ConvertAncestorType(activeClass, scopeStart);
            Document.InsertText(scopeStart, regionDeclaration);
            // Runs after the insertion so the line read is the one inside the new region.
            GetStartStringOfRegion(scopeStart);
            return new SourcePoint(scopeStart.Line + 1, scopeStart.Offset);
        }

        /// <summary>
        /// Builds an empty region with the language's header and footer and inserts it; names
        /// shorter than two characters or no active type give Empty.
        /// </summary>
        SourcePoint CreateNewRegion(string regionName)
        {
            LanguageElement activeClass = GetActiveClassInterfaceStructOrModule();
            if (regionName == null || regionName.Length < 2 || activeClass == null)
                return SourcePoint.Empty;
            string header = CodeRush.Language.GetRegionHeader(regionName);
            string footer = CodeRush.Language.GetRegionFooter();
            string regionDeclaration = null;
            bool hasImplements = false;
            TypeDeclaration type = activeClass as TypeDeclaration;
            if (type != null)
                hasImplements = type.SecondaryAncestorTypes.Count > 0;
            string blankString = string.Empty;
            if (CodeRush.Language.Active == "Basic")
                regionDeclaration = header + "\r\n" + footer + "\r\n";
            else
                regionDeclaration = blankString + header + "\r\n" + blankString + footer + "\r\n";
            return InsertNewRegion(regionDeclaration, hasImplements);
        }

        /// <summary>
        /// Searches only the type's direct members that are methods, properties or structs; nested
        /// types are not entered.
        /// </summary>
        LanguageElement GetMethodOfFirstRange(SourceRange firstRange)
        {
            LanguageElement activeClass = GetActiveClassInterfaceStructOrModule();
            if (firstRange == SourceRange.Empty || activeClass == null)
                return null;
            for (int i = 0; i < activeClass.NodeCount; i++)
            {
                LanguageElement element = activeClass.Nodes[i] as LanguageElement;
                if (element is Method || element is Property || element is Struct)
                    if (element.Range.Contains(firstRange))
                        return element;
            }

            return null;
        }

        /// <summary>
        /// Returns the last implemented or inherited type in the secondary ancestor list, or null
        /// when there is no list.
        /// </summary>
        LanguageElement GetPreviousConstantElement(LanguageElement scope)
        {
            if (scope == null)
                return null;
            TypeDeclaration declaration = scope as TypeDeclaration;
            if (declaration == null)
                return null;
            TypeReferenceExpressionCollection references = declaration.SecondaryAncestorTypes;
            if (references == null || references.Count == 0)
                return null;
            TypeReferenceExpression reference = references[references.Count - 1];
            if (reference == null)
                return null;
            return reference;
        }

        /// <summary>
        /// Marks the type as having constants, then moves past comments that begin on the
        /// constant's last line, except XML doc comments, so the declaration goes after a trailing
        /// comment.
        /// </summary>
        SourcePoint GetLastConstantEndPoint(LanguageElement element)
        {
            if (element == null)
                return SourcePoint.Empty;
            _ClassHasConsts = true;
            int lineNumber = element.EndLine;
            while (element.NextSibling is Comment &&
                    !(element.NextSibling is XmlDocComment) &&
                    element.NextSibling.StartLine == lineNumber)
            {
                element = element.NextSibling;
                if (element == null)
                    return SourcePoint.Empty;
            }
            return element.Range.End;
        }

        /// <summary>
        /// Walks the type's children from the top: leading comments are skipped, consecutive
        /// constants are tracked, and the end of the last one is returned at the first other node.
        /// For [Comment, Const A, Const B, Method] that is B's end; a type whose first node is not
        /// a constant, or that holds only constants, yields Empty.
        /// </summary>
        SourcePoint GetLastConstPositionForType(LanguageElement activeClass)
        {
            if (activeClass == null)
                return SourcePoint.Empty;
            LanguageElement constElement = null;
            for (int i = 0; i < activeClass.NodeCount; i++)
            {
                if (activeClass.Nodes[i] is Comment && (constElement == null))
                    continue;
                Const constNode = activeClass.Nodes[i] as Const;
                if (constNode == null)
                {
                    return constElement != null ? GetLastConstantEndPoint(constElement) : SourcePoint.Empty;
                }
                constElement = constNode;
            }
            return SourcePoint.Empty;
        }

        /// <summary>
        /// Finds which statement in parent holds the active literal or any replace range and
        /// returns its start. A hit in the detail nodes returns the parent's start, case labels map
        /// to their switch, an else maps to its if, and when nothing matches a member gives the
        /// method body start and anything else its own start.
        /// </summary>
        SourcePoint GetFirstUsageInParent(LanguageElement parent, LanguageElement active)
        {
            if (parent == null || active == null)
                return SourcePoint.Empty;
            for (int i = 0; i < parent.DetailNodeCount; i++)
            {
                SourceRange range = ((LanguageElement)parent.DetailNodes[i]).Range;
                if (range.Contains(active.Range))
                    return parent.Range.Start;
                for (int j = 0; j < _ReplaceRanges.Count; j++)
                {
                    SourceRange currentRange = (SourceRange)_ReplaceRanges[j];
                    if (range.Contains(currentRange))
                        return parent.Range.Start;
                }
            }
            for (int i = 0; i < parent.NodeCount; i++)
            {
                LanguageElement element = parent.Nodes[i] as LanguageElement;
                if (element is Case)
                    element = element.Parent;
                SourceRange range = element.Range;
                if (range.Contains(active.Range))
                {
                    if (element is Else)
                        return GetPositionForElse(element);
                    return element.Range.Start;
                }
                for (int j = 0; j < _ReplaceRanges.Count; j++)
                {
                    SourceRange currentRange = (SourceRange)_ReplaceRanges[j];
                    if (range.Contains(currentRange))
                    {
                        if (element is Else)
                            return GetPositionForElse(element);
                        return element.Range.Start;
                    }
                }
            }
            if (parent is Member)
                return GetPositionForMethod(active);
            return parent.Range.Start;
        }

        /// <summary>
        /// Walks back through code siblings to the if that owns this else; Empty when none is
        /// found.
        /// </summary>
        SourcePoint GetPositionForElse(LanguageElement element)
        {
            LanguageElement newParent = element;
            while (newParent != null && !(newParent is If))
                newParent = newParent.PreviousCodeSibling;
            if (newParent == null)
                return SourcePoint.Empty;
            return newParent.Range.Start;
        }

        /// <summary>
        /// Finds the earliest statement that encloses the literal and every other replaced usage,
        /// so the constant is declared before all uses. A case label's literal goes before the
        /// switch, query expressions are climbed out of, and the parent widens to the common parent
        /// of all ranges. Continuation statements are skipped back to their head, and a body
        /// without delimiters moves the point before the statement that owns it.
        /// </summary>
        SourcePoint GetFirstUsagePoint(LanguageElement element)
        {
            if (element == null)
                return SourcePoint.Empty;
            LanguageElement parent = element.GetParentStatementOrVariable();
            if (parent == null)
                return SourcePoint.Empty;

            if (parent is Case)
            {
                Case switchCase = (Case)parent;
                if (switchCase.Expression == element)
                {
                    Switch switchNode = switchCase.GetParent(LanguageElementType.Switch) as Switch;
                    if (switchNode != null)
                        return switchNode.Range.Start;
                }
            }

            QueryExpression query = parent.GetParent(LanguageElementType.QueryExpression) as QueryExpression;

            if (query != null)
            {
                while (query != null)
                {
                    parent = query.GetParentStatementOrVariable();
                    query = query.GetParent(LanguageElementType.QueryExpression) as QueryExpression;
                }
            }

            // A detail node such as a condition cannot hold a declaration before it, so its owning
            // statement is used.
            if (parent.IsDetailNode)
                parent = parent.Parent;
            // Needs _ReplaceRanges to be filled already, so ReplaceConstants computes the ranges
            // before this position.
            for (int i = 0; i < _ReplaceRanges.Count; i++)
            {
                SourceRange currentRange = (SourceRange)_ReplaceRanges[i];
                LanguageElement rangeParent = CodeRush.Source.GetNodeAt(currentRange.Start);
                parent = CodeRush.Source.GetCommonParent(parent, rangeParent);
            }

            // A statement that completes a previous one cannot be preceded by a declaration, so
            // the point moves back to the statement it continues.
            while (parent.CompletesPrevious)
                parent = parent.PreviousCodeSibling;

            LanguageElement outmostParent = parent.Parent;
            if (outmostParent is DelimiterCapableBlock && !(outmostParent as DelimiterCapableBlock).HasDelimitedBlock)
            {
                outmostParent = GetNonCompletesPreviousParent(outmostParent);
                if (outmostParent is Case)
                {
                    Switch switchNode = outmostParent.GetParent(LanguageElementType.Switch) as Switch;
                    if (switchNode != null)
                        return switchNode.Range.Start;
                }
                return outmostParent.Range.Start;
            }
            else
                return GetFirstUsageInParent(parent, element);
        }

        /// <summary>
        /// Returns the first element, walking backwards, that does not complete a previous one;
        /// when it sits inside an else, the search repeats from that else so the result is the head
        /// of the whole chain.
        /// </summary>
        LanguageElement GetNonCompletesPreviousParent(LanguageElement element)
        {
            LanguageElement parent = null;
            while (element != null)
            {
                if (!element.CompletesPrevious)
                {
                    parent = element;
                    break;
                }
                element = element.PreviousCodeSibling;
            }
            if (parent != null && parent.Parent is Else)
                return GetNonCompletesPreviousParent(parent.Parent);
            return parent;
        }

        /// <summary>
        /// Without an enclosing type the point is the start of the active method (a getter uses
        /// column 1 of its first line), else the start of a variable list's first variable, the
        /// statement, or the literal. Inside a type it is after the last leading constant, else the
        /// type's code block start.
        /// </summary>
        SourcePoint GetPositionForType(LanguageElement active)
        {
            SourcePoint pointForType = SourcePoint.Empty;
            LanguageElement activeClass = GetActiveClassInterfaceStructOrModule();
            if (activeClass == null)
            {
                // local consts for C# or JavaScript
                LanguageElement activeMethod = GetActiveMethod();
                if (activeMethod != null)
                {
                    Method method = activeMethod as Method;
                    if (method != null && method.MethodType == MethodTypeEnum.Getter)
                    {
                        SourceRange methodRange = activeMethod.Range;
                        return new SourcePoint(methodRange.Start.Line, 1);
                    }

                    return activeMethod.Range.Start;
                }
                else
                {
                    LanguageElement parent = active.Parent;
                    if (parent is Variable)
                    {
                        return ((parent as Variable).FirstVariable as LanguageElement).Range.Start;
                    }

                    LanguageElement element = active.GetParentStatementOrVariable();
                    if (element != null)
                        return element.Range.Start;
                    return active.Range.Start;
                }
            }
            pointForType = GetLastConstPositionForType(activeClass);
            if (pointForType == SourcePoint.Empty)
            {
                _ClassHasConsts = false;
                CodeRush.Language.GetCodeBlockStart(activeClass, ref pointForType);
            }
            if (pointForType.IsEmpty || pointForType.Line == 1 && pointForType.Offset == 1)
            {
                LanguageElement activeMethod = GetActiveMethod();
                if (activeMethod != null)
                {
                    Method method = activeMethod as Method;
                    if (method != null && method.MethodType == MethodTypeEnum.Getter)
                    {
                        SourceRange methodRange = activeMethod.Range;
                        return new SourcePoint(methodRange.Start.Line, 1);
                    }
                    return activeMethod.Range.Start;
                }
            }
            return pointForType;
        }

        /// <summary>
        /// Start of the type member holding the earliest usage; Empty when that usage is not inside
        /// a direct method, property or struct.
        /// </summary>
        SourcePoint GetPositionForAbove(ArrayList ranges, LanguageElement active)
        {
            SourcePoint pointFroAbove = SourcePoint.Empty;
            if (active == null)
                return pointFroAbove;
            SourceRange firstRange = GetFirstExpressionRange(ranges, active);
            LanguageElement method = GetMethodOfFirstRange(firstRange);
            if (method != null)
                return method.Range.Start;
            return pointFroAbove;
        }

        /// <summary>
        /// Starts from the earliest of the active literal and the found expressions and lets
        /// DeclarationHelper pick the point for all of them.
        /// </summary>
        SourcePoint GetPositionForASPEmbedding(LanguageElement active, LanguageElementCollection expressions)
        {
            LanguageElement firstElementInCode = active;
            for (int i = 0; i < expressions.Count; i++)
                if (expressions[i].Range.Start < firstElementInCode.Range.Start)
                    firstElementInCode = expressions[i];
            SourcePoint insertionPoint = DeclarationHelper.GetBestInsertionPoint(firstElementInCode, expressions);
            return insertionPoint;
        }

        SourcePoint GetPositionForPicker(LanguageElement active)
        {
            if (!_LocationSelected || _PickerLocation == null)
                return SourcePoint.Empty;
            return _PickerLocation.SourcePoint;
        }

        /// <summary>
        /// Uses an existing region with the configured name inside the enclosing type, placing the
        /// declaration on the region's end line after its leading text, or column 1 when there is
        /// none; otherwise a new region is created.
        /// </summary>
        SourcePoint GetPositionForRegion(LanguageElement active)
        {
            if (active == null)
                return SourcePoint.Empty;
            SourceFile activeSourceFile = CodeRush.Source.ActiveSourceFile;
            if (activeSourceFile == null)
                return SourcePoint.Empty;
            LanguageElement scope = active.GetParentClassInterfaceStructOrModule();
            if (scope == null)
                return SourcePoint.Empty;
            string regionName = Options.PosRegionName;
            for (IEnumerator enumerator = activeSourceFile.Regions.GetEnumerator(); enumerator.MoveNext(); )
            {
                RegionDirective dir = enumerator.Current as RegionDirective;
                if (dir != null && dir.Name == regionName)
                    if (scope.Range.Contains(dir.Range))
                    {
                        _StartStringOfRegion = dir.GetStartString();
                        int startOffset = (_StartStringOfRegion.Length == 0) ? 1 : _StartStringOfRegion.Length;
                        SourceRange dirRange = dir.Range;
                        return new SourcePoint(dirRange.End.Line, startOffset);
                    }
            }
            return CreateNewRegion(regionName);
        }

        SourcePoint GetPositionForMethod(LanguageElement active)
        {
            if (active == null || !active.InsideMethod)
                return SourcePoint.Empty;
            Method method = GetActiveMethod();
            if (method == null)
                return SourcePoint.Empty;
            SourcePoint start = SourcePoint.Empty;
            CodeRush.Language.GetCodeBlockStart(method, ref start);
            return start;
        }

        /// <summary>
        /// Start of the first code element at file level, so global constants and macros go above
        /// it; Empty when the file has none.
        /// </summary>
        SourcePoint GetGlobalConstantLocation(LanguageElement active)
        {
            if (active == null)
                return SourcePoint.Empty;
            SourceFile fileNode = active.FileNode;
            if (fileNode == null)
                return SourcePoint.Empty;
            for (int i = 0; i < fileNode.NodeCount; i++)
            {
                LanguageElement element = fileNode.Nodes[i] as LanguageElement;
                if (element is CodeElement)
                    return element.Range.Start;
            }
            return SourcePoint.Empty;
        }

        SourcePoint GetCPPConstantLocation(LanguageElement active)
        {
            if (active == null)
                return SourcePoint.Empty;
            switch (_ConstantLocation)
            {
                case CPPConstantLocation.Class:
                    return GetPositionForType(active);
                case CPPConstantLocation.Global:
                case CPPConstantLocation.Macro:
                    return GetGlobalConstantLocation(active);
                default:
                    return GetPositionForType(active);
            }
        }

        /// <summary>
        /// Picks the insertion point: a C++ location first, then ASP nested methods unless the
        /// picker is used, then first usage for the Usial type, then the options in a fixed order.
        /// Empty makes PutDeclarationIfNeeded fall back to the type position.
        /// </summary>
        SourcePoint GetDeclarationPosition(ArrayList ranges, LanguageElement active, LanguageElementCollection expressions, IntroduceConstantType icType)
        {
            if (ranges == null || active == null)
                return SourcePoint.Empty;
            if (_ConstantLocation != CPPConstantLocation.None)
                return GetCPPConstantLocation(active);
            else if (active.GetParent(LanguageElementType.NestedMethod) is NestedMethod && !Options.PositionPicker)
                return GetPositionForASPEmbedding(active, expressions);
            else if (icType == IntroduceConstantType.Usial)
                return GetFirstUsagePoint(active);
            else if (Options.PositionClass)
                return GetPositionForType(active);
            else if (Options.PositionAbove)
                return GetPositionForAbove(ranges, active);
            else if (Options.PositionPicker)
                return GetPositionForPicker(active);
            else if (Options.PositionRegion)
                return GetPositionForRegion(active);
            else if (Options.PositionMethod)
                return GetPositionForMethod(active);
            return SourcePoint.Empty;
        }
        #endregion Declaration position

        #region Declaration replacement
        /// <summary>
        /// Collects the matching literals to replace, skipping those in InitializeComponent, the
        /// active literal itself and any literal that already initializes a constant.
        /// </summary>
        LanguageElementCollection GetExpressionsList(LanguageElement scope,
            LanguageElement active, string expressionName)
        {
            LanguageElementCollection expressionsList = new LanguageElementCollection();
            if (scope == null || active == null || expressionName == string.Empty)
                return expressionsList;
            ArrayList expressions = CodeRush.Refactoring.FindAllPrimitiveExpressions(scope, expressionName);
            if (expressions == null || expressions.Count == 0)
                return expressionsList;
            for (int i = 0; i < expressions.Count; i++)
            {
                PrimitiveExpression expression = expressions[i] as PrimitiveExpression;
                if (expression != null)
                {
                    LanguageElement parentMethod = expression.GetParentMethod();
                    if (parentMethod != null && parentMethod.Name == STR_InitializeComponent)
                        continue; //for WinForms (do not replace in designer-generated code)
                    if (active.Range == expression.Range)
                        continue; // do not replace active expression
                    LanguageElement parent = expression.Parent;
                    if (parent != null && (parent is Const || parent is InitializedVariable && (parent as InitializedVariable).IsConst))
                        continue; // do not replace consts
                    expressionsList.Add(expression);
                }
            }
            return expressionsList;
        }

        /// <summary>
        /// Returns an empty string for null or empty input.
        /// </summary>
        string ConvertConstantName(string name)
        {
            if (name == null || name == string.Empty)
                return string.Empty;
            if (name.EndsWith("_") && name.Length < 6)
                return string.Format("{0}{1}", name, STR_DefaultConstantName);
            return name;
        }

        /// <summary>
        /// Requires _Links, so it does nothing before StartRefactoring creates the list. The new
        /// name is selected and becomes both the first and the last replaced range.
        /// </summary>
        private void ReplaceActiveExpression(SourceRange range, string constantName)
        {
            if (range == SourceRange.Empty || _Links == null || constantName == string.Empty)
                return;
            SourceRange constantRange = Document.SetText(range, constantName);
            Document.SelectText(constantRange);
            _FirstReplacedElementRange = constantRange;
            _LastConstantRange = constantRange;
            _Links.Add(constantRange, true);
        }

        private void ReplaceActiveExpression(LanguageElement declaration, string constantName)
        {
            if (declaration == null || constantName == string.Empty)
                return;
            ReplaceActiveExpression(declaration.Range, constantName);
        }

        /// <summary>
        /// Works on the saved active text; an unsaved or empty text means no automatic replacing.
        /// </summary>
        private bool IsPossibleToReplaceAutomatic()
        {
            if (_ActiveElementText == string.Empty)
                return false;
            return IsPossibleToReplaceAutomatic(_ActiveElementText);
        }

        /// <summary>
        /// True when any character is neither a digit nor a minus sign. "42" and "-1" give false,
        /// while "3.5" and a quoted string give true.
        /// </summary>
        private bool IsPossibleToReplaceAutomatic(string activeElementText)
        {
            if (activeElementText == string.Empty)
                return false;
            for (int i = 0; i < activeElementText.Length; i++)
            {
                if (!Char.IsDigit(activeElementText, i) && !(activeElementText[i] == '-'))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Writes the name over every range; the ranges are bound to code, so earlier replacements
        /// that change lengths do not move later ones off their targets.
        /// </summary>
        private void ReplaceExpressionsAutomatic(ArrayList ranges, string ValueToSet)
        {
            if (ranges == null || ranges.Count == 0 || ValueToSet == string.Empty)
                return;
            for (int i = 0; i < ranges.Count; i++)
            {
                SourceRange currentRange = (SourceRange)ranges[i];
                SourceRange constantRange = Document.SetText(currentRange, ValueToSet);
                _LastConstantRange = constantRange;
                _Links.Add(constantRange, true);
            }
        }

        /// <summary>
        /// Opens the modal replace session on the first collected range; _RangeIndex starts at 0
        /// and the later steps are handled by the tcsIntroduceConstant handlers.
        /// </summary>
        private void ReplaceExpressionsWithDialog(string constantName)
        {
            if (constantName == string.Empty)
                return;
            _RangeIndex = 0;
            _ConstantName = constantName;
            _LastConstantRange = _ActiveElementRange;

            SourceRange currentRange = (SourceRange)_ReplaceRanges[_RangeIndex];
            TextView activeView = CodeRush.TextViews.Active;
            if (activeView != null)
                tcsIntroduceConstant.Start(activeView, _ReplaceRanges.Count, currentRange, _ConstantName);
        }

        /// <summary>
        /// Acts only under the automatic option: text that is not numeric-only is replaced at once,
        /// while numeric-only text asks DoRefactoring to run the dialog when there are ranges.
        /// </summary>
        private void ReplaceRangesWithConst(ArrayList ranges, string constantName)
        {
            if (constantName == string.Empty)
                return;
            if (Options.ReplaceAutomatic)
            {
                if (IsPossibleToReplaceAutomatic())
                {
                    ReplaceExpressionsAutomatic(ranges, constantName);
                }
                else
                    _ShouldStartReplaceDialog = _ReplaceRanges.Count > 0;
                return;
            }
        }

        /// <summary>
        /// An HTML script block or ASP nested method wins; the Usial type, and method position with
        /// automatic or dialog replacing, use the method or accessor; otherwise the enclosing type.
        /// </summary>
        LanguageElement GetReplaceScope(LanguageElement active, IntroduceConstantType icType)
        {
            LanguageElement scope = null;
            if (active == null)
                return scope;
            HtmlScriptDefinition scriptDef = active.GetParent(LanguageElementType.HtmlScriptDefinition) as HtmlScriptDefinition;
            if (scriptDef != null)
                return scriptDef;
            NestedMethod nestedMethod = active.GetParent(LanguageElementType.NestedMethod) as NestedMethod;
            if (nestedMethod != null)
                return nestedMethod;
            if (Options.PositionMethod && (Options.ReplaceAutomatic || Options.ReplaceWithDialog) || icType == IntroduceConstantType.Usial)
                scope = active.GetParentMethodOrAccessor();
            else
                scope = active.GetParentClassInterfaceStructOrModule();
            return scope;
        }

        LanguageElementCollection GetExpressionsToReplace(LanguageElement active,
            string valueToChange, IntroduceConstantType icType)
        {
            LanguageElement scope = GetReplaceScope(active, icType);
            return GetExpressionsList(scope, active, valueToChange);
        }

        /// <summary>
        /// Clones each match's range and binds it to the document so it follows the edits made
        /// before it is used; the out collection keeps the elements for the ASP position.
        /// </summary>
        ArrayList GetRangesToReplace(LanguageElement active, string valueToChange,
            out LanguageElementCollection expressions, IntroduceConstantType icType)
        {
            expressions = null;
            ArrayList ranges = new ArrayList();

            if (active == null || valueToChange == string.Empty)
                return ranges;
            expressions = GetExpressionsToReplace(active, valueToChange, icType);
            if (expressions == null || expressions.Count == 0)
                return ranges;
            for (int i = 0; i < expressions.Count; i++)
            {
                LanguageElement element = expressions[i] as LanguageElement;
                if (element != null)
                {
                    SourceRange range = element.Range.Clone();
                    range.BindToCode(Document);
                    ranges.Add(range);
                }
            }
            return ranges;
        }

        /// <summary>
        /// Unbinds the saved active range, every replace range and the active element's own range,
        /// so the document stops tracking them after the run.
        /// </summary>
        void RemoveRangeBindings(ArrayList ranges)
        {
            if (_ActiveElement != null && _ActiveElementRange.IsBoundToCode)
                _ActiveElementRange.RemoveBinding();
            if (ranges == null || ranges.Count == 0)
                return;
            for (int i = 0; i < ranges.Count; i++)
            {
                SourceRange currentRange = (SourceRange)ranges[i];
                if (currentRange.IsBoundToCode)
                    currentRange.RemoveBinding();
            }
            if (_ActiveElement != null)
                _ActiveElement.Range.RemoveBinding();
        }

        /// <summary>
        /// Returns the text to search for. For a unary expression, or a literal inside one, it is
        /// the operator followed by the operand, and in the second case active is swapped for the
        /// parent: with the caret on 5 in -5, active becomes -5 and the text is "-5".
        /// </summary>
        string GetExpressionName(ref LanguageElement active)
        {
            string text = string.Empty;
            if (active == null)
                return text;
            text = active.Name;
            if (active is DevExpress.CodeRush.StructuralParser.UnaryOperatorExpression)
            {
                DevExpress.CodeRush.StructuralParser.UnaryOperatorExpression operatorExpression = (DevExpress.CodeRush.StructuralParser.UnaryOperatorExpression)active;
                text = operatorExpression.OperatorText.Trim() + operatorExpression.Expression.ToString();
            }
            LanguageElement parent = active.Parent;
            if (parent != null && parent is DevExpress.CodeRush.StructuralParser.UnaryOperatorExpression)
            {
                active = parent;
                DevExpress.CodeRush.StructuralParser.UnaryOperatorExpression operatorExpression = (DevExpress.CodeRush.StructuralParser.UnaryOperatorExpression)parent;
                text = operatorExpression.OperatorText.Trim() + operatorExpression.Expression.ToString();
            }
            return text;
        }

        /// <summary>
        /// Inserts the declaration as a text expansion so the linked name field is created, then
        /// moves the first linked identifier found there from its own list into _Links, which joins
        /// it with the replaced usages.
        /// </summary>
        void InsertDeclaration(SourcePoint position, string declaration)
        {
            if (position == SourcePoint.Empty || declaration == null || declaration.Length == 0)
                return;
            string declarationWithoutCR = declaration;
            SourceRange constantRange = CodeRush.TextExpansions.Insert(Document, position, declarationWithoutCR, false, true);
            ILinkedIdentifier[] linkedIdentifiers = CodeRush.LinkedIdentifiers.Find(Document, constantRange);
            if (linkedIdentifiers != null && linkedIdentifiers.Length != 0)
            {
                SourceRange identifierRange = linkedIdentifiers[0].Range;
                linkedIdentifiers[0].List.Remove(linkedIdentifiers[0]);
                _Links.Add(identifierRange, true);
            }
        }
        #endregion Declaration replacement

        /// <summary>
        /// The Usial type never uses a C++ location. For the Local type, C++ defaults to Class, and
        /// a selected submenu item can change it to Global or Macro.
        /// </summary>
        void InitializeLocation(ApplyRefactoringEventArgs ea, IntroduceConstantType icType)
        {
            _ConstantLocation = CPPConstantLocation.None;
            if (icType == IntroduceConstantType.Usial)
                return;
            if (CodeRush.Language.IsCPlusPlus)
                _ConstantLocation = CPPConstantLocation.Class;
            SubMenuItem selectedSubmenu = ea.SelectedSubMenuItem;
            if (selectedSubmenu == null)
                return;

            if (selectedSubmenu.Name == STR_SubMenuClass)
                _ConstantLocation = CPPConstantLocation.Class;
            else if (selectedSubmenu.Name == STR_SubMenuGlobal)
                _ConstantLocation = CPPConstantLocation.Global;
            else if (selectedSubmenu.Name == STR_SubMenuMacro)
                _ConstantLocation = CPPConstantLocation.Macro;
        }

        /// <summary>
        /// Saves the element, a document-bound clone of its range and its text; the text decides
        /// later whether matches are replaced automatically.
        /// </summary>
        void SaveActiveElement(LanguageElement active)
        {
            TextDocument activeDocument = Document;
            if (active == null || activeDocument == null)
                return;
            _ActiveElement = active;
            _ActiveElementRange = _ActiveElement.Range.Clone();
            _ActiveElementRange.BindToCode(activeDocument);
            _ActiveElementText = Document.GetText(_ActiveElementRange);
        }

        /// <summary>
        /// Other matches are replaced only when ReplaceOnce is off and any were found.
        /// </summary>
        void DoReplace(string constantName)
        {
            if (constantName == string.Empty)
                return;
            if (!Options.ReplaceOnce && _ReplaceRanges.Count > 0)
                ReplaceRangesWithConst(_ReplaceRanges, constantName);
        }

        /// <summary>
        /// Carries out the edits in order: collect the ranges, compute and bind the insertion
        /// point, build the unique declaration, replace the active literal, replace the other
        /// matches, then insert or link the declaration. The point is computed before any text
        /// changes because the position finders read the current syntax tree and _ReplaceRanges.
        /// </summary>
        string ReplaceConstants(LanguageElement active, string expressionName,
            string name, string constantType, IntroduceConstantType icType)
        {
            if (active == null || expressionName == string.Empty || name == string.Empty ||
                constantType == string.Empty)
                return string.Empty;
            LanguageElementCollection expressions;
            _ReplaceRanges = GetRangesToReplace(active, expressionName, out expressions, icType);
            string constantName = string.Empty;
            SourcePoint position = GetDeclarationPosition(_ReplaceRanges, active, expressions, icType);
            // Binding lets the point follow the replacements made before the declaration is
            // inserted; the binding is always removed in finally.
            position.BindToCode(Document);
            try
            {
                string declaration = GetUniqueDeclaration(_ReplaceRanges, active,
                    name, constantType, expressionName, ref constantName, icType);
                ReplaceActiveExpression(_ActiveElementRange, constantName);
                DoReplace(constantName);
                PutDeclarationIfNeeded(active, position, declaration, constantName, icType);
            }
            catch(Exception ex)
            {
                throw ex;
            }
            finally
            {
                position.RemoveBinding();
            }
            return constantName;
        }

        /// <summary>
        /// Selects the range with its end given first; an Empty range changes nothing.
        /// </summary>
        void ShowActionHint(SourceRange range)
        {
            if (range == SourceRange.Empty)
                return;
            CodeRush.Selection.SelectRange(range.End, range.Start);
        }

        /// <summary>
        /// When no dialog will follow, or there is nothing left to replace, the active constant is
        /// reselected and the links refreshed now.
        /// </summary>
        void FinishReplace(string constantName)
        {

            if (!Options.ReplaceWithDialog && !tcsIntroduceConstant.IsActive || _ReplaceRanges.Count == 0)
            {
                ShowActionHint(_ActiveElementRange);
                if (_Links != null)
                    _Links.Invalidate();
            }
        }

        /// <summary>
        /// All edits made by ReplaceConstants belong to one compound action so they can be undone
        /// together, and failures are logged. Afterwards the run stops unless a dialog is wanted,
        /// is running, or was requested for numeric-only text, in which case the replace session
        /// starts.
        /// </summary>
        void DoRefactoring(LanguageElement active, string expressionName,
            string constantName, string constantType, IntroduceConstantType icType)
        {
            if (active == null || expressionName == null || constantName == null || constantType == null)
                return;
            ICompoundAction compAction = Document.NewCompoundAction(rpIntroduceConstant.DisplayName, true);
            try
            {
                constantName = ReplaceConstants(active, expressionName, constantName, constantType, icType);
                FinishReplace(constantName);
            }
            catch (Exception ex)
            {
                Log.SendException(String.Format("{0} has failed", rpIntroduceConstant.DisplayName), ex);
            }
            finally
            {
                compAction.Close();
            }
            if (!Options.ReplaceWithDialog && !tcsIntroduceConstant.IsActive || _ReplaceRanges.Count == 0)
            {
                if (!_ShouldStartReplaceDialog)
                {
                    StopRefactoring();
                    return;
                }
            }
            ReplaceExpressionsWithDialog(constantName);
        }

        /// <summary>
        /// Starts the target picker over the enclosing method or property, or the statement when
        /// there is none.
        /// </summary>
        void StartPicker(LanguageElement active)
        {
            TextView activeView = CodeRush.Documents.ActiveTextView;
            if (active == null || activeView == null)
                return;
            LanguageElement scope = active.GetParentMethodOrProperty();
            if (scope == null)
                scope = active.GetParentStatementOrVariable();
            tPicker.Start(activeView, scope);
        }

        /// <summary>
        /// For the Local type with the picker option and no C++ location, the first call only opens
        /// the picker; the rest happens when tPicker_TargetSelected reenters. _Links is created
        /// before SaveActiveElement and DoRefactoring because the replace steps add to it.
        /// </summary>
        void StartRefactoring(IntroduceConstantType icType, LanguageElement active)
        {
            if (active == null)
                return;
            if (Options.PositionPicker && !_LocationSelected && _ConstantLocation == CPPConstantLocation.None && icType != IntroduceConstantType.Usial)
            {
                StartPicker(active);
                return;
            }
            ExpressionServices services = new ExpressionServices();
            // Must run before SaveActiveElement so the saved range covers a leading sign.
            string expressionName = GetExpressionName(ref active);
            string constantType = services.GetPrimitiveExpressionType(active);
            string constantName = services.GetSuggestedConstantName(active, expressionName, constantType);
            constantName = ConvertConstantName(constantName);
            _Links = CodeRush.LinkedIdentifiers.ActiveStorage.NewList();
            SaveActiveElement(active);
            DoRefactoring(active, expressionName, constantName, constantType, icType);
        }

        /// <summary>
        /// Acts only when rpIntroduceConstant is the active refactoring; it unbinds ranges,
        /// refreshes links, stops the picker and replace session when active, and resets the
        /// fields.
        /// </summary>
        void StopRefactoring()
        {
            if (CodeRush.Refactoring.Active == rpIntroduceConstant)
            {
                RemoveRangeBindings(_ReplaceRanges);
                if (_Links != null)
                    _Links.Invalidate();
                if (tPicker.IsActive)
                    tPicker.Stop();
                if (tcsIntroduceConstant.IsActive)
                    tcsIntroduceConstant.Stop();
                InitializeFields();
            }
        }

        /// <summary>
        /// Takes the document and language from the event, resets the fields and C++ location, then
        /// starts; any exception is logged and the run stopped.
        /// </summary>
        void ApplyRefactoring(ApplyRefactoringEventArgs ea, IntroduceConstantType icType)
        {
            try
            {
                _Document = ea.TextDocument;
                _LanguageID = ea.ActiveLanguage;
                InitializeFields();
                InitializeLocation(ea, icType);
                StartRefactoring(icType, ea.CodeActive);
            }
            catch (Exception exc)
            {
                Log.SendException(exc);
                StopRefactoring();
            }
        }
        #endregion

        #region InitializeFields()

        /// <summary>
        /// Resets the per-run flags and texts; _ReplaceRanges, _Links, _RangeIndex and
        /// _ConstantLocation are left as they are and are set again by the next run.
        /// </summary>
        public void InitializeFields()
        {
            _ReplacesCount = 0;
            _PickerLocation = null;
            _ClassHasConsts = false;
            _LocationSelected = false;
            _ShouldStartReplaceDialog = false;
            _ActiveElementText = string.Empty;
            _StartStringOfRegion = string.Empty;
            _LastConstantRange = SourceRange.Empty;
        }
        #endregion

        #region Support
        /// <summary>
        /// Advances the session index; past the last range it returns Empty, which the callers
        /// treat as the end.
        /// </summary>
        SourceRange GetNextRange()
        {
            _RangeIndex++;
            if (_RangeIndex == -1)
                return _ActiveElementRange;
            if (_RangeIndex < _ReplaceRanges.Count)
                return (SourceRange)_ReplaceRanges[_RangeIndex];
            else
                return SourceRange.Empty;
        }

        /// <summary>
        /// Steps the session index back; reaching -1 gives the active element's range.
        /// </summary>
        SourceRange GetPrevRange()
        {
            _RangeIndex--;
            if (_RangeIndex == -1)
                return _ActiveElementRange;
            if (_RangeIndex < _ReplaceRanges.Count)
                return (SourceRange)_ReplaceRanges[_RangeIndex];
            else
                return SourceRange.Empty;
        }

        /// <summary>
        /// Counts each constant written through the session and adds it to the linked names.
        /// </summary>
        void ReplaceCurrentRange(SourceRange range, string constantName)
        {
            if (range == SourceRange.Empty || constantName == null || constantName.Length == 0)
                return;
            SourceRange constantRange = Document.SetText(range, constantName);
            _ReplacesCount++;
            _LastConstantRange = constantRange;
            _Links.Add(constantRange, true);
        }

        /// <summary>
        /// Index -1 maps to the active element's range and anything outside the list to Empty.
        /// </summary>
        SourceRange GetCurrentRange()
        {
            if (_RangeIndex == -1)
                return _ActiveElementRange;
            if (_RangeIndex >= 0 && _RangeIndex < _ReplaceRanges.Count)
                return (SourceRange)_ReplaceRanges[_RangeIndex];
            else
                return SourceRange.Empty;
        }
        #endregion

    }
}
