/*
 * Decides whether an == or != comparison can be rewritten as a string compare. IsAvailable filters
 * the operator and requires both sides. AreValidOperationSideTypes rejects null literals, and
 * IsValidDeclarationType resolves each side and accepts String or Char, falling back to a
 * PrimitiveType mapping. For example name == "x", where name is a string, qualifies, while name ==
 * null does not.
 */
using System;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace FensaRia
{
    public class UseStringCompareHelper : ContentAvailabilityHelperBase
    {
        public override bool IsAvailable(ScopeResolveResult resolveResult, IElement element)
        {
            IRelationalOperationExpression exp = element as IRelationalOperationExpression;
            if (exp == null)
                return false;

            if (exp.RelationalOperator != RelationalOperator.Equal && exp.RelationalOperator != RelationalOperator.NotEqual)
                return false;

            IExpression leftSide = exp.LeftSide;
            IExpression rightSide = exp.RightSide;
            if (leftSide == null || rightSide == null)
                return false;

            return AreValidOperationSideTypes(leftSide, rightSide);
        }

        private bool AreValidOperationSideTypes(IExpression leftSide, IExpression rightSide)
        {
            if (leftSide == null || rightSide == null)
                return false;

            // A null literal on either side fails the check before any type resolution happens.
            if (leftSide is IPrimitiveExpression && ((IPrimitiveExpression)leftSide).IsNullLiteral)
                return false;
            if (rightSide is IPrimitiveExpression && ((IPrimitiveExpression)rightSide).IsNullLiteral)
                return false;

            if (IsValidDeclarationType(leftSide) && IsValidDeclarationType(rightSide))
                return true;

            return false;
        }

        private bool IsValidDeclarationType(IExpression exp)
        {
            if (exp == null)
                return false;

            // Each side is resolved to its type element, and a side that yields no type element
            // fails.
            ITypeElement resolved = ParserServices.SourceTreeResolver.ResolveExpression(exp) as ITypeElement;
            if (resolved == null)
                return false;

            if (resolved.Is("System.String") || resolved.Is("System.Char"))
                return true;

            if (IsValidPrimitiveType(resolved))
                return true;

            return false;
        }

        private bool IsValidPrimitiveType(PrimitiveType primitiveType)
        {
            // Only Char and String count as valid primitive kinds here.
            return primitiveType == PrimitiveType.Char || primitiveType == PrimitiveType.String;
        }

        private bool IsValidPrimitiveType(IElement element)
        {
            if (element == null)
                return false;

            IPrimitiveExpression primitiveExp = element as IPrimitiveExpression;
            if (primitiveExp != null)
                return IsValidPrimitiveType(primitiveExp.PrimitiveType);

            // Non-literal elements are mapped through PrimitiveTypeUtils.ToPrimitiveType and pass
            // only when that mapping yields Char or String.
            return IsValidPrimitiveType(PrimitiveTypeUtils.ToPrimitiveType(element));
        }
    }
}
