using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Controls.XtraBars;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace CR_AutoDeclare {
    /// <summary>
    /// Every caret test reads live CodeRush state (active element, caret, active document), so
    /// results hold only for the editor state at the moment of the call.
    /// </summary>
    public class AutoDeclarePlugIn : StandardPlugIn {
        #region InitializePlugIn
        /// <summary>
        /// InitializeComponent must run here, because it creates the action and hint and attaches
        /// the Execute and CheckAvailability handlers.
        /// </summary>
        public AutoDeclarePlugIn() {
            InitializeComponent();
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
        /// Required by designer
        /// </summary>
        private IContainer components = null;

        /// <summary>
        /// Required by designer support - do not modify
        /// the following method
        /// </summary>
        private void InitializeComponent() {
            this.actHntAutoDeclare = new DevExpress.CodeRush.PlugInCore.ActionHint();
            this.actAutoDeclare = new DevExpress.CodeRush.Core.Action();
            ((System.ComponentModel.ISupportInitialize)(this.actHntAutoDeclare)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actAutoDeclare)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // actHntAutoDeclare
            // 
            this.actHntAutoDeclare.Color = System.Drawing.Color.DeepSkyBlue;
            this.actHntAutoDeclare.Feature = "Code Creation";
            this.actHntAutoDeclare.OptionsPath = null;
            this.actHntAutoDeclare.ResetDisplayCountOnStartup = false;
            this.actHntAutoDeclare.Text = "AutoDeclare";
            // 
            // actAutoDeclare
            // 
            this.actAutoDeclare.ActionName = "AutoDeclare";
            this.actAutoDeclare.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
            this.actAutoDeclare.Description = "Declares a variable for the type at the caret.";
            this.actAutoDeclare.ImageBackColor = System.Drawing.Color.Empty;
            this.actAutoDeclare.ToolbarItem.ButtonIsPressed = false;
            this.actAutoDeclare.ToolbarItem.Image = null;
            this.actAutoDeclare.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actAutoDeclare_Execute);
            this.actAutoDeclare.CheckAvailability += new DevExpress.CodeRush.Core.CheckActionAvailabilityEventHandler(this.actAutoDeclare_CheckAvailability);
            ((System.ComponentModel.ISupportInitialize)(this.actHntAutoDeclare)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actAutoDeclare)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion

        /// <summary>
        /// Hint shown at the caret after a successful insertion.
        /// </summary>
        private DevExpress.CodeRush.PlugInCore.ActionHint actHntAutoDeclare;
        private DevExpress.CodeRush.Core.Action actAutoDeclare;

        /// <summary>
        /// Parse-tree test: true only when the active element is a type reference that its
        /// enclosing method lists among its details; a type reference outside any method gives
        /// false.
        /// </summary>
        private bool IsMethodParamInSourceTree() {
            LanguageElement element = CodeRush.Source.Active;
            if (!(element is TypeReferenceExpression))
                return false;
            LanguageElement parent = element.GetParentMethod();
            return (parent == null) ? false : parent.HasInDetails(element);
        }

        /// <summary>
        /// Text-position fallback for signatures the parser may not finish: the caret must be at or
        /// after the end of the opening parenthesis range and, when a closing range exists, at or
        /// before its start. If the closing range is empty, as in "void M(int |", any caret past
        /// the opening parenthesis counts.
        /// </summary>
        private bool CanDefineMethodParamByCode() {
            SourcePoint point = CodeRush.Caret.SourcePoint;
            Method method = CodeRush.Source.ActiveMethod;
            if (method == null || point.IsEmpty) return false;
            SourcePoint openPoint = method.ParamOpenRange.End;
            SourcePoint closePoint = method.ParamCloseRange.Start;
            if (openPoint.IsEmpty || openPoint > point) return false;
            if (!closePoint.IsEmpty && closePoint < point) return false;
            return true;
        }

        /// <summary>
        /// Checks run cheapest and most reliable first: the context provider, then the parse tree,
        /// then caret position against the parenthesis ranges.
        /// </summary>
        private bool InParameterBlock {
            get {
                if (CodeRush.Context.Satisfied("Editor\\Code\\InParameterBlock") == ContextResult.Satisfied) return true;
                return IsMethodParamInSourceTree() || CanDefineMethodParamByCode();
            }
        }

        /// <summary>
        /// Uses the active element if it is itself a delegate definition, otherwise its nearest
        /// delegate ancestor. Then it is true whenever the text from the delegate's start up to the
        /// caret contains an opening parenthesis.
        /// </summary>
        private bool CanDefineDelegateParamByCode() {
            LanguageElement element = CodeRush.Source.Active;
            if (element == null) return false;
            DelegateDefinition delegateDefinition = element as DelegateDefinition;
            if (delegateDefinition == null)
                delegateDefinition = element.GetParent(LanguageElementType.DelegateDefinition) as DelegateDefinition;
            if (delegateDefinition == null) return false;
            TextDocument document = CodeRush.Documents.ActiveTextDocument;
            SourcePoint point = CodeRush.Caret.SourcePoint;
            if (document == null || point.IsEmpty) return false;
            string text = document.GetText(delegateDefinition.Range.Start, point);
            return (text != null && text.IndexOf(@"(") >= 0);
        }

        /// <summary>
        /// Same shape as the method version, but the owner is the nearest delegate definition
        /// ancestor rather than the enclosing method.
        /// </summary>
        private bool IsDelegateParamInSourceTree() {
            LanguageElement element = CodeRush.Source.Active;
            if (element == null || !(element is TypeReferenceExpression))
                return false;
            LanguageElement parent = element.GetParent(LanguageElementType.DelegateDefinition);
            return (parent == null) ? false : parent.HasInDetails(element);
        }

        private bool InDelegateParameters {
            get {
                if (CodeRush.Context.Satisfied("Editor\\Code\\InDelegateParameters") == ContextResult.Satisfied) return true;
                return IsDelegateParamInSourceTree() || CanDefineDelegateParamByCode();
            }
        }

        /// <summary>
        /// Needs both the InCodeBlock context and the caret inside the active member's block range;
        /// an active member that is not a Member, or has an empty block range, gives false.
        /// </summary>
        private bool InMethodOrProperty {
            get {
                if (CodeRush.Context.Satisfied("Editor\\Code\\InCodeBlock") != ContextResult.Satisfied)
                    return false;
                SourcePoint caret = CodeRush.Caret.SourcePoint;
                Member member = CodeRush.Source.ActiveMember as Member;
                if (caret.IsEmpty || member == null || member.BlockRange.IsEmpty) return false;
                return member.BlockRange.Contains(caret);
            }
        }

        /// <summary>
        /// True only when the element has a non-empty visibility range that holds the caret, so
        /// that a caret on a modifier such as "public" is not taken as a place to declare a member.
        /// </summary>
        private bool CaretOnVisibility(AccessSpecifiedElement element, SourcePoint caret) {
            if (element == null) return false;
            if (!element.VisibilityRange.IsEmpty)
                return element.VisibilityRange.Contains(caret);
            return false;
        }

        /// <summary>
        /// Gives false inside methods, properties and accessors, outside the body delimiters, on
        /// the type name or on its visibility keyword. inInteface stays false on every early exit
        /// and is set only once these checks pass.
        /// </summary>
        public bool InClassOrStructOrInterface(out bool inInteface) {
            inInteface = false;
            if (CodeRush.Context.Satisfied("Editor\\Code\\InMethod") == ContextResult.Satisfied) return false;
            if (CodeRush.Context.Satisfied("Editor\\Code\\InProperty") == ContextResult.Satisfied) return false;
            if (CodeRush.Context.Satisfied("Editor\\Code\\InPropertyAccessor") == ContextResult.Satisfied) return false;
            DelimiterCapableBlock block = CodeRush.Source.ActiveClassInterfaceStructOrModule;
            if (block == null) return false;
            SourcePoint caret = CodeRush.Caret.SourcePoint;
            // The range runs from the end of the opening delimiter to the start of the closing
            // one; when it is empty, the containment check is skipped rather than failing.
            SourceRange blockRange = new SourceRange(block.BlockStart.End, block.BlockEnd.Start);
            if (!blockRange.IsEmpty && !blockRange.Contains(caret)) return false;
            if (block.NameRange.Contains(caret)) return false;
            if (CaretOnVisibility(block as AccessSpecifiedElement, caret))
                return false;
            inInteface = (CodeRush.Context.Satisfied("Editor\\Code\\InInterface") == ContextResult.Satisfied);
            return (CodeRush.Context.Satisfied("Editor\\Code\\InClass") == ContextResult.Satisfied
                || CodeRush.Context.Satisfied("Editor\\Code\\InStruct") == ContextResult.Satisfied)
                || inInteface;
        }

        /// <summary>
        /// Matches a caret at or after the end of the property's type reference whose right-hand
        /// word starts with "{", as in "public string | { get; }", where the name is still missing.
        /// </summary>
        private bool inPropertyName {
            get {
                Property property = CodeRush.Source.ActiveProperty;
                if (property == null || property.MemberTypeReference == null) return false;
                TextDocument document = CodeRush.Documents.ActiveTextDocument;
                SourcePoint caretPoint = CodeRush.Caret.SourcePoint;
                if (document == null || caretPoint.IsEmpty) return false;
                string text = CaretAvailabilityHelper.GetRightWord(document);
                if (string.IsNullOrEmpty(text)) return false;
                return caretPoint >= property.MemberTypeReference.Range.End
                    && text.StartsWith(@"{");
            }
        }

        /// <summary>
        /// The first test that matches wins, so a position that meets several tests gets the
        /// earliest context in this order; reordering changes which name format is used.
        /// </summary>
        public CaretContext GetCaretContext() {
            if (InParameterBlock) return CaretContext.inParameters;
            if (InMethodOrProperty) return CaretContext.inCodeBlock;
            if (InDelegateParameters) return CaretContext.inDelegateParameters;
            if (inPropertyName) return CaretContext.inPropertyName;
            bool isInterface;
            if (InClassOrStructOrInterface(out isInterface))
                return isInterface ? CaretContext.inInterface : CaretContext.inClassOrStruct;
            return CaretContext.None;
        }

        /// <summary>
        /// Each failure path in Execute calls this before returning.
        /// </summary>
        private void AbortAction() {
            CodeRush.Key.SendShortcutToIDE = true;
        }

        public string GetDeclaration(string type) {
            CaretContext context = GetCaretContext();
            return GetDeclarationFromType(context, type);
        }

        /// <summary>
        /// Returns an empty string for CaretContext.None or an empty type, and callers treat empty
        /// as "not available". The interface and property-name contexts share one format, and so do
        /// method and delegate parameters.
        /// </summary>
        public string GetDeclarationFromType(CaretContext context, string type) {
            string retVal = string.Empty;
            if (context == CaretContext.None || CodeRush.StrUtil.IsNullOrEmpty(type))
                return retVal;
            switch (context) {
                case CaretContext.inClassOrStruct:
                    return CodeRush.Strings.Get("FormatFieldName", type);
                case CaretContext.inInterface:
                    return CodeRush.Strings.Get("PropertyNameFromParam", type);
                case CaretContext.inParameters:
                case CaretContext.inDelegateParameters:
                    return CodeRush.Strings.Get("FormatParamName", type);
                case CaretContext.inCodeBlock:
                    return CodeRush.Strings.Get("FormatLocalName", type);
                case CaretContext.inPropertyName:
                    return CodeRush.Strings.Get("PropertyNameFromParam", type);
                default:
                    return retVal;
            }
        }

        /// <summary>
        /// Works only for languages that put the type before the name. A listener that sets UseArgs
        /// supplies the type and skips the caret-position check. Otherwise the word left of the
        /// caret is used, and true is returned even if that word is empty, so callers must check
        /// it.
        /// </summary>
        public bool ActionIsAvailable(out string typeIdentifier) {
            typeIdentifier = string.Empty;
            if (!CodeRush.Language.DeclaresTypeBeforeName()) return false;
            AutoDeclareInfoEventArgs e = new AutoDeclareInfoEventArgs();
            EventNexus.OnGetAutoDeclareInfo(e);
            if (e.UseArgs) {
                typeIdentifier = e.Type;
                return true;
            }
            if (!CaretAvailabilityHelper.CaretPositionIsValid()) return false;
            typeIdentifier = CaretAvailabilityHelper.GetLeftWord(CodeRush.Documents.ActiveTextDocument);
            return true;
        }
        private string CorrectTypeName(string type) {
            if (string.IsNullOrEmpty(type)) return type;
            if (type.Length < 2) return type;
            if (char.IsUpper(type[1])) {
                if (type[0] == 'I') return type.Substring(1);
                if (type[0] == 'T') return type.Substring(1);
            }
            return type;
        }

        /// <summary>
        /// Runs the same steps as Execute but without CorrectTypeName or BeforeAutoDeclare, so it
        /// only confirms that some non-empty text would be produced.
        /// </summary>
        private bool IsAvailable() {
            TextDocument doc = CodeRush.Documents.ActiveTextDocument;
            if (doc == null || doc.ActiveView == null)
                return false;
            SourceRange range = doc.ActiveView.Selection.LogicalRange;
            string type;
            if (doc == null || range.IsEmpty || !ActionIsAvailable(out type))
                return false;
            if (CodeRush.StrUtil.IsNullOrEmpty(type))
                return false;
            CaretContext context = GetCaretContext();
            string declaration = GetDeclarationFromType(context, type);
            if (CodeRush.StrUtil.IsNullOrEmpty(declaration))
                return false;
            return true;
        }

        private void actAutoDeclare_Execute(ExecuteEventArgs ea) {
            TextDocument doc = CodeRush.Documents.ActiveTextDocument;
            if (doc == null || doc.ActiveView == null) {
                AbortAction();
                return;
            }
            SourceRange range = doc.ActiveView.Selection.LogicalRange;
            string type;
            if (doc == null || range.IsEmpty || !ActionIsAvailable(out type)) {
                AbortAction();
                return;
            }
            // The prefix is stripped before formatting, so an interface type yields a name built
            // from the rest of the word.
            type = CorrectTypeName(type);
            CaretContext context = GetCaretContext();
            string declaration = GetDeclarationFromType(context, type);
            // Listeners are raised before the empty check and may see an empty declaration. A
            // cancel returns without AbortAction, so the shortcut is not sent on.
            BeforeAutoDeclareEventArgs ar = new BeforeAutoDeclareEventArgs(declaration);
            EventNexus.OnBeforeAutoDeclare(ar);
            if (ar.Cancel)
                return;
            if (CodeRush.StrUtil.IsNullOrEmpty(declaration)) {
                AbortAction();
                return;
            }
            // Groups the insertion into one undo step; the finally block closes the group even if
            // the insertion throws.
            DevExpress.CodeRush.Core.CodeRush.UndoStack.BeginUpdate("Auto Declare");
            try {
                // Intellisense is closed first, before new text is inserted at the caret.
                if (CodeRush.Windows.IsIntellisenseActive)
                    doc.ActiveView.Intellisense.Close();
                string space = string.Empty;
                // Adds one separating space when the character left of the caret is not
                // whitespace, so "string|" becomes "string " followed by the name rather than one
                // joined word.
                if (!Char.IsWhiteSpace(CodeRush.Caret.LeftChar))
                    space = " ";
                // Text goes at the end of the selection's logical range.
                doc.InsertText(range.End, space + declaration);
                actHntAutoDeclare.PointToCaret();
            } finally {
                DevExpress.CodeRush.Core.CodeRush.UndoStack.EndUpdate();
            }
            // Reported only after a completed insertion; a cancel or an abort returns before this
            // line.
            EventNexus.OnFeatureInvoked("Code Creation", "Auto Declare");
        }

        /// <summary>
        /// Availability is recomputed from the current editor state on each query.
        /// </summary>
        private void actAutoDeclare_CheckAvailability(CheckActionAvailabilityEventArgs ea) {

            ea.Available = IsAvailable();
        }
    }
}
