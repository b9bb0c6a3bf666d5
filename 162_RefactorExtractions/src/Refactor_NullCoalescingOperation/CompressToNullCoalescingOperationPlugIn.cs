/*
 * Provides a C#-only refactoring that rewrites a conditional (ternary) expression into an
 * equivalent ?? expression when its condition tests a value against null or reads its HasValue
 * property. The provider's CheckAvailability handler finds the conditional near the caret or
 * selection and checks the selection's shape. PreparePreview and Apply both build the replacement
 * text: they analyse the condition, pick the fallback branch, wrap the result in a type cast where
 * needed, and generate code. Analysis results live in instance fields. _NullExpression and
 * _ValidExpression are filled each time code is generated, while _LeaveCaret is reset and set
 * during the availability check and read later when Apply decides whether to move the caret.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Diagnostics;
using System.ComponentModel;

namespace Refactor_NullCoalescingOperation
{
    public class CompressToNullCoalescingOperationPlugIn : StandardPlugIn
    {
        /// <summary>
        /// Compared against lowercased element names, so a boolean literal counts as true whatever
        /// its casing.
        /// </summary>
        private const string STR_True = "true";
        /// <summary>
        /// Compared against the lowercased member name, so any casing of HasValue counts as a
        /// HasValue test.
        /// </summary>
        private const string STR_Hasvalue = "hasvalue";
        private const string STR_Value = "value";
        private RefactoringProvider rpCompress;
        private IContainer components;
        /// <summary>
        /// The expression tested in the condition, cloned out of the tree; it becomes the left
        /// operand of the generated ?? expression.
        /// </summary>
        private Expression _NullExpression;
        /// <summary>
        /// Selects the fallback branch: Left makes the conditional's TrueExpression the right
        /// operand of ??, and Right makes its FalseExpression the right operand.
        /// </summary>
        private ValidExpression _ValidExpression;
        /// <summary>
        /// Set by IsValidSelection when the caret sits in the statement's leading part rather than
        /// on the conditional; ReplaceConditional then leaves the caret where it is instead of
        /// moving it to the new code.
        /// </summary>
        private bool _LeaveCaret;

        public CompressToNullCoalescingOperationPlugIn()
        {
            // InitializeComponent creates rpCompress, so it must run before LoadUserInterfaceText
            // writes the provider's texts.
            InitializeComponent();
            LoadUserInterfaceText();
        }

        public void LoadUserInterfaceText()
        {
            // Replaces the display texts assigned in InitializeComponent with those from the UI
            // resources; the code issue message is a fixed string.
            rpCompress.DisplayName              = UI.CompressToNullCoalescingOperation.Name;
            rpCompress.Description              = UI.CompressToNullCoalescingOperation.Description;
            rpCompress.ActionHintText           = UI.CompressToNullCoalescingOperation.ActionHintText;
            rpCompress.CodeIssueMessage         = "Null coalescing operation can be used";
        }

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            components                          = new System.ComponentModel.Container();
            rpCompress                          = new DevExpress.Refactor.Core.RefactoringProvider(components);

            ((ISupportInitialize)(rpCompress)).BeginInit();
            ((ISupportInitialize)(this)).BeginInit();
            
            rpCompress.ActionHintText           = "$Compress to Operation";
            rpCompress.AutoActivate             = true;
            rpCompress.AutoUndo                 = true;
            rpCompress.Description              = "$Converts a ternary expression to an equivalent null coalescing operation.";
            rpCompress.ProviderName             = "Compress to Null Coalescing Operation";
            rpCompress.Register                 = true;
            
            rpCompress.CheckAvailability        += rpCompress_CheckAvailability;
            rpCompress.PreparePreview           += rpCompress_PreparePreview;
            rpCompress.LanguageSupported        += rpCompress_LanguageSupported;
            rpCompress.Apply                    += rpCompress_Apply;

            ((ISupportInitialize)(rpCompress)).EndInit();
            ((ISupportInitialize)(this)).EndInit();
        }
        #endregion

        /// <summary>
        /// Returns the part of the enclosing statement where a caret makes the refactoring
        /// available. In order, that is the left side of an enclosing assignment, the span from the
        /// start of an enclosing return up to where its expression begins, the declared name of an
        /// initialized variable, or else the whole conditional.
        /// </summary>
        private SourceRange GetAvailableRange(ConditionalExpression conditional)
        {
            if (conditional == null)
                return SourceRange.Empty;

            Assignment assignment = conditional.GetParent(LanguageElementType.Assignment) as Assignment;

            if (assignment != null)
                return assignment.LeftSide.Range;

            Return ret = conditional.GetParent(LanguageElementType.Return) as Return;

            if (ret != null)
                return new SourceRange(ret.Range.Start, ret.Expression.Range.Start);

            InitializedVariable init = conditional.GetParent(LanguageElementType.InitializedVariable) as InitializedVariable;

            if (init != null)
                return init.NameRange;

            return conditional.Range;
        }

        /// <summary>
        /// Swaps Left and Right; callers use it when a HasValue test is negated or compared with
        /// something other than the literal true, which flips which branch is the fallback.
        /// </summary>
        private void InvertValidExpression()
        {
            if (_ValidExpression == ValidExpression.Left)
                _ValidExpression = ValidExpression.Right;
            else
                _ValidExpression = ValidExpression.Left;
        }

        /// <summary>
        /// True only for a boolean literal whose text is true; any other expression, including a
        /// variable that holds true, gives false.
        /// </summary>
        private bool IsBooleanTrueExpression(Expression exp)
        {
            if (exp == null)
                return false;
            
            return   (exp is PrimitiveExpression) && 
                    ((PrimitiveExpression)exp).IsBooleanLiteral && 
                    (exp.Name.ToLower() == STR_True);           
        }

        /// <summary>
        /// Delegates to SetNullExpressionFromReferenceExpression, so a positive answer also stores
        /// the qualifier in _NullExpression and sets _ValidExpression to Right; an expression that
        /// is not an element reference gives false.
        /// </summary>
        private bool IsHasValueExpression(Expression exp)
        {
            if (exp == null)
                return false;

            return SetNullExpressionFromReferenceExpression(exp as ElementReferenceExpression);
        }

        /// <summary>
        /// Recognises only the null literal itself, so callers strip parentheses first.
        /// </summary>
        private bool IsNullExpression(Expression exp)
        {
            if (exp == null)
                return false;

            return (exp is PrimitiveExpression) && (((PrimitiveExpression)exp).PrimitiveType == PrimitiveType.Null);
        }

        /// <summary>
        /// Handles !x.HasValue: the inner HasValue test sets Right and the inversion turns it into
        /// Left, so for !x.HasValue ? a : x the fallback is the true branch a, giving x ?? a.
        /// </summary>
        private bool SetNullExpressionFromLogicalInversion(LogicalInversion expression)
        {
            if (expression == null)
                return false;

            Expression exp = GetRealExpression(expression.Expression);

            if (exp == null)
                return false;

            bool isHasValue = IsHasValueExpression(exp);

            InvertValidExpression();

            return isHasValue;
        }

        /// <summary>
        /// Handles comparisons. All four tests run before any decision, and the HasValue tests may
        /// already set _NullExpression and _ValidExpression as a side effect; a null literal on
        /// either side then makes the other side the tested expression.
        /// </summary>
        private bool SetNullExpresionFromRelationOperation(RelationalOperation expression)
        {
            if (expression == null)
                return false;
           
            Expression leftSide  = GetRealExpression(expression.LeftSide);
            Expression rightSide = GetRealExpression(expression.RightSide);

            if ((leftSide == null) || (rightSide == null))
                return false;

            bool leftIsNull     = IsNullExpression(leftSide);
            bool rightIsNull    = IsNullExpression(rightSide);
            bool leftIsHasValue = IsHasValueExpression(leftSide);
            bool rightIsHasValue= IsHasValueExpression(rightSide);

            if (leftIsNull)
                _NullExpression = (Expression)rightSide.Clone();
            else if (rightIsNull)
                _NullExpression = (Expression)leftSide.Clone();            

            // The valid branch is the one that repeats the tested expression: Left, the false
            // branch, for "x == null ? a : x" and "null == x ? a : x"; any other form, such as
            // "x != null ? x : a", Right.
            if ((expression.RelationalOperator == RelationalOperator.EqualsTo) && (leftIsNull || rightIsNull))
                _ValidExpression = ValidExpression.Left; 
            else
                _ValidExpression = ValidExpression.Right;

            // A HasValue compared with anything but the literal true starts at Right and is
            // inverted to Left. For example, x.HasValue == false ? a : x uses the true branch a as
            // the fallback, giving x ?? a, while x.HasValue == true keeps Right.
            if ((leftIsHasValue && !IsBooleanTrueExpression(rightSide)) || 
                (rightIsHasValue && !IsBooleanTrueExpression(leftSide)))
                InvertValidExpression();
            
            // False when neither side is a null literal or a HasValue access, as in x == y.
            return leftIsNull || rightIsNull || leftIsHasValue || rightIsHasValue;
        }

        /// <summary>
        /// Recognises a qualified HasValue access such as x.HasValue: the qualifier x is cloned
        /// into _NullExpression and Right makes the false branch the fallback, so x.HasValue ? x :
        /// a becomes x ?? a. A bare HasValue with no qualifier is rejected.
        /// </summary>
        private bool SetNullExpressionFromReferenceExpression(ElementReferenceExpression reference)
        {
            if (reference == null)
                return false;

            bool isHasValue = (reference.Name.ToLower() == STR_Hasvalue) && (reference.Qualifier != null);

            if (isHasValue)
            {
                _NullExpression = (Expression)reference.Qualifier.Clone();
                _ValidExpression = ValidExpression.Right;
            }

            return isHasValue;
        }

        /// <summary>
        /// Dispatches on the condition after stripping parentheses; only comparisons, element
        /// references and logical negations are analysed, and any other condition returns false
        /// without touching the fields.
        /// </summary>
        private bool SetNullExpression(ConditionalExpression conditional)
        {
            if (conditional == null)
                return false;

            Expression exp = GetRealExpression(conditional.Condition);

            if (exp == null)
                return false;
            
            if (exp is RelationalOperation)
                return SetNullExpresionFromRelationOperation((RelationalOperation)exp);
            else if (exp is ElementReferenceExpression)
                return SetNullExpressionFromReferenceExpression((ElementReferenceExpression)exp);
            else if (exp is LogicalInversion)
                return SetNullExpressionFromLogicalInversion((LogicalInversion)exp);

            return false;
        }

        /// <summary>
        /// Decides whether the caret or selection fits the conditional; a real selection must match
        /// a range exactly, while an empty or point selection is judged by the caret position.
        /// </summary>
        private bool IsValidSelection(ConditionalExpression conditional, SourceRange selectionRange, SourcePoint caretPos)
        {
            if ((conditional == null) ||
                 caretPos == SourcePoint.Empty)
                return false;

            Expression condition = conditional.Condition;

            if (condition == null)
                return false;

            SourceRange range       = conditional.Range;
            SourceRange condiRange  = condition.Range;

            if (!selectionRange.IsEmpty && !selectionRange.IsPoint)
            {
                if (selectionRange == range)
                    return true;

                if (selectionRange == condiRange)
                    return true;

                // Walks outward only while the parents are parenthesized expressions, so a
                // selection of ((a == null ? b : a)) including its parentheses also matches.
                for (LanguageElement parent = conditional.Parent; parent is ParenthesizedExpression; parent = parent.Parent)
                    if (parent.Range == selectionRange)
                        return true;
            }
            else
            {
                // A caret inside the condition leaves _LeaveCaret false, so Apply moves the caret
                // to the start of the new code.
                if (condiRange.Contains(caretPos))
                    return true;

                SourcePoint safeStart = range.Start;

                // A caret in the statement's leading part, such as an assignment target or the
                // return keyword, but not exactly at the conditional's start; the caret then stays
                // in place after Apply.
                if (GetAvailableRange(conditional).Contains(caretPos) && (caretPos != safeStart))
                {
                    _LeaveCaret = true;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Availability requires, in order, a conditional found from the element, a fitting
        /// selection or caret, and approval from CodeRush.Content.IsAvailable for this provider;
        /// any failure gives None. The condition's shape is not analysed here.
        /// </summary>
        private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea)
        {
            if (ea == null)
                return RefactoringAvailability.None;

            ConditionalExpression conditional = GetActiveConditional(ea.Element);

            if (conditional == null)
                return RefactoringAvailability.None;

            if (!IsValidSelection(conditional, ea.SelectionRange, ea.Caret))
                return RefactoringAvailability.None;

            if (!CodeRush.Content.IsAvailable(rpCompress, conditional))
                return RefactoringAvailability.None;

            return RefactoringAvailability.Available;
        }

        /// <summary>
        /// Takes the element itself, else an enclosing conditional, else the first conditional
        /// found by a depth-first search below the element.
        /// </summary>
        private ConditionalExpression GetActiveConditional(LanguageElement element)
        {
            if (element == null)
                return null;

            ConditionalExpression activeExpression = element as ConditionalExpression;

            if (activeExpression == null)
                activeExpression = (element.GetParent(LanguageElementType.ConditionalExpression)) as ConditionalExpression;

            // if still not found then get it using different strategy
            if (activeExpression == null)
            {
                LanguageElement parent = element.Parent;
                // When the parent is an assignment or method call, the search starts from that
                // parent, so a caret on an assignment target or a call still finds a conditional
                // in its value or arguments.
                LanguageElement exp = ((parent is Assignment) || 
                                       (parent is MethodCall)) ? parent : element;
                return GetConditionalExpressionFromNodes(exp);
            }

            return activeExpression;
        }

        /// <summary>
        /// Runs the condition analysis and then reads its results: the tested expression becomes
        /// the left operand, and a clone of the branch chosen by _ValidExpression becomes the right
        /// operand.
        /// </summary>
        private void GetCoalescingExpressions(ConditionalExpression conditional, out Expression leftSide, out Expression rightSide)
        {
            leftSide = null;
            rightSide = null;
            
            if (conditional == null)
                return;

            SetNullExpression(conditional);

            leftSide  = _NullExpression;
            rightSide = (_ValidExpression == ValidExpression.Left) ? (Expression)conditional.TrueExpression.Clone() : (Expression)conditional.FalseExpression.Clone();
        }

        /// <summary>
        /// Depth-first, pre-order search: each node is tested before its children and the first
        /// match is returned, so an outer conditional wins over one nested inside it. A null or
        /// empty list gives null.
        /// </summary>
        private ConditionalExpression GetConditionalExpressionFromNodes(NodeList nodes)
        {
            if ((nodes == null) || (nodes.Count == 0))
                return null;

            for (int i = 0; i < nodes.Count; i++)
            {
                LanguageElement node = (LanguageElement)nodes[i];

                if (node == null)
                    continue;

                if (node is ConditionalExpression)
                    return (ConditionalExpression)node;
                
                ConditionalExpression found = GetConditionalExpressionFromNodes(node);

                if (found != null)
                    return found;
            }

            return null;
        }

        /// <summary>
        /// Searches the element's Nodes before its DetailNodes; the element itself is not tested.
        /// </summary>
        private ConditionalExpression GetConditionalExpressionFromNodes(LanguageElement element)
        {
            if (element == null)
                return null;

            ConditionalExpression exp = GetConditionalExpressionFromNodes(element.Nodes);

            if (exp != null)
                return exp;

            return GetConditionalExpressionFromNodes(element.DetailNodes);
        }

        /// <summary>
        /// Strips any number of wrapping parentheses, so ((x)) yields x; null stays null.
        /// </summary>
        private Expression GetRealExpression(Expression exp)
        {
            while ((exp != null) && (exp is ParenthesizedExpression))
                exp = ((ParenthesizedExpression)exp).Expression;

            return exp;
        }

        /// <summary>
        /// Wraps the whole ?? expression in a cast to the fallback's type when the two operands
        /// resolve to different types. A null-literal fallback, or an operand whose type cannot be
        /// resolved, leaves the expression unchanged.
        /// </summary>
        private Expression AddTypeCastIfNeeded(Expression sourceExpression, ConditionalExpression conditional, Expression leftSide, Expression rightSide)
        {
            if ((sourceExpression == null) || (conditional == null) || (leftSide == null) || (rightSide == null))
                return sourceExpression;

            SourceTreeResolver resolver = new SourceTreeResolver();
            Expression leftExp          = (leftSide.Clone() as Expression);

            // The stored left operand is a detached clone; parenting a fresh copy to the
            // conditional gives the resolver a scope to look its names up in, without altering the
            // stored expression.
            leftExp.SetParent(conditional);
            
            PrimitiveExpression rightNull = (rightSide as PrimitiveExpression);

            if ((rightNull != null) && rightNull.IsNullLiteral)
                return sourceExpression;

            ITypeElement leftResolved   = leftExp.Resolve(resolver) as ITypeElement;     
            ITypeElement rightResolved  = rightSide.Resolve(resolver) as ITypeElement;     

            if ((leftResolved == null) || (rightResolved == null))
                return sourceExpression;

            if (leftResolved == rightResolved)
                return sourceExpression;

            TypeReferenceExpression typeReference = SourceModelUtils.CreateTypeReferenceExpression(rightResolved, true);

            if (typeReference == null)
                return sourceExpression;

            typeReference = SourceModelUtils.SimplifyTypeReference(conditional.FileNode, typeReference);

            // A value-type target is made nullable, so a fallback of struct type B gives a cast to
            // B? rather than B.
            if (rightResolved is IStructElement)
                typeReference.IsNullable = true;

            return new TypeCastExpression(typeReference, sourceExpression);
        }

        /// <summary>
        /// Builds the replacement text and strips the trailing line terminator so the text fits
        /// inside a line. A null conditional gives an empty string, which ReplaceConditional
        /// ignores.
        /// </summary>
        private string CompressToNullCoalescingOperation(ConditionalExpression conditional)
        {
            if (conditional == null)
                return string.Empty;

            Expression leftSide, rightSide;

            GetCoalescingExpressions(conditional, out leftSide, out rightSide);

            Expression      nullExpression  = new NullCoalescingExpression(leftSide, rightSide);
            nullExpression  = AddTypeCastIfNeeded(nullExpression, conditional, leftSide, rightSide);                
            string          code            = CodeRush.Language.GenerateElement(nullExpression);

            return CodeRush.StrUtil.RemoveLastLineTerminator(code);
        }

        private void ReplaceConditional(TextDocument document, ConditionalExpression conditional, string nullOperation)
        {
            if ((document == null) || (conditional == null) || CodeRush.StrUtil.IsNullOrEmpty(nullOperation))
                return;

            // The range is copied before the deletion so the insertion uses the conditional's
            // original start point.
            SourceRange condRange       = conditional.Range.Clone();

            document.DeleteText(condRange);

            SourceRange inserted        = document.InsertText(condRange.Start, nullOperation);
            document.Format(inserted);

            // _LeaveCaret holds the decision from the most recent availability check.
            if (!_LeaveCaret)
                CodeRush.Caret.MoveTo(inserted.Start);
        }

        /// <summary>
        /// Logs an error with a stack trace and stops when the document or conditional is missing;
        /// otherwise it builds the text and replaces the conditional.
        /// </summary>
        private void ApplyRefactoring(TextDocument document, ConditionalExpression conditional)
        {
            if (document == null)
            {
                Log.SendErrorWithStackTrace("Active TextDocument is null.");
                return;
            }

            if (conditional == null)
            {
                Log.SendErrorWithStackTrace("Active ConditionalExpression is null.");
                return;
            }
            
            string nullOperation = CompressToNullCoalescingOperation(conditional);

            ReplaceConditional(document, conditional, nullOperation);
        }

        /// <summary>
        /// Runs at the start of every availability check, so a caret decision from an earlier check
        /// does not carry over into the next Apply.
        /// </summary>
        private void InitializeFields()
        {
            _LeaveCaret = false;
            _NullExpression = null;
        }

        private void rpCompress_LanguageSupported(LanguageSupportedEventArgs ea)
        {
            // Claims support only for C#; for any other language Handled is false.
            ea.Handled = ea.LanguageID == "CSharp";
        }

        private void rpCompress_CheckAvailability(object sender, CheckAvailabilityEventArgs ea)
        {
            InitializeFields();

            ea.Availability = GetAvailability(ea);
        }

        private void rpCompress_Apply(object sender, ApplyRefactoringEventArgs ea)
        {            
            // Finds the conditional again from the event's element rather than keeping one from
            // the availability check.
            ConditionalExpression conditional = GetActiveConditional(ea.Element);
            
            ApplyRefactoring(ea.TextDocument, conditional);
        }

        private void rpCompress_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            ConditionalExpression conditional = GetActiveConditional(ea.Element);

            if (conditional == null)
                return;

            SourceRange range           = conditional.Range.Clone();
            string      nullOperation   = CompressToNullCoalescingOperation(conditional);

            // The preview shows the generated code from the conditional's top line and strikes
            // through the conditional's whole original range.
            ea.AddCodePreview(range.Top, nullOperation);
            ea.AddStrikethrough(range);
        }
    }
}
