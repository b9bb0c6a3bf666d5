/*
 * Decides whether a parameterless ToString call can be removed without changing what the code
 * does. IsAvailable first requires a call named ToString, compared case-insensitively, with no
 * arguments on a source other than base, then accepts in three cases: the call is an argument to
 * something named Format on String, its source already resolves to String (with both operands of a
 * null-coalescing source compatible), or it sits in a binary expression whose result is a String.
 * ResolveExpressionType supplies every type lookup, preferring the scope's
 * reference-to-declaration mapping.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;

namespace FensaRia
{
    public class RemoveRedundantToStringCallHelper : ContentAvailabilityHelperBase
    {
        public override bool IsAvailable(ScopeResolveResult resolveResult, IElement element)
        {
            IMethodCallExpression methodCall = element as IMethodCallExpression;
            if (methodCall == null)
                return false;

            if (methodCall.Arguments.Count != 0)
                return false;

            // ToUpper makes the name check case-insensitive, which also covers Visual Basic
            // casing.
            if (methodCall.Name.ToUpper() != "TOSTRING")
                return false;

            IExpression source = GetMethodCallSource(methodCall);
            if (source == null)
                return false;

            if (source is IBaseReferenceExpression)
                return false; // base.ToString() should not be replaced as it calls virtual method

            // This returns before any type check, e.g. String.Format("{0}", x.ToString()) is
            // accepted whatever the type of x, since Format formats the argument itself.
            if (IsStringFormatArgument(methodCall))
                return true;

            ITypeElement sourceType;
            // sourceType is assigned by IsStringSource even when the source is not a string, and
            // that value is reused by the binary expression check.
            if (IsStringSource(resolveResult, source, out sourceType) && IsValidSource(resolveResult, source, sourceType))
                return true;

            if (IsValidStringBinaryExpression(resolveResult, methodCall, sourceType))
                return true; // Source type can be altered to match string

            return false;
        }

        /// <summary>
        /// Accepts any source that is not a null-coalescing expression, directly or inside one pair
        /// of parentheses; for (a ?? b).ToString() both operands must be strings or implicitly
        /// convert to the source type, and an unresolved operand rejects.
        /// </summary>
        private bool IsValidSource(ScopeResolveResult resolveResult, IExpression source, ITypeElement sourceType)
        {
            if (source == null || sourceType == null)
                return false;

            INullCoalescingExpression nullCoalescingExpression = source as INullCoalescingExpression;
            if (nullCoalescingExpression == null && source is IParenthesizedExpression)
                nullCoalescingExpression = (source as IParenthesizedExpression).Expression as INullCoalescingExpression;

            if (nullCoalescingExpression == null)
                return true;

            ITypeElement leftSideType = ResolveExpressionType(resolveResult, nullCoalescingExpression.LeftSide);
            ITypeElement rightSideType = ResolveExpressionType(resolveResult, nullCoalescingExpression.RightSide);
            if (leftSideType == null || rightSideType == null)
                return false;

            if (leftSideType.Is("System.String") && rightSideType.Is("System.String"))
                return true;

            if (TypeComparer.HasImplicitConversion(ParserServices.SourceTreeResolver, leftSideType, sourceType) == false)
                return false;

            if (TypeComparer.HasImplicitConversion(ParserServices.SourceTreeResolver, rightSideType, sourceType) == false)
                return false;

            return true;
        }

        /// <summary>
        /// Only a call whose direct parent is a binary operator can pass; assignments and attribute
        /// initializers are refused outright.
        /// </summary>
        private bool IsValidStringBinaryExpression(ScopeResolveResult resolveResult, IMethodCallExpression methodCall, ITypeElement sourceType)
        {
            IBinaryOperatorExpression binaryExpression = methodCall.Parent as IBinaryOperatorExpression;
            if (binaryExpression != null)
            {
                if (binaryExpression is IAssignmentExpression)
                    return false; // Cannot do this - never seems to arise but can't risk it.

                if (binaryExpression is IAttributeVariableInitializer)
                    return false;

                IExpression otherSide = GetBinaryExpressionOtherSide(binaryExpression, methodCall);
                if (otherSide != null)
                {
                    ITypeElement otherSideType = ResolveExpressionType(resolveResult, otherSide);
                    if (otherSideType != null)
                    {
                        // Removing ToString next to a char would turn string concatenation into
                        // character arithmetic, so it is refused.
                        if (otherSideType.Is("System.Char"))
                            return false;

                        // When both operands share the source type, e.g. string s = a.ToString() +
                        // b with a and b both of type Foo, the declared target String differs from
                        // Foo, so the call is kept.
                        if (sourceType != null && otherSideType.FullName == sourceType.FullName)
                        {
                            // Resolution issue?
                            ITypeElement assignedType = GetAssignedType(methodCall);
                            if (assignedType != null && assignedType.FullName != sourceType.FullName) // Not resolved correctly?
                                return false;
                        }
                    }
                }

                ITypeElement type = ResolveExpressionType(resolveResult, binaryExpression);
                if (type != null && type.Is("System.String"))
                {
                    // For ?? and + the operator result depends on the operand types, so the source
                    // type must implicitly convert to String; other operators producing a String
                    // pass without this check.
                    if (binaryExpression is INullCoalescingExpression ||
                        (binaryExpression != null && binaryExpression.BinaryOperator == BinaryOperatorType.Add)) // Problem - overloaded operators can do anything - check parameters to overload!
                    {
                        if (sourceType != null && TypeComparer.HasImplicitConversion(ParserServices.SourceTreeResolver, sourceType, type) == false)
                            return false;
                    }

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Resolves the declared type of the enclosing variable declaration, or the type of an
        /// assignment's left side, and returns null for any other enclosing statement.
        /// </summary>
        private ITypeElement GetAssignedType(IMethodCallExpression methodCall)
        {
            if (methodCall == null)
                return null;

            IElement statement = methodCall.GetParentStatementOrVariable();
            if (statement == null)
                return null;

            IVariableDeclarationStatement varDecl = statement as IVariableDeclarationStatement;
            if (varDecl != null && varDecl.Type != null)
                return varDecl.Type.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;

            IAssignmentStatement assignment = statement as IAssignmentStatement;
            if (assignment != null && assignment.LeftSide != null)
                return assignment.LeftSide.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;

            return null;
        }

        /// <summary>
        /// Returns the right operand when the call is the left operand, otherwise the left operand.
        /// </summary>
        private IExpression GetBinaryExpressionOtherSide(IBinaryOperatorExpression binaryExp, IMethodCallExpression methodCall)
        {
            if (binaryExp == null || methodCall == null)
                return null;

            IExpression rightSide = binaryExp.LeftSide;
            return (rightSide == methodCall) ? binaryExp.RightSide : rightSide;
        }

        private bool IsStringSource(ScopeResolveResult resolveResult, IExpression source, out ITypeElement sourceType)
        {
            sourceType = ResolveExpressionType(resolveResult, source);
            return sourceType != null && sourceType.Is("System.String");
        }

        /// <summary>
        /// Unwraps the method reference so that for x.ToString() the object x is returned rather
        /// than the member access.
        /// </summary>
        private IExpression GetMethodCallSource(IMethodCallExpression methodCall)
        {
            IExpression source = methodCall.Source;
            if (source is IMethodReferenceExpression)
                source = (source as IMethodReferenceExpression).Source;

            return source;
        }

        /// <summary>
        /// The enclosing call may appear as an expression or as a whole statement; both supply the
        /// call's name and its source.
        /// </summary>
        private bool IsStringFormatArgument(IMethodCallExpression methodCall)
        {
            string methodName = null;
            IExpression source = null;

            IMethodCallExpression methodCallParent = methodCall.Parent as IMethodCallExpression;
            if (methodCallParent != null)
            {
                source = methodCallParent.Source;
                methodName = methodCallParent.Name;
            }
            else
            {
                IMethodCallStatement methodCallParentStatement = methodCall.Parent as IMethodCallStatement;
                if (methodCallParentStatement != null)
                {
                    source = methodCallParentStatement.Source;
                    methodName = methodCallParentStatement.Name;
                }
            }

            if (source == null)
                return false;

            if (string.IsNullOrEmpty(methodName))
                return false;

            if (methodName.ToUpper() == "FORMAT")
            {
                if (source is IMethodReferenceExpression)
                    source = (source as IMethodReferenceExpression).Source;

                // Matches the qualifier by name only, case-insensitively, so both String.Format
                // and string.Format are recognised.
                return source != null && source.Name.ToUpper() == "STRING";
            }

            return false;
        }

        /// <summary>
        /// When a scope result is given but has no mapping, null is returned without falling back
        /// to the source tree resolver; the resolver is used only when no scope result is passed.
        /// </summary>
        private ITypeElement ResolveExpressionType(ScopeResolveResult resolveResult, IExpression source)
        {
            ITypeElement sourceType = null;

            if (resolveResult != null)
            {
                ReferenceDeclarationMapping referenceDeclarationMapping = resolveResult.GetReferenceDeclarationMapping();
                if (referenceDeclarationMapping != null)
                    sourceType = referenceDeclarationMapping[source] as ITypeElement;
            }
            else
            {
                sourceType = source.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
            }

            return sourceType;
        }
    }
}
