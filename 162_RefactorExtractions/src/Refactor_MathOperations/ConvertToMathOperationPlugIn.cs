/*
 * Offers a CodeRush refactoring that replaces a numeric comparison choosing between its own two
 * operands with a call to Math.Max or Math.Min. The comparison may be written as a conditional
 * expression such as a > b ? a : b, or as an if statement whose branches assign those operands.
 * The availability handler runs IsAvailable, which finds the if or conditional expression around
 * the active element and checks the caret or selection, the relational operator, the branch shapes
 * and the operand types. It then matches the branch values against the comparison's operands, and
 * that match records in _IsLeft which operand the true branch yields. The preview and apply
 * handlers find the same construct again and build the replacement text with GetInsertionString,
 * where _IsLeft picks Max or Min; preview strikes the old range through, while apply deletes it
 * and inserts the new text at its start.
 */
using System;
using System.ComponentModel;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.Refactor.Core;
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_MathOperations
{
    /// <summary>
    /// Apart from _IsLeft the class keeps no state between events; every handler derives the
    /// operator condition again from the element it is given.
    /// </summary>
    public class ConvertToMathOperationPlugIn : StandardPlugIn
    {
        #region Constants

        /// <summary>
        /// Type and member names that GetStaticMethodCall joins into the generated call.
        /// </summary>
        const string STR_Math = "Math";
        const string STR_Max = "Max";
        const string STR_Min = "Min";

        /// <summary>
        /// True when the true-branch value matches the left operand of the comparison, false when
        /// it matches the right. Only CompareElements writes it, and only when reached through
        /// IsAvailable, so the Max or Min chosen during preview and apply comes from the most
        /// recent availability check.
        /// </summary>
        bool _IsLeft;

        #endregion
        #region PlugIn Members

        //ZenmeRix-generated code...
        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }
        //ZenmeRix-generated code...
        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }
        #endregion

        #region Implementation

        /// <summary>
        /// Checks run from cheap structural tests to the type check, which resolves references, and
        /// end with CompareElements, which both decides the answer and sets _IsLeft; any failed
        /// step returns false before later steps run.
        /// </summary>
        bool IsAvailable(LanguageElement active, bool selectionExists, SourceRange selectionRange, SourcePoint caret)
        {
            if (active == null) return false;

            //  Get operator condition (if or conditional expression)
            LanguageElement operatorCondition = GetOperatorCondition(active);
            if (operatorCondition == null) return false;

            //  Check selection
            if (!IsValidSelection(operatorCondition, selectionExists, selectionRange, caret))
                return false;

            // get left & right relation
            LanguageElement leftRelationExpression, rightRelationExpression;
            if (!IsValidRelation(operatorCondition, out leftRelationExpression, out rightRelationExpression))
                return false;

            //get first and second expression for if-operators and conditional expressions
            LanguageElement operatorExpressionFirst, operatorExpressionSecond;
            if (!IsValidExpression(operatorCondition, out operatorExpressionFirst, out operatorExpressionSecond))
                return false;

            // Only the comparison operands are type-checked; the branch values pass
            // CompareElements only when they structurally match these operands.
            if (!IsValidElementType(leftRelationExpression) || !IsValidElementType(rightRelationExpression))
                return false;

            return CompareElements(leftRelationExpression, rightRelationExpression, operatorExpressionFirst, operatorExpressionSecond);
        }

        /// <summary>
        /// For an if statement the caret may be anywhere within the statement, including its else
        /// part; for a conditional expression the wider range from GetAvailableRange is used, so a
        /// caret on the assigned name or the return keyword also counts.
        /// </summary>
        bool IsValidSelection(LanguageElement operatorCondition, bool selectionExists, SourceRange selection, SourcePoint caret)
        {
            if (operatorCondition == null)
                return false;

            // A selection must cover exactly the full range, so a partial selection, or one
            // reaching past the construct, makes the refactoring unavailable.
            if (selectionExists)
                return selection == GetFullRange(operatorCondition);

            SourceRange rangeToAnalyze = SourceRange.Empty;

            if (operatorCondition is ConditionalExpression)
                rangeToAnalyze = GetAvailableRange(operatorCondition);
            else
                rangeToAnalyze = GetFullRange(operatorCondition);

            if (rangeToAnalyze.Contains(caret) == true)
                return true;

            return false;
        }

        bool IsValidExpression(LanguageElement operatorCondition, out LanguageElement first, out LanguageElement second)
        {
            // Both out values are cleared first because C# requires them to be assigned on every
            // path, including the final false return for any other element kind.
            first = second = null;
            if (operatorCondition is If)
                return IsValidExpessionForIfOperator((If)operatorCondition, out first, out second);
            else if (operatorCondition is ConditionalExpression)
                return IsValidExpressionForConditionalExpression((ConditionalExpression)operatorCondition, out first, out second);
            return false;
        }

        /// <summary>
        /// Used both by IsAvailable and by GetInsertionString; the out operands become the two Math
        /// arguments in their written order.
        /// </summary>
        bool IsValidRelation(LanguageElement operatorCondition, out LanguageElement left, out LanguageElement right)
        {
            RelationalOperation condition = GetCondition(operatorCondition) as RelationalOperation;
            left = null;
            right = null;
            if (condition == null)
                return false;

            // Equality and inequality are rejected because they do not pick a larger or smaller
            // value.
            if (IsValidRelationOperator(condition.RelationalOperator) == false)
                return false;

            left = condition.LeftSide as LanguageElement;
            right = condition.RightSide as LanguageElement;
            if (left == null || right == null)
                return false;

            return IsPossibleElementType(left) && IsPossibleElementType(right);
        }

        /// <summary>
        /// leftRelat and rightRelat are the comparison operands, leftAssign the value taken when
        /// the condition holds and expressionAssign the other one. For a &gt; b ? b : a, leftAssign
        /// b fails to match a but matches b, so _IsLeft becomes false, and expressionAssign a must
        /// then match the remaining operand a.
        /// </summary>
        bool CompareElements(LanguageElement leftRelat, LanguageElement rightRelat, LanguageElement leftAssign, LanguageElement expressionAssign)
        {
            if (CompareElementTypes(leftAssign, leftRelat))
                _IsLeft = true;
            else if (CompareElementTypes(leftAssign, rightRelat))
                _IsLeft = false;
            else
                return false;

            // The operand not matched by the true-branch value; the other branch must supply
            // exactly this one, so a > b ? a : a is rejected.
            LanguageElement leavedLeftRelat = _IsLeft ? rightRelat : leftRelat;
            return CompareElementTypes(expressionAssign, leavedLeftRelat);
        }

        /// <summary>
        /// Walks parentheses, unary and binary operators down to their leaves and accepts only when
        /// every leaf has one of the numeric types listed in IsValidType; a binary expression fails
        /// if either side fails.
        /// </summary>
        bool IsValidElementType(LanguageElement element)
        {
            string typeName = string.Empty;

            if (element is ParenthesizedExpression)
            {
                return IsValidElementType(((ParenthesizedExpression)element).Expression);
            }
            else if (element is UnaryOperatorExpression)
            {
                return IsValidElementType(((UnaryOperatorExpression)element).Expression);
            }
            else if (element is BinaryOperatorExpression)
            {
                BinaryOperatorExpression binaryOperatorExpression = (BinaryOperatorExpression)element;
                return IsValidElementType(binaryOperatorExpression.LeftSide) && IsValidElementType(binaryOperatorExpression.RightSide);
            }
            else if (element is ElementReferenceExpression || element is MethodCallExpression)
            {
                // References and method calls are resolved through the source tree; if resolution
                // fails, the type name stays empty and the check fails.
                IElement newElement = ((Expression)element).Resolve(ParserServices.SourceTreeResolver);
                if (newElement != null)
                    typeName = newElement.FullName;
            }
            else
            {
                // Any other leaf must be a literal, whose primitive type is mapped to its full
                // type name; anything else is rejected.
                PrimitiveExpression primitiveExpression = element as PrimitiveExpression;
                if (primitiveExpression == null)
                    return false;
                typeName = CodeRush.Language.GetFullTypeName(primitiveExpression.PrimitiveType);
            }

            return IsValidType(typeName);
        }

        /// <summary>
        /// The if statement is tried first, so when a conditional expression sits inside an if
        /// body, the enclosing if statement is analyzed instead and the conditional expression is
        /// not considered.
        /// </summary>
        LanguageElement GetOperatorCondition(LanguageElement active)
        {
            LanguageElement condition = GetIfOperator(active);
            if (condition == null)
                condition = GetConditionalExpression(active);
            return condition;
        }

        /// <summary>
        /// Looks at the element, then its enclosing if, then, for an element inside an else part,
        /// the if that precedes that else as its previous code sibling; null when none applies.
        /// </summary>
        LanguageElement GetIfOperator(LanguageElement element)
        {
            If opIf = element as If;

            //  try get if operator from parents of element
            if (opIf == null)
                opIf = element.GetParent(LanguageElementType.If) as If;

            //  try get if operator from else statement
            if (opIf == null)
            {
                Else opElse = element as Else;
                if (opElse == null)
                    opElse = element.GetParent(LanguageElementType.Else) as Else;
                if (opElse != null)
                    opIf = opElse.PreviousCodeSibling as If;
            }

            return opIf;
        }

        /// <summary>
        /// Tries, in order, the element itself, a conditional expression directly wrapped in
        /// parentheses, the nearest enclosing conditional expression, and finally a search below
        /// the element, or below its parent when that parent is an assignment, method call,
        /// variable or return.
        /// </summary>
        LanguageElement GetConditionalExpression(LanguageElement element)
        {
            if (element == null)
                return null;

            //  check element itself
            if (element is ConditionalExpression)
                return element;

            ConditionalExpression cElement;
            LanguageElement parent, necessary;

            if (element is ParenthesizedExpression)
            {
                Expression expression = ((ParenthesizedExpression)element).Expression;
                if (expression is ConditionalExpression)
                    return expression;
            }

            //  try get conditional expression from first parent            
            cElement = element.GetParent(LanguageElementType.ConditionalExpression) as ConditionalExpression;

            if (cElement != null)
                return cElement;

            // try get necessary elements node (assignment, method call, variable and return) 
            // that embraced conditional expression node from conditional expression own node
            parent = element.Parent;
            // For a caret on the target x of x = a > b ? a : b, the parent assignment is searched,
            // which finds the conditional expression on its right side.
            necessary = (parent is Assignment ||
                         parent is MethodCall ||
                         parent is Variable ||
                         parent is Return) ? parent : element;

            //  try get conditional expression node from element's childs
            return GetConditionalExpressionFromNodes(necessary);
        }

        /// <summary>
        /// Depth-first search: each node is tested and then its descendants before the next
        /// sibling, so the first conditional expression in tree order is returned, or null when
        /// there is none.
        /// </summary>
        ConditionalExpression GetConditionalExpressionFromNodes(NodeList nodes)
        {
            if (nodes == null || nodes.Count == 0)
                return null;
            for (int i = 0; i < nodes.Count; i++)
            {
                LanguageElement item = (LanguageElement)nodes[i];
                if (item != null)
                {
                    if (item is ConditionalExpression)
                        return (ConditionalExpression)item;
                    ConditionalExpression expression = GetConditionalExpressionFromNodes(item);
                    if (expression != null)
                        return expression;
                }
            }
            return null;
        }

        /// <summary>
        /// Searches the element's regular child nodes before its detail nodes; the element itself
        /// is not tested here.
        /// </summary>
        ConditionalExpression GetConditionalExpressionFromNodes(LanguageElement element)
        {
            if (element == null)
                return null;
            ConditionalExpression expression = GetConditionalExpressionFromNodes(element.Nodes);
            if (expression != null)
                return expression;

            return GetConditionalExpressionFromNodes(element.DetailNodes);
        }


        /// <summary>
        /// Widens a conditional expression's range backwards to the start of an enclosing
        /// assignment's target, an enclosing return statement or an enclosing initialized
        /// variable's name, tried in that order, while keeping the expression's own end. For int m
        /// = a &gt; b ? a : b; the range starts at m.
        /// </summary>
        SourceRange GetAvailableRange(LanguageElement operatorCondition)
        {
            if (operatorCondition == null)
                return SourceRange.Empty;

            ConditionalExpression opCondition = operatorCondition as ConditionalExpression;
            if (opCondition == null)
                return operatorCondition.Range;

            SourcePoint rangeEnd = opCondition.Range.End;

            Assignment expAssignment = opCondition.GetParent(LanguageElementType.Assignment) as Assignment;
            if (expAssignment != null)
                return new SourceRange(expAssignment.LeftSide.Range.Start, rangeEnd);

            Return expReturn = operatorCondition.GetParent(LanguageElementType.Return) as Return;
            if (expReturn != null)
                return new SourceRange(expReturn.Range.Start, rangeEnd);

            InitializedVariable variable = operatorCondition.GetParent(LanguageElementType.Variable) as InitializedVariable;
            if (variable != null)
                return new SourceRange(variable.NameRange.Start, rangeEnd);

            return operatorCondition.Range;
        }

        /// <summary>
        /// An if with an else spans from the if keyword to the end of the else part, so both are
        /// replaced together; otherwise the element's own range is used.
        /// </summary>
        SourceRange GetFullRange(LanguageElement conditionOperator)
        {
            If opIf = conditionOperator as If;
            if (opIf != null && opIf.ElseStatement != null)
            {
                SourcePoint start = opIf.Range.Start.Clone();
                SourcePoint end = opIf.ElseStatement.Range.End.Clone();
                return new SourceRange(start, end);
            }

            return conditionOperator.Range.Clone();
        }

        /// <summary>
        /// Returns the single statement of the if body, or null when the body holds zero or several
        /// statements, so only one-statement branches qualify.
        /// </summary>
        LanguageElement GetTrueExpressionForIf(LanguageElement operatorIf)
        {
            //  If have many expressions(not only one) than return null;
            if (operatorIf.NodeCount != 1)
                return null;

            return operatorIf.Nodes[0] as LanguageElement;
        }

        /// <summary>
        /// The argument is cast to If, so only if statements may be passed; returns null when there
        /// is no else part.
        /// </summary>
        LanguageElement GetFalseExpressionForIf(LanguageElement operatorIf)
        {
            //Get else statement
            Else opElse = ((If)operatorIf).ElseStatement as Else;
            if (opElse == null)
                return null;
            //  If have many expressions(not only one) than return null;
            if (opElse.NodeCount != 1)
                return null;

            return opElse.Nodes[0] as LanguageElement;
        }


        /// <summary>
        /// Strips any parentheses around the condition, so if ((a &gt; b)) is treated like if (a
        /// &gt; b); null for elements other than if statements and conditional expressions.
        /// </summary>
        LanguageElement GetCondition(LanguageElement operatorCondition)
        {
            if (operatorCondition is If)
            {
                If exIf = (If)operatorCondition;
                return GetElementWithoutBrackets(exIf.Condition);
            }
            else if (operatorCondition is ConditionalExpression)
            {
                ConditionalExpression exCondition = (ConditionalExpression)operatorCondition;
                return GetElementWithoutBrackets(exCondition.Condition);
            }

            return null;
        }

        /// <summary>
        /// Sets first to the value assigned when the condition holds and second to the value in
        /// effect otherwise: the else branch's assigned value or, without an else, the assignment
        /// target itself. For if (x &lt; y) x = y; first is y and second is x.
        /// </summary>
        bool IsValidExpessionForIfOperator(If operatorIf, out LanguageElement first, out LanguageElement second)
        {
            first = second = null;
            //get left part from Assignment
            Assignment trueExpr = GetTrueExpressionForIf(operatorIf) as Assignment;
            Assignment falseExpr = GetFalseExpressionForIf(operatorIf) as Assignment;

            // With an else, both branches must be single assignments whose targets match under
            // CompareElementTypes.
            if (operatorIf.HasElseStatement)
            {
                if (trueExpr == null || falseExpr == null)
                    return false;

                first = trueExpr.Expression;
                second = falseExpr.Expression;

                if (CompareElementTypes(trueExpr.LeftSide, falseExpr.LeftSide) == false)
                    return false;
            }
            //  we do not have else statement so check only true expression
            else
            {
                // Without an else only a plain = assignment qualifies, since a compound one such
                // as x += y does not just keep x or y.
                if (trueExpr == null || trueExpr.AssignmentOperator != AssignmentOperatorType.Equal)
                    return false;
                first = trueExpr.Expression;
                second = trueExpr.LeftSide;
            }

            // Without an else the kept value must be a plain reference, because it is also the
            // assignment target.
            if (second == null || (!operatorIf.HasElseStatement && (second is ElementReferenceExpression) == false))
                return false;

            //  check results
            if (first == null)
                return false;

            return IsPossibleElementType(first) && IsPossibleElementType(second);
        }

        /// <summary>
        /// The true and false expressions are the two candidate values; both must be present and of
        /// a shape CompareElementTypes can match.
        /// </summary>
        bool IsValidExpressionForConditionalExpression(ConditionalExpression operatorCondition, out LanguageElement first, out LanguageElement second)
        {
            first = operatorCondition.TrueExpression;
            second = operatorCondition.FalseExpression;

            if (first == null || second == null)
                return false;

            return IsPossibleElementType(first) && IsPossibleElementType(second);
        }

        /// <summary>
        /// A shape-only filter that accepts literals, references, method calls, and unary,
        /// parenthesized and binary expressions without resolving anything; operand types are
        /// checked separately by IsValidElementType.
        /// </summary>
        bool IsPossibleElementType(LanguageElement element)
        {
            LanguageElementType type = element.ElementType;
            switch (type)
            {
                case LanguageElementType.PrimitiveExpression:
                    return true;
                case LanguageElementType.ElementReferenceExpression:
                    return true;
                case LanguageElementType.MethodCallExpression:
                    return true;
                case LanguageElementType.UnaryOperatorExpression:
                    return true;
                case LanguageElementType.ParenthesizedExpression:
                    return true;
                case LanguageElementType.BinaryOperatorExpression:
                    return true;
            }
            return false;
        }

        bool IsValidRelationOperator(RelationalOperator relation)
        {
            switch (relation)
            {
                case RelationalOperator.GreaterThan: return true;
                case RelationalOperator.GreaterThanOrEqual: return true;
                case RelationalOperator.LessThan: return true;
                case RelationalOperator.LessThanOrEqual: return true;
                default: return false;
            }
        }

        /// <summary>
        /// Structural equality: elements of different kinds never match, and each supported kind is
        /// compared by its own method, recursing through nested parts; kinds outside the six listed
        /// compare as unequal.
        /// </summary>
        bool CompareElementTypes(LanguageElement firstElement, LanguageElement secondElement)
        {
            LanguageElementType firstType = firstElement.ElementType;
            LanguageElementType secondType = secondElement.ElementType;

            if (firstType != secondType)
                return false;

            switch (firstType)
            {
                case LanguageElementType.ParenthesizedExpression:
                    return CompareParenthesizedExpression(firstElement, secondElement);
                case LanguageElementType.BinaryOperatorExpression:
                    return CompareBinaryOperators(firstElement, secondElement);
                case LanguageElementType.ElementReferenceExpression:
                    return CompareElementReferenceExpressions(firstElement, secondElement);
                case LanguageElementType.MethodCallExpression:
                    return CompareMethodCallExpressions(firstElement, secondElement);
                case LanguageElementType.UnaryOperatorExpression:
                    return CompareUnaryOperatorExpression(firstElement, secondElement);
                case LanguageElementType.PrimitiveExpression:
                    return ComparePrimitiveExpressions(firstElement, secondElement);
                default:
                    return false;
            }
        }

        bool CompareParenthesizedExpression(LanguageElement first, LanguageElement second)
        {
            ParenthesizedExpression parFirst = first as ParenthesizedExpression;
            ParenthesizedExpression parSecond = second as ParenthesizedExpression;
            if (parFirst == null || parSecond == null)
                return false;

            Expression expressionFirst = parFirst.Expression;
            Expression expressionSecond = parSecond.Expression;

            if (expressionFirst == null || expressionSecond == null)
                return false;

            return CompareElementTypes(expressionFirst, expressionSecond);
        }

        bool CompareBinaryOperators(LanguageElement first, LanguageElement second)
        {
            BinaryOperatorExpression binaryOpFirst = first as BinaryOperatorExpression;
            BinaryOperatorExpression binaryOpSecond = second as BinaryOperatorExpression;
            if (binaryOpFirst == null || binaryOpSecond == null)
                return false;

            return CompareElementTypes(binaryOpFirst.LeftSide, binaryOpSecond.LeftSide)
                        && CompareElementTypes(binaryOpFirst.RightSide, binaryOpSecond.RightSide);
        }

        /// <summary>
        /// Literal values are compared with Equals, so 2 matches 2 but not 3.
        /// </summary>
        bool ComparePrimitiveExpressions(LanguageElement first, LanguageElement second)
        {
            PrimitiveExpression primitiveFirst = first as PrimitiveExpression;
            PrimitiveExpression primitiveSecond = second as PrimitiveExpression;
            if (primitiveFirst == null || primitiveSecond == null)
                return false;

            return primitiveFirst.PrimitiveValue.Equals(primitiveSecond.PrimitiveValue);
        }

        bool CompareUnaryOperatorExpression(LanguageElement first, LanguageElement second)
        {
            UnaryOperatorExpression unaryFirst = first as UnaryOperatorExpression;
            UnaryOperatorExpression unarySecond = second as UnaryOperatorExpression;
            if (unaryFirst == null || unarySecond == null)
                return false;

            //  compare operator type (! or -)
            if (unaryFirst.OperatorText != unarySecond.OperatorText)
                return false;

            // Operands under matching operators are compared recursively, so -a matches -a but not
            // -b.
            return CompareElementTypes(unaryFirst.Expression, unarySecond.Expression);
        }

        /// <summary>
        /// The names are compared and then the qualifiers, so a qualified reference matches only a
        /// reference with the same name and the same qualifier.
        /// </summary>
        bool CompareElementReferenceExpressions(LanguageElement first, LanguageElement second)
        {
            //  references to simple variable 'v1' == 'v1' (equal)
            //  but 'a.v1' != 'v1' and 'a.v1' != 'a.v2'
            //  so compare names and then qualifiers
            if (first.Name != second.Name)
                return false;
            ElementReferenceExpression referenceFirst = first as ElementReferenceExpression;
            ElementReferenceExpression referenceSecond = second as ElementReferenceExpression;
            if (referenceFirst == null || referenceSecond == null)
                return false;
            Expression qualifierFirst = referenceFirst.Qualifier;
            Expression qualifierSecond = referenceSecond.Qualifier;
            // When either qualifier is missing, the references match only if both are missing, so
            // a.v1 does not match v1.
            if (qualifierFirst == null || qualifierSecond == null)
                return qualifierFirst == qualifierSecond;
            // A this qualifier matches only another this qualifier, so this.v1 does not match v1.
            if (qualifierFirst is ThisReferenceExpression)
                return qualifierSecond is ThisReferenceExpression;
            // Other qualifiers are compared structurally, so a.b.v1 matches a.b.v1 through a
            // recursive comparison of a.b.
            return CompareElementTypes(qualifierFirst, qualifierSecond);
        }

        /// <summary>
        /// Calls match when their names agree and both resolve to the same declaration object.
        /// </summary>
        bool CompareMethodCallExpressions(LanguageElement first, LanguageElement second)
        {
            if (first.Name != second.Name)
                return false;

            IElement declarationFirst = first.GetDeclaration();
            IElement declarationSecond = second.GetDeclaration();

            return declarationFirst == declarationSecond;
        }

        /// <summary>
        /// Joins a type and member with the active language's type access operator, giving Math.Max
        /// in C#.
        /// </summary>
        string GetStaticMethodCall(string nameClass, string nameMethod)
        {
            return nameClass + CodeRush.Language.TypeAccessOperator + nameMethod;
        }

        /// <summary>
        /// Picks Max when the comparison favours the true-branch value, Min otherwise. For a &gt; b
        /// ? a : b the operator is &gt; and _IsLeft is true, giving Math.Max; for a &lt; b ? a : b
        /// the &lt; case breaks out and ends at Math.Min. Returns an empty string when the
        /// condition is not a relational operation.
        /// </summary>
        string GetMathOperationString(LanguageElement operatorCondition)
        {
            RelationalOperation operation = GetCondition(operatorCondition) as RelationalOperation;
            if (operation == null)
                return string.Empty;

            switch (operation.RelationalOperator)
            {
                case RelationalOperator.GreaterThan:
                case RelationalOperator.GreaterThanOrEqual:
                    {
                        if (_IsLeft)
                            return GetStaticMethodCall(STR_Math, STR_Max);
                        break;
                    }
                case RelationalOperator.LessThan:
                case RelationalOperator.LessThanOrEqual:
                    {
                        if (_IsLeft == false)
                            return GetStaticMethodCall(STR_Math, STR_Max);
                        break;
                    }
            }
            // Reached for > or >= with the right operand kept, for < or <= with the left operand
            // kept, and for any other operator.
            return GetStaticMethodCall(STR_Math, STR_Min);
        }

        /// <summary>
        /// Accepts exactly the listed integral and floating-point type names; any other name yields
        /// false.
        /// </summary>
        public static bool IsValidType(string typeName)
        {
            foreach (string type in new string[] { "System.Byte", "System.SByte", "System.Decimal", "System.Double", "System.Single", "System.Int16", "System.Int32", "System.Int64", "System.UInt16", "System.UInt32", "System.UInt64" })
                if (typeName == type)
                    return true;
            return false;
        }

        /// <summary>
        /// The replacement goes where the removed text began, because ApplyRefactoring deletes
        /// GetFullRange and then inserts at its start.
        /// </summary>
        SourcePoint GetInsertionPoint(LanguageElement operatorCondition)
        {
            return GetFullRange(operatorCondition).Start;
        }

        /// <summary>
        /// The rebuilt assignment reuses the true branch's assignment operator, falling back to =
        /// when there is no if or no single assignment in its body.
        /// </summary>
        AssignmentOperatorType GetAssignmentOperator(If operatorIf)
        {
            if (operatorIf == null)
                return AssignmentOperatorType.Equal;

            Assignment exAssignment = GetTrueExpressionForIf(operatorIf) as Assignment;
            if (exAssignment == null)
                return AssignmentOperatorType.Equal;
            return exAssignment.AssignmentOperator;
        }

        /// <summary>
        /// Unwraps any number of nested parentheses; an element without them is returned unchanged.
        /// </summary>
        LanguageElement GetElementWithoutBrackets(LanguageElement element)
        {
            LanguageElement curElement = element;
            while (curElement is ParenthesizedExpression)
                curElement = ((ParenthesizedExpression)curElement).Expression;
            return curElement;
        }

        /// <summary>
        /// Rebuilds the construct as text: the Math call takes the comparison operands in their
        /// written order and, for an if statement, is assigned to the true branch's target. For if
        /// (x &lt; y) x = y; the result assigns Math.Max(x, y) to x, and for a &gt; b ? a : b it is
        /// Math.Max(a, b). Returns an empty string when the condition or the true branch does not
        /// qualify.
        /// </summary>
        string GetInsertionString(LanguageElement operatorCondition)
        {
            LanguageElement left, right;
            if (IsValidRelation(operatorCondition, out left, out right) == false)
                return string.Empty;

            ElementBuilder eb = CodeRush.Language.GetActiveElementBuilder();
            //build the Math.Max or Math.Min expression
            string mathMethod = GetMathOperationString(operatorCondition);
            if (string.IsNullOrEmpty(mathMethod))
                return string.Empty;

            // The builder creates a call named by the given string; its arguments are the operands
            // from IsValidRelation, left first.
            MethodCallExpression methodCall = eb.BuildMethodCallExpression(mathMethod);
            methodCall.Arguments.Add(left);
            methodCall.Arguments.Add(right);

            LanguageElement element;

            if (operatorCondition is If)
            {
                Assignment trueExpr = GetTrueExpressionForIf(operatorCondition) as Assignment;
                if (trueExpr == null)
                    return string.Empty;

                // The target comes from the true branch; with an else it has already been checked
                // to match the false branch's target.
                LanguageElement opAssignmentLeft = (LanguageElement)trueExpr.LeftSide.Clone();
                AssignmentOperatorType operatorAssignment = GetAssignmentOperator((If)operatorCondition);

                element = eb.BuildAssignment(opAssignmentLeft, methodCall, operatorAssignment);
            }
            else
            {
                element = methodCall;
            }

            //  generate refactored statement
            string insertionString = CodeRush.Language.GenerateElement(element);
            // The final line terminator of the generated text is removed so that the text inserted
            // in place of the deleted range does not add a line break of its own.
            return CodeRush.StrUtil.RemoveLastLineTerminator(insertionString);
        }


        /// <summary>
        /// The insertion text and point are computed before the old text is deleted, since both are
        /// taken from the elements of the construct being removed.
        /// </summary>
        void ApplyRefactoring(LanguageElement active, TextDocument text)
        {
            LanguageElement operatorCondition = GetOperatorCondition(active);
            if (operatorCondition == null)
                return;

            //  get insertion string
            string insertionString = GetInsertionString(operatorCondition);
            SourcePoint insertionPoint = GetInsertionPoint(operatorCondition);

            //  remove old statement or conditional expression
            text.DeleteText(GetFullRange(operatorCondition));

            //  place caret to the beginning of if operator or conditional expression and append insertion string
            CodeRush.Caret.MoveTo(insertionPoint);
            // Math is written unqualified, so a reference to the System namespace is declared
            // after the insertion.
            text.InsertText(insertionPoint, insertionString);

            //  append "using System"
            CodeRush.Source.DeclareNamespaceReference("System");
        }

        #endregion

        #region Component Designer Events

        //These are the Component Designer's events where you can hook up event handlers to handle events from your Providers.

        void rpMathOperations_CheckAvailability(object sender, CheckContentAvailabilityEventArgs ea)
        {
            ((CheckAvailabilityEventArgs)ea).Available = IsAvailable(((RefactoringEventArgs)ea).Element, ((RefactoringEventArgs)ea).Selection.Exists, ((RefactoringEventArgs)ea).SelectionRange, ((RefactoringEventArgs)ea).Caret);
        }

        /// <summary>
        /// Apply passes only the element and document; the Max or Min choice relies on _IsLeft as
        /// left by the preceding availability check.
        /// </summary>
        void rpMathOperations_Apply(object sender, ApplyContentEventArgs ea)
        {
            ApplyRefactoring(((RefactoringEventArgs)ea).Element, ((RefactoringEventArgs)ea).TextDocument);
        }

        /// <summary>
        /// Shows the new text at the top line of the construct and strikes through the whole range
        /// that apply would delete.
        /// </summary>
        void rpMathOperations_PreparePreview(object sender, PrepareContentPreviewEventArgs ea)
        {
            LanguageElement operatorCondition = GetOperatorCondition(((RefactoringEventArgs)ea).Element);
            if (operatorCondition == null)
                return;

            //  get insertion string
            string insertionString = GetInsertionString(operatorCondition);

            //  get information of range for strike
            SourceRange fullRange = GetFullRange(operatorCondition);
            ea.AddCodePreview(fullRange.Top, insertionString);
            ea.AddStrikethrough(fullRange);
        }

        #endregion

        #region Refactoring Provider Settings

        /// <summary>
        /// InitializeComponent must run first, since LoadUserInterfaceText writes to the provider
        /// it creates.
        /// </summary>
        public ConvertToMathOperationPlugIn()
        {
            //  Required for Designer support
            InitializeComponent();

            LoadUserInterfaceText();
        }

        /// <summary>
        /// Replaces the designer's display name and description with the texts from
        /// DevExpress.Refactor.Core.UI.ConvertToMathOperation.
        /// </summary>
        public void LoadUserInterfaceText()
        {
            rpConvertToMathOperation.DisplayName = DevExpress.Refactor.Core.UI.ConvertToMathOperation.Name;
            rpConvertToMathOperation.Description = DevExpress.Refactor.Core.UI.ConvertToMathOperation.Description;
        }

        #endregion

        #region Component Designer generated code

        /// <summary>
        /// Container that owns the designer components, including the refactoring provider; Dispose
        /// releases it.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private DevExpress.Refactor.Core.RefactoringProvider rpConvertToMathOperation;

        /// <summary>
        /// Disposes the component container only on an explicit Dispose call, not from a finalizer,
        /// then lets the base class clean up.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the refactoring provider inside the components container, sets its options, and
        /// attaches the availability, apply and preview handlers, all between the BeginInit and
        /// EndInit calls.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.rpConvertToMathOperation = new DevExpress.Refactor.Core.RefactoringProvider(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.rpConvertToMathOperation)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            // 
            // rpConvertToMathOperation
            // 
            this.rpConvertToMathOperation.ActionHintText = "";
            this.rpConvertToMathOperation.AutoActivate = true;
            this.rpConvertToMathOperation.AutoUndo = true;
            this.rpConvertToMathOperation.Description = "Converts a construction with condition operator to Math Operation (Max or Min).";
            this.rpConvertToMathOperation.NeedsSelection = false;
            this.rpConvertToMathOperation.ProviderName = "Convert to Math Operation";
            this.rpConvertToMathOperation.Register = true;
            this.rpConvertToMathOperation.SupportsAsyncMode = false;
            this.rpConvertToMathOperation.Apply += new DevExpress.Refactor.Core.ApplyRefactoringEventHandler(this.rpMathOperations_Apply);
            this.rpConvertToMathOperation.CheckAvailability += new DevExpress.Refactor.Core.CheckAvailabilityEventHandler(this.rpMathOperations_CheckAvailability);
            this.rpConvertToMathOperation.PreparePreview += new DevExpress.Refactor.Core.PrepareRefactoringPreviewEventHandler(this.rpMathOperations_PreparePreview);
            ((System.ComponentModel.ISupportInitialize)(this.rpConvertToMathOperation)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
        }

        #endregion
    }
}
