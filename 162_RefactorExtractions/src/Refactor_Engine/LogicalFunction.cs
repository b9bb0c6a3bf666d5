/*
 * Models a boolean expression as a function of its distinct non-boolean subexpressions, so it can
 * be tabulated and rewritten. FromExpression accepts an expression and groups equal leaf
 * subexpressions into variables, each group holding every occurrence. Evaluating an input stamps a
 * test value on every occurrence, evaluates the tree and clears the values again. BuildTruthTable
 * runs this for all 2^n inputs and sorts each input's bit group into a true or a false subdomain.
 * The truth table, starting variables and canonical bits are built lazily and cached, and the
 * canonical forms are rebuilt from them. LongBitTable is a separate lookup of values of the form
 * 2^i.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_Engine
{
    /// <summary>
    /// Instances are meant to come from FromExpression or FromBitString; the public constructor
    /// leaves Expression null, so every evaluation returns false.
    /// </summary>
    public class LogicalFunction
    {
        public LogicalFunction()
        {
            _Expression = null;
            _Variables = new System.Collections.ArrayList();
        }

        /// <summary>
        /// The analysed expression tree; Evaluate temporarily writes test values into its leaves.
        /// </summary>
        private Expression _Expression;
        /// <summary>
        /// Each element is an ExpressionCollection of occurrences that AreSameExpressions considers
        /// equal; element 0 of each group is its representative, and the list order fixes the
        /// variable order.
        /// </summary>
        private System.Collections.ArrayList _Variables;
        private ExpressionCollection _StartingVariables;
        /// <summary>
        /// Each cache below is filled on first access and never invalidated, since Expression and
        /// Variables do not change after FromExpression.
        /// </summary>
        private TruthTable _TruthTable;
        private BitGroupCollection _CanonicalForm;

        #region Static Logic
        /// <summary>
        /// Only boolean literals, binary, logical or relational operations, logical negations, or
        /// parentheses around one of these count; anything else makes FromExpression return null.
        /// </summary>
        private static bool IsLogicalExpression(Expression expression)
        {
            if (expression == null)
                return false;

            switch (expression.ElementType)
            {
                case LanguageElementType.PrimitiveExpression:
                    return ((PrimitiveExpression)expression).IsBooleanLiteral;
                case LanguageElementType.ParenthesizedExpression:
                    ParenthesizedExpression pe = expression as ParenthesizedExpression;
                    return IsLogicalExpression(pe.Expression);
                case LanguageElementType.BinaryOperatorExpression:
                case LanguageElementType.RelationalOperation:
                case LanguageElementType.LogicalOperation:
                case LanguageElementType.LogicalInversion:
                    return true;
            }

            return false;
        }
        /// <summary>
        /// These three operators count as bitwise here, as opposed to the short-circuit operators
        /// below.
        /// </summary>
        private static bool IsBitOperation(LogicalOperation op)
        {
            return (op != null) && ((op.LogicalOperator == LogicalOperator.And)
                || (op.LogicalOperator == LogicalOperator.Or)
                || (op.LogicalOperator == LogicalOperator.ExclusiveOr));
        }
        private static bool IsShortCircuitOperation(LogicalOperation op)
        {
            return (op != null) && ((op.LogicalOperator == LogicalOperator.AndAlso)
                || (op.LogicalOperator == LogicalOperator.OrElse));
        }
        /// <summary>
        /// Decides where variable collection stops descending. Literals, parentheses, negations and
        /// and/or/xor combinations are looked through, but a bitwise operation with a literal
        /// operand (such as flags &amp; 1) is a variable as a whole. Everything else, such as a
        /// relation a &gt; b, a call or a reference, is one variable.
        /// </summary>
        private static bool IsLogicalVariable(Expression expression)
        {
            if (expression is PrimitiveExpression)
                return false;
            if (expression is ParenthesizedExpression)
                return false;
            if (expression is LogicalInversion)
                return false;
            LogicalOperation lo = expression as LogicalOperation;
            if (lo != null)
            {
                if (IsBitOperation(lo))
                {
                    if (lo.LeftSide is PrimitiveExpression || lo.RightSide is PrimitiveExpression)
                        return true;
                }
                if (IsBitOperation(lo) || IsShortCircuitOperation(lo))
                    return false;
            }

            return true;
        }
        /// <summary>
        /// Adds the expression to the group whose first member matches it, or starts a new group at
        /// the end. In a &amp;&amp; b || a, both occurrences of a land in group 0 and b in group 1,
        /// giving two variables.
        /// </summary>
        private static void AddLogicalVariable(System.Collections.ArrayList variables, Expression expression)
        {
            if (variables == null || expression == null)
                return;

            ExpressionCollection equalSubelements = null;

            if (variables.Count == 0)
            {
                equalSubelements = new ExpressionCollection();
                variables.Add(equalSubelements);
            }
            else
            {
                for (int i = 0; i < variables.Count; i++)
                {
                    ExpressionCollection ec = variables[i] as ExpressionCollection;
                    Expression e = ec[0];
                    if (ExpressionUtils.AreSameExpressions(expression, e))
                    {
                        equalSubelements = ec;
                        break;
                    }
                }

                if (equalSubelements == null)
                {
                    equalSubelements = new ExpressionCollection();
                    variables.Add(equalSubelements);
                }
            }

            equalSubelements.Add(expression);
        }
        /// <summary>
        /// Elements of the node list that are not expressions become null after the as cast and are
        /// skipped by CollectLogicalVariables.
        /// </summary>
        private static void CollectLogicalVariablesInNodes(System.Collections.ArrayList variables, NodeList nodes)
        {
            if (variables == null || nodes == null)
                return;

            for (int i = 0; i < nodes.Count; i++)
                CollectLogicalVariables(variables, nodes[i] as Expression);
        }
        /// <summary>
        /// Detail nodes are visited before child nodes, and this order decides the variable order.
        /// </summary>
        private static void CollectLogicalVariables(System.Collections.ArrayList variables, Expression expression)
        {
            if (variables == null || expression == null)
                return;

            if (IsLogicalVariable(expression))
            {
                AddLogicalVariable(variables, expression);
                return;
            }

            CollectLogicalVariablesInNodes(variables, expression.DetailNodes);
            CollectLogicalVariablesInNodes(variables, expression.Nodes);
        }
        private static System.Collections.ArrayList GetLogicalVariables(Expression expression)
        {
            System.Collections.ArrayList list = new System.Collections.ArrayList();
            if (expression == null)
                return list;

            CollectLogicalVariables(list, expression);
            return list;
        }
        #endregion
        /// <summary>
        /// Arguments map to variables in reverse: arguments[0] goes to the last variable. With two
        /// variables, {true, false} sets group 1 to true and group 0 to false, so index 0 behaves
        /// as the most significant bit. Every occurrence in a group gets the same value.
        /// </summary>
        private void SetVariables(bool[] arguments)
        {
            if (arguments == null)
                throw new System.ArgumentNullException("arguments");

            if (Variables == null)
                return;

            // The argument count must equal the number of variable groups, or an ArgumentException
            // names the expected count.
            if (arguments.Length != Variables.Count)
                throw new ArgumentException(string.Format("{0} arguments expected.", Variables.Count), "arguments");

            for (int i = 0; i < arguments.Length; i++)
            {
                ExpressionCollection ec = Variables[arguments.Length - 1 - i] as ExpressionCollection;
                for (int j = 0; j < ec.Count; j++)
                    ec[j].SetTestValue(arguments[i]);
            }
        }
        private void ClearVariables()
        {
            if (Variables == null)
                return;
            for (int i = 0; i < Variables.Count; i++)
            {
                ExpressionCollection ec = Variables[i] as ExpressionCollection;
                for (int j = 0; j < ec.Count; j++)
                    ec[j].ClearTestValue();
            }
        }
        /// <summary>
        /// One row per input from 0 to 2^n - 1, where n is ArgumentCount. With two variables,
        /// inputs 0 to 3 become bit groups of width 2, each filed under the subdomain that matches
        /// its result. The cost doubles with each added variable.
        /// </summary>
        private TruthTable BuildTruthTable()
        {
            if (Expression == null)
                return new TruthTable();
            else
            {
                TruthTable tt = new TruthTable();
                long length = this.DomainLength;
                for (long i = 0; i < length; i++)
                {
                    bool v = Evaluate(i);
                    BitGroup bg = BitGroup.FromLong(i, this.ArgumentCount);
                    if (v)
                        tt.TrueSubDomain.Add(bg);
                    else
                        tt.FalseSubDomain.Add(bg);
                }

                return tt;
            }
        }
        /// <summary>
        /// Takes the first occurrence of each group, in variable order, to stand for the variables
        /// when expressions are rebuilt from bits.
        /// </summary>
        private ExpressionCollection GetStartingVariables()
        {
            ExpressionCollection ec = new ExpressionCollection();
            System.Collections.ArrayList list = this.Variables;
            if(list == null)
                return ec;

            for(int i = 0; i < list.Count; i++)
            {
                Expression e = (list[i] as ExpressionCollection)[0];
                ec.Add(e);
            }
            return ec;
        }

        /// <summary>
        /// Returns null for anything IsLogicalExpression rejects, so callers must handle null.
        /// </summary>
        public static LogicalFunction FromExpression(Expression expression)
        {
            if (!IsLogicalExpression(expression))
                return null;

            LogicalFunction lf = new LogicalFunction();
            lf._Expression = expression;
            lf._Variables = GetLogicalVariables(expression);
            return lf;
        }
        public static LogicalFunction FromBitString(string bitString)
        {
            return FromBitString(bitString, LogicalFunctionForm.Disjunctive);
        }
        /// <summary>
        /// The bit string is read by BitGroupCollection.FromString, and the width of its first
        /// group sets the variable count. The rebuilt expression goes back through FromExpression,
        /// so its variables are collected afresh from the built tree.
        /// </summary>
        public static LogicalFunction FromBitString(string bitString, LogicalFunctionForm form)
        {
            BitGroupCollection bgc = BitGroupCollection.FromString(bitString);
            if (bgc == null || bgc.Count == 0)
                return null;

            ExpressionCollection variables = ExpressionUtils.BuildLogicalVariables(bgc[0].Count);
            Expression expression = ExpressionUtils.BuildFromBits(bgc, variables, form);

            return LogicalFunction.FromExpression(expression);
        }
        /// <summary>
        /// Test values are cleared before they are set and again after evaluation, so no values
        /// from this call remain on the shared expression tree.
        /// </summary>
        public bool Evaluate(bool[] arguments)
        {
            if (Expression == null)
                return false;
            ClearVariables();
            SetVariables(arguments);
            bool result = Expression.EvaluateAsBool();
            ClearVariables();
            return result;
        }
        /// <summary>
        /// The value is split into ArgumentCount booleans by Logic.ToArray; negative values are
        /// rejected.
        /// </summary>
        public bool Evaluate(long value)
        {
            if (value < 0)
                throw new ArgumentException("Value should be equal to 0 or greater.", "value");

            bool[] arrayList = Logic.ToArray(value, (int)ArgumentCount);
            return Evaluate(arrayList);
        }
        public bool Evaluate(string bits)
        {
            BitGroup bg = BitGroup.FromString(bits);
            return Evaluate(bg);
        }
        public bool Evaluate(BitGroup bits)
        {
            if (bits == null)
                return false;
            return Evaluate(bits.ToBoolArray());
        }
        public BitGroupCollection BuildCanonicalFormBits()
        {
            return BuildCanonicalFormBits(LogicalFunctionForm.Disjunctive);
        }
        /// <summary>
        /// The disjunctive form uses the true rows and the conjunctive form the false rows, both
        /// cloned from the cached truth table.
        /// </summary>
        public BitGroupCollection BuildCanonicalFormBits(LogicalFunctionForm form)
        {
            if (form == LogicalFunctionForm.Disjunctive)
                return this.TruthTable.TrueSubDomain.Clone();
            else
                return this.TruthTable.FalseSubDomain.Clone();
        }
        public Expression BuildCanonicalForm()
        {
            return BuildCanonicalForm(LogicalFunctionForm.Disjunctive);
        }
        /// <summary>
        /// The bits are turned back into an expression over StartingVariables, so the result refers
        /// to the original subexpressions.
        /// </summary>
        public Expression BuildCanonicalForm(LogicalFunctionForm form)
        {
            BitGroupCollection bits = BuildCanonicalFormBits(form);
            if (bits == null)
                return null;

            ExpressionCollection variables = this.StartingVariables;
            Expression expression = ExpressionUtils.BuildFromBits(bits, variables, form);
            return expression;
        }

        #region Properties
        /// <summary>
        /// Exactly one true row means the disjunctive form is a single term.
        /// </summary>
        public bool HasOneTrueValue
        {
            get { return this.TruthTable.TrueDomainLength == 1; }
        }
        public bool HasOneFalseValue
        {
            get
            {
                return this.TruthTable.FalseDomainLength == 1;
            }
        }
        public ExpressionCollection StartingVariables
        {
            get 
            {
                if (_StartingVariables == null)
                    _StartingVariables = GetStartingVariables();
                return _StartingVariables; 
            }
        }
        /// <summary>
        /// The cached bits always use the disjunctive form.
        /// </summary>
        public BitGroupCollection CanonicalForm
        {
            get 
            {
                if (_CanonicalForm == null)
                    _CanonicalForm = BuildCanonicalFormBits();
                return _CanonicalForm; 
            }
        }
        public Expression Expression
        {
            get { return _Expression; }
        }
        public System.Collections.ArrayList Variables
        {
            get { return _Variables; }
        }
        public long ArgumentCount
        {
            get { return Variables.Count; }
        }
        /// <summary>
        /// 2^ArgumentCount computed in double and cast; zero variables give 1.
        /// </summary>
        public long DomainLength
        {
            get
            {
                return (long)Math.Pow(2, ArgumentCount);
            }
        }
        public TruthTable TruthTable
        {
            get
            {
                if (_TruthTable == null)
                    _TruthTable = BuildTruthTable();
                return _TruthTable;
            }
        }
        /// <summary>
        /// Both counts are checked, so an empty table from a null Expression (domain 1, no rows) is
        /// neither always true nor always false.
        /// </summary>
        public bool IsAlwaysTrue
        {
            get
            {
                return this.TruthTable.TrueDomainLength == DomainLength && this.TruthTable.FalseDomainLength == 0;
            }
        }
        public bool IsAlwaysFalse
        {
            get 
            {
                return this.TruthTable.FalseDomainLength == DomainLength && this.TruthTable.TrueDomainLength == 0;
            }
        }
        #endregion
    }

    /// <summary>
    /// Holds the values computed as (long)Math.Pow(2, i) for i from 0 to 63 as hashtable keys; all
    /// keys map to one shared placeholder object, and only the keys are read.
    /// </summary>
    public sealed class LongBitTable
    {
        private static object _TestObject;
        private static System.Collections.Hashtable _Table;
        private const int INT_Max = 64;

        static LongBitTable()
        {
            _TestObject = new object();
            _Table = new System.Collections.Hashtable();

            for (int i = 0; i < INT_Max; i++)
                _Table.Add((long)Math.Pow(2, i), _TestObject);
        }
        private LongBitTable()
        {

        }

        /// <summary>
        /// True for the powers of two 1, 2, 4 up to 2^62 and false for values such as 0, 3 or 6.
        /// </summary>
        public static bool Contains(long value)
        {
            return _Table.ContainsKey(value);
        }
    }
}
