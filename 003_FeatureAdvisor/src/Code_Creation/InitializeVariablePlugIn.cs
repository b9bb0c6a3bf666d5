/*
 * Offers Intellisense completions that replace the value of a variable initializer or an
 * assignment with one of the initializers CodeRush knows for the target's type, in C# and Basic.
 * During the availability check, the element at the caret is tested against several expression
 * kinds, and each must be the value held by an InitializedVariable or Assignment. A match stores
 * the declared member and the value's range in two fields. Collecting completions reads those
 * fields, so it relies on the availability check having run first. Committing one of these
 * completions deletes the old value and inserts the chosen initializer inside one compound action.
 */
using System;
using System.ComponentModel;
using System.Collections.Generic;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.TextBuffers;
using DevExpress.CodeRush.Diagnostics.General;

namespace Code_Creation { 
    public class InitializeVariablePlugIn : StandardPlugIn
    {
        private const string STR_IntellisenseTabDisplayName = "DevExpress";
        /// <summary>
        /// Serves as completion type, provider name and undo caption; the commit handler compares
        /// against it so it acts only on completions this class created.
        /// </summary>
        private const string STR_InitializeVariable = "Variable Initializers";
        private const int    INT_IntellisenseIconSourceIndex = 179;

        /// <summary>
        /// The declared member and the range of its current value, both filled by SetDeclaration
        /// during the availability check and read when completions and their expansion ranges are
        /// built.
        /// </summary>
        Member _Declaration;
        SourceRange _ActiveElementRange;
        /// <summary>
        /// Set when one of this provider's completions is committed; OpenUndo resets it.
        /// </summary>
        bool _IsCommitted;

        /// <summary>
        /// Held between OpenUndo and CloseUndo or AbortUndo; both of those null it, so a second
        /// close or abort does nothing.
        /// </summary>
        ICompoundAction _Undo;

        private IContainer components;
        private IntellisenseCompletionProvider compIntellisense;

