/*
 * Implements a refactoring that replaces a selected relational comparison with a call built from
 * "Compare" on its two operands plus a third argument, with that call compared to 0 by the
 * original operator. CheckAvailability finds the relational operation: the element itself, its
 * nearest such ancestor, or its first such direct detail node. It then requires the selection to
 * cover that operation with only whitespace around it and stores the operation's range in
 * _OperationRange. PreparePreview builds the same replacement text and marks the stored range, so
 * it relies on an earlier enabled availability check. Apply rebuilds the text, replaces the
 * selection with it and formats it.
 */
namespace Refactor_Strings {
    using System;
    using System.ComponentModel;
    using System.Windows.Forms;
    using DevExpress.CodeRush.Core;
    using DevExpress.CodeRush.Diagnostics;
    using DevExpress.CodeRush.PlugInCore;
    using DevExpress.CodeRush.StructuralParser;
    using DevExpress.Refactor.Core;
    using CR = DevExpress.CodeRush.Core.CodeRush;
    using UI = DevExpress.Refactor.Core.UI;
    public class UseStringCompare : StandardPlugIn {
        /// <summary>
        /// Third Compare argument outside Silverlight projects; it is used as the text of a
        /// PrimitiveExpression.
        /// </summary>
        const string STR_IgnoreCase = "false";
        System.ComponentModel.IContainer components;
        DevExpress.Refactor.Core.RefactoringProvider rpUseStringCompare;
        /// <summary>
        /// Written only when GetAvailability returns Enabled, and read by the preview handler for
        /// the insert mark and strikethrough.
        /// </summary>
        SourceRange _OperationRange;
        #region FXCop Compliance
        /// <summary>
        /// InitializeComponent must run first because it creates rpUseStringCompare.
        /// LoadUserInterfaceText then overwrites the hint text and description set there with the
        /// UI resource values.
        /// </summary>
        public UseStringCompare() {
            InitializeComponent();
            LoadUserInterfaceText();
        }
        public void LoadUserInterfaceText() {
            rpUseStringCompare.ActionHintText = UI.UseStringCompare.Name;
            rpUseStringCompare.Description = UI.UseStringCompare.Description;
            rpUseStringCompare.DisplayName = UI.UseStringCompare.Name;
            rpUseStringCompare.CodeIssueMessage = "String.Compare can be used";
            // GetAvailability also rejects the refactoring when no selection exists.
            rpUseStringCompare.NeedsSelection = true;
        }
        #endregion
        public override void InitializePlugIn() {
            base.InitializePlugIn();
        }
        public override void FinalizePlugIn() {
            base.FinalizePlugIn();
        }

        /// <summary>
        /// Creates the provider inside the container and wires its four event handlers between
        /// BeginInit and EndInit.
        /// </summary>
        private void InitializeComponent() {
            components = new System.ComponentModel.Container();
            this.rpUseStringCompare = new DevExpress.Refactor.Core.RefactoringProvider(components);
            ((System.ComponentModel.ISupportInitialize)(this.rpUseStringCompare)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpUseStringCompare
            // 
            this.rpUseStringCompare.ActionHintText = "$Use StringCompare";
            this.rpUseStringCompare.AutoActivate = true;
            this.rpUseStringCompare.AutoUndo = true;
            this.rpUseStringCompare.Description = "$Makes strings comparisan case-insensitive.";
            this.rpUseStringCompare.ProviderName = "Use String.Compare";
            this.rpUseStringCompare.Register = true;
            this.rpUseStringCompare.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpUseStringCompare_CheckAvailability);
            this.rpUseStringCompare.LanguageSupported += new DevExpress.CodeRush.Core.LanguageSupportedEventHandler(this.rpUseStringCompare_LanguageSupported);
            this.rpUseStringCompare.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpUseStringCompare_Apply);
            this.rpUseStringCompare.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpUseStringCompare_PreparePreview);
            ((System.ComponentModel.ISupportInitialize)(this.rpUseStringCompare)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }


