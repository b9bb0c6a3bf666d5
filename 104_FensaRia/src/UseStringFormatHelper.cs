/*
 * Decides whether a chain of + or += operations can be turned into a string.Format call.
 * IsAvailable rejects const field initializers and hands the expression to CanApplyStringFormat.
 * That method flattens the chain with GetBinaryExpressionChildren, checks the operands with
 * AreValidChildren, and then rules out certain contexts. The flattened list must have at least
 * three operands and mix string or char literals with other operands, or else hold a char cast,
 * and its operands must not all be constants. For example "Total: " + count + " items" flattens to
 * three operands, two of them string literals, and passes.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;

namespace FensaRia
{
    public partial class UseStringFormatHelper : ContentAvailabilityHelperBase
    {
        private const string STR_SystemString = "System.String";
        private const string STR_SystemInt32 = "System.Int32";

        public override bool IsAvailable(ScopeResolveResult resolveResult, IElement element)
        {
            IBinaryOperatorExpression binaryExp = element as IBinaryOperatorExpression;
            if (binaryExp == null)
                return false;

            // A binary expression that directly initializes a const field must stay a constant
            // expression, which a method call cannot be.
            IFieldElement field = binaryExp.Parent as IFieldElement;
            if (field != null && field.IsConst)
                return false;

            return CanApplyStringFormat(binaryExp);
        }

        /// <summary>
        /// Runs two passes over the flattened operands. The first pass counts string and char
        /// literals through IsValidExpressionType and fails on any other literal, such as the 1 in
        /// "a" + 1 + x, or on an operand whose parent is a type or a member access. The second pass
        /// counts constant operands and returns false when every entry is one, e.g. "a" + NAME +
        /// "b" where NAME is const. Null entries are skipped by both passes but still count in
        /// children.Count.
        /// </summary>
        private bool AreValidChildren(List<IExpression> children, out int stringTypesCount)
        {
            stringTypesCount = 0;
            if (children == null || children.Count == 0)
                return false;

            int localStringTypesCount = 0;
            for (int i = 0; i < children.Count; i++)
            {
                IExpression exp = children[i];
                if (exp != null)
                {
                    if (!IsValidExpressionType(exp, ref localStringTypesCount))
                        return false;

                    if (!IsValidParent(exp))
                        return false;
                }
            }
            // The count is copied out only after the first pass finishes, so an early false leaves
            // stringTypesCount at zero.
            stringTypesCount = localStringTypesCount;

            int constDeclarations = 0;
            for (int i = 0; i < children.Count; i++)
            {
                IExpression exp = children[i];
                if (exp != null)
                {
                    if (IsConstReference(exp))
                        constDeclarations++;
                }
            }

            return !(constDeclarations == children.Count);
        }

        /// <summary>
        /// Reports whether any operand is a cast whose target type resolves to System.Char, as in
        /// (char)code. This lets a chain without string or char literals still qualify.
        /// </summary>
        private bool ContainsCharTypeCast(List<IExpression> children)
        {
            if (children == null || children.Count == 0)
                return false;

            for (int i = 0; i < children.Count; i++)
            {
                ITypeCastExpression typeCast = children[i] as ITypeCastExpression;
                if (typeCast != null && typeCast.TypeReference != null)
                {
                    ITypeElement type = typeCast.TypeReference.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
                    if (type != null && type.FullName == "System.Char")
                        return true;
                }
            }

            return false;
        }

        private bool CanApplyStringFormat(IBinaryOperatorExpression binaryExp)
        {
            if (binaryExp == null)
                return false;

            if (!IsValidBinaryOperator(binaryExp, false))
                return false;

            List<IExpression> children = GetBinaryExpressionChildren(binaryExp);
            if (children == null)
                return false;

            // A chain with fewer than three operands, such as "a" + x, is left alone.
            if (children.Count < 3)
                return false;

            int stringTypesCount;
            if (!AreValidChildren(children, out stringTypesCount))
                return false;

            // A chain made only of string or char literals, e.g. "a" + 'b' + "c", is rejected.
            if (children.Count == stringTypesCount)
                return false;

            // When a chain has no string or char literal at all, e.g. a + b + c, a char cast is
            // the only way it can still qualify.
            if (stringTypesCount == 0 && !ContainsCharTypeCast(children))
                return false;

            // The chain is rejected when it sits inside a switch case, directly in a constructor
            // initializer, or anywhere below a method declaration.
            if (binaryExp.GetParent(LanguageElementType.SwitchCase) != null)
                return false;

            if (binaryExp.Parent is ConstructorInitializer)
                return false;

            if (binaryExp.GetParent(LanguageElementType.MethodDeclaration) != null)
                return false;

            if (IsAlreadyInsideStringFormatCall(binaryExp))
                return false;

            return true;
        }

        /// <summary>
        /// Flattens a nested chain of + and += into its operands in child order. Each expression
        /// child that is itself an addition is expanded recursively, while any other binary
        /// operation, such as a * b, is kept whole as one operand. Tracing (("a" + x) + "b"): the
        /// left child is an addition and expands to "a" and x, then "b" is appended, giving ["a",
        /// x, "b"]. Children that are not expressions are skipped.
        /// </summary>
        private List<IExpression> GetBinaryExpressionChildren(IBinaryOperatorExpression exp)
        {
            List<IExpression> result = new List<IExpression>();
            if (exp == null)
                return result;

            // A binary expression with no children is returned as its own single operand.
            if (exp.Children.Count == 0 || exp == null)
            {
                result.Add(exp);
                return result;
            }

            for (int i = 0; i < exp.Children.Count; i++)
            {
                IExpression curExp = exp.Children[i] as IExpression;
                if (curExp != null)
                {
                    if (curExp is IBinaryOperatorExpression)
                    {
                        IBinaryOperatorExpression binExp = (IBinaryOperatorExpression)curExp;
                        if (binExp.BinaryOperator != BinaryOperatorType.Add && binExp.BinaryOperator != BinaryOperatorType.AssignAdd)
                        {
                            result.Add(curExp);
                        }
                        else
                        {
                            // In Visual Basic, "+" between two Int32 values is numeric addition,
                            // so that pair is kept as one operand and the scan moves on.
                            if (ParserServices.LanguageService.IsInVisualBasic(binExp) && binExp.Name == "+")
                            {
                                IExpression leftSide = binExp.LeftSide;
                                IExpression rightSide = binExp.RightSide;
                                IElement leftElement = leftSide.Resolve(Resolver);
                                IElement rightElement = rightSide.Resolve(Resolver);
                                if (leftElement != null && rightElement != null && leftElement.FullName == STR_SystemInt32 && rightElement.FullName == STR_SystemInt32)
                                {
                                    result.Add(curExp);
                                    continue;
                                }
                            }
                            result.AddRange(GetBinaryExpressionChildren((IBinaryOperatorExpression)curExp));
                        }
                    }
                    else
                    {
                        result.Add(curExp);
                    }
                }
            }

            return result;
        }

        private bool IsValidAssignmentType(IBinaryOperatorExpression exp)
        {
            if (exp == null)
                return false;

            IElement assignment = exp.GetParent(LanguageElementType.AssignmentStatement);
            if (assignment != null)
            {
                IElementReferenceExpression elementReference = ((IAssignmentStatement)assignment).LeftSide as IElementReferenceExpression;
                return IsValidExpressionType(elementReference, false);
            }

            assignment = exp.GetParent(LanguageElementType.VariableDeclarationStatement);
            if (assignment is IVariableDeclarationStatement)
            {
                ITypeReferenceExpression typeReference = ((IVariableDeclarationStatement)assignment).Type;
                if (typeReference != null)
                {
                    typeReference = typeReference.GetElementType();
                    return IsValidExpressionType(typeReference, false);
                }
            }

            assignment = exp.GetParent(LanguageElementType.ReturnStatement);
            if (assignment != null)
            {
                IMemberElement member = exp.ParentMember;
                if (member is IHasType)
                {
                    ITypeReferenceExpression typeReference = ((IHasType)member).Type;
                    if (typeReference != null)
                    {
                        typeReference = typeReference.GetElementType();
                        return IsValidExpressionType(typeReference, false);
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Add and AssignAdd always pass. CanApplyStringFormat passes false for
        /// checkOtherBinaryTypes, so for that caller every other operator fails.
        /// </summary>
        private bool IsValidBinaryOperator(IBinaryOperatorExpression exp, bool checkOtherBinaryTypes)
        {
            if (exp == null)
                return false;

            BinaryOperatorType opType = exp.BinaryOperator;
            if (opType == BinaryOperatorType.Add || opType == BinaryOperatorType.AssignAdd)
                return true;

            if (checkOtherBinaryTypes)
            {
                IExpression leftSide = exp.LeftSide;
                IExpression rightSide = exp.RightSide;
                if (leftSide == null || rightSide == null)
                    return false;

                ITypeElement leftType = leftSide.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
                ITypeElement rightType = rightSide.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
                if (leftType != null && leftType.FullName == STR_SystemString)
                    return false;
                if (rightType != null && rightType.FullName == STR_SystemString)
                    return false;

                return true;
            }

            return false;
        }

        private bool IsValidExpressionType(IExpression exp, bool defaultResult)
        {
            int stringTypeReferencesCount = 0;
            return IsValidExpressionType(exp, ref stringTypeReferencesCount, defaultResult);
        }

        private bool IsValidExpressionType(IExpression exp, ref int stringTypeReferencesCount)
        {
            return IsValidExpressionType(exp, ref stringTypeReferencesCount, true);
        }

        /// <summary>
        /// A literal counts toward stringTypeReferencesCount only when it is a char or string, and
        /// any other literal returns false. Non-literal expressions, such as references and calls,
        /// are not inspected and return defaultResult. The ref overload passes true, so in
        /// AreValidChildren every non-literal operand is accepted here.
        /// </summary>
        private bool IsValidExpressionType(IExpression exp, ref int stringTypeReferencesCount, bool defaultResult)
        {
            if (exp == null)
                return false;

            if (exp is IPrimitiveExpression)
            {
                if (IsValidPrimitiveExpression(exp as IPrimitiveExpression))
                {
                    stringTypeReferencesCount += 1;
                }
                else
                {
                    return false;
                }
            }

            return defaultResult;
        }

        private bool IsValidPrimitiveExpression(IPrimitiveExpression exp)
        {
            if (exp == null)
                return false;
            return exp != null && (exp.PrimitiveType == PrimitiveType.Char || exp.PrimitiveType == PrimitiveType.String);
        }

        /// <summary>
        /// Counts as constant a string or char literal, or a reference whose declaration is a const
        /// element. Numeric literals and other expressions, such as method calls, do not count.
        /// </summary>
        private bool IsConstReference(IExpression exp)
        {
            if (exp == null)
                return false;

            if (exp is IPrimitiveExpression)
                return IsValidPrimitiveExpression(exp as IPrimitiveExpression);

            if (!(exp is IElementReferenceExpression))
                return false;

            return (exp.GetDeclaration(false) is IConstElement);
        }

        /// <summary>
        /// An operand must have a parent, and that parent may not be a type element or a member
        /// access expression; otherwise AreValidChildren fails the whole chain.
        /// </summary>
        private bool IsValidParent(IElement element)
        {
            if (element == null)
                return false;
            IElement parent = element.Parent;
            if (parent == null)
                return false;
            if (parent is ITypeElement || parent is IMemberAccessExpression)
                return false;

            return true;
        }

        /// <summary>
        /// Shorthand for the source tree resolver, used to resolve both sides of a Visual Basic
        /// addition.
        /// </summary>
        private ISourceTreeResolver Resolver
        {
            get { return ParserServices.SourceTreeResolver; }
        }
    }
}