        public InitializeVariablePlugIn()
        {
            InitializeComponent();
        }

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
            // The commit handler filters by completion type, so completions it did not create are
            // ignored.
            EventNexus.IntellisenseCompletionCommit += EventNexus_IntellisenseCompletionCommit;
            EventNexus.IntellisenseSessionDismissed += EventNexus_IntellisenseSessionDismissed;
        }
        public override void FinalizePlugIn()
        {
            // Unsubscribes the same two handlers before the base teardown, mirroring
            // InitializePlugIn.
            EventNexus.IntellisenseCompletionCommit -= EventNexus_IntellisenseCompletionCommit;
            EventNexus.IntellisenseSessionDismissed -= EventNexus_IntellisenseSessionDismissed;
            base.FinalizePlugIn();
        }
        private void OpenUndo(TextDocument document)
        {
            _IsCommitted = false;
            _Undo = document.NewCompoundAction(STR_InitializeVariable, true);
        }
        private void CloseUndo()
        {
            if (_Undo != null)
            {
                _Undo.Close();
                _Undo = null;
            }
        }
        private void AbortUndo()
        {
            if (_Undo != null)
            {
                _Undo.Abort();
                _Undo = null;
            }
        }
        private void EventNexus_IntellisenseSessionDismissed(IntellisenseSessionDismissedEventArgs ea)
        {
            if (_IsCommitted)
                return;
        }
        private void EventNexus_IntellisenseCompletionCommit(IntellisenseCompletionCommitEventArgs ea)
        {
            if (ea.Completion.CompletionType != STR_InitializeVariable)
                return;

            _IsCommitted = true;
            InsertExpansionText(ea);
        }
        private void compIntellisense_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            // Only the C# and Basic language IDs mark the provider as supported; IsAvailable
            // repeats this check against the active language.
            ea.Handled = ea.LanguageID == "CSharp" || ea.LanguageID == "Basic";
        }
        private void compIntellisense_CheckAvailability(object sender, CheckCompletionProviderAvailabilityEventArgs ea)
        {
            // Clearing first means a declaration found at an earlier caret position cannot reach
            // CollectCompletions when this check fails.
            Clear();
            ea.Available = IsAvailable(ea.ActiveElement, ea.Caret);
        }
        private void compIntellisense_CollectCompletions(object sender, IntellisenseCollectingCompletionsEventArgs ea)
        {
            // Nothing is offered when the availability check found no declaration, or the
            // declaration has no type reference to look up initializers for.
            if (_Declaration == null || _Declaration.MemberTypeReference == null)
                return;

            List<String> initializers = CodeRush.TypeInitializers.GetAllInitializers(_Declaration.MemberTypeReference);
            if (!NeedShowInitializers(ea.ActiveElement, initializers))
                return;

            string tabDisplayName = STR_IntellisenseTabDisplayName;
            SourceRange applicableTo = ea.DefaultApplicableTo;
            // Falls back to the range of the value found by the availability check when the
            // provider gives no default range.
            if (applicableTo.IsEmpty)
                applicableTo = _ActiveElementRange;

            foreach (string intializer in initializers)
            {
                string displayText = intializer;
                // Tags are stripped from the display text only; ExpansionText keeps the raw
                // initializer for CodeRush.TextExpansions.Insert on commit.
                CodeRush.StrUtil.RemoveTagsForPreview(ref displayText);
                SourceRange expansionRange = GetExpansionRange(applicableTo);
                Completion completion = new Completion(displayText)
                {
                    Description = "Initialize this variable, field or property",
                    ExpansionText = intializer,
                    ExpansionRange = expansionRange,
                    CompletionType = STR_InitializeVariable,
                    IconSource = Images16x16.Images[INT_IntellisenseIconSourceIndex],
                    ShowType = CompletionShowType.Explicit
                };
                ea.AddCompletion(tabDisplayName, completion);
            }

            // NeedShowInitializers returns true only for a non-empty list, so the loop has added
            // at least one completion to this tab before it is looked up here.
            ea.CompletionSets[tabDisplayName].ApplicableTo = applicableTo;
        }

        /// <summary>
        /// Starts from the stored value range and shortens its end by the length of applicableTo,
        /// but only when applicableTo is a single line ending on the same line as that range.
        /// Example: value range (5,10)-(5,20) and applicableTo (5,17)-(5,20) give (5,10)-(5,17). A
        /// multi-line applicableTo, or one ending on another line, leaves (5,10)-(5,20).
        /// </summary>
        private SourceRange GetExpansionRange(SourceRange applicableTo)
        {
            SourceRange expansionRange = _ActiveElementRange;
            if (expansionRange.End.Line != applicableTo.End.Line)
                return expansionRange;
            if (applicableTo.Start.Line != applicableTo.End.Line)
                return expansionRange;
            return new SourceRange(expansionRange.Start.Line, expansionRange.Start.Offset, expansionRange.End.Line,
                expansionRange.End.Offset - (applicableTo.End.Offset - applicableTo.Start.Offset));
        }
        void InsertExpansionText(IntellisenseCompletionCommitEventArgs ea)
        {
            TextDocument document = ea.TextView.TextDocument;
            // Reparsing makes GetNodeAt work on a tree that matches the document's current text.
            CodeRush.Source.ParseIfTextChanged(document);
            // The node at the end of the applicable range is taken as the value being replaced;
            // with no node there, nothing is edited.
            LanguageElement initializedValue = document.GetNodeAt(ea.ApplicableTo.End);
            if (initializedValue == null)
                return;

            SourceRange deleteRange = initializedValue.Range;
            SourceRange insertRange = ea.Completion.ExpansionRange;
            // The deletion covers the union of the old value's range and the completion's
            // expansion range, so no fragment of either is left behind. Example: node
            // (5,10)-(5,20) and expansion (5,12)-(5,22) delete (5,10)-(5,22), and the new text
            // goes in at (5,10).
            SourcePoint start = (deleteRange.Start < insertRange.Start) ? deleteRange.Start : insertRange.Start;

            // The deletion and the insertion share one compound action, so a single undo
            // restores the old value. The action is closed in finally, so it also closes when an
            // edit throws.
            ICompoundAction undo = document.NewCompoundAction(STR_InitializeVariable, true);
            try
            {
                SourcePoint end = (deleteRange.End > insertRange.End) ? deleteRange.End : insertRange.End;
                document.DeleteText(new SourceRange(start, end));
                CodeRush.TextExpansions.Insert(document, start, ea.Completion.ExpansionText, true, false);
            }
            catch (Exception exception)
            {
                // The exception is logged, not rethrown, and any part of the edit that already ran
                // stays inside the compound action closed below.
                Log.SendException(exception);
            }
            finally
            {
                if (undo != null)
                    undo.Close();
            }
        }
        /// <summary>
        /// Returns false when there is no element, no enclosing statement or variable, or no
        /// initializers. With exactly one initializer it also returns false in three cases: the
        /// initializer is empty, the enclosing node is neither an InitializedVariable nor an
        /// Assignment or has no value, or the value already generates the same code. A list whose
        /// only entry would change nothing is thus hidden, while two or more initializers are
        /// always shown.
        /// </summary>
        bool NeedShowInitializers(LanguageElement element, List<String> initializers)
        {
            if (element == null)
                return false;
            LanguageElement parent = element.GetParentStatementOrVariable();
            if (parent == null)
                return false;

            if (initializers == null || initializers.Count == 0)
                return false;

            if (initializers.Count == 1)
            {
                string initializer = initializers[0];
                if (string.IsNullOrEmpty(initializer))
                    return false;

                Expression expression = null;
                if (parent is InitializedVariable)
                    expression = (parent as InitializedVariable).Expression;
                else if (parent is Assignment)
                    expression = ((parent as Assignment)).Expression;
                if (expression == null)
                    return false;
                string expressionCode = CodeRush.CodeMod.GenerateCode(expression, true);
                if (initializer == expressionCode)
                    return false;
            }
            return true;
        }
        private void Clear()
        {
            _Declaration = null;
            _ActiveElementRange = SourceRange.Empty;
        }
        /// <summary>
        /// Stores both values even when they are invalid, and reports success only when a member
        /// was found and the range is non-empty. An assignment whose left side does not resolve to
        /// a Member therefore yields false.
        /// </summary>
        private Boolean SetDeclaration(Member declaration, SourceRange range)
        {
            _Declaration = declaration;
            _ActiveElementRange = range;
            return _Declaration != null && !_ActiveElementRange.IsEmpty;            
        }
        private Boolean IsAvailable(LanguageElement element, SourcePoint caret)
        {
            if(!CodeRush.Language.IsBasic && !CodeRush.Language.IsCSharp)
                return false;
            return IsAvailableElement(element, caret);
        }

        /// <summary>
        /// Tries each accepted expression kind in turn; a match also stores the declaration through
        /// SetDeclaration, and the first match ends the search.
        /// </summary>
        private bool IsAvailableElement(LanguageElement element, SourcePoint caret)
        {
            if (IsValidTypeReferenceExpression(element, caret))
                return true;
            if (IsValidObjectCreationExpression(element, caret))
                return true;
            if (IsPrimitiveExpression(element, caret))
                return true;
            if (IsElementReferenceExpression(element, caret))
                return true;
            if (IsMethodReferenceExpression(element, caret))
                return true;
            return false;
        }
        private bool IsMethodCallExpression(LanguageElement element, SourcePoint caret)
        {
            MethodCallExpression methodCall = element as MethodCallExpression;
            if (methodCall == null)
                return false;
            return IsParentValidElement(methodCall);
        }
        private bool IsMethodReferenceExpression(LanguageElement element, SourcePoint caret)
        {
            MethodReferenceExpression methodReference = element as MethodReferenceExpression;
            if (methodReference == null)
                return false;
            // A method reference counts only as the callee of a method call that is itself the
            // value of an initializer or assignment.
            return IsMethodCallExpression(methodReference.Parent, caret);
        }
        private bool IsElementReferenceExpression(LanguageElement element, SourcePoint caret)
        {
            if (element == null)
                return false;
            ElementReferenceExpression referenceElement = element as ElementReferenceExpression;
            if (referenceElement == null)
                return false;
            if (IsParentValidElement(referenceElement))
                return true;
            // When this reference is not itself the value, the check climbs to its parent and
            // retries every kind. A reference nested inside a qualifying object creation or
            // another reference therefore also matches.
            return IsAvailableElement(element.Parent, caret);
        }
        /// <summary>
        /// Matches only when the element is the parent's Expression, not some other part of it. For
        /// an InitializedVariable the variable itself becomes the declaration; for an Assignment it
        /// is resolved from the left side.
        /// </summary>
        private bool IsParentValidElement(LanguageElement element)
        {
            if ((element == null) || (element.Parent == null))
                return false;
            if (element.Parent is InitializedVariable)
            {
                InitializedVariable initializedVariable = element.Parent as InitializedVariable;
                if(initializedVariable.Expression == element)
                    return SetDeclaration(initializedVariable, initializedVariable.Expression.Range);
            }
            if ((element.Parent is Assignment))
            {
                Assignment assignment = (element.Parent as Assignment);
                if(assignment.Expression == element)
                    return SetDeclaration(assignment.LeftSide.GetDeclaration() as Member, assignment.Expression.Range);
            }
            return false;
        }
        private bool IsPrimitiveExpression(LanguageElement element, SourcePoint caret)
        {
            PrimitiveExpression primitive = element as PrimitiveExpression;
            if (primitive == null)
                return false;
            return IsParentValidElement(primitive);
        }
        private bool IsValidObjectCreationExpression(LanguageElement element, SourcePoint caret)
        {
            ObjectCreationExpression objectCreation = element as ObjectCreationExpression;
            if (objectCreation == null)
                return false;
            return IsParentValidElement(objectCreation);
        }
        private bool IsValidTypeReferenceExpression(LanguageElement element, SourcePoint caret)
        {
            if (!(element is TypeReferenceExpression))
                return false;
            // A type reference counts only inside an object creation that is itself the value, as
            // with the type name written after new.
            return IsValidObjectCreationExpression(element.Parent, caret);
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }
        /// <summary>
        /// Creates the completion provider and wires its three events. The BeginInit and EndInit
        /// calls bracket the setup of the images, the provider and this plug-in.
        /// </summary>
        void InitializeComponent()
        {
            this.compIntellisense = new IntellisenseCompletionProvider();
            ((ISupportInitialize)(this.Images16x16)).BeginInit();
            ((ISupportInitialize)(this.compIntellisense)).BeginInit();
            ((ISupportInitialize)(this)).BeginInit();
            this.compIntellisense.Description = "Collects completions for variable initializers";
            this.compIntellisense.ProviderName = STR_InitializeVariable;
            this.compIntellisense.Register = true;
            this.compIntellisense.LanguageSupported += new LanguageSupportedEventHandler(this.compIntellisense_LanguageSupported);
            this.compIntellisense.CheckAvailability += new CheckCompletionProviderAvailabilityEventHandler(this.compIntellisense_CheckAvailability);
            this.compIntellisense.CollectCompletions += new CollectCompletionsEventHandler(this.compIntellisense_CollectCompletions);
            ((ISupportInitialize)(this.Images16x16)).EndInit();
            ((ISupportInitialize)(this.compIntellisense)).EndInit();
            ((ISupportInitialize)(this)).EndInit();
        }
    }
}
