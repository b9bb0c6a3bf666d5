/*
 * Offers a refactoring that inserts an early-return check at the top of a property setter,
 * returning when the assigned target already equals the incoming value. The availability check,
 * the preview and the apply step each find the setter and its value assignment through
 * PropertyHelper. Preview and apply share one insertion point and one code generator, so the
 * preview shows the same text that gets inserted. In Visual Basic, when the target's declared type
 * resolves to a reference type, the check is built as an Is comparison instead of an equality.
 * After insertion, the setter's range is reformatted.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using Diagnostics = DevExpress.Refactor.Diagnostics;
using CodeAnalysis = DevExpress.CodeRush.StructuralParser.CodeAnalysis;

namespace Refactor_Properties {
    public class IntroduceSetterGuardClausePlugIn : StandardPlugIn {
        /// <summary>
        /// Provider created in InitializeComponent; its CheckAvailability, PreparePreview and Apply
        /// events are wired to the handlers at the end of the class.
        /// </summary>
        private CodeProvider rpIntroduceClause;
        private IContainer components;
        #region Constructors and Destructors

        public IntroduceSetterGuardClausePlugIn() {
            InitializeComponent();
            // Must run after InitializeComponent, because the provider only exists once
            // InitializeComponent has run, and these texts have to replace the ones the designer
            // assigns.
            LoadUserInterfaceText();
        }
        /// <summary>
        /// Overwrites the designer-set display name, description and action hint with the texts
        /// from the UI resource class.
        /// </summary>
        public void LoadUserInterfaceText() {
            this.rpIntroduceClause.DisplayName = DevExpress.Refactor.Core.UI.IntroduceSetterGuardClause.Name;
            this.rpIntroduceClause.Description = DevExpress.Refactor.Core.UI.IntroduceSetterGuardClause.Description;
            this.rpIntroduceClause.ActionHintText = DevExpress.Refactor.Core.UI.IntroduceSetterGuardClause.ActionHintText;
        }

        #endregion

        #region Overrides of PlugInBase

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
  void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            this.rpIntroduceClause = new DevExpress.CodeRush.Core.CodeProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpIntroduceClause)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpIntroduceClause
            // 
            this.rpIntroduceClause.ActionHintText = "$Introduce Guard Clause";
            this.rpIntroduceClause.AutoActivate = true;
            this.rpIntroduceClause.AutoUndo = true;
            this.rpIntroduceClause.Description = "$Introduces a value changed check at the start of a property \r\nsetter, exiting" +
    " early if the value matches the backing store.";
            this.rpIntroduceClause.ProviderName = "Introduce Setter Guard Clause";
            this.rpIntroduceClause.Register = true;
            this.rpIntroduceClause.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpIntroduceClause_CheckAvailability);
            this.rpIntroduceClause.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpIntroduceClause_PreparePreview);
            this.rpIntroduceClause.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpIntroduceClause_Apply);
            ((System.ComponentModel.ISupportInitialize)(this.rpIntroduceClause)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        #endregion
        #region Helpers

        /// <summary>
        /// True when the setter already has a top-level if comparing referenceName with value; this
        /// keeps the refactoring from being offered twice.
        /// </summary>
        private bool IsGuardClauseExist(Set setter, string referenceName) {
            return PropertyHelper.GetSetterGuardClause(setter, referenceName) != null;
        }
        /// <summary>
        /// Accepts the caret only when nothing is selected and it lies in one of several spots:
        /// from the setter's start to the end of its name, the setter's block start, the assignment
        /// itself, the property's start word, or the property name. Any one match is enough.
        /// </summary>
        private bool IsValidSelection(Set setter, Assignment assignment, TextViewSelection selection, SourcePoint caret) {
            if (setter == null || assignment == null || selection == null)
                return false;
            if (selection.Exists)
                return false;

            SourceRange setterStartRange = new SourceRange(setter.Range.Start, setter.NameRange.End);
            if (setterStartRange.Contains(caret))
                return true;

            SourceRange setterBlockStart = setter.BlockStart;
            // Block start can be empty, and an empty range is skipped rather than tested.
            if (!setterBlockStart.IsEmpty && setterBlockStart.Contains(caret))
                return true;

            if (assignment.Contains(caret))
                return true;

            Property property = setter.GetParentProperty();
            if (property != null) {
                SourceRange startRange = CodeRush.Source.GetStartWordRange(property);
                if (startRange.Contains(caret))
                    return true;
                if (property.NameRange.Contains(caret))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Checks run in order: a setter exists, it has a value assignment with a left side, the
        /// caret is on an accepted spot, and no guard for that left side's name exists yet.
        /// </summary>
        private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea) {
            
            Set setter = GetActiveSetter(ea.Element);
            if (setter == null)
                return RefactoringAvailability.Unavailable;

            Assignment assignment = PropertyHelper.GetSetterAssignment(setter);
            if (assignment == null || assignment.LeftSide == null)
                return RefactoringAvailability.Unavailable;

            if (!IsValidSelection(setter, assignment, ea.TextView.Selection, ea.Caret))
                return RefactoringAvailability.Unavailable;

            // The match is by name only, so any existing comparison of a same-named expression
            // with value counts as a guard.
            if (IsGuardClauseExist(setter, assignment.LeftSide.Name))
                return RefactoringAvailability.Unavailable;

            return RefactoringAvailability.Available;
        }
        /// <summary>
        /// Accepts the setter itself, a property (its Setter, which can be null when there is
        /// none), or any element nested inside a setter.
        /// </summary>
        private Set GetActiveSetter(LanguageElement element) {
            if (element == null)
                return null;
            Set set = element as Set;
            if (set == null && element is Property)
                set = ((Property)element).Setter;
            if (set == null)
                set = element.GetParent(LanguageElementType.Set) as Set;
            return set;
        }

        /// <summary>
        /// Produces text such as "if (_name == value) return;" in the active language, always
        /// ending with a line break.
        /// </summary>
        private string GetGuardClauseCode(Assignment assignment) {
            if (assignment == null)
                return string.Empty;
            ElementBuilder builder = CodeRush.Language.GetActiveElementBuilder();
            // The left side is cloned so the generated If gets its own expression node, not the
            // one that belongs to the setter's tree.
            Expression leftSide = (Expression)assignment.LeftSide.Clone();
            Expression relationalBuilder;
            if (ShouldUseIsCheck(assignment.LeftSide))
                relationalBuilder = new Is(leftSide, new SnippetExpression("value"));
            else
                relationalBuilder = builder.BuildRelationalOperation(leftSide, RelationalOperator.Equality, "value");

            // A null parent makes the If a standalone built element; AddReturn then puts a bare
            // return inside it.
            If guardClause = builder.AddIf((LanguageElement)null, relationalBuilder);
            builder.AddReturn(guardClause);
            string code = builder.GenerateCode();
            // The trailing line break keeps the setter's original first statement on its own line
            // after the inserted text.
            if (!CodeRush.StrUtil.EndsWithLineTerminator(code))
                code += "\r\n";
            return code;
        }
        /// <summary>
        /// The insertion point is the top of the setter's first child node, so the guard lands
        /// before every existing statement. Callers reach this only after an assignment was found
        /// among those nodes, so the node list is not empty.
        /// </summary>
        private SourcePoint GetInsertionPoint(Set setter) {
            if (setter == null)
                return SourcePoint.Empty;
            else
                return ((LanguageElement)setter.Nodes[0]).Range.Top;
        }
        /// <summary>
        /// Returns true only in Basic, and only when the left side's declaration has a type that
        /// resolves to a reference type. Every failed lookup along the way falls back to the
        /// equality form.
        /// </summary>
        private bool ShouldUseIsCheck(Expression leftSide) {
            if (leftSide == null)
                return false;
            if (!CodeRush.Language.IsBasic)
                return false;
            IElement element = leftSide.GetDeclaration();
            if (element == null)
                return false;
            IHasType hasType = element as IHasType;
            if (hasType == null)
                return false;
            ITypeReferenceExpression typeReference = hasType.Type;
            if (typeReference == null)
                return false;
            object type = ((IExpression)typeReference).Resolve(ParserServices.SourceTreeResolver);
            if (CodeAnalysis.DefaultValueGenerator.IsReferenceType(type as ITypeElement))
                return true;
            else
                return false;
        }
        /// <summary>
        /// Order matters here. The cloned setter range is bound to the document before inserting,
        /// so it stretches over the new text. Formatting that range then indents the guard, and the
        /// bindings are removed afterwards.
        /// </summary>
        private void IntroduceSetterGuardClause(TextDocument document, Set setter, SourcePoint insertionPoint, string guardClause) {
            if (document == null || setter == null || CodeRush.StrUtil.IsNullOrEmpty(guardClause))
                return;
            SourceRange setterRange = setter.Range.Clone();
            setterRange.BindToCode(document);
            document.InsertText(insertionPoint, guardClause);
            document.Format(setterRange);
            setterRange.RemoveAllBindings();
        }

        /// <summary>
        /// Apply receives only a document and an element, so the setter and assignment lookups are
        /// repeated here. Each missing piece is logged and ends the method without changing the
        /// document.
        /// </summary>
        private void ApplyRefactoring(TextDocument document, LanguageElement element) {
            
            if (document == null) {
                Diagnostics.Log.SendErrorWithStackTrace("Active TextDocument is null.");
                return;
            }
            Set setter = GetActiveSetter(element);
            if (setter == null) {
                Diagnostics.Log.SendErrorWithStackTrace("Active Setter is null.");
                return;
            }
            Assignment assignment = PropertyHelper.GetSetterAssignment(setter);
            if (assignment == null) {
                Diagnostics.Log.SendErrorWithStackTrace("Assignment doesn't exist.");
                return;
            }
            SourcePoint insertionPoint = GetInsertionPoint(setter);
            string guardClause = GetGuardClauseCode(assignment);
            IntroduceSetterGuardClause(document, setter, insertionPoint, guardClause);
        }

        #endregion

        private void rpIntroduceClause_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
            ea.Availability = GetAvailability(ea);
        }

        private void rpIntroduceClause_Apply(object sender, ApplyRefactoringEventArgs ea) {
            ApplyRefactoring(ea.TextDocument, ea.Element);
        }

        /// <summary>
        /// Builds the same code as Apply but drops the final line terminator before showing it at
        /// the insertion point.
        /// </summary>
        private void rpIntroduceClause_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
            Set setter = GetActiveSetter(ea.Element);
            if (setter == null)
                return;
            Assignment assignment = PropertyHelper.GetSetterAssignment(setter);
            if (assignment == null)
                return;
            SourcePoint insertionPoint = GetInsertionPoint(setter);
            string code = GetGuardClauseCode(assignment);
            string content = CodeRush.StrUtil.RemoveLastLineTerminator(code);
            ea.AddCodePreview(insertionPoint, content, true);
        }
    }
}
