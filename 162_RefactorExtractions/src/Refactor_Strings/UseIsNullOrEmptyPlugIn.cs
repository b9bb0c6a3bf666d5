/*
 * Offers two editor actions that rewrite string null and emptiness tests, such as s == null ||
 * s.Length == 0, into an IsNullOrEmpty method call. Both actions share one pipeline. First,
 * candidate checks are gathered from the selection, from an if header at the caret, or from the
 * outermost logical expression around the active element. Next, they are filtered by a
 * ConditionCheckMode, and a clone of that outermost expression is rebuilt with the matched checks
 * replaced or dropped. Finally, the generated text replaces the old expression's span. The
 * refactoring uses the strict NullAndEmpty mode, and the code provider uses NullOrEmpty and is
 * offered only where the refactoring is not.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.Refactor.Core;
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_Strings
{
    /// <summary>
    /// Hosts two providers that share every step below and differ only in the ConditionCheckMode
    /// they pass: rpUseIsNullOrEmpty uses NullAndEmpty, and cpUseIsNullOrEmpty uses NullOrEmpty.
    /// </summary>
    [Description("Summary description for PlugIn1")]
    [ToolboxItem(false)]
    public class UseIsNullOrEmptyPlugIn : StandardPlugIn
    {
        #region Private Properties (1) 

        /// <summary>
        /// Refactoring provider bound to the rp handlers in InitializeComponent;
        /// LoadUserInterfaceText overwrites its hint, description and display name after
        /// construction.
        /// </summary>
        private RefactoringProvider rpUseIsNullOrEmpty;
        /// <summary>
        /// Container passed to both providers when they are created in InitializeComponent.
        /// </summary>
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Code provider bound to the cp handlers; its availability handler offers it only where
        /// the refactoring finds nothing.
        /// </summary>
        private CodeProvider cpUseIsNullOrEmpty;
        /// <summary>
        /// Cache behind the ElementBuilder property; InitializeFields clears it at each
        /// availability check.
        /// </summary>
        private ElementBuilder _ElementBuilder = null;

        #endregion Private Properties 

        #region Constructors (1) 

        public UseIsNullOrEmptyPlugIn()
        {
            // Must run first, because it creates rpUseIsNullOrEmpty, which LoadUserInterfaceText
            // writes to on the next line.
            InitializeComponent();
            LoadUserInterfaceText();
        }

        #endregion Constructors 

        #region Public Methods (3) 

        /// <summary>
        /// Replaces the designer's placeholder hint and empty description on the refactoring
        /// provider with values from the UI resources; the code provider keeps the text set in
        /// InitializeComponent.
        /// </summary>
        public void LoadUserInterfaceText()
        {
            rpUseIsNullOrEmpty.ActionHintText = (string)DevExpress.Refactor.Core.UI.UseIsNullOrEmpty.Name;
            rpUseIsNullOrEmpty.Description = (string)DevExpress.Refactor.Core.UI.UseIsNullOrEmpty.Description;
            rpUseIsNullOrEmpty.DisplayName = (string)DevExpress.Refactor.Core.UI.UseIsNullOrEmpty.Name;
        }

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }

        #endregion Public Methods 

        #region Private Methods (21) 

        /// <summary>
        /// Designer-style setup: both providers are configured between BeginInit and EndInit calls,
        /// and each has its Apply, CheckAvailability and PreparePreview events bound to the
        /// matching handler below.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UseIsNullOrEmptyPlugIn));
            this.rpUseIsNullOrEmpty = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            this.cpUseIsNullOrEmpty = new DevExpress.CodeRush.Core.CodeProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpUseIsNullOrEmpty)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpUseIsNullOrEmpty)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpUseIsNullOrEmpty
            // 
            this.rpUseIsNullOrEmpty.ActionHintText = "$Use IsNullOrEmpty";
            this.rpUseIsNullOrEmpty.AutoActivate = true;
            this.rpUseIsNullOrEmpty.AutoUndo = true;
            this.rpUseIsNullOrEmpty.Description = "";
            this.rpUseIsNullOrEmpty.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
            this.rpUseIsNullOrEmpty.NeedsSelection = false;
            this.rpUseIsNullOrEmpty.ProviderName = "Use IsNullOrEmpty";
            this.rpUseIsNullOrEmpty.Register = true;
            this.rpUseIsNullOrEmpty.SupportsAsyncMode = false;
            this.rpUseIsNullOrEmpty.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpUseIsNullOrEmpty_Apply);
            this.rpUseIsNullOrEmpty.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpUseIsNullOrEmpty_CheckAvailability);
            this.rpUseIsNullOrEmpty.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpUseIsNullOrEmpty_PreparePreview);
            // 
            // cpUseIsNullOrEmpty
            // 
            this.cpUseIsNullOrEmpty.ActionHintText = "Use IsNullOrEmpty";
            this.cpUseIsNullOrEmpty.AutoActivate = true;
            this.cpUseIsNullOrEmpty.AutoUndo = true;
            this.cpUseIsNullOrEmpty.Description = "Converts one or more expressions that test a string for null or empty values into" +
                " a single call to String.IsNullOrEmpty.";
            this.cpUseIsNullOrEmpty.DisplayName = "Use IsNullOrEmpty";
            this.cpUseIsNullOrEmpty.ImageBackColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(254)))), ((int)(((byte)(0)))));
            this.cpUseIsNullOrEmpty.NeedsSelection = false;
            this.cpUseIsNullOrEmpty.ProviderName = "Use IsNullOrEmpty (cp)";
            this.cpUseIsNullOrEmpty.Register = true;
            this.cpUseIsNullOrEmpty.SupportsAsyncMode = false;
            this.cpUseIsNullOrEmpty.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.cpUseIsNullOrEmpty_Apply);
            this.cpUseIsNullOrEmpty.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.cpUseIsNullOrEmpty_CheckAvailability);
            this.cpUseIsNullOrEmpty.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.cpUseIsNullOrEmpty_PreparePreview);
            ((System.ComponentModel.ISupportInitialize)(this.rpUseIsNullOrEmpty)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cpUseIsNullOrEmpty)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();

        }
        /// <summary>
        /// True only when the caret lies in the if header, between the start of the statement and
        /// the start of its condition, for example on the keyword; the condition's first character
        /// is excluded.
        /// </summary>
        private bool IsValidCaretLocation(If activeIf, SourcePoint caretPos)
        {
            if (activeIf == null || activeIf.Expression == null || caretPos == SourcePoint.Empty)
                return false;

            SourcePoint sp = activeIf.Expression.Range.Start;
            SourceRange sr = new SourceRange(activeIf.Range.Start, sp);
            if (sr.Contains(caretPos) && !sp.Equals(caretPos))//subrange can be inclusive therefore preventing the condition element selection
                return true;
            return false;
        }
        private void AddFromRelationalOperation(NullOrEmptyCheckCollection result, RelationalOperation relationalOperation, SourceRange selectionRange)
        {
            if (result == null || relationalOperation == null)
                return;

            // The NullOrEmptyCheck itself decides whether the comparison is a recognised test; one
            // that is not valid is never added.
            NullOrEmptyCheck check = new NullOrEmptyCheck(relationalOperation);
            if (!check.IsValid)
                return;
            // An empty selection range means no filter, so callers passing SourceRange.Empty
            // accept every valid check; otherwise the check must lie wholly inside the selection.
            if (selectionRange.IsEmpty || selectionRange.Contains(check.Range))
                result.Add(check);
        }
        /// <summary>
        /// Splits a logical operation and recurses into both operands, left then right, so nested
        /// &amp;&amp; and || chains end up as one flat list in source order.
        /// </summary>
        private void AddFromLogicalOperation(NullOrEmptyCheckCollection result, LogicalOperation logicalOperation, SourceRange selectionRange)
        {
            if (result == null || logicalOperation == null)
                return;

            Expression leftExpr = logicalOperation.LeftSide;
            Expression rightExpr = logicalOperation.RightSide;
            AddFromAnyOperation(result, leftExpr, selectionRange);
            AddFromAnyOperation(result, rightExpr, selectionRange);
        }
        /// <summary>
        /// Type checks follow the same rule as relational operations: a valid check is kept only if
        /// the selection is empty or covers it.
        /// </summary>
        private void AddFromTypeCheckOperation(NullOrEmptyCheckCollection result, TypeCheck typeCheckOperation, SourceRange selectionRange)
        {
            if (result == null || typeCheckOperation == null)
                return;

            NullOrEmptyCheck check = new NullOrEmptyCheck(typeCheckOperation);
            if (!check.IsValid)
                return;
            if (selectionRange.IsEmpty || selectionRange.Contains(check.Range))
                result.Add(check);
        }
        /// <summary>
        /// Collects without any selection filter by passing SourceRange.Empty.
        /// </summary>
        private void AddFromAnyOperation(NullOrEmptyCheckCollection result, LanguageElement currentOperation)
        {
            AddFromAnyOperation(result, currentOperation, SourceRange.Empty);
        }
        /// <summary>
        /// Recursive dispatcher: logical operations are split, relational operations and type
        /// checks become leaves, and parentheses are unwrapped. Any other expression, such as an
        /// identifier, adds nothing. For (s == null || s.Length == 0) &amp;&amp; flag, it descends
        /// through the parentheses into the || and yields the two comparisons, while flag is
        /// ignored.
        /// </summary>
        private void AddFromAnyOperation(NullOrEmptyCheckCollection result, LanguageElement currentOperation, SourceRange selectionRange)
        {
            if (result == null || currentOperation == null)
                return;
            if (currentOperation is LogicalOperation)
                AddFromLogicalOperation(result, (LogicalOperation)currentOperation, selectionRange);
            else if (currentOperation is RelationalOperation)
                AddFromRelationalOperation(result, (RelationalOperation)currentOperation, selectionRange);
            else if (currentOperation is TypeCheck)
                AddFromTypeCheckOperation(result, (TypeCheck)currentOperation, selectionRange);
            else if (currentOperation is ParenthesizedExpression)
                AddFromAnyOperation(result, ((ParenthesizedExpression)currentOperation).Expression, selectionRange);
        }
        /// <summary>
        /// Starts from the outermost logical expression around the active element, so a selection
        /// inside part of a condition still reaches every operand; only the operands lying inside
        /// the selection are kept.
        /// </summary>
        private void AddElementsFromSelection(NullOrEmptyCheckCollection result, LanguageElement active, SourceRange selectionRange)
        {
            if (result == null || active == null)
                return;

            LanguageElement topLogicalOperationElement = GetTopLogicalOperationElement(active);
            if (topLogicalOperationElement == null)
                return;
            AddFromAnyOperation(result, topLogicalOperationElement, selectionRange);
        }
        /// <summary>
        /// Collects every check in the if condition with no selection filter; the caret is tested
        /// only for being set.
        /// </summary>
        private void AddElementsFromIfStatement(NullOrEmptyCheckCollection result, If ifStatement, SourcePoint caret)
        {
            if (result == null || ifStatement == null || caret == SourcePoint.Empty)
                return;

            if (ifStatement.Expression == null)
                return;
            AddFromAnyOperation(result, ifStatement.Expression);
        }
        /// <summary>
        /// Collects every check in the outermost logical expression around the active element,
        /// unfiltered; RemoveInvalidNullElements also uses this to see the whole expression.
        /// </summary>
        private void AddElementsFromActive(NullOrEmptyCheckCollection result, LanguageElement active)
        {
            if (result == null || active == null)
                return;

            LanguageElement topLogicalOperationElement = GetTopLogicalOperationElement(active);
            if (topLogicalOperationElement == null)
                return;
            AddFromAnyOperation(result, topLogicalOperationElement);
        }
        /// <summary>
        /// Tells whether an emptiness check can partner an equality null check; any check type or
        /// operator not listed in a case gives false, including null checks themselves.
        /// </summary>
        private bool IsValidEqualityCheckExists(NullOrEmptyCheck check)
        {
            if (check == null)
                return false;

            switch (check.CheckType)
            {
                case NullOrEmptyCheckType.IntReferenceAndZero:
                    if (check.Operator == RelationalOperator.Equality || check.Operator == RelationalOperator.LessOrEqual)
                        return true;
                    break;

                case NullOrEmptyCheckType.IntReferenceAndOne:
                    if (check.Operator == RelationalOperator.LessThan)
                        return true;
                    break;

                case NullOrEmptyCheckType.StringReferenceEmpty:
                    if (check.Operator == RelationalOperator.Equality)
                        return true;
                    break;
            }
            return false;
        }
        /// <summary>
        /// Inequality counterpart: s != "" and Length &gt; 0 or Length != 0 qualify;
        /// IntReferenceAndOne and null checks always give false here.
        /// </summary>
        private bool IsValidInequalityCheckExists(NullOrEmptyCheck check)
        {
            if (check == null)
                return false;
            switch (check.CheckType)
            {
                case NullOrEmptyCheckType.StringReferenceEmpty:
                    if (check.Operator == RelationalOperator.Inequality)
                        return true;
                    break;

                case NullOrEmptyCheckType.IntReferenceAndZero:
                    if (check.Operator == RelationalOperator.GreaterThan || check.Operator == RelationalOperator.Inequality)
                        return true;
                    break;
            }
            return false;
        }
        /// <summary>
        /// Returns true at the first check on the same reference whose kind suits the null check's
        /// operator; a null check using an operator other than == or != never finds a partner.
        /// </summary>
        private bool AppropriateNullOrEmptyCheckExists(NullOrEmptyCheckCollection coll, NullOrEmptyCheck nullCheck)
        {
            if (coll == null || nullCheck == null)
                return false;

            foreach (NullOrEmptyCheck currCheck in coll)
            {
                if (currCheck.ReferenceName != nullCheck.ReferenceName)
                    continue;
                // An equality null check (s == null) pairs with a check that proves emptiness:
                // Length == 0, Length <= 0, Length < 1 or s == "". Note that Length <= 0 is accepted
                // here.
                if (nullCheck.Operator == RelationalOperator.Equality && IsValidEqualityCheckExists(currCheck))
                    return true;
                // An inequality null check (s != null) pairs only with s != "", Length > 0 or
                // Length != 0; Length < 1 is not accepted on this side.
                if (nullCheck.Operator == RelationalOperator.Inequality && IsValidInequalityCheckExists(currCheck))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Matches by source range and reference name rather than by object identity, so two checks
        /// built from the same text count as the same.
        /// </summary>
        private bool CheckExistsInCollection(NullOrEmptyCheckCollection coll, NullOrEmptyCheck check)
        {
            if (coll == null || check == null)
                return false;

            foreach (NullOrEmptyCheck currCheck in coll)
            {
                if (currCheck.Range == check.Range && currCheck.ReferenceName == check.ReferenceName)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Intersection: keeps the checks of allElements that also appear in coll, in allElements
        /// order; either argument null gives an empty collection.
        /// </summary>
        private NullOrEmptyCheckCollection FilterSelectedElements(NullOrEmptyCheckCollection coll, NullOrEmptyCheckCollection allElements)
        {
            NullOrEmptyCheckCollection result = new NullOrEmptyCheckCollection();
            if (coll == null || allElements == null)
                return result;
            foreach (NullOrEmptyCheck currCheck in allElements)
            {
                if (CheckExistsInCollection(coll, currCheck))
                    result.Add(currCheck);
            }
            return result;
        }
        /// <summary>
        /// Applies the mode. In NullOrEmpty every check passes, while in NullAndEmpty a check
        /// survives only with a partner on the same reference. It walks the whole expression from
        /// AddElementsFromActive rather than coll, then intersects with coll, so only candidates
        /// are returned.
        /// </summary>
        private NullOrEmptyCheckCollection RemoveInvalidNullElements(NullOrEmptyCheckCollection coll, LanguageElement active, ConditionCheckMode mode)
        {
            NullOrEmptyCheckCollection result = new NullOrEmptyCheckCollection();
            if (coll == null)
                return result;//has no items

            NullOrEmptyCheckCollection allElements = new NullOrEmptyCheckCollection();
            AddElementsFromActive(allElements, active);
            foreach (NullOrEmptyCheck currCheck in allElements)
            {
                if (currCheck.CheckType == NullOrEmptyCheckType.StringReferenceNull)
                {
                    //should be returned only if current mode allows it to be null too
                    if (mode == ConditionCheckMode.NullAndEmpty && !AppropriateNullOrEmptyCheckExists(allElements, currCheck))
                        continue;
                    result.Add(currCheck);
                    continue;
                }

                // Set when coll holds a null check on the same reference; unlike the null-check
                // branch, this searches the candidates rather than the whole expression. For s ==
                // null || s.Length == 0, the Length check finds s == null in coll and stays.
                bool nonEmptyCheckExists = false;
                foreach (NullOrEmptyCheck tempCheck in coll)
                {
                    if (tempCheck.ReferenceName != currCheck.ReferenceName)
                        continue;
                    if (tempCheck.CheckType == NullOrEmptyCheckType.StringReferenceNull)
                    {
                        nonEmptyCheckExists = true;
                        break;
                    }
                }
                if (mode == ConditionCheckMode.NullAndEmpty && !nonEmptyCheckExists)
                    continue;
                result.Add(currCheck);
            }
            return FilterSelectedElements(coll, result);
        }
        /// <summary>
        /// Chooses the candidate source in priority order: an existing selection, then an if
        /// statement at the caret, then the logical expression around the active element. Every
        /// path except the early returns then goes through the mode filter.
        /// </summary>
        private NullOrEmptyCheckCollection GetNullOrEmptyChecksToConvert(TextViewSelection selection, SourcePoint caretPos, LanguageElement active, ConditionCheckMode mode)
        {
            NullOrEmptyCheckCollection res = new NullOrEmptyCheckCollection();

            if (selection == null || caretPos == SourcePoint.Empty || active == null)
                return res;

            if (selection.Exists)//selecting
                AddElementsFromSelection(res, active, selection.Range);
            else if (active is If)
            {
                // When the active element is an if and the caret is outside its header, nothing is
                // offered.
                if (IsValidCaretLocation((If)active, caretPos))
                {
                    AddElementsFromIfStatement(res, (If)active, caretPos);
                }
                else
                    return res;
            }
            else
                AddElementsFromActive(res, active);
            return RemoveInvalidNullElements(res, active, mode);
        }
        private ExpressionCollection GetExpressionColllection(LanguageElement element)
        {
            ExpressionCollection result = new ExpressionCollection();

            return result;
        }
        /// <summary>
        /// Available exactly when at least one check survives gathering and filtering; it is also
        /// Unavailable when the host's Visual Studio version check fails.
        /// </summary>
        private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea, ConditionCheckMode mode)
        {
            if (ea == null)
                return RefactoringAvailability.Unavailable;

            if (!CodeRush.VSSettings.VersionAtLeast(VisualStudioVersion.VisualStudio2005))
                return RefactoringAvailability.Unavailable;

            NullOrEmptyCheckCollection res = GetNullOrEmptyChecksToConvert(ea.TextView.Selection, ea.Caret, ea.Element, mode);
            if (res == null || res.Count < 1)
                return RefactoringAvailability.Unavailable;
            return RefactoringAvailability.Available;
        }
        /// <summary>
        /// Finds the check built from exactly this range, sets its IsUsed flag and stores it back
        /// at its index. Matching by range relies on the cloned nodes carrying the same ranges as
        /// the parsed nodes the checks were built from.
        /// </summary>
        private NullOrEmptyCheck GetNullOrEmptyCheckByRange(NullOrEmptyCheckCollection collection, SourceRange range)
        {
            if (collection == null || collection.Count == 0 || range == SourceRange.Empty)
                return null;
            for (int i = 0; i < collection.Count; i++)
            {
                NullOrEmptyCheck currCheck = collection[i];
                if (currCheck.Range.Equals(range))
                {
                    currCheck.IsUsed = true;
                    collection[i] = currCheck;
                    return currCheck;
                }
            }
            return null;
        }
        /// <summary>
        /// Reports whether some other check on the same reference, with the same IsInvertion value
        /// and at a different range, has already been marked used.
        /// </summary>
        private bool IsNullOrEmtyCheckUsed(NullOrEmptyCheckCollection collection, NullOrEmptyCheck nullCheck)
        {
            if (collection == null || nullCheck == null)
                return false;

            for (int i = 0; i < collection.Count; i++)
            {
                NullOrEmptyCheck currCheck = collection[i];
                if (currCheck.ReferenceName == nullCheck.ReferenceName && currCheck.IsInvertion == nullCheck.IsInvertion && currCheck.Range != nullCheck.Range && currCheck.IsUsed)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Only a null check can count as a duplicate. It does when a non-null check on the same
        /// reference sits at another range under a different ParentLogicalOperationRange.
        /// ConvertRelationalOperationExpression then drops it instead of converting it.
        /// </summary>
        private bool IsDuplicateNullCheck(NullOrEmptyCheckCollection collection, NullOrEmptyCheck check)
        {
            if (collection == null || check == null)
                return false;
            if (check.CheckType == NullOrEmptyCheckType.StringReferenceNull)
            {
                foreach (NullOrEmptyCheck currCheck in collection)
                {
                    if (currCheck.ReferenceName == check.ReferenceName && currCheck.Range != check.Range && currCheck.CheckType != NullOrEmptyCheckType.StringReferenceNull && currCheck.ParentLogicalOperationRange != check.ParentLogicalOperationRange)
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Builds the IsNullOrEmpty call through the cached ElementBuilder, with the reference name
        /// as a snippet argument. The argument is wrapped in an indexer when the check was on an
        /// indexed element, and the call is negated when IsInvertion is set. For reference text
        /// with indexer argument 0 and IsInvertion set, the result is the negated call on text[0].
        /// </summary>
        private Expression GetMethodCallExpression(NullOrEmptyCheckCollection collection, NullOrEmptyCheck check)
        {
            if (collection == null || check == null)
                return null;

            string strReference = check.ReferenceName;
            if (CodeRush.StrUtil.IsNullOrEmpty(strReference))
                return null;

            MethodCallExpression methodCallExpr = null;

            string isNullOrEmptyMethodCall = StringHelper.GetStringMethodCall("IsNullOrEmpty");
            methodCallExpr = ElementBuilder.BuildMethodCallExpression(isNullOrEmptyMethodCall);

            Expression callArgumentExpression = new SnippetExpression(strReference);
            if (check.IsIndexer && check.IndexerArguments != null)//in case when current reference used as an indexer element (like text[0])
            {
                // currently will work iif it is an indexer[string element index]
                callArgumentExpression = new IndexerExpression(callArgumentExpression);
                ((IndexerExpression)callArgumentExpression).Arguments = check.IndexerArguments;
            }
            methodCallExpr.Arguments.Add(callArgumentExpression);
            if (check.IsInvertion)
                return new LogicalInversion(methodCallExpr);
            return methodCallExpr;
        }
        /// <summary>
        /// Rewrites the expression in place with three outcomes. It is left as it is when no check
        /// has its range or no call can be built. It is set to null, so the caller drops it, when
        /// it is a duplicate null check. Otherwise it is replaced by the call.
        /// </summary>
        private void ConvertRelationalOperationExpression(NullOrEmptyCheckCollection collection, ref Expression expression)
        {
            if (collection == null || expression == null)
                return;
            NullOrEmptyCheck check = GetNullOrEmptyCheckByRange(collection, expression.Range);
            if (check == null)
                return;
            if (IsDuplicateNullCheck(collection, check))
            {
                expression = null;
                return;
            }
            Expression methodCallExpression = GetMethodCallExpression(collection, check);
            if (methodCallExpression == null)
                return;
            expression = methodCallExpression;
        }
        /// <summary>
        /// Converts clones of both operands and rebuilds the operation with the same operator. If
        /// one side was dropped, the other is returned alone; dropping the null check in s != null
        /// &amp;&amp; X yields just the converted X. If both are dropped, the result is null, and
        /// the parent drops this operation too.
        /// </summary>
        private Expression ConvertLogicalOperationExpression(NullOrEmptyCheckCollection collection, LogicalOperation expression)
        {
            if (collection == null || expression == null)
                return null;
            Expression left = expression.LeftSide.Clone() as Expression;
            Expression right = expression.RightSide.Clone() as Expression;
            if (left == null || right == null)
                return null;

            left = ConvertToIsNullOrEmptyCall(collection, left);
            right = ConvertToIsNullOrEmptyCall(collection, right);

            if (left == null)
                return right;
            if (right == null)
                return left;
            return new LogicalOperation(left, expression.LogicalOperator, right);
        }
        /// <summary>
        /// Recursive converter in which null means removed. Operands that are not checks, such as a
        /// boolean identifier, come back unchanged apart from Simplify. An empty collection also
        /// yields null, which callers avoid by testing the count first.
        /// </summary>
        private Expression ConvertToIsNullOrEmptyCall(NullOrEmptyCheckCollection collection, Expression expression)
        {
            if (expression == null || collection == null || collection.Count < 1)
                return null;
            if (expression is RelationalOperation || expression is TypeCheck)
                ConvertRelationalOperationExpression(collection, ref expression);
            else if (expression is LogicalOperation)
                expression = ConvertLogicalOperationExpression(collection, (LogicalOperation)expression);
            else if (expression is ParenthesizedExpression)
            {
                // A parenthesized group whose whole content was removed disappears, instead of
                // leaving empty parentheses.
                expression = ConvertToIsNullOrEmptyCall(collection, ((ParenthesizedExpression)expression).Expression);
                if (expression != null)
                    return new ParenthesizedExpression(expression.Simplify());
            }
            if (expression == null)
                return null;
            return expression.Simplify();
        }
        /// <summary>
        /// Gathering, filtering and conversion all start from this element, so they see the same
        /// expression.
        /// </summary>
        private Expression GetTopLogicalOperationElement(LanguageElement active)
        {
            return NullOrEmptyUtils.GetTopLogicalOperationElement(active);
        }
        /// <summary>
        /// Replaces the top element's text: the start point is copied before the deletion, so the
        /// new text goes where the old text began. When topElement is null, which is how
        /// GetIsNullOrEmptyCall signals that no checks were found, nothing changes.
        /// </summary>
        private void ReplaceStringChecks(TextDocument document, LanguageElement topElement, string isNullOrEmptyCall)
        {
            if (document == null || topElement == null || isNullOrEmptyCall == null)
                return;
            SourcePoint sp = topElement.Range.Start.Clone();
            document.DeleteText(topElement.Range);
            document.InsertText(sp, isNullOrEmptyCall);
        }
        /// <summary>
        /// Returns the replacement text and, through topElement, the cloned expression whose range
        /// is to be replaced. When no checks survive, it returns an empty string and leaves
        /// topElement null. The trailing line terminator from code generation is removed so the
        /// text fits inline.
        /// </summary>
        private string GetIsNullOrEmptyCall(TextViewSelection selection, SourcePoint caretPos, LanguageElement active, ConditionCheckMode mode, out Expression topElement)
        {
            topElement = null;
            NullOrEmptyCheckCollection checks = GetNullOrEmptyChecksToConvert(selection, caretPos, active, mode);
            if (checks == null || checks.Count < 1)
                return string.Empty;

            topElement = GetTopLogicalOperationElement(active);
            // Conversion works on this clone rather than on the parsed element, and the clone's
            // range is what ReplaceStringChecks later deletes.
            topElement = topElement.Clone() as Expression;
            Expression resultingElement = ConvertToIsNullOrEmptyCall(checks, topElement);
            string res = CodeRush.Language.GenerateElement(resultingElement.Simplify());
            return CodeRush.StrUtil.RemoveLastLineTerminator(res);
        }
        /// <summary>
        /// Shared apply path for both providers; after the text is replaced, the System namespace
        /// reference is declared through StringHelper.
        /// </summary>
        private void ApplyRefactoring(ApplyRefactoringEventArgs ea, ConditionCheckMode mode)
        {
            Expression topElement;
            string isNullOrEmptyCall = GetIsNullOrEmptyCall(ea.TextView.Selection, ea.Caret, ea.Element, mode, out topElement);

            ReplaceStringChecks(ea.TextDocument, topElement, isNullOrEmptyCall);
            StringHelper.DeclareSystemNamespaceReference(true);
        }
        /// <summary>
        /// Runs at the start of each availability check, so the next use of ElementBuilder fetches
        /// the builder for the language active at that moment.
        /// </summary>
        private void InitializeFields()
        {
            _ElementBuilder = null;
        }
        private void rpUseIsNullOrEmpty_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            InitializeFields();
            ea.Availability = GetAvailability(ea, ConditionCheckMode.NullAndEmpty);
        }
        private void rpUseIsNullOrEmpty_Apply(object sender, ApplyRefactoringEventArgs ea)
        {
            ApplyRefactoring(ea, ConditionCheckMode.NullAndEmpty);

        }
        /// <summary>
        /// Shows the generated text at the top of the old range and strikes the old range through;
        /// nothing is shown when no checks survive.
        /// </summary>
        private void PreparePreview(PrepareContentPreviewEventArgs ea, ConditionCheckMode mode)
        {
            Expression topElement;
            string resultCall = GetIsNullOrEmptyCall(ea.TextView.Selection, ea.Caret, ea.Element, mode, out topElement);

            if (topElement == null || CodeRush.StrUtil.IsNullOrEmpty(resultCall))
                return;
            SourceRange range = topElement.Range.Clone();
            ea.AddCodePreview(range.Top, resultCall);
            ea.AddStrikethrough(range);

        }
        private void rpUseIsNullOrEmpty_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            PreparePreview(ea, ConditionCheckMode.NullAndEmpty);
        }
        /// <summary>
        /// The code provider is offered only when NullOrEmpty finds checks and NullAndEmpty finds
        /// none. For s == null || flag, the lone null check has no partner, so only this provider
        /// appears. When NullOrEmpty finds nothing, ea.Available is left as it was.
        /// </summary>
        private void cpUseIsNullOrEmpty_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            InitializeFields();
            if (GetAvailability(ea, ConditionCheckMode.NullOrEmpty) == RefactoringAvailability.Available)
                ea.Available = !(GetAvailability(ea, ConditionCheckMode.NullAndEmpty) == RefactoringAvailability.Available);
        }
        private void cpUseIsNullOrEmpty_Apply(object sender, ApplyContentEventArgs ea)
        {
            ApplyRefactoring(ea, ConditionCheckMode.NullOrEmpty);
        }
        private void cpUseIsNullOrEmpty_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            PreparePreview(ea, ConditionCheckMode.NullOrEmpty);
        }

        #endregion Private Methods 

        #region Private Properties 
        /// <summary>
        /// Lazily fetches the active language's element builder and keeps it until InitializeFields
        /// clears it.
        /// </summary>
        private ElementBuilder ElementBuilder
        {
            get
            {
                if (_ElementBuilder == null)
                    _ElementBuilder = CodeRush.Language.GetActiveElementBuilder();
                return _ElementBuilder;
            }
        }
        #endregion

        /// <summary>
        /// Controls how strictly RemoveInvalidNullElements demands that checks on one reference
        /// come in pairs.
        /// </summary>
        private enum ConditionCheckMode
        {
            /// <summary>
            /// A null check and an emptiness check on the same reference must both be present; used
            /// by the refactoring provider.
            /// </summary>
            NullAndEmpty,
            /// <summary>
            /// Any single valid null or emptiness check is enough; used by the code provider.
            /// </summary>
            NullOrEmpty,
        }
    }
}
