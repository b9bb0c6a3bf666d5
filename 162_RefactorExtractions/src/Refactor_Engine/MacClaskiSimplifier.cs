/*
 * Simplifies a boolean expression through its truth table. It takes the canonical rows, glues them
 * into prime terms, picks a minimal covering set with ImplicativeMatrix, and rebuilds the
 * expression over the function's starting variables. Constant results and functions with a single
 * true or false row are handled first. Otherwise both the disjunctive and the conjunctive results
 * are built and the simpler one is kept. Functions with six or more variables are returned
 * unchanged.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.General;
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_Engine
{
    public class MacClaskiSimplifier : IExpressionSimplifier
    {
        /// <summary>
        /// Functions with this many variables or more (a truth table of 64 or more rows) are left
        /// as they are.
        /// </summary>
        private const int INT_MaxArgCount = 6;

        #region Constructor
        public MacClaskiSimplifier() : base() { }
        #endregion

        /// <summary>
        /// Checks run in order and the first match wins. No variables gives the evaluated constant,
        /// all-true or all-false rows give a literal, and a single true or false row gives the
        /// disjunctive or conjunctive form. Null means no special case applies. For a single
        /// variable a, one row is true, so the disjunctive form is used.
        /// </summary>
        private Expression SimplifyInSpecialCase(LogicalFunction function)
        {
            if (function == null)
                return null;

            if (function.ArgumentCount == 0)
                return ExpressionUtils.PrimitiveExpression(function.Evaluate(new bool[0]));
            if (function.IsAlwaysTrue)
                return ExpressionUtils.PrimitiveExpression(true);
            if (function.IsAlwaysFalse)
                return ExpressionUtils.PrimitiveExpression(false);
            if (function.HasOneTrueValue)
                return this.Simplify(function, LogicalFunctionForm.Disjunctive);
            if (function.HasOneFalseValue)
                return this.Simplify(function, LogicalFunctionForm.Conjuctive);

            return null;
        }
        /// <summary>
        /// Both forms are built every time; GetSimplest decides between them.
        /// </summary>
        private Expression SimplifyInDifferentForms(LogicalFunction function)
        {
            if (function == null)
                return null;

            Expression expression = this.Simplify(function, LogicalFunctionForm.Disjunctive);
            Expression expression2 = this.Simplify(function, LogicalFunctionForm.Conjuctive);

            return ExpressionUtils.GetSimplest(expression, expression2);
        }
        protected Expression BestGuessSimplify(LogicalFunction function)
        {
            if (function == null)
                return null;

            if (function.ArgumentCount >= INT_MaxArgCount)
                return function.Expression;

            // try another simplification methods
            Expression result = SimplifyInSpecialCase(function);
            if (result != null)
                return result;

            return SimplifyInDifferentForms(function);
        }

        #region Static Logic
        public static SimplificationTable GetSimplificationTable(LogicalFunction function)
        {
            return GetSimplificationTable(function, LogicalFunctionForm.Disjunctive);
        }
        /// <summary>
        /// Each canonical row of the chosen form is added to a fresh table; the function must not
        /// be null, since this code does not catch the exception.
        /// </summary>
        public static SimplificationTable GetSimplificationTable(LogicalFunction function, LogicalFunctionForm form)
        {
            SimplificationTable table = new SimplificationTable();

            BitGroupCollection cfl = function.BuildCanonicalFormBits(form);
            if (cfl == null)
                return null;

            for (int i = 0; i < cfl.Count; i++)
            {
                BitGroup bg = cfl[i];
                table.AddTruthBitGroup(bg);
            }

            return table;
        }
        public static BitGroupCollection GetSimpleImplicanrs(LogicalFunction function)
        {
            return GetSimpleImplicanrs(function, LogicalFunctionForm.Disjunctive);
        }
        /// <summary>
        /// In each round the current table is glued first, and its remaining groups are collected
        /// before the null test, so the last table's groups are also kept. The loop ends only when
        /// Glue returns null.
        /// </summary>
        public static BitGroupCollection GetSimpleImplicanrs(LogicalFunction function, LogicalFunctionForm form)
        {
            BitGroupCollection collection = new BitGroupCollection();
            SimplificationTable table = GetSimplificationTable(function, form);
            if (table == null)
                return collection;

            bool done = false;
            while (!done)
            {
                SimplificationTable gluedTable = table.Glue();

                collection.AddRange(table.GetRemainingBitGroups());

                if (gluedTable == null)
                    done = true;
                else
                    table = gluedTable;
            }

            return collection;
        }
        #endregion

        /// <summary>
        /// Any exception, including one from a null function, is logged and turns into a null
        /// result, which callers treat as no simplification.
        /// </summary>
        public Expression Simplify(LogicalFunction function, LogicalFunctionForm form)
        {
            Expression result = null;
            try
            {
                // start simplification process only for functions with which
                // arguments count less which 6
                if (function.ArgumentCount >= INT_MaxArgCount)
                    return function.Expression;

                BitGroupCollection simpleImplicanrs = GetSimpleImplicanrs(function, form);
                BitGroupCollection startCanonicalForm = function.BuildCanonicalFormBits(form);

                // The matrix weighs the prime terms against the canonical rows they must cover,
                // and FindMinimalFormImlicanrs returns the chosen subset.
                ImplicativeMatrix matrix = new ImplicativeMatrix(
                    simpleImplicanrs, startCanonicalForm);

                BitGroupCollection minForm = matrix.FindMinimalFormImlicanrs();

                ExpressionCollection variables = function.StartingVariables;

                result = ExpressionUtils.BuildFromBits(minForm, variables, form);
            }
            catch(System.Exception e)
            {
                result = null;
                Log.SendException(string.Format("Expression simplifier has failed!"), e);
            }
            
            return result;
        }
        /// <summary>
        /// Non-logical expressions and null results from BestGuessSimplify both leave the input
        /// unchanged, so this never returns null for a non-null input.
        /// </summary>
        public Expression Simplify(Expression expression)
        {
            Expression result = expression;
            LogicalFunction lf = LogicalFunction.FromExpression(expression);
            if (lf != null)
            {
                Expression simple = BestGuessSimplify(lf);
                if (simple != null)
                    result = simple;
            }

            return result;
        }
    }
}
