/*
 * Base for expression processors that work on the older structural parser tree and turn one
 * expression into an ExpressionInfo for the debugger visualizer. GetExpressionInfoCore gathers the
 * fields shared by every expression kind (source text, code to evaluate, range, writability,
 * locked sides, read-only state, catch-filter handling), then lets the subclass add its own
 * through FillExpressionInfo, and adds line locations last. Subclasses that expand an expression
 * call ReplaceWithTemplate on a sanitized copy of the tree while recording the original nodes, and
 * FillRepeatedCode turns the text between child expressions into decorations.
 */
namespace CR_DebuggerVisualizer.ExpressionProcessors
{
    using DevExpress.CodeRush.StructuralParser;
    using System.Collections.Generic;

    internal abstract class BasePreRoslynExpressionProcessor<TExpression> : BaseExpressionProcessor<TExpression>
        where TExpression : Expression
    {
        #region Fields

        /// <summary>
        /// Query expressions count as anonymous methods here, so a LINQ query is reported the same
        /// way as a lambda or anonymous delegate.
        /// </summary>
        private static PredicateElementFilter _AnonymousMethodFilter = new PredicateElementFilter(e => e is IAnonymousMethodExpression || e is IQueryExpression);
        private static PredicateElementFilter _AwaitFilter = new PredicateElementFilter(e => e is IAwaitExpression);
        private static PredicateElementFilter _ObjectInitializerFilter = new PredicateElementFilter(e => e is IObjectInitializerExpression);
        private static SourceRangeComparer _SourceRangeComparer = new SourceRangeComparer();

        #endregion Fields

        #region Protected Methods

        protected abstract void FillExpressionInfo(ExpressionInfo info, TExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger);

        protected override bool ContainsAnonymousMethod(TExpression expression)
        {
            // The loop returns on the first matching element, so the result is true as soon as any
            // descendant passes the filter, and false when nothing matches.
            var elements = new ElementEnumerable(expression, _AnonymousMethodFilter, true);
            foreach (var element in elements)
                return true;
            return false;
        }

        protected override bool ContainsAwaitExpression(TExpression expression)
        {
            var elements = new ElementEnumerable(expression, _AwaitFilter, true);
            foreach (var element in elements)
                return true;
            return false;
        }

        protected override bool ContainsObjectInitializerExpression(TExpression expression)
        {
            var elements = new ElementEnumerable(expression, _ObjectInitializerFilter, true);
            foreach (var element in elements)
                return true;
            return false;
        }

        protected override ExpressionInfo GetExpressionInfoCore(TExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger)
        {
            // A subclass can set ReferencedVariableRange inside FillExpressionInfo, and it is read
            // only after that call, so the line ranges use the subclass's value.
            bool lockLeft, lockRight;
            CalculateLockedSidesForExpression(expression, out lockLeft, out lockRight);

            ICodeGenerator generator = vsDebugger.CodeGenerator;
            // With no code generator, CodeToEvaluate stays null, and GetSourceCode can then only
            // fall back to null when the expression has no document.
            string codeToEvaluate = generator != null ? generator.GenerateExpression(expression, cache) : null;
            string sourceCode = GetSourceCode(expression, codeToEvaluate);
            var info = new ExpressionInfo
            {
                SourceCode = sourceCode,
                CodeToEvaluate = codeToEvaluate,
                Range = expression.Range,
                CanChangeValue = CanChangeValue(expression),
                LockLeft = lockLeft,
                LockRight = lockRight,
                Name = expression.Name,
                IsInReadOnlyCode = IsInReadOnlyCode(expression),
                ShouldUseChildValue = ShouldUseChildValue(expression, vsDebugger),
            };
            FillExpressionInfo(info, expression, cache, vsDebugger);
            foreach (var location in CalculateLineRanges(expression, info.ReferencedVariableRange))
                info.Add(location);
            return info;
        }

        /// <summary>
        /// Adds a decoration for each piece of the expression's text that no subexpression range
        /// covers, such as operator tokens and punctuation. For a conditional spanning "a ? b : c"
        /// with ranges for a, b and c, the gaps " ? " and " : " become decorations; text before the
        /// first range or after the last one is added too. Does nothing when the expression has no
        /// document.
        /// </summary>
        protected static void FillRepeatedCode(ExpressionInfo info, Expression expression, params SourceRange[] subexpressions)
        {
            var document = expression.Document;
            if (document == null)
                return;

            // Sorting is done in place on the params array, so the ranges can arrive in any order.
            // When ranges overlap, a later Start that is not past curr adds no gap.
            System.Array.Sort(subexpressions, _SourceRangeComparer);
            SourcePoint curr = expression.Range.Start;
            for (int i = 0; i < subexpressions.Length; i++)
            {
                if (curr < subexpressions[i].Start)
                {
                    var range = new SourceRange(curr, subexpressions[i].Start);
                    string text = document.GetText(range);
                    info.Add(new ExpressionDecor(range, text));
                }
                curr = subexpressions[i].End;
            }
            if (curr < expression.Range.End)
            {
                var range = new SourceRange(curr, expression.Range.End);
                string text = document.GetText(range);
                info.Add(new ExpressionDecor(range, text));
            }
        }

        /// <summary>
        /// Prefers the exact text of the expression's range in its document and returns the
        /// generated evaluation code only for expressions that are not attached to a document.
        /// </summary>
        protected static string GetSourceCode(Expression expression, string codeToEvaluate)
        {
            IDocument document = expression.Document;
            return document == null ? codeToEvaluate : document.GetText(expression.Range);
        }

        /// <summary>
        /// Swaps the expression under its parent for a snippet that holds the template text. Both
        /// replace methods are called so that the swap happens whichever of the parent's node
        /// collections holds the expression. A detached expression or a null one is left as it is.
        /// </summary>
        protected static void ReplaceWithTemplate(Expression expression, string template)
        {
            if (expression == null)
                return;

            LanguageElement parent = expression.Parent;
            if (parent == null)
                return;

            var snippet = new SnippetExpression(template);
            parent.ReplaceDetailNode(expression, snippet);
            parent.ReplaceNode(expression, snippet);
        }

        /// <summary>
        /// Overload for type references: the replacement is a TypeReferenceExpression, so the
        /// parent still holds a type reference in that place.
        /// </summary>
        protected static void ReplaceWithTemplate(TypeReferenceExpression expression, string template)
        {
            if (expression == null)
                return;

            LanguageElement parent = expression.Parent;
            if (parent == null)
                return;

            var snippet = new TypeReferenceExpression(template);
            parent.ReplaceDetailNode(expression, snippet);
            parent.ReplaceNode(expression, snippet);
        }

        /// <summary>
        /// Follows the Source chain of member and method-call references down to a base reference.
        /// For base.Foo().Bar: Bar's source is the call base.Foo(), whose method reference base.Foo
        /// has the source base, so the result is true. Any other kind of expression in the chain
        /// ends the walk with false.
        /// </summary>
        protected static bool ReferencesBaseCall(IExpression expression)
        {
            if (expression == null)
                return false;

            if (expression is IBaseReferenceExpression)
                return true;

            if (expression is IElementReferenceExpression elementReference)
                return ReferencesBaseCall(elementReference);

            return expression is IMethodCallExpression methodCall && ReferencesBaseCall(methodCall);
        }

        protected static bool ReferencesBaseCall(IElementReferenceExpression expression) =>
            expression != null && expression is IWithSource withSource && withSource.Source != null && ReferencesBaseCall(withSource.Source);

        /// <summary>
        /// A call counts only when its source is a method reference whose own source leads to base.
        /// </summary>
        protected static bool ReferencesBaseCall(IMethodCallExpression expression)
        {
            if (expression == null)
                return false;

            return expression is IWithSource withSource
                && withSource.Source != null
                && withSource.Source is IMethodReferenceExpression methodReference
                && methodReference is IWithSource methodWithSource
                && methodWithSource.Source != null
                && ReferencesBaseCall(methodWithSource.Source);
        }

        #endregion Protected Methods

        #region Private Methods

        protected static IEnumerable<ExpressionLineLocation> CalculateLineRanges(Expression expression, SourceRange referencedVariableRange) => ExpressionUtils.CalculateLineRanges(expression, referencedVariableRange);

        /// <summary>
        /// True when the expression is the target of an assignment, the operand of an increment or
        /// decrement, a child of a method call or call statement, or the qualifier of a method
        /// reference. Every parent check compares against the same node instance.
        /// </summary>
        private static bool CanChangeValue(IExpression expression)
        {
            if (expression == null || expression.Parent == null)
                return false;

            var assignmentExpression = expression.Parent as IAssignmentExpression;
            if (assignmentExpression != null && assignmentExpression.LeftSide == expression)
                return true;

            var assignmentStatement = expression.Parent as IAssignmentStatement;
            if (assignmentStatement != null && assignmentStatement.LeftSide == expression)
                return true;

            if (expression.Parent is IUnaryIncrementExpression)
                return true;

            if (expression.Parent is IUnaryDecrementExpression)
                return true;

            if (expression.Parent is IMethodCallExpression || expression.Parent is IMethodCallStatement)
                return true;

            var memberReferenceExpression = expression.Parent as MethodReferenceExpression;
            if (memberReferenceExpression != null && memberReferenceExpression.Qualifier == expression)
                return true;

            return false;
        }

        private static bool IsInReadOnlyCode(Expression expression)
        {
            for (LanguageElement node = expression; node != null && node.StartLine <= (expression.EndLine + 1); node = node.NextNode)
            {
                if (node.IsInReadOnlyCode())
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Applies only when the debugger cannot read the nested exception variable, and only to an
        /// expression that is a catch block's filter condition or lies inside it.
        /// </summary>
        private static bool ShouldUseChildValue(Expression expression, IVSDebuggerEngine vsDebugger)
        {
            if (vsDebugger.SupportsNestedExceptionVariable)
                return false;

            var catchBlock = expression.GetParent(LanguageElementType.Catch) as Catch;
            if (catchBlock == null)
                return false;

            if (catchBlock.Condition == null)
                return false;

            return catchBlock.Condition == expression || expression.IsParentedBy(catchBlock.Condition);
        }

        /// <summary>
        /// Both flags start false and stay false unless the parent is an assignment or an
        /// initialized variable. The operand on the right of an assignment or initializer gets
        /// lockLeft, and the assignment target gets lockRight. An initializer never sets lockRight.
        /// </summary>
        private static void CalculateLockedSidesForExpression(Expression expression, out bool lockLeft, out bool lockRight)
        {
            lockLeft = false;
            lockRight = false;

            var assignmentStatement = expression.Parent as Assignment;
            if (assignmentStatement != null)
            {
                lockLeft = assignmentStatement.Expression == expression;
                lockRight = assignmentStatement.LeftSide == expression;
            }
            var assignmentExpression = expression.Parent as AssignmentExpression;
            if (assignmentExpression != null)
            {
                lockLeft = assignmentExpression.RightSide == expression;
                lockRight = assignmentExpression.LeftSide == expression;
            }
            var variableDeclaration = expression.Parent as InitializedVariable;
            if (variableDeclaration != null)
                lockLeft = variableDeclaration.Expression == expression;
        }

        #endregion Private Methods
    }
}