        /// <summary>
        /// Accepts a selection larger than the operation only if the extra text is whitespace. The
        /// leading gap and the trailing gap are both checked.
        /// </summary>
        private bool AreValidSelectionRanges(TextDocument document, SourceRange selectionRange, SourceRange operationRange) {
            // An empty selection or operation range counts as invalid, as does a missing document.
            if (document == null || selectionRange == SourceRange.Empty || operationRange == SourceRange.Empty) {
                return false;
            }
            // Checks the leading gap. For example, a selection starting at column 3 with the
            // operation at column 5 is accepted only if those two columns hold whitespace.
            if (selectionRange.Start < operationRange.Start) {
                SourceRange settings = new SourceRange(selectionRange.Start, operationRange.Start);
                if (document.GetText(settings).Trim() != String.Empty) {
                    return false;
                }
            }
            // Checks the trailing gap in the same way, from the operation's end to the selection's
            // end.
            if (selectionRange.End > operationRange.End) {
                SourceRange settings = new SourceRange(operationRange.End, selectionRange.End);
                if (document.GetText(settings).Trim() != String.Empty) {
                    return false;
                }
            }
            return true;
        }
        private bool IsValidSelection(TextDocument document, RelationalOperation operation, SourceRange selectionRange) {
            if (document == null || operation == null) {
                return false;
            }
            // Logical ranges are compared on both sides so the enclosure test and the gap texts
            // use the same kind of range.
            SourceRange logicalSelectionRange = selectionRange.LogicalRange;
            SourceRange logicalOperationRange = operation.Range.LogicalRange;
            // The selection must enclose the operation. Starting after it or ending before it
            // rejects the selection outright.
            if (logicalSelectionRange.Start > logicalOperationRange.Start || logicalSelectionRange.End < logicalOperationRange.End) {
                return false;
            }
            return AreValidSelectionRanges(document, logicalSelectionRange, logicalOperationRange);
        }
        private RelationalOperation GetRelationalOperationFromNodes(LanguageElement element) {
            if (element == null) {
                return null;
            }
            int nodeCount = element.DetailNodeCount;
            for (int i = 0; i < nodeCount; i++) {
                // Searches only direct detail nodes, not deeper ones, and returns the first
                // relational operation found.
                LanguageElement node = element.DetailNodes[i] as LanguageElement;
                if (node != null && node is RelationalOperation) {
                    return node as RelationalOperation;
                }
            }
            return null;
        }
        private RelationalOperation GetRelationalOperation(LanguageElement element) {
            if (element == null) {
                return null;
            }
            if (element is RelationalOperation) {
                return element as RelationalOperation;
            }
            // Falls back to the nearest enclosing relational operation before searching the
            // element's children.
            LanguageElement relationalOperation = element.GetParent(LanguageElementType.RelationalOperation);
            if (relationalOperation != null) {
                return relationalOperation as RelationalOperation;
            }
            return GetRelationalOperationFromNodes(element);
        }
        private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea) {
            if (!ea.SelectionExists) {
                return RefactoringAvailability.Unavailable;
            }
            RelationalOperation operation = GetRelationalOperation(ea.Element);
            if (operation == null) {
                return RefactoringAvailability.Unavailable;
            }
            if (!IsValidSelection(ea.TextDocument, operation, ea.SelectionRange)) {
                return RefactoringAvailability.Unavailable;
            }
            // After the selection checks, the final decision is left to the content availability
            // check for this provider.
            if (CR.Content.IsAvailable(rpUseStringCompare, operation)) {
                _OperationRange = operation.Range;
                return RefactoringAvailability.Enabled;
            }
            return RefactoringAvailability.Unavailable;
        }
        private bool IsCharDeclarationType(IExpression exp) {
            if (exp == null) {
                return false;
            }
            if (IsCharPrimitiveType(exp)) {
                return true;
            }
            // A non-primitive operand counts as char only when it resolves to an element whose
            // full name is "System.Char"; an unresolved operand counts as not char.
            IElement resolved = exp.Resolve(ParserServices.SourceTreeResolver);
            if (resolved == null) {
                return false;
            }
            return resolved.FullName == "System.Char";
        }
        private bool IsCharPrimitiveType(IElement element) {
            if (element == null) {
                return false;
            }
            IPrimitiveExpression prim = element as IPrimitiveExpression;
            if (prim != null) {
                return prim.PrimitiveType == PrimitiveType.Char;
            }
            return PrimitiveTypeUtils.ToPrimitiveType(element) == PrimitiveType.Char;
        }
        private Expression GetExpression(Expression expression, bool isCharType) {
            if (expression == null) {
                return null;
            }
            // Clones the operand so the new call gets its own copy instead of the node owned by
            // the existing operation.
            Expression result = (Expression)expression.Clone();
            // If either side is a char, both sides are converted. Each operand's code is followed
            // by the language's type access operator and ToString(), so a char operand c becomes
            // c, that operator, then ToString().
            if (isCharType) {
                string text = CR.Language.GenerateExpressionCode(result);
                string op = CR.Language.TypeAccessOperator;
                return new SnippetExpression(text + op + "ToString()");
            }
            return result;
        }
        private Expression GetIgnoreCaseExpression() {
            ProjectElement project = CR.Source.ActiveProject;
            // Silverlight projects get a StringComparison.Ordinal reference as the third argument;
            // all other projects get the STR_IgnoreCase literal.
            if (project != null && project.IsSilverlightProject) {
                return new QualifiedElementReference(new ElementReferenceExpression("StringComparison"), "Ordinal", SourceRange.Empty);
            }
            return new PrimitiveExpression(STR_IgnoreCase);
        }
        private string GetStringCompareCall(ElementBuilder builder, RelationalOperation operation, out bool stringComparisonUsed) {
            stringComparisonUsed = false;
            if (operation == null) {
                return String.Empty;
            }
            bool isCharType = IsCharDeclarationType(operation.LeftSide) || IsCharDeclarationType(operation.RightSide);
            string methodName = StringHelper.GetStringMethodCall("Compare");
            MethodCallExpression method = builder.BuildMethodCallExpression(methodName);
            method.Arguments.Add(GetExpression(operation.LeftSide, isCharType));
            method.Arguments.Add(GetExpression(operation.RightSide, isCharType));
            Expression ignoreCase = GetIgnoreCaseExpression();
            // True exactly when the third argument is not a PrimitiveExpression, that is, on the
            // Silverlight path.
            stringComparisonUsed = ignoreCase as PrimitiveExpression == null;
            method.Arguments.Add(ignoreCase);
            // Combines the call with the original relational operator and 0, so the result keeps
            // the comparison's direction.
            RelationalOperation operationBuilder = builder.Op(method, operation.RelationalOperator, 0);
            return CR.Language.GenerateElement(operationBuilder);
        }
        private void ReplaceSelectionWithStringCompare(TextDocument document, SourceRange selectionRange, string stringCompare, bool stringComparisonUsed) {
            if (document == null || stringCompare == null) {
                return;
            }
            // Saved before deletion because the new text is inserted where the selection began.
            SourcePoint startPoint = selectionRange.Start;
            document.DeleteText(selectionRange);
            SourceRange sr = document.InsertText(startPoint, stringCompare);
            // The caret moves to the start of the inserted text, and only that inserted range is
            // formatted.
            CR.Caret.MoveTo(sr.Start);
            document.Format(sr);
            // Passes the negation of stringComparisonUsed, so the argument differs between
            // Silverlight and other projects.
            StringHelper.DeclareSystemNamespaceReference(!stringComparisonUsed);
        }
        private void rpUseStringCompare_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
            ea.Availability = GetAvailability(ea);
        }
        private void rpUseStringCompare_Apply(object sender, ApplyRefactoringEventArgs ea) {
            RelationalOperation operation = GetRelationalOperation(ea.Element);
            if (operation == null) {
                return;
            }
            bool stringComparisonUsed;
            string stringCompare = GetStringCompareCall(ea.NewElementBuilder(), operation, out stringComparisonUsed);
            // GetStringCompareCall returns an empty string when no operation is given, so nothing
            // is replaced in that case.
            if (stringCompare == null || stringCompare == String.Empty) {
                return;
            }
            ReplaceSelectionWithStringCompare(ea.TextDocument, ea.SelectionRange, stringCompare, stringComparisonUsed);
        }
        private void CreateCodePreviewWindow(PrepareContentPreviewEventArgs ea) {
            RelationalOperation operation = GetRelationalOperation(ea.Element);
            if (operation == null) {
                return;
            }
            bool stringComparisonUsed;
            string stringCompare = GetStringCompareCall(ea.NewElementBuilder(), operation, out stringComparisonUsed);
            if (stringCompare == null || stringCompare == String.Empty) {
                return;
            }
            // The preview text is placed at the top of the operation found for this event.
            ea.AddCodePreview(operation.Range.Top, stringCompare);
        }
        private void rpUseStringCompare_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
            CreateCodePreviewWindow(ea);
            // The marks use the range stored by the last enabled availability check, not the range
            // of the operation found just above.
            ea.AddInsertSymbol(_OperationRange.Top);
            ea.AddStrikethrough(_OperationRange);
        }
        private void rpUseStringCompare_LanguageSupported(LanguageSupportedEventArgs ea) {
            // The refactoring is offered in every language except JavaScript.
            ea.Handled = !CR.Language.IsJavaScriptLanguage(ea.LanguageID);
        }
    }
}
