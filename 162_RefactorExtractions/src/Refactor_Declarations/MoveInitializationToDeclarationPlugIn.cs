/*
 * Combines a local variable's declaration with the assignment that first gives it a value, as a
 * CodeRush refactoring. The availability check resets the cached fields and then resolves one of
 * two cases: the caret is on a variable declaration, or it is on a reference that is the left side
 * of an assignment. Both cases leave the declaration and the assignment in shared fields. Apply
 * and the preview read those fields, so they depend on a check having run first. Apply builds the
 * new initialized declaration text, binds the declaration range, and replaces the declaration
 * while deleting the assignment in one change set, then always releases the binding.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.CodeRush.Common;

namespace Refactor_Declarations
{
    public class MoveInitializationToDeclarationPlugIn : StandardPlugIn
    {
        #region Fields...
        /// <summary>
        /// Declaration found by the last availability check. It is written even when the check
        /// fails, and is read by apply and preview until the next check resets it.
        /// </summary>
        Variable _Declaration;
        /// <summary>
        /// Assignment whose right side becomes the initializer. It is set alongside _Declaration by
        /// the same check.
        /// </summary>
        Assignment _Assignment;
        /// <summary>
        /// Cache behind the TextDocument property. It is cleared on every availability check so
        /// that the document that is active at that moment is fetched again.
        /// </summary>
        TextDocument _TextDocument;
        /// <summary>
        /// Clone of the declaration range, bound to the document only while the refactoring is
        /// applied. It holds SourceRange.Empty whenever no binding is held.
        /// </summary>
        SourceRange _DeclarationRange = SourceRange.Empty;
        private DevExpress.Refactor.Core.RefactoringProvider rpMoveInitialization;
        private DevExpress.CodeRush.PlugInCore.ActionHint actMoveInitialization;
        private System.ComponentModel.IContainer components;
        #endregion

        #region Constructor...
        public MoveInitializationToDeclarationPlugIn()
        {
            InitializeComponent();
            // Runs after InitializeComponent because it overwrites the designer's placeholder
            // strings and its null CodeIssueMessage. In the reverse order the designer values
            // would win.
            LoadUserInterfaceText();
        }
        public void LoadUserInterfaceText()
        {
            rpMoveInitialization.Description = DevExpress.Refactor.Core.UI.MoveInitializationToDeclaration.Description;
            rpMoveInitialization.DisplayName = DevExpress.Refactor.Core.UI.MoveInitializationToDeclaration.Name;
            rpMoveInitialization.ActionHintText = DevExpress.Refactor.Core.UI.MoveInitializationToDeclaration.ActionHintText;
            actMoveInitialization.Feature = SharedText.Refactoring;
            actMoveInitialization.Text = DevExpress.Refactor.Core.UI.MoveInitializationToDeclaration.ActionHintText;
            rpMoveInitialization.CodeIssueMessage = "Can combine initialization with declaration";
        }
        #endregion

        #region Initialize and FinalizePlugin...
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
        /// Creates the provider and action hint and hooks the four provider events:
        /// CheckAvailability, LanguageSupported, Apply and PreparePreview.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MoveInitializationToDeclarationPlugIn));
            this.rpMoveInitialization = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            this.actMoveInitialization = new DevExpress.CodeRush.PlugInCore.ActionHint(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpMoveInitialization)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actMoveInitialization)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpMoveInitialization
            // 
            this.rpMoveInitialization.ActionHintText = "";
            this.rpMoveInitialization.AutoActivate = true;
            this.rpMoveInitialization.AutoUndo = true;
            this.rpMoveInitialization.CodeIssueMessage = null;
            this.rpMoveInitialization.Description = "$Combines a local variable's declaration with its first initialization.";
            this.rpMoveInitialization.Image = ((System.Drawing.Bitmap)(resources.GetObject("rpMoveInitialization.Image")));
            this.rpMoveInitialization.NeedsSelection = false;
            this.rpMoveInitialization.ProviderName = "Move Initialization to Declaration";
            this.rpMoveInitialization.Register = true;
            this.rpMoveInitialization.RequiresSubMenuChoice = false;
            this.rpMoveInitialization.SupportsAsyncMode = false;
            this.rpMoveInitialization.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpMoveInitializations_CheckAvailability);
            this.rpMoveInitialization.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpMoveInitialization_LanguageSupported);
            this.rpMoveInitialization.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpMoveInitializations_Execute);
            this.rpMoveInitialization.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpMoveInitializationToDeclaration_ShowPreview);
            // 
            // actMoveInitialization
            // 
            this.actMoveInitialization.Color = System.Drawing.Color.Red;
            this.actMoveInitialization.Feature = null;
            this.actMoveInitialization.OptionsPath = null;
            this.actMoveInitialization.ResetDisplayCountOnStartup = false;
            this.actMoveInitialization.Text = "$Move Initialization";
            ((System.ComponentModel.ISupportInitialize)(this.rpMoveInitialization)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actMoveInitialization)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }
        #endregion

        #region General Helpers

        /// <summary>
        /// The caret must lie inside the variable's range with the statement terminator cut off the
        /// end. For example, with ";" a range ending at offset 20 is cut to end at 19, so a caret
        /// after the semicolon is rejected. A selection longer than a point must also fit inside
        /// that cut range.
        /// </summary>
        bool IsValidVariableSelection(BaseVariable active, SourceRange selectionRange, SourcePoint caret)
        {
            if (active == null)
                return false;
            SourcePoint start = active.Range.Start;
            SourcePoint end = active.Range.End;
            string statementTerminator = CodeRush.Language.StatementTerminator;
            // A language with a null or empty terminator cuts nothing from the range.
            int terminatorLength = (string.IsNullOrEmpty(statementTerminator)) ? 0 : statementTerminator.Length;
            SourceRange initializationRange = new SourceRange(start.Line, start.Offset, end.Line, end.Offset - terminatorLength);
            if (!initializationRange.Contains(caret))
                return false;
            if (selectionRange.IsEmpty || selectionRange.IsPoint)
                return true;
            if (!initializationRange.Contains(selectionRange))
                return false;
            return true;
        }
        /// <summary>
        /// Casts to Assignment, so it expects the _Assignment field. An empty or point selection
        /// passes; any wider selection must sit inside the assignment's left side.
        /// </summary>
        bool IsValidAssignmentSelection(LanguageElement active, SourceRange selectionRange)
        {
            if (active == null)
                return false;
            if (selectionRange.IsEmpty || selectionRange.IsPoint)
                return true;
            if (((Assignment)active).LeftSide.Range.Contains(selectionRange))
                return true;
            return false;
        }
        /// <summary>
        /// Resolves the two entry cases into _Declaration and _Assignment. It then rejects implicit
        /// declarations and declarations outside the caret's member, and finally defers to the
        /// CodeRush content availability check for this provider.
        /// </summary>
        bool IsAvailable(RefactoringContext context)
        {
            if (context == null)
                return false;
            LanguageElement active = context.CodeActive;
            if (active == null)
                return false;
            if (!(active is ElementReferenceExpression) && !(active is Variable))
                return false;
            if (active is Variable)
            {
                _Declaration = (Variable)active;
                if (!IsValidVariableSelection(_Declaration, context.SelectionRange, context.CaretPoint))
                    return false;
                // Declaration case: the assignment is found from the references to this variable
                // inside its member.
                _Assignment = GetAssignmentStatement((IVariableDeclarationStatement)active);
                if (_Assignment == null)
                    return false;
            }
            else
            {
                // Reference case: the reference must resolve to a declaration whose element type
                // is one of the variable-like kinds.
                IElement declaration = active.GetDeclaration();
                if (declaration == null)
                    return false;
                if (!IsVariableElementType(declaration))
                    return false;
                // The "as" cast yields null for a declaration that is not a Variable; the null
                // check below then rejects it.
                _Declaration = declaration.ToLanguageElement() as Variable;
                _Assignment = GetAssignmentStatement((IElementReferenceExpression)active);
                if (!IsValidAssignmentSelection(_Assignment, context.SelectionRange))
                    return false;
            }
            if (_Declaration == null || _Assignment == null)
                return false;
            if (_Declaration.IsImplicit)
                return false;
            // When the caret is inside a member, the declaration must belong to that same member.
            // A class-level field used inside a method is therefore rejected here.
            LanguageElement parentMember = (LanguageElement)active.GetParent(LanguageElementType.Member);
            if (parentMember != null)
            {
                if (!_Declaration.IsParentedBy(parentMember))
                    return false;
            }
            return CodeRush.Content.IsAvailable(rpMoveInitialization.ProviderName, active, true);
        }
        /// <summary>
        /// Whitelist of declaration kinds. Any other element type, such as a parameter or a method,
        /// returns false.
        /// </summary>
        bool IsVariableElementType(IElement declaration)
        {
            if (declaration == null)
                return false;
            switch (declaration.ElementType)
            {
                case LanguageElementType.Variable:
                case LanguageElementType.InitializedVariable:
                case LanguageElementType.Const:
                case LanguageElementType.ConstVariable:
                case LanguageElementType.ImplicitVariable:
                case LanguageElementType.Field:
                case LanguageElementType.ObjectField:
                case LanguageElementType.ObjectVariable:
                case LanguageElementType.VirtualObjectVariable:
                case LanguageElementType.VirtualVariable:
                case LanguageElementType.WizardVariableDeclaration:
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Clones the declaration range so that binding does not touch the element's own range. An
        /// empty clone is not bound.
        /// </summary>
        void BindRanges()
        {
            if (_Declaration == null)
                return;
            _DeclarationRange = _Declaration.Range.Clone();
            if (_DeclarationRange != SourceRange.Empty)
                _DeclarationRange.BindToCode(this.TextDocument);
        }
        /// <summary>
        /// Accepts only a reference whose direct parent is an assignment and that is that
        /// assignment's left side. For "x = y", the reference to y returns null.
        /// </summary>
        Assignment GetAssignmentStatement(IElementReferenceExpression reference)
        {
            if (reference == null)
                return null;
            IAssignmentStatement assignmentStatement = reference.Parent as IAssignmentStatement;
            if (assignmentStatement == null)
                return null;
            IExpression leftSide = assignmentStatement.LeftSide;
            if (leftSide == null)
                return null;
            if (leftSide != reference)
                return null;
            return assignmentStatement.ToLanguageElement() as Assignment;
        }
        /// <summary>
        /// Only the first element of the reference collection is examined. If that element is a
        /// read such as "Write(x)" rather than "x = ...", the method returns null and the
        /// refactoring is unavailable.
        /// </summary>
        Assignment GetAssignmentStatement(IVariableDeclarationStatement variable)
        {
            if (variable == null)
                return null;
            // A variable with no references in its member has no initialization to move.
            IElementCollection collection = variable.FindAllReferences(variable.ParentMember);
            if (collection == null || collection.Count == 0)
                return null;
            // GetParent walks up to the enclosing assignment; as on the reference path, the
            // reference must be the assigned target itself.
            IAssignmentStatement assignmentStatement = collection[0].GetParent(LanguageElementType.AssignmentStatement) as IAssignmentStatement;
            if (assignmentStatement == null || assignmentStatement.LeftSide != collection[0])
                return null;
            return assignmentStatement.ToLanguageElement() as Assignment;
        }
        /// <summary>
        /// Prefers a clone of the variable's type reference. Without one, it builds a type from the
        /// MemberType string, and without that it falls back to the object type simplified for the
        /// file. A null variable also yields the object type.
        /// </summary>
        TypeReferenceExpression GetDeclarationType(BaseVariable variable)
        {
            if (variable == null)
                return CodeRush.Language.GetObjectTypeReferenceExpression();
            if (((Member)variable).MemberTypeReference == null)
            {
                if (!CodeRush.StrUtil.IsNullOrEmpty(((Member)variable).MemberType))
                    return new TypeReferenceExpression(((Member)variable).MemberType);
                return SourceModelUtils.SimplifyTypeReference(((LanguageElement)variable).FileNode, CodeRush.Language.GetObjectTypeReferenceExpression());
            }
            return (TypeReferenceExpression)((Member)variable).MemberTypeReference.Clone();
        }
        /// <summary>
        /// The assignment's right side is copied as raw text inside a SnippetExpression, so it is
        /// emitted as written. An ImplicitVariable is rebuilt as implicit; any other variable gets
        /// the explicit type from GetDeclarationType. The static flag is copied over, and the
        /// trailing line terminator is stripped so the text replaces a range without adding a line.
        /// </summary>
        string GetNewDeclaration()
        {
            string expressionText = TextDocument.GetText(_Assignment.Expression.Range);
            ElementBuilder builder = CodeRush.Language.GetActiveElementBuilder();
            InitializedVariable declaration;
            if (_Declaration is ImplicitVariable)
                declaration = new ImplicitVariable(_Declaration.Name, new SnippetExpression(expressionText));
            else
            {
                TypeReferenceExpression typeName = GetDeclarationType(_Declaration);
                declaration = (InitializedVariable)builder.BuildInitializedVariable(typeName, _Declaration.Name, new SnippetExpression(expressionText));
                ((Member)declaration).MemberTypeReference = typeName;
            }
            declaration.IsStatic = _Declaration.IsStatic;
            string result = CodeRush.Language.GenerateElement(declaration);
            return CodeRush.StrUtil.RemoveLastLineTerminator(result);
        }
        /// <summary>
        /// Resets the field to Empty before removing the binding, so the field is cleared even if
        /// RemoveBinding throws.
        /// </summary>
        void RemoveBindings()
        {
            if (_Declaration == null)
                return;
            SourceRange declarationRange = _DeclarationRange;
            _DeclarationRange = SourceRange.Empty;
            if (declarationRange != SourceRange.Empty && declarationRange.IsBoundToCode)
                declarationRange.RemoveBinding();
        }
        void RemoveInitialization(FileChangeCollection collection)
        {
            SourceRange initializationRange = _Assignment.Range;
            SourceRange removalRange = SourceRange.Empty;
            if (_Assignment.PreviousSibling != null)
                removalRange = new SourceRange(_Assignment.PreviousSibling.Range.End, initializationRange.End);
            else
                removalRange = new SourceRange(initializationRange.Start, initializationRange.End);
            if (removalRange != SourceRange.Empty)
                collection.Add(new FileChange(this.TextDocument.FullName, removalRange, string.Empty));
        }
        /// <summary>
        /// A variable in a declaration list such as "int a, b;" is taken out of that list, and the
        /// new declaration replaces the assignment in place. Any other variable has its declaration
        /// replaced and its assignment deleted. All file changes are applied in one ApplyChanges
        /// call.
        /// </summary>
        void MoveInitialization(string declaration)
        {
            // Empty declaration text leaves the document unchanged.
            if (_Declaration == null || declaration == string.Empty)
                return;
            FileChangeCollection changes = new FileChangeCollection();
            if (_Declaration.IsInDeclarationList)
            {
                SourceRange originalDeclarationRange = _Assignment.Range;
                // The assignment's range is copied before the variable is removed from its
                // declaration list.
                SourceRange range = new SourceRange(originalDeclarationRange.Start, originalDeclarationRange.End);
                ElementDeletion.RemoveVariableFromMultipleDeclaration(_Declaration);
                changes.Add(new FileChange(this.TextDocument.FullName, range, declaration));
            }
            else
            {
                SourceRange range = _Declaration.Range.Clone();
                changes.Add(new FileChange(this.TextDocument.FullName, range, declaration));
                RemoveInitialization(changes);
            }
            FileSourceRangeCollection ranges = CodeRush.File.ApplyChanges(changes, true, false);
            // Change the editor's caret position...
            SetCaretPosition(ranges);
        }
        /// <summary>
        /// Moves the caret to the start of the first changed range. When no ranges come back, the
        /// caret is left where it is.
        /// </summary>
        void SetCaretPosition(FileSourceRangeCollection ranges)
        {
            if (ranges.Count > 0)
            {
                SourceRange range = ranges[0].Range;
                CodeRush.Caret.MoveTo(range.Start);
            }
        }
        /// <summary>
        /// The declaration text is generated before any binding exists. The finally block releases
        /// the binding even if generation or the edit throws.
        /// </summary>
        void ApplyRefactoring()
        {
            try
            {
                string declaration = GetNewDeclaration();
                BindRanges();
                MoveInitialization(declaration);
            }
            finally
            {
                RemoveBindings();
            }
        }
        /// <summary>
        /// Clearing _TextDocument makes the next TextDocument access fetch the active document
        /// again.
        /// </summary>
        void InitializeVariables()
        {
            _Declaration = null;
            _Assignment = null;
            _TextDocument = null;
        }
        bool FieldsAreValid()
        {
            return _Declaration != null && _Assignment != null;
        }
        /// <summary>
        /// Fetches the active document lazily and keeps it until InitializeVariables clears it.
        /// </summary>
        TextDocument TextDocument
        {
            get
            {
                if (_TextDocument == null)
                    _TextDocument = CodeRush.Documents.ActiveTextDocument;
                return _TextDocument;
            }
        }
        #endregion      
        #region RefactoringProvider Event Handlers

        /// <summary>
        /// Resets the cached state first so that results from an earlier caret position cannot
        /// carry over into this check.
        /// </summary>
        private void rpMoveInitializations_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            InitializeVariables();
            RefactoringContext context = new RefactoringContext(ea);
            ea.Available = IsAvailable(context);
        }
        /// <summary>
        /// Does nothing unless the last availability check left both a declaration and an
        /// assignment.
        /// </summary>
        void rpMoveInitializations_Execute(object sender, ApplyRefactoringEventArgs ea)
        {
            if (!FieldsAreValid())
                return;
            ApplyRefactoring();
        }
        /// <summary>
        /// Highlights the assignment and draws a curved arrow from the end of the declaration to
        /// the end of the assignment.
        /// </summary>
        void rpMoveInitializationToDeclaration_ShowPreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            if (ea.Element == null || _Assignment == null || ea.TextView == null)
                return;
            SourceRange range = _Assignment.Range;
            ea.AddBrushStrokeHighlighter(range);
            SourceRange previewSelectionRange = new SourceRange(_Declaration.Range.End, _Assignment.Range.End);
            ea.AddCurvedCodeArrow(previewSelectionRange, CurvedCodeArrowDirection.North_Sw, true);
        }

        /// <summary>
        /// Support for a language is decided by the product manager for this provider's name.
        /// </summary>
        private void rpMoveInitialization_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            ea.Handled = ProductManager.IsLanguageSupported(rpMoveInitialization.ProviderName, ea.LanguageID);
        }
        #endregion

    }
}
