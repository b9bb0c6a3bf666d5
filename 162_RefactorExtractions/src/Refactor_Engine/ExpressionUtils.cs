/*
 * Turns bit patterns produced by boolean minimization back into expression trees, and provides
 * helpers for inspecting and rewriting expressions. BuildFromBits receives one BitGroup per term
 * and a list of logical variables indexed by bit position. It hands each term to BuildLogicalTerm,
 * which joins the variables of the term's non-pattern bits and inverts each one according to its
 * bit value and the form, then joins the terms with the group operator. Disjunctive form uses AND
 * inside a term and OR between terms; conjunctive form does the opposite. A short-circuit table is
 * built once per BuildFromBits call, so rebuilt operators keep whichever of && or & surrounded
 * each variable originally. The remaining members test boolean literals and compare, replace or
 * choose between expressions.
 */
using System.Collections;

using DevExpress.CodeRush.StructuralParser;


using StructLanguageElement = DevExpress.CodeRush.StructuralParser.LanguageElement;
using StructLanguageElementType = DevExpress.CodeRush.StructuralParser.LanguageElementType;
using StructLogicalOperation = DevExpress.CodeRush.StructuralParser.LogicalOperation;
using StructLogicalOperaror = DevExpress.CodeRush.StructuralParser.LogicalOperator;
using StructPrimitiveExpression = DevExpress.CodeRush.StructuralParser.PrimitiveExpression;
using StructPrimitiveType = DevExpress.CodeRush.StructuralParser.PrimitiveType;

namespace Refactor_Engine
{
    public sealed class ExpressionUtils
    {
        private ExpressionUtils()
        {
            // This is a static class
        }

        /// <summary>
        /// Negates a comparison. When InvertRelationalOperator reports None, the operator has no
        /// opposite, so the comparison is wrapped in a LogicalInversion; otherwise the operation's
        /// own Invert is used. A null input returns null.
        /// </summary>
        private static Expression InvertRelationOperation(RelationalOperation expression)
        {
            if (expression == null)
            {
                return null;
            }
            RelationalOperator inverted = RelationalOperation.InvertRelationalOperator(expression.RelationalOperator);
            if (inverted == RelationalOperator.None)
            {
                return new LogicalInversion(expression);
            }
            return expression.Invert();
        }

        private static Expression InvertIfNeeded(Expression expression, BitState bit, LogicalFunctionForm form)
        {
            if (expression == null)
            {
                return null;
            }
            // In disjunctive form a variable is negated where its bit is false, and in conjunctive
            // form where its bit is true. For a term whose bits for X0 and X1 are true and false,
            // disjunctive form gives X0 with inverted X1, while conjunctive form gives inverted X0
            // with X1.
            bool needInversion = BitUtils.IsFalse(bit);
            if (form == LogicalFunctionForm.Conjuctive)
            {
                needInversion = BitUtils.IsTrue(bit);
            }
            if (needInversion)
            {
                // Comparisons go through InvertRelationOperation so they can be flipped to the
                // opposite operator instead of always being wrapped in an inversion.
                if (expression is RelationalOperation)
                {
                    return InvertRelationOperation((RelationalOperation)expression);
                }
                return LogicalInversion(expression);
            }
            return expression;
        }

        /// <summary>
        /// Maps &amp; to &amp;&amp; and | to ||. Any other operator, including ones that are
        /// already short-circuit, comes back unchanged; GetNonShortCircuitOperator below is the
        /// reverse mapping.
        /// </summary>
        private static StructLogicalOperaror GetShortCircuitOperator(StructLogicalOperaror op)
        {
            switch (op)
            {
                case StructLogicalOperaror.LogicalAnd:
                    return StructLogicalOperaror.ConditionalAnd;
                case StructLogicalOperaror.LogicalOr:
                    return StructLogicalOperaror.ConditionalOr;
            }
            return op;
        }

        private static StructLogicalOperaror GetNonShortCircuitOperator(StructLogicalOperaror op)
        {
            switch (op)
            {
                case StructLogicalOperaror.ConditionalAnd:
                    return StructLogicalOperaror.LogicalAnd;
                case StructLogicalOperaror.ConditionalOr:
                    return StructLogicalOperaror.LogicalOr;
            }
            return op;
        }

