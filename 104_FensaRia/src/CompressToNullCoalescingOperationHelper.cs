/*
 * Decides whether a conditional (ternary) expression can be compressed into a null-coalescing
 * form. IsAvailable first examines the condition, which must be a comparison with null, a HasValue
 * reference or its negation. That step records in _NullExpression the expression being tested and
 * in _ValidExpression which branch must return it. The chosen branch is then checked against
 * _NullExpression, so IsValidConditional must run before IsValidConditionalExpression.
 * _NullExpression is cleared in a finally block after each call, while _ValidExpression keeps its
 * last value.
 */
using System;
using System.ComponentModel.Design;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;

namespace FensaRia {
    class CompressToNullCoalescingOperationHelper : ContentAvailabilityHelperBase {

        /// <summary>
        /// Compared against lowercased member names, so HasValue matches in any casing.
        /// </summary>
        private const string STR_Hasvalue = "hasvalue";
        private const string STR_Value = "value";

        /// <summary>
        /// Clone of the expression the condition tests, such as x in "x != null" or "x.HasValue".
        /// The condition checks set it and IsValidExpression compares a branch against it.
        /// </summary>
        private IExpression _NullExpression;
        /// <summary>
        /// Selects the branch that must yield the tested value: Left means the false branch and
        /// Right the true branch, as read in IsValidConditionalExpression.
        /// </summary>
        private ValidExpression _ValidExpression;

        private enum ValidExpression {
            None,
            Left,
            Right
        }

        /// <summary>
        /// Returns true only for a conditional whose condition tests a value for null or HasValue
        /// and whose selected branch returns that same value.
        /// </summary>
        public override bool IsAvailable(ScopeResolveResult resolveResult, IElement element) {
            IConditionalExpression conditional = element as IConditionalExpression;
            if (conditional == null)
                return false;

            try {
                if (!IsValidConditional(conditional))
                    return false;

                if (!IsValidConditionalExpression(conditional))
                    return false;
            } finally {
                // Cleared even on an early return or an exception, so a later call never compares
                // against an expression taken from an earlier conditional.
                _NullExpression = null;
            }
            return true;
        }

        /// <summary>
        /// Unwraps any depth of parentheses, so ((x)) yields x; null input returns null.
        /// </summary>
        private IExpression GetRealExpression(IExpression exp) {
            if (exp == null)
                return null;

            while (exp is IParenthesizedExpression)
                exp = ((IParenthesizedExpression)exp).Expression;

            return exp;
        }

        /// <summary>
        /// Swaps Left and Right; None also becomes Left.
        /// </summary>
        private void InvertValidExpression() {
            if (_ValidExpression == ValidExpression.Left)
                _ValidExpression = ValidExpression.Right;
            else
                _ValidExpression = ValidExpression.Left;
        }

        private bool IsBooleanTrueExpression(IExpression exp) {
            if (exp == null)
                return false;

            // The name is lowercased, so a literal spelled True also counts.
            return exp is IPrimitiveExpression && ((IPrimitiveExpression)exp).IsBooleanLiteral && exp.Name.ToLower() == "true";
        }

        private bool IsHasValueExpression(IExpression exp) {
            if (exp == null)
                return false;

            // A non-reference expression becomes null after the cast and gives false. A match sets
            // _NullExpression and _ValidExpression as a side effect.
            return IsValidReferenceExpression(exp as IElementReferenceExpression);
        }

        private bool IsNullExpression(IExpression exp) {
            if (exp == null)
                return false;

            return exp is IPrimitiveExpression && ((IPrimitiveExpression)exp).PrimitiveType == PrimitiveType.Null;
        }

