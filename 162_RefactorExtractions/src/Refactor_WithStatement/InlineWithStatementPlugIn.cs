/*
 * Offers an "Inline With Statement" refactoring for Basic code that removes a With block. It
 * writes the With expression's text in front of the member accesses that depend on that block,
 * then replaces the whole block with its edited inner statements. CheckAvailability resets the
 * shared fields, finds the With around the caret, rejects unsuitable cases and checks the caret or
 * selection. Apply binds _WithRange and _WithNodesRange to the document so they follow edits. It
 * then inserts the expression at bound access points from last to first, reads back the edited
 * body, deletes the With and reinserts the body at its start. PreparePreview only marks these
 * changes, without editing.
 */
using System;
using System.Collections;
using System.ComponentModel;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;

namespace Refactor_WithStatement {
    public class InlineWithStatementPlugIn : StandardPlugIn {
        // ZenmeRix-generated code...
        #region InitializePlugIn
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }
        #endregion
        #region FinalizePlugIn
        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }
        #endregion

        #region Code
        #region Globals
        private RefactoringProvider rpInlineWith;
        private IContainer components;
        /// <summary>
        /// Start of the With statement, recorded in InlineWithStatement; ShowActionHint moves the
        /// caret here, and Empty means no move.
        /// </summary>
        private SourcePoint _WithStartPoint;
        /// <summary>
        /// Whole With statement. GetAvailability sets it before collecting access points because
        /// AddParentToCollection compares against it; Apply rebinds it so the later delete covers
        /// the edited block.
        /// </summary>
        private SourceRange _WithRange;
        /// <summary>
        /// Span from the first to the last inner statement; after insertion its text is the
        /// replacement for the whole With.
        /// </summary>
        private SourceRange _WithNodesRange;
        #endregion
        #region Methods
        #region public
        public InlineWithStatementPlugIn()
        {
            //
            // Required for Windows.Forms Class Composition Designer support
            //
            InitializeComponent();
            // Runs after InitializeComponent because it overwrites the designer's placeholder
            // description on the provider created there.
            LoadUserInterfaceText();
        }
        public void LoadUserInterfaceText() {
            rpInlineWith.Description = DevExpress.Refactor.Core.UI.InlineWithStatement.Description;
            rpInlineWith.DisplayName = DevExpress.Refactor.Core.UI.InlineWithStatement.Name;
        }
        #endregion

        #region private
        private void InitializeComponent(){
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(InlineWithStatementPlugIn));
            this.rpInlineWith = new RefactoringProvider(components);
            ((ISupportInitialize)(rpInlineWith)).BeginInit();
            ((ISupportInitialize)(this)).BeginInit();
            // 
            // rpInlineWith
            // 
            rpInlineWith.ActionHintText = "";
            rpInlineWith.AutoActivate = true;
            rpInlineWith.AutoUndo = true;
            rpInlineWith.Description = "$Inlines With statement.";
            rpInlineWith.NeedsSelection = false;
            rpInlineWith.ProviderName = "Inline With Statement";
            rpInlineWith.Register = true;
            rpInlineWith.SupportsAsyncMode = false;
            rpInlineWith.TearDown += new TearDownRefactoringEventHandler(this.rpInlineWith_TearDown);
            rpInlineWith.LanguageSupported += new LanguageSupportedEventHandler(this.rpInlineWith_LanguageSupported);
            rpInlineWith.Apply += new ApplyRefactoringEventHandler(this.rpInlineWith_Apply);
            rpInlineWith.SetUp += new SetUpRefactoringEventHandler(this.rpInlineWith_SetUp);
            rpInlineWith.CheckAvailability += new CheckAvailabilityEventHandler(this.rpInlineWith_CheckAvailability);
            rpInlineWith.PreparePreview += new PrepareRefactoringPreviewEventHandler(this.rpInlineWith_ShowPreview);

            ((ISupportInitialize)(rpInlineWith)).EndInit();
            ((ISupportInitialize)(this)).EndInit();
        }
        #region Common
        private bool IsValidSelection(RefactoringContext context, LanguageElement active) {
            if (context == null || active == null)
                return false;
            Expression withExpression = ((With)active).Expression;
            if (withExpression == null)
                return false;
            TextViewSelection selection = context.Selection;
            if (selection != null && selection.Exists)
                return withExpression.Range == selection.LogicalRange;
            const int FIRST_POINT_SHIFT = 4;
            SourcePoint firstNodeStart = new SourcePoint(
                active.Range.Start.Line, active.Range.Start.Offset + FIRST_POINT_SHIFT);
            SourceRange startRange = new SourceRange(active.Range.Start, firstNodeStart);
            SourcePoint sourcePoint = context.Caret.SourcePoint;
            if (withExpression.Range.Contains(sourcePoint) || startRange.Contains(sourcePoint))
                return true;
            return false;
        }
        /// <summary>
        /// Returns the element itself when it is a With, else its nearest With ancestor, so a caret
        /// anywhere inside the block finds it.
        /// </summary>
        private With GetActiveWith(LanguageElement active) {
            if (active == null)
                return null;
            if (active is With)
                return active as With;
            LanguageElement withElement = active.GetParent(LanguageElementType.With);
            if (withElement == null)
                return null;
            return (withElement.ElementType == LanguageElementType.With) ? withElement as With : null;
        }
        /// <summary>
        /// Reports None when there is no enclosing With or no expression, or when the expression's
        /// qualifier is an object creation. It also reports None for an empty body or a body with
        /// no dependent member accesses. An object-creation expression is allowed only with a
        /// single access point, since inlining copies the expression text to every point. Only then
        /// does the caret or selection decide.
        /// </summary>
        private RefactoringAvailability GetAvailability(RefactoringContext context) {
            RefactoringAvailability availability = RefactoringAvailability.None;
            if (context == null)
                return availability;

            With activeWith = GetActiveWith(context.Element);
            if (activeWith == null)
                return availability;
            Expression withExpression = activeWith.Expression;
            if (withExpression == null)
                return availability;
            IHasQualifier iHasQual = withExpression as IHasQualifier;
            if (iHasQual != null && iHasQual.Qualifier is ObjectCreationExpression)
                return availability;
            if (activeWith.NodeCount < 1)
                return availability;
            // Must be set before GetMemberAccessPoints, whose filtering compares each nested
            // With's range with this one.
            _WithRange = activeWith.Range.Clone();
            ArrayList accessPoints = GetMemberAccessPoints(activeWith, context.Document);
            // Only the number of points matters here, so the bindings made while collecting them
            // are released at once; a null list is ignored by RemovePointBindings.
            RemovePointBindings(accessPoints);
            if (accessPoints == null || accessPoints.Count == 0)
                return availability;
            if (withExpression is ObjectCreationExpression && accessPoints.Count > 1)
                return availability;
            return IsValidSelection(context, activeWith) ?
                RefactoringAvailability.Available :
                availability;
        }
        /// <summary>
        /// Uses the first and last inner statements, so it needs at least one node, which
        /// GetAvailability requires before offering the refactoring. Binding lets both ranges move
        /// as text is inserted and deleted.
        /// </summary>
        private void BindWithRanges(LanguageElement active, TextDocument document) {
            if (active == null || document == null)
                return;
            _WithRange = active.Range.LogicalRange.Clone();
            _WithRange.BindToCode(document);
            LanguageElement firstNode = 
                (LanguageElement) ((With) active).Nodes[0];
            LanguageElement lastNode = 
                (LanguageElement) ((With) active).Nodes[((With) active).NodeCount - 1];
            if (firstNode == null || lastNode == null)
                return;
            _WithNodesRange = new SourceRange(firstNode.Range.Start, lastNode.Range.End);
            _WithNodesRange.BindToCode(document);

        }
        private void RemovePointBindings(ArrayList points) {
            if (points == null)
                return;
            foreach (SourcePoint point in points)
                point.RemoveBinding();
        }
        /// <summary>
        /// Only unbinds ranges that are bound; _WithNodesRange is no longer bound after
        /// InsertExpressionToPoints replaces it with a new range.
        /// </summary>
        private void RemoveBindings() {
            if (_WithRange.IsBoundToCode)
                _WithRange.RemoveBinding();
            if (_WithNodesRange.IsBoundToCode)
                _WithNodesRange.RemoveBinding();
        }
        #endregion
        #region Apply
        /// <summary>
        /// Reads the expression text from the document, so it gets the source as written; it gives
        /// an empty string when there is no expression.
        /// </summary>
        private string GetExpressionText(LanguageElement active, TextDocument document) {
            if (active == null || document == null)
                return String.Empty;
            Expression expression = ((With) active).Expression;
            return expression == null ? String.Empty : document.GetText(expression.Range);
        }
        /// <summary>
        /// Collects the parent of a member access when the access belongs to this With. That holds
        /// when its nearest With is this one. It also holds for an access inside a nested With's
        /// own expression when that nested With sits directly in this one, such as .Items in an
        /// inner "With .Items". Any other access is skipped.
        /// </summary>
        private void AddParentToCollection(LanguageElementCollection collection, LanguageElement node) {
            if (collection == null || node == null)
                return;
            MemberAccessExpression memExpression = node as MemberAccessExpression;
            if (memExpression == null)
                return;
            LanguageElement parent = memExpression.GetParent(LanguageElementType.With);
            if (parent == null)
                return;
            // Compares by range, so _WithRange must already hold this statement's range.
            if (parent.Range != _WithRange) {
                Expression expr = ((With) parent).Expression;
                if (expr == null)
                    return;
                SourceRange exprRange = expr.Range;
                if (!exprRange.Contains(memExpression.Range.LogicalRange))
                    return;
                LanguageElement externalParent = parent.GetParent(LanguageElementType.With);
                if (externalParent != null && externalParent.Range != _WithRange)
                    return;
            }
            collection.Add(memExpression.Parent);
        }
        /// <summary>
        /// Walks child nodes and detail nodes before the node itself, so inner elements are
        /// collected before their parents.
        /// </summary>
        private void GetMemberAccessNodes(LanguageElementCollection collection, LanguageElement node) {
            if (collection == null || node == null)
                return;
            for (int i = 0; i < node.NodeCount; ++i) {
                LanguageElement element = node.Nodes[i] as LanguageElement;
                if (element != null)
                    GetMemberAccessNodes(collection, element);
            }
            for (int i = 0; i < node.DetailNodeCount; ++i) {
                LanguageElement element = node.DetailNodes[i] as LanguageElement;
                if (element != null)
                    GetMemberAccessNodes(collection, element);
            }
            AddParentToCollection(collection, node);
        }
        private LanguageElementCollection GetMemberAccessParents(LanguageElement node) {
            LanguageElementCollection memberAccessParents = new LanguageElementCollection();
            if (node == null)
                return memberAccessParents;
            GetMemberAccessNodes(memberAccessParents, node);
            return memberAccessParents;
        }
        /// <summary>
        /// Each start point is bound to the document so it keeps pointing at the same code while
        /// other insertions shift the text.
        /// </summary>
        private void AddAccessParentsPointsToList(ArrayList list, 
                                                  LanguageElementCollection accessParents, 
                                                  TextDocument document) {
            if (list == null || accessParents == null || document == null)
                return;
            for (int i = 0; i < accessParents.Count; ++i) {
                LanguageElement element = accessParents[i];
                if (element == null)
                    continue;
                SourcePoint sPoint = element.Range.Start;
                sPoint.BindToCode(document);
                list.Add(sPoint);
            }
        }
        /// <summary>
        /// Collects bound insertion points from every inner statement, in statement order; callers
        /// must release the bindings.
        /// </summary>
        private ArrayList GetMemberAccessPoints(LanguageElement active, TextDocument document) {
            ArrayList list = new ArrayList();
            if (active == null || document == null)
                return list;
            for (int i = 0; i < active.NodeCount; ++i) {
                LanguageElement element = active.Nodes[i] as LanguageElement;
                if (element == null)
                    continue;
                LanguageElementCollection memberAccessParents = GetMemberAccessParents(element);
                if (memberAccessParents == null || memberAccessParents.Count == 0)
                    continue;
                AddAccessParentsPointsToList(list, memberAccessParents, document);
            }
            return list;
        }
        /// <summary>
        /// Inserts from the last point to the first, so each insertion lands after the points still
        /// waiting and leaves them in place. The span's start is copied before inserting, and the
        /// range is then rebuilt from that copy, so it still begins where the first statement
        /// began. An empty expression inserts nothing.
        /// </summary>
        private void InsertExpressionToPoints(TextDocument document, ArrayList accessPoints, string expression) {
            if (document == null || accessPoints == null || expression == String.Empty)
                return;
            SourcePoint firstPoint = _WithNodesRange.Start.Clone();
            for (int i = accessPoints.Count - 1; i >= 0; --i)
                document.InsertText((SourcePoint) accessPoints[i], expression);
            _WithNodesRange = new SourceRange(firstPoint, _WithNodesRange.End);
        }
        private string GetNodesWithInlinedExpression(TextDocument document) {
            return document == null ? String.Empty : document.GetText(_WithNodesRange);
        }
        /// <summary>
        /// Edits the document in place: the expression is inserted and the point bindings are
        /// released. The edited body text is then returned. It is empty when there is nothing to
        /// inline, which makes Apply stop.
        /// </summary>
        private string GetInlinedWith(LanguageElement active, TextDocument document) {
            if (active == null || document == null)
                return String.Empty;
            string expression = GetExpressionText(active, document);
            ArrayList accessPoints = GetMemberAccessPoints(active, document);
            if (accessPoints == null || accessPoints.Count == 0)
                return String.Empty;
            InsertExpressionToPoints(document, accessPoints, expression);
            RemovePointBindings(accessPoints);
            return GetNodesWithInlinedExpression(document);
        }
        /// <summary>
        /// Deletes the whole With, including the already edited body, then reinserts that body at
        /// the With's old start and formats only the inserted text.
        /// </summary>
        private void InlineWithStatement(LanguageElement active, TextDocument document, string inlinedWith) {
            if (active == null || document == null || inlinedWith == null || inlinedWith == String.Empty)
                return;
            _WithStartPoint = active.Range.Start;
            document.DeleteText(_WithRange);
            SourceRange insertedRange = document.InsertText(_WithStartPoint, inlinedWith);
            document.Format(insertedRange);
        }
        #endregion
        #region CheckAvailability
        /// <summary>
        /// Clears all shared state, so ranges from an earlier check or apply cannot leak into the
        /// next one.
        /// </summary>
        private void InitializeFields() {
            _WithRange = SourceRange.Empty;
            _WithStartPoint = SourcePoint.Empty;
            _WithNodesRange = SourceRange.Empty;
        }
        #endregion

        /// <summary>
        /// Places the caret at the start of the inlined code; nothing happens unless
        /// InlineWithStatement recorded a start.
        /// </summary>
        private void ShowActionHint() {
            if (_WithStartPoint == SourcePoint.Empty)
                return;
            int line = _WithStartPoint.Line;
            int offset = _WithStartPoint.Offset;
            CodeRush.Caret.MoveTo(line, offset);
        }
        #region Event Handlers
        private void rpInlineWith_LanguageSupported(LanguageSupportedEventArgs ea) {
            // Only Basic code is supported.
            ea.Handled = ea.LanguageID == "Basic";
        }
        private void rpInlineWith_SetUp(object sender, SetUpRefactoringEventArgs ea) {
            InitializeFields();
        }
        private void rpInlineWith_TearDown(object sender, TearDownRefactoringEventArgs ea) {
            InitializeFields();
        }
        private void rpInlineWith_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
            // Resets first, because GetAvailability sets _WithRange as a side effect.
            InitializeFields();
            RefactoringContext context = new RefactoringContext(ea);
            ea.Availability = GetAvailability(context);
        }
        /// <summary>
        /// Order matters: the ranges are bound before any edit, text is inserted before the With is
        /// deleted, and bindings are removed only after the last edit.
        /// </summary>
        private void rpInlineWith_Apply(object sender, ApplyRefactoringEventArgs ea) {
            LanguageElement activeWith = GetActiveWith(ea.Element);
            if (activeWith == null)
                return;
            TextDocument document = ea.TextDocument;
            if (document == null)
                return;
            BindWithRanges(activeWith, document);
            string textToInsert = GetInlinedWith(activeWith, document);
            if (textToInsert == String.Empty)
                return;
            InlineWithStatement(activeWith, document, textToInsert);
            RemoveBindings();
            ShowActionHint();
        }
        /// <summary>
        /// Finds the same targets as GetMemberAccessPoints but returns copies of their ranges
        /// without binding anything. Its filtering depends on _WithRange still holding the value
        /// left by the last availability check.
        /// </summary>
        private SourceRangeCollection GetPreviewReferencesRanges(With activeWith) {
            SourceRangeCollection collection = new SourceRangeCollection();
            if (activeWith == null)
                return collection;
            for (int i = 0; i < activeWith.NodeCount; ++i) {
                LanguageElement element = activeWith.Nodes[i] as LanguageElement;
                if (element == null)
                    continue;
                LanguageElementCollection memberAccessParents = GetMemberAccessParents(element);
                if (memberAccessParents == null || memberAccessParents.Count == 0)
                    continue;
                foreach (LanguageElement parent in memberAccessParents)
                    collection.Add(parent.Range.Clone());
            }
            return collection;
        }
        private void rpInlineWith_ShowPreview(object sender, PrepareContentPreviewEventArgs ea) {
            With activeWith = GetActiveWith(ea.Element);
            if (activeWith == null || activeWith.Expression == null)
                return;
            SourceRange withRange = activeWith.Range.Clone();
            SourceRange withExpressionRange = activeWith.Expression.Range.Clone();
            SourceRangeCollection collection = GetPreviewReferencesRanges(activeWith);
            if (collection == null || collection.Count == 0)
                return;
            ea.AddArrow90(withExpressionRange.End);
            ea.AddBrushStrokeHighlighter(withExpressionRange);
            foreach (SourceRange range in collection)
                ea.AddInsertSymbol(range.Top);
            SourcePoint upperWithPoint = withRange.Start;
            SourcePoint lowerWithPoint = withRange.End;
            SourceRange upperWithRange = new SourceRange(upperWithPoint, withExpressionRange.Start);
            ea.AddStrikethrough(upperWithRange);
            SourceRange lowerWithRange = new SourceRange(lowerWithPoint.Line,
                upperWithPoint.Offset, lowerWithPoint.Line, lowerWithPoint.Offset);
            ea.AddStrikethrough(lowerWithRange);
        }
        #endregion
        #endregion
        #endregion
        #endregion
    }
}