        /// <summary>
        /// Picks the operator that joins term from the short-circuit table. A true flag gives the
        /// &amp;&amp; or || version of op, a false flag gives the &amp; or | version, and a missing
        /// or non-bool entry leaves op as it is.
        /// </summary>
        private static StructLogicalOperaror GetAdjustedTermOperator(Hashtable shortCircuits, Expression term, StructLogicalOperaror op)
        {
            if ((shortCircuits == null) || (term == null))
            {
                return op;
            }
            object shortCircuit = shortCircuits[term];
            if (shortCircuit == null)
            {
                return op;
            }
            if (!(shortCircuit is bool))
            {
                return op;
            }
            if ((bool)shortCircuit == true)
            {
                return GetShortCircuitOperator(op);
            }
            return GetNonShortCircuitOperator(op);
        }

        /// <summary>
        /// When there is no table, op is returned unchanged, so the BuildLogicalTerm overloads that
        /// pass null always produce &amp;&amp; or ||.
        /// </summary>
        private static StructLogicalOperaror GetTermOperator(Hashtable shortCircuits, Expression term, StructLogicalOperaror op)
        {
            if ((shortCircuits == null) || (term == null))
            {
                return op;
            }
            return GetAdjustedTermOperator(shortCircuits, term, op);
        }

        /// <summary>
        /// Returns the variable of the first non-pattern bit, scanning from the highest bit index,
        /// which maps to variable 0. For a 3-bit term whose bit 2 is a pattern and bit 1 is not,
        /// the result is logicalVariables[1]. It returns null when every bit is a pattern.
        /// </summary>
        private static Expression GetFirstTermExpression(BitGroup term, ExpressionCollection logicalVariables)
        {
            if ((term == null) || (logicalVariables == null))
            {
                return null;
            }
            Expression result = null;
            for (int i = term.Count - 1; i >= 0; i--)
            {
                if (i > logicalVariables.Count)
                {
                    return result;
                }
                if (!BitUtils.IsPattern(term[i]))
                {
                    return logicalVariables[(term.Count - 1) - i];
                }
            }
            return null;
        }

        /// <summary>
        /// Returns true only when a source tree resolver is registered and resolves the expression
        /// to a type reference that reports IsNullable. Every other case, including null input,
        /// returns false.
        /// </summary>
        public static bool IsNullableTypeReference(Expression reference)
        {
            if (reference == null)
            {
                return false;
            }
            if (!ParserServices.HasSourceTreeResolver)
            {
                return false;
            }
            ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
            ITypeReferenceExpression typeReference = resolver.ResolveExpression(reference) as ITypeReferenceExpression;
            return (typeReference != null && typeReference.IsNullable);
        }