        /// <summary>
        /// Accepts the branch when it equals the tested expression, or when it is a .Value read on
        /// it. Example: with the condition "x.HasValue" and the branch "x.Value", it passes when x
        /// is declared int?.
        /// </summary>
        private bool IsValidExpression(IExpression exp) {
            if (exp == null)
                return false;

            if (_NullExpression == null)
                return false;

            // Either both are method calls with equal arguments or neither is a method call.
            if (!IsValidMethodCalls(_NullExpression as IMethodCallExpression, exp as IMethodCallExpression))
                    return false;

            // Case sensitivity follows the language of the tested expression, so in a
            // case-insensitive language Foo and foo compare equal.
            if (ExpressionsAreEqual(_NullExpression, exp, ParserServices.LanguageService.IsLanguageCaseSensitive(_NullExpression)))
                return true;

            string expressionName = exp.Name;
            string nullExpressionName = _NullExpression.Name;
            if (expressionName.ToLower() == STR_Value && exp is IWithSource) {
                IExpression source = ((IWithSource)exp).Source;
                // Only the source's name is compared here, not its qualifiers.
                if (source != null && source.Name == nullExpressionName) {
                    IHasType sourceDeclaration = source.GetDeclaration(false) as IHasType;
                    // A .Value read is accepted only when the source's declared type is nullable.
                    if (sourceDeclaration == null || sourceDeclaration.Type == null || !sourceDeclaration.Type.IsNullable)
                        return false;
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true when neither is a call. When both are calls, the argument counts must match
        /// and each argument must compare equal to its partner.
        /// </summary>
        private bool IsValidMethodCalls(IMethodCallExpression nullExpression, IMethodCallExpression expression) {
            if (nullExpression == null)
                return expression == null;
            if (expression == null)
                return false;

            int nullArgsCount = nullExpression.Arguments.Count;
            int argsCount = expression.Arguments.Count;
            if (nullArgsCount != argsCount)
                return false;

            bool isCaseSensitive = ParserServices.LanguageService.IsLanguageCaseSensitive(nullExpression);
            for (int i = 0; i < nullArgsCount; i++) {
                if (!ExpressionsAreEqual(nullExpression.Arguments[i], expression.Arguments[i], isCaseSensitive))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Primitive literals compare by value, and a null value equals only another null. Other
        /// expressions must agree on having a source, on their qualifiers, on element type and on
        /// name.
        /// </summary>
        private bool ExpressionsAreEqual(IExpression expr1, IExpression expr2, bool isCaseSensitive) {
            if (expr1 == null)
                return expr2 == null;
            if (expr2 == null)
                return false;

            IPrimitiveExpression primitiveExpr1 = expr1 as IPrimitiveExpression;
            IPrimitiveExpression primitiveExpr2 = expr2 as IPrimitiveExpression;
            if (primitiveExpr1 != null) {
                if (primitiveExpr2 == null)
                    return false;

                if (primitiveExpr1.Value != null) {
                    if (primitiveExpr2.Value == null)
                        return false;

                    return primitiveExpr1.Value.Equals(primitiveExpr2.Value);
                } else
                    return primitiveExpr2.Value == null;
            } else {
                if (primitiveExpr2 != null)
                    return false;

                IWithSource exprWithSource1 = expr1 as IWithSource;
                IWithSource exprWithSource2 = expr2 as IWithSource;
                // An expression with a source and one without cannot be the same member access.
                if (exprWithSource1 == null && exprWithSource2 != null || exprWithSource1 != null && exprWithSource2 == null)
                    return false;

                if (exprWithSource1 != null && exprWithSource2 != null && !CodeHelper.CheckQualifiers(exprWithSource1, exprWithSource2))
                    return false;

                // The third argument of String.Compare means "ignore case", so it is the negation
                // of isCaseSensitive.
                return expr1.ElementType == expr2.ElementType && String.Compare(expr1.Name, expr2.Name, !isCaseSensitive) == 0;
            }
        }

        /// <summary>
        /// For "!x.HasValue", the HasValue check selects Right and the inversion turns it to Left,
        /// so the false branch must return x.
        /// </summary>
        private bool IsValidLogicalInversion(ILogicalInversionExpression expression) {
            if (expression == null)
                return false;

            IExpression innerExpression = GetRealExpression(expression.Expression);
            if (innerExpression == null)
                return false;

            bool result = IsHasValueExpression(innerExpression);
            // Runs whether or not the inner expression was a HasValue reference.
            InvertValidExpression();
            return result;
        }

        /// <summary>
        /// Example: "x != null" records x and, since the operator is not EqualsTo, selects Right,
        /// so the true branch must return x.
        /// </summary>
        private bool IsValidRelationalOperation(IRelationalOperationExpression expression) {
            if (expression == null)
                return false;

            IExpression leftSide = GetRealExpression(expression.LeftSide);
            IExpression rightSide = GetRealExpression(expression.RightSide);
            if (leftSide == null || rightSide == null)
                return false;

            bool leftIsNull = IsNullExpression(leftSide);
            bool rightIsNull = IsNullExpression(rightSide);
            bool leftIsHasValue = IsHasValueExpression(leftSide);
            bool rightIsHasValue = IsHasValueExpression(rightSide);
            // The side opposite the null literal is recorded only if its declared type can hold
            // null.
            if (leftIsNull) {
                if (!CanBeNull(rightSide))
                    return false;

                _NullExpression = (IExpression)rightSide.Clone();
            } else if (rightIsNull) {
                if (!CanBeNull(leftSide))
                    return false;

                _NullExpression = (IExpression)leftSide.Clone();
            }

            // x == null and null == x both select Left, whichever side holds null.
            if (expression.RelationalOperator == RelationalOperator.EqualsTo && (leftIsNull || rightIsNull))
                _ValidExpression = ValidExpression.Left;
            else
                _ValidExpression = ValidExpression.Right;

            // A HasValue compared with anything but the literal true flips the choice. For
            // "x.HasValue == false", the HasValue check records x and the operator check selects
            // Right; the flip then yields Left.
            if ((leftIsHasValue && !IsBooleanTrueExpression(rightSide)) || (rightIsHasValue && !IsBooleanTrueExpression(leftSide)))
                InvertValidExpression();

            // All four classifications have already run, so HasValue sides may have overwritten
            // _NullExpression by now.
            return (leftIsNull || rightIsNull || leftIsHasValue || rightIsHasValue);
        }

        /// <summary>
        /// Decides from the declared type. Nullable types, Nullable&lt;T&gt;, string and non-struct
        /// types can hold null; structs, enums and other built-in types cannot. A missing
        /// declaration or an unresolved type gives false.
        /// </summary>
        private bool CanBeNull(IExpression expression) {
            if (expression == null)
                return false;

            IElement declaration = expression.GetDeclaration(false);
            if (declaration == null)
                return false;

            IHasType typedDeclaration = declaration as IHasType;
            if (typedDeclaration == null || typedDeclaration.Type == null)
                return false;

            if (typedDeclaration.Type.IsNullable)
                return true;

            ITypeElement declaringType = ParserServices.SourceTreeResolver.ResolveExpression(typedDeclaration.Type) as ITypeElement;
            if (declaringType == null)
                return false;
            /// System.Nullable succeeds here
            if (declaringType.FullName == "System.Nullable`1")
                return true;

            if (declaringType is IStructElement || declaringType is IEnumerationElement)
                return false;

            string fullName = declaringType.FullName;
            // String is built in but accepts null, so it is exempt from the built-in rejection.
            if (fullName != "System.String" && ParserServices.LanguageService.IsBuiltInType(fullName, ParserServices.LanguageService.GetLanguageID(expression)))
                return false;

            return true;
        }

        private bool IsValidReferenceExpression(IElementReferenceExpression reference) {
            if (reference == null)
                return false;

            // Requires a qualifier such as x in x.HasValue; a bare HasValue has no source and is
            // rejected.
            bool result = reference.Name.ToLower() == STR_Hasvalue && reference.Source != null;
            if (result) {
                _NullExpression = (IExpression)reference.Source.Clone();
                _ValidExpression = ValidExpression.Right;
            }
            return result;
        }

        /// <summary>
        /// Dispatches on the form of the condition; any other form, such as a method call or a
        /// logical and, is rejected.
        /// </summary>
        private bool IsValidConditional(IConditionalExpression conditional) {
            if (conditional == null)
                return false;

            IExpression condition = GetRealExpression(conditional.Condition);
            if (condition == null)
                return false;

            if (condition is IRelationalOperationExpression)
                return IsValidRelationalOperation((IRelationalOperationExpression)condition);
            else if (condition is IElementReferenceExpression)
                return IsValidReferenceExpression((IElementReferenceExpression)condition);
            else if (condition is ILogicalInversionExpression)
                return IsValidLogicalInversion((ILogicalInversionExpression)condition);
            return false;
        }

        /// <summary>
        /// Besides checking the selected branch, it rejects the case where the other branch is an
        /// assignment expression.
        /// </summary>
        private bool IsValidConditionalExpression(IConditionalExpression conditional) {
            if (conditional == null)
                return false;

            switch (_ValidExpression) {
                case ValidExpression.None:
                    return false;

                case ValidExpression.Left:
                    return IsValidExpression(conditional.FalseExpression) &&
                            !(conditional.TrueExpression is IAssignmentExpression);

                case ValidExpression.Right:
                    return IsValidExpression(conditional.TrueExpression) &&
                            !(conditional.FalseExpression is IAssignmentExpression);
            }

            return false;
        }

    }
}