        private static bool FreeOfSideEffects(IElementCollection collection)
        {
            if (collection == null)
            {
                return false;
            }
            for (int i = 0; i < collection.Count; i++)
            {
                IExpression expression = collection[i] as IExpression;
                if (expression != null)
                {
                    IWithSource owned = expression as IWithSource;
                    if (owned == null)
                    {
                        return false;
                    }
                    if (!ParserServices.HasSourceTreeResolver)
                    {
                        return false;
                    }
                    if (owned.Source != null)
                    {
                        return false;
                    }
                    IElement referred = ParserServices.SourceTreeResolver.ResolveFirst(expression, expression.Name);
                    if ((referred != null) && !(referred is IBaseVariable))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Conjunctive form joins the variables inside a term with ||, and disjunctive form joins
        /// them with &amp;&amp;. GetTermGroupOperator below returns the opposite operator for
        /// joining the terms themselves.
        /// </summary>
        public static LogicalOperator GetTermOperator(LogicalFunctionForm form)
        {
            if (form == LogicalFunctionForm.Conjuctive)
            {
                return StructLogicalOperaror.ConditionalOr;
            }
            return StructLogicalOperaror.ConditionalAnd;
        }

        public static LogicalOperator GetTermGroupOperator(LogicalFunctionForm form)
        {
            if (form == LogicalFunctionForm.Conjuctive)
            {
                return StructLogicalOperaror.ConditionalAnd;
            }
            return StructLogicalOperaror.ConditionalOr;
        }

        /// <summary>
        /// Keeps only the nodes that are Expressions, in list order. A null list gives an empty
        /// collection, not null.
        /// </summary>
        public static ExpressionCollection GetSubExpressions(NodeList nodes)
        {
            ExpressionCollection result = new ExpressionCollection();
            if (nodes == null)
            {
                return result;
            }
            for (int i = 0; i < nodes.Count; i++)
            {
                if (nodes[i] is Expression)
                {
                    result.Add((Expression)nodes[i]);
                }
            }
            return result;
        }

        public static ExpressionCollection GetSubExpressions(Expression target)
        {
            ExpressionCollection result = new ExpressionCollection();
            if (target == null)
            {
                return result;
            }
            // Detail nodes come before ordinary nodes in the result.
            result.AddRange(GetSubExpressions(target.DetailNodes));
            result.AddRange(GetSubExpressions(target.Nodes));
            return result;
        }

        /// <summary>
        /// Does nothing if any argument is null.
        /// </summary>
        public static void ReplaceSubExpression(Expression target, Expression oldSubExpression, Expression newSubExpression)
        {
            if (target == null)
            {
                return;
            }
            if (oldSubExpression == null)
            {
                return;
            }
            if (newSubExpression == null)
            {
                return;
            }
            // A detail node has to be replaced through ReplaceDetailNode and an ordinary child
            // through ReplaceNode, so the old node's own kind decides which call is made.
            if (oldSubExpression.IsDetailNode)
            {
                target.ReplaceDetailNode(oldSubExpression, newSubExpression);
            }
            else
            {
                target.ReplaceNode(oldSubExpression, newSubExpression);
            }
            // After the swap, the old node is told that its owned references have moved to the new
            // node.
            oldSubExpression.OwnedReferencesTransfered();
        }

        /// <summary>
        /// Returns true when the variable should be joined with &amp;&amp; or ||. That is the case
        /// when it has no enclosing LogicalOperation or that operation is &amp;&amp; or ||. It
        /// returns false under &amp; or |, and also for a null expression.
        /// </summary>
        private static bool GetShortCircuitFlag(Expression expression)
        {
            if (expression == null)
            {
                return false;
            }
            LanguageElement parent = expression.GetParent(StructLanguageElementType.LogicalOperation);
            if (parent == null)
            {
                return true;
            }
            if (!(parent is StructLogicalOperation))
            {
                return true;
            }
            StructLogicalOperaror op = ((StructLogicalOperation)parent).LogicalOperator;
            if (op == StructLogicalOperaror.ConditionalAnd)
            {
                return true;
            }
            if (op == StructLogicalOperaror.ConditionalOr)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Maps each distinct non-null variable to its short-circuit flag. A variable that appears
        /// more than once is computed only once, because an existing entry is never overwritten.
        /// </summary>
        private static Hashtable GetShortCircuitTable(ExpressionCollection logicalVariables)
        {
            if (logicalVariables == null)
            {
                return null;
            }
            Hashtable table = new Hashtable();
            for (int i = 0; i < logicalVariables.Count; i++)
            {
                Expression var = logicalVariables[i];
                if (var != null)
                {
                    if (table[var] == null)
                    {
                        bool shortCircuit = GetShortCircuitFlag(var);
                        table[var] = shortCircuit;
                    }
                }
            }
            return table;
        }

        /// <summary>
        /// These overloads default to disjunctive form and to no short-circuit table. The long form
        /// converts term into a BitGroup of length bits with BitGroup.FromLong.
        /// </summary>
        public static Expression BuildLogicalTerm(long term, long length, ExpressionCollection logicalVariables)
        {
            return BuildLogicalTerm(term, length, logicalVariables, LogicalFunctionForm.Disjunctive);
        }

        public static Expression BuildLogicalTerm(long term, long length, ExpressionCollection logicalVariables, LogicalFunctionForm form)
        {
            BitGroup group = BitGroup.FromLong(term, length);
            return BuildLogicalTerm(group, logicalVariables, form);
        }

        public static Expression BuildLogicalTerm(BitGroup term, ExpressionCollection logicalVariables)
        {
            return BuildLogicalTerm(term, logicalVariables, LogicalFunctionForm.Disjunctive);
        }

        public static Expression BuildLogicalTerm(BitGroup term, ExpressionCollection logicalVariables, LogicalFunctionForm form)
        {
            return BuildLogicalTerm(term, null, logicalVariables, form);
        }

        /// <summary>
        /// Builds one term. Bit index term.Count-1 maps to variable 0 and bit index 0 maps to the
        /// last variable, so with 3 bits, bit 2 selects X0 and bit 0 selects X2. Pattern bits are
        /// skipped, so their variables do not appear. Returns null when the term or the variables
        /// are null, or when every bit is a pattern.
        /// </summary>
        public static Expression BuildLogicalTerm(BitGroup term, Hashtable shortCircuitsTable, ExpressionCollection logicalVariables, LogicalFunctionForm form)
        {
            if (term == null || logicalVariables == null)
            {
                return null;
            }
            LogicalOperator op = GetTermOperator(form);
            Expression result = null;
            for (int varIndex = term.Count - 1; varIndex >= 0; varIndex--)
            {
                if (varIndex > logicalVariables.Count)
                {
                    return result;
                }
                BitState varValue = term[varIndex];
                if (!BitUtils.IsPattern(varValue))
                {
                    Expression currentVar = logicalVariables[(term.Count - 1) - varIndex];
                    // The operator is looked up before the parentheses are stripped, because the
                    // table is keyed by the original variable objects and the unwrapped inner
                    // expression would not be found.
                    LogicalOperator currOp = GetTermOperator(shortCircuitsTable, currentVar, op);
                    // Parentheses are stripped so that the inversion and the new operation act on
                    // the inner expression, not on the parenthesized wrapper.
                    currentVar = RemoveOutermostParens(currentVar);
                    currentVar = InvertIfNeeded(currentVar, varValue, form);
                    // Variables are chained to the left, as ((a op b) op c). The operator placed
                    // before each variable comes from that variable's own short-circuit flag.
                    if (result == null)
                    {
                        result = currentVar;
                    }
                    else
                    {
                        result = LogicalOperation(result, currOp, currentVar);
                    }
                }
            }
            return result;
        }

        public static Expression BuildFromBits(BitGroupCollection bits, ExpressionCollection logicalVariables)
        {
            return BuildFromBits(bits, logicalVariables, LogicalFunctionForm.Disjunctive);
        }

        /// <summary>
        /// Returns null for null or empty bits or a null variable list. Each term is joined to the
        /// result with the group operator, adjusted by the short-circuit flag of the term's first
        /// variable.
        /// </summary>
        public static Expression BuildFromBits(BitGroupCollection bits, ExpressionCollection logicalVariables, LogicalFunctionForm form)
        {
            Expression result = null;
            if (bits == null || bits.Count == 0 || logicalVariables == null)
            {
                return null;
            }
            LogicalOperator op = GetTermGroupOperator(form);
            // The table is built once from the original variables, before any of them are copied
            // into new operations, so each flag reflects the variable's original parent.
            Hashtable shortCircuitsTable = GetShortCircuitTable(logicalVariables);
            for (int i = 0; i < bits.Count; i++)
            {
                BitGroup currentTerm = bits[i];
                Expression currentExpr = GetFirstTermExpression(currentTerm, logicalVariables);
                LogicalOperator currOp = GetAdjustedTermOperator(shortCircuitsTable, currentExpr, op);
                Expression termExpression = BuildLogicalTerm(currentTerm, shortCircuitsTable, logicalVariables, form);
                // In conjunctive form a term with two or more variables is an OR chain joined to
                // the others by AND, so it is parenthesized to keep that grouping. A
                // single-variable term needs no parentheses.
                if (form == LogicalFunctionForm.Conjuctive && currentTerm.CountNonPatternBits() > 1)
                {
                    termExpression = Parens(termExpression);
                }
                if (result == null)
                {
                    result = termExpression;
                }
                else
                {
                    result = LogicalOperation(result, currOp, termExpression);
                }
            }
            // Strips parentheses left around the whole result, such as when there is only one
            // parenthesized conjunctive term.
            return RemoveOutermostParens(result);
        }

        /// <summary>
        /// Creates placeholder references named X0 to X{count-1}; for example, count 3 gives X0, X1
        /// and X2. A count of zero or less gives an empty collection.
        /// </summary>
        public static ExpressionCollection BuildLogicalVariables(int count)
        {
            ExpressionCollection vars = new ExpressionCollection();
            for (int i = 0; i < count; i++)
            {
                ElementReferenceExpression var = new ElementReferenceExpression(string.Format("X{0}", i));
                vars.Add(var);
            }
            return vars;
        }

        public static Expression LogicalInversion(Expression expression)
        {
            return expression.Invert();
        }

        public static Expression LogicalOperation(Expression left, LogicalOperator op, Expression right)
        {
            return new StructLogicalOperation(left, op, right);
        }

        public static Expression Parens(Expression expression)
        {
            return new ParenthesizedExpression(expression);
        }

        /// <summary>
        /// Unwraps any depth of nesting, so ((a)) becomes a. A non-parenthesized expression, or
        /// null, is returned as it is.
        /// </summary>
        public static Expression RemoveOutermostParens(Expression expression)
        {
            Expression result = expression;
            while (result is ParenthesizedExpression)
            {
                result = ((ParenthesizedExpression)result).Expression;
            }
            return result;
        }

        /// <summary>
        /// The literal is created without a name and carries its value only in PrimitiveValue, so
        /// CheckBooleanLiteral recognizes it through the value test below.
        /// </summary>
        public static Expression PrimitiveExpression(bool value)
        {
          return new StructPrimitiveExpression(string.Empty){ PrimitiveValue = value , PrimitiveType = StructPrimitiveType.Bool };
        }

        public static bool GetLeftBooleanValue(StructLogicalOperation expression)
        {
            return expression.EvaluateAsBool();
        }

        public static bool GetRightBooleanValue(StructLogicalOperation expression)
        {
            return expression.EvaluateAsBool();
        }

        private static bool CheckBooleanLiteral(StructPrimitiveExpression primitive, bool value)
        { 
            if (primitive == null)
            {
                return false;
            }
            // A literal that has a name is judged by its text alone. bool.ToString gives True or
            // False and the comparison ignores case, so true, True and TRUE all match.
            string name = primitive.Name;
            if (name != null && name.Length > 0)
            {
              return string.Compare(name, value.ToString(), true) == 0;
              
            }
            // A literal without a name matches only if its PrimitiveValue is a bool equal to
            // value.
            if (!(primitive.PrimitiveValue is bool))
            {
                return false;
            }
            if ((bool)primitive.PrimitiveValue != value)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Like the three methods after it, this returns false when the operation is null or when
        /// the side is not a primitive expression.
        /// </summary>
        public static bool HasTrueLiteralAtLeftSide(StructLogicalOperation expression)
        {
            if (expression == null)
            {
                return false;
            }
            return CheckBooleanLiteral(expression.LeftSide as StructPrimitiveExpression, true);
        }

        public static bool HasTrueLiteralAtRightSide(StructLogicalOperation expression)
        {
            if (expression == null)
            {
                return false;
            }
            return CheckBooleanLiteral(expression.RightSide as StructPrimitiveExpression, true);
        }

        public static bool HasFalseLiteralAtLeftSide(StructLogicalOperation expression)
        {
            if (expression == null)
            {
                return false;
            }
            return CheckBooleanLiteral(expression.LeftSide as StructPrimitiveExpression, false);
        }

        public static bool HasFalseLiteralAtRightSide(StructLogicalOperation expression)
        {
            if (expression == null)
            {
                return false;
            }
            return CheckBooleanLiteral(expression.RightSide as StructPrimitiveExpression, false);
        }

        /// <summary>
        /// True when the left side is either a true or a false literal.
        /// </summary>
        public static bool HasBooleanLiteralAtLeftSide(StructLogicalOperation expression)
        {
            if (expression == null)
            {
                return false;
            }
            if (HasTrueLiteralAtLeftSide(expression))
            {
                return true;
            }
            if (HasFalseLiteralAtLeftSide(expression))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// True when the right side is either a true or a false literal.
        /// </summary>
        public static bool HasBooleanLiteralAtRightSide(StructLogicalOperation expression)
        {
            if (expression == null)
            {
                return false;
            }
            if (HasTrueLiteralAtRightSide(expression))
            {
                return true;
            }
            if (HasFalseLiteralAtRightSide(expression))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Two missing sides count as identical. If only one side is missing, AreSameExpressions
        /// returns false.
        /// </summary>
        public static bool LeftSideIsIdenticalToRightSide(BinaryOperatorExpression binary)
        {
            Expression left = binary.LeftSide;
            Expression right = binary.RightSide;
            if (left == null && right == null)
            {
                return true;
            }
            return AreSameExpressions(left, right);
        }

        /// <summary>
        /// Returns the expression with the lower GetMaintenanceComplexity; on a tie the first one
        /// wins. For example, complexities 5 and 2 return second, and 3 and 3 return first. If one
        /// argument is null, the other is returned.
        /// </summary>
        public static Expression GetSimplest(Expression first, Expression second)
        {
            if (first == null && second == null)
            {
                return null;
            }
            if (first == null)
            {
                return second;
            }
            if (second == null)
            {
                return first;
            }
            int firstComplexity = first.GetMaintenanceComplexity();
            int secondComplexity = second.GetMaintenanceComplexity();
            if (firstComplexity > secondComplexity)
            {
                return second;
            }
            return first;
        }

        /// <summary>
        /// Null on either side gives false, even when both are null. Otherwise the result is the
        /// expressions' own IsIdenticalTo test.
        /// </summary>
        public static bool AreSameExpressions(Expression first, Expression second)
        {
            if (first == null)
            {
                return false;
            }
            if (second == null)
            {
                return false;
            }
            if (!first.IsIdenticalTo(second))
            {
                return false;
            }
            return true;
        }
    }
}
