/*
 * Decides whether an if/else statement can be compressed into a ternary expression. IsAvailable
 * requires an else branch and then hands the statement to AreValidStatementNodes. That method
 * takes each branch's code children with comments removed and requires exactly one statement per
 * branch. AreValidNodesContent then accepts only matching pairs: two assignments or
 * increments/decrements, which go on to AreValidAssignments; two returns; or two calls with the
 * same name, argument count and qualifiers. The nullable and null-literal helpers reject pairs
 * where a null literal would meet a non-nullable value or a nullable target.
 */
using System.ComponentModel.Design;
using System.Collections.Generic;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;

namespace FensaRia {
    partial class CompressToTernaryExpression : ContentAvailabilityHelperBase {
        #region interface
        /// <summary>
        /// Returns false for null, for non-if elements and for an if without an else; otherwise the
        /// branch contents decide.
        /// </summary>
        public override bool IsAvailable(ScopeResolveResult resolveResult, IElement element) {
            IIfStatement ifStatement = element as IIfStatement;

            if (ifStatement == null)
                return false;

            if (!ifStatement.HasElseStatement)
                return false;

            if (ifStatement.ElementType == LanguageElementType.AssignmentStatement)
                return false;

            return AreValidStatementNodes(resolveResult, ifStatement);
        }
        #endregion interface

        #region helper methods
        /// <summary>
        /// True when the value is the null literal and the target is declared nullable, such as "x
        /// = null" with x declared int?. Callers reject that pair.
        /// </summary>
        private bool AreNullableAssignmentExpressions(IExpression leftSide, IExpression expression) {
            if (leftSide == null || expression == null) {
                return false;
            }

            if (IsNullExpression(expression) && HasNullableType(leftSide)) {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Flags a null literal paired with null or with a non-nullable primitive, such as null and
        /// 5; C# gives such a ternary no common type. Always false when the language service
        /// reports Basic.
        /// </summary>
        private bool AreNullExpressionAndBuiltInType(IExpression ifExpr, IExpression elseExpr) {
            if (ifExpr == null || elseExpr == null)
                return false;

            if (ParserServices.LanguageService.IsBasic)
                return false;

			// Checked in both directions, so the order of the branches does not matter.
			if (IsNullExpression(ifExpr)) {
                if (IsNullExpression(elseExpr) || IsNotNullablePrimitiveType(elseExpr))
                    return true;
			}

            if (IsNullExpression(elseExpr)) {
                if (IsNullExpression(ifExpr) || IsNotNullablePrimitiveType(ifExpr))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true when either element is not an assignment statement, so only two plain
        /// assignments are checked further. It rejects null assigned to a nullable target in either
        /// branch, as well as a null/primitive mix.
        /// </summary>
        private bool AreValidAssignmentsExpressions(IElement ifAssignment, IElement elseAssignment) {
            if (!(ifAssignment is IAssignmentStatement) || !(elseAssignment is IAssignmentStatement)) {
                return true;
            }

            IExpression ifExpression = GetAssignmentExpression(ifAssignment);
            IExpression elseExpression = GetAssignmentExpression(elseAssignment);
            if (ifExpression == null || elseExpression == null)
                return false;

            // Only the if-branch target is used for both nullable checks.
            IExpression leftSide = ((IAssignmentStatement)ifAssignment).LeftSide;
            if (AreNullableAssignmentExpressions(leftSide, ifExpression)) {
                return false;
            }

            if (AreNullableAssignmentExpressions(leftSide, elseExpression)) {
                return false;
            }

            if (AreNullExpressionAndBuiltInType(ifExpression, elseExpression)) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Requires both targets to have the same name and passes their qualifiers to
        /// CodeHelper.CheckQualifiers. For x++, the target is x.
        /// </summary>
        private bool AreValidAssignmentsNames(IElement ifAssignment, IElement elseAssignment) {
            if (ifAssignment == null || elseAssignment == null)
                return false;

            IExpression ifExpression = GetAssignmentLeftExpression(ifAssignment);
            IExpression elseExpression = GetAssignmentLeftExpression(elseAssignment);
            if (ifExpression == null || elseExpression == null)
                return false;

            if (ifExpression.Name != elseExpression.Name)
                return false;

            return CodeHelper.CheckQualifiers(ifExpression as IWithSource, elseExpression as IWithSource);
        }

        /// <summary>
        /// Accepts only same-kind pairs: assignments or increments, returns, or method calls. Mixed
        /// kinds, such as a return against an assignment, give false.
        /// </summary>
        private bool AreValidNodesContent(ScopeResolveResult resolveResult, IElement ifNode, IElement elseNode) {
            if (ifNode == null || elseNode == null)
                return false;

            if (NodeIsAssignment(ifNode) && NodeIsAssignment(elseNode)) {
                return AreValidAssignments(resolveResult, ifNode, elseNode);
            } else if (ifNode is IReturnStatement && elseNode is IReturnStatement) {
				IExpression ifExpressionison = ((IReturnStatement)ifNode).Expression;
				IExpression elseExpressionison = ((IReturnStatement)elseNode).Expression;

                if (ifExpressionison != null && elseExpressionison != null) {
                    // If either branch returns null and the member containing the return has a
                    // nullable type, the pair is rejected.
                    if (IsNullExpression(ifExpressionison) || IsNullExpression(elseExpressionison)) {
						if (HasNullableType(ifExpressionison.ParentMember as IHasType))
							return false;
            }

                    // Reached when no null is involved or the member type is not nullable. Returns
                    // without an expression fall through to false.
                    return true;
                }
            } else if (ifNode is IMethodCallStatement && elseNode is IMethodCallStatement) {
                IMethodCallStatement ifMethodCall = (IMethodCallStatement)ifNode;
                IMethodCallStatement elseMethodCall = (IMethodCallStatement)elseNode;
                
				string ifMethodCallName = GetMethodCallName(ifMethodCall);
				string elseMethodCallName = GetMethodCallName(elseMethodCall);

                // Names, argument counts and qualifier chains must agree; argument values are not
                // compared.
                return ifMethodCallName == elseMethodCallName && ifMethodCall.Arguments.Count == elseMethodCall.Arguments.Count && CheckQualifiers(ifMethodCall, elseMethodCall);
            }


            return false;
        }

        /// <summary>
        /// Walks both qualifier chains in step, comparing names at each level and then moving to
        /// Source. Levels that are method calls must both be calls with equal argument counts.
        /// Example: a.Foo(1) against b.Foo(2) matches at Foo, then fails on a against b. After 100
        /// levels it returns true.
        /// </summary>
        private bool CheckQualifiers(IWithSource ifQualifier, IWithSource elseQualifier) {
            for (int i = 0; i < 100; i++) {
                if (ifQualifier == null && elseQualifier == null)
                    return true;

                if (ifQualifier != null && elseQualifier == null)
                    return false;

                if (ifQualifier == null && elseQualifier != null)
                    return false;

                if (ifQualifier.Name != elseQualifier.Name)
                    return false;

                IMethodCallExpression firstMethodCall = ifQualifier as IMethodCallExpression;
                IMethodCallExpression secondMethodCall = elseQualifier as IMethodCallExpression;
                ifQualifier = ifQualifier.Source as IWithSource;
                elseQualifier = elseQualifier.Source as IWithSource;

                if (firstMethodCall != null || secondMethodCall != null) {
                    if (firstMethodCall != null && secondMethodCall == null)
                        return false;

                    if (firstMethodCall == null && secondMethodCall != null)
                        return false;

                    // Counts are compared only when both argument lists exist.
                    if (firstMethodCall.Arguments != null && secondMethodCall.Arguments != null && firstMethodCall.Arguments.Count != secondMethodCall.Arguments.Count)
                        return false;
                }

            }

            return true;
        }

        private bool AreValidStatementNodes(ScopeResolveResult resolveResult, IIfStatement ifStatement) {
            if (ifStatement == null)
                return false;

            // Only an else element that is an IElseStatement is accepted.
            IElseStatement elseStatement = ifStatement.ElseStatement as IElseStatement;
            if (elseStatement == null)
                return false;

            IElementCollection ifNodes = GetCodeChildren(ifStatement);
            IElementCollection elseNodes = GetCodeChildren(elseStatement);

            // Each branch must hold exactly one non-comment statement; empty or multi-statement
            // branches are rejected.
            if (ifNodes.Count != 1 || elseNodes.Count != 1)
                return false;

            return AreValidNodesContent(resolveResult, ifNodes[0], elseNodes[0]);
        }

        /// <summary>
        /// Returns the assigned value of an assignment statement or the operand of a unary operator
        /// expression; any other element gives null.
        /// </summary>
        private IExpression GetAssignmentExpression(IElement assignment) {
            if (assignment == null)
                return null;

            if (assignment is IAssignmentStatement)
                return ((IAssignmentStatement)assignment).Expression;
			else if (assignment is IUnaryOperatorExpression) {
                return ((IUnaryOperatorExpression)assignment).Expression;
			}

            return null;
        }

        /// <summary>
        /// Returns x for "x = ...", for a statement whose first child is a unary operator such as
        /// x++, and for a bare unary operator expression.
        /// </summary>
        private IExpression GetAssignmentLeftExpression(IElement assignment) {
            if (assignment == null)
                return null;

            if (assignment is IAssignmentStatement)
                return ((IAssignmentStatement)assignment).LeftSide;
			else if (assignment is IStatement) {
                //  Will support hypothetical `Statement > UnaryOperatorExpression`, found in Incremented assignment ( i++ ).
                IElement unaryOperator = assignment.Children[0];
                if (unaryOperator is IUnaryOperatorExpression)
                    return ((IUnaryOperatorExpression)unaryOperator).Expression;
            } else if (assignment is IUnaryOperatorExpression) {
                return ((IUnaryOperatorExpression)assignment).Expression;
			}

            return null;
        }

        /// <summary>
        /// Comments are left out so that a commented branch still counts as a single statement. The
        /// element's own children are not changed.
        /// </summary>
        private IElementCollection GetCodeChildren(IElement element) {
            if (element == null)
                return IElementCollection.Empty;

            IElementCollection codeChildren = new IElementCollection();
            foreach (IElement child in element.CodeChildren) {
				if (!(child is Comment))
					codeChildren.Add(child);
            }

            return codeChildren;
        }

        /// <summary>
        /// Falls back to the first child's name when the statement's own name is empty; a null call
        /// yields the empty string.
        /// </summary>
        private string GetMethodCallName(IMethodCallStatement methodCall) {
            string methodName = string.Empty;
            if (methodCall == null)
                return methodName;

            methodName = methodCall.Name;
            if (string.IsNullOrEmpty(methodName) && methodCall.Children.Count > 0) {
                methodName = methodCall.Children[0].Name;
            }

            return methodName;
        }

        /// <summary>
        /// Looks up the expression's declaration and defers to the declaration overload; an
        /// expression without a typed declaration gives false.
        /// </summary>
        private bool HasNullableType(IExpression exp) {
            if (exp == null)
                return false;

            IHasType declaration = exp.GetDeclaration(false) as IHasType;
            return HasNullableType(declaration);
        }

        /// <summary>
        /// Nullable when the type reference is marked nullable, such as int?, or resolves to
        /// System.Nullable or System.Nullable`1. An unresolved type counts as not nullable.
        /// </summary>
        private bool HasNullableType(IHasType declaration) {
            if (declaration == null)
                return false;

            ITypeReferenceExpression declarationType = declaration.Type;
            if (declarationType == null)
                return false;

            if (declarationType.IsNullable)
                return true;

            ITypeElement resolvedType = declarationType.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
            if (resolvedType == null)
                return false;

            if (resolvedType.FullName == "System.Nullable" || resolvedType.FullName == "System.Nullable`1") {
                return true;
            }

            return false;
        }

        private bool IsNullExpression(IExpression expression) {
            if (expression == null)
                return false;

            return expression is IPrimitiveExpression && ((IPrimitiveExpression)expression).PrimitiveType == PrimitiveType.Null;
        }

        /// <summary>
        /// Resolves the expression to a type and maps it to a primitive kind. An expression
        /// resolving to int yields true; one resolving to string, or one that does not resolve,
        /// yields false.
        /// </summary>
        private bool IsNotNullablePrimitiveType(IExpression expression) {
            if (expression == null)
                return false;


            ITypeElement elementType = expression.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
            if(elementType == null) 
                return false;

            DevExpress.CodeRush.StructuralParser.PrimitiveType elementPrimitiveType = DevExpress.CodeRush.StructuralParser.PrimitiveTypeUtils.ToPrimitiveType(elementType);
            // Null, None, Object and String are excluded because they allow null or cannot be classified
            // as a primitive.
            if (elementPrimitiveType == PrimitiveType.Null || elementPrimitiveType == PrimitiveType.None || elementPrimitiveType == PrimitiveType.Object || elementPrimitiveType == PrimitiveType.String)
                return false;

            return true;
        }

        /// <summary>
        /// True for assignment statements and for statements whose single child is an increment or
        /// decrement, such as i++ or --i.
        /// </summary>
        private bool NodeIsAssignment(IElement node) {
            if (node == null)
                return false;

            if (node is IAssignmentStatement)
                return true;

			if (node is IStatement && node.Children.Count == 1) {
				IElement unaryOp = node.Children[0];
				if (unaryOp is IUnaryIncrementExpression || unaryOp is IUnaryDecrementExpression)
					return true;
			}

            return false;
        }
        #endregion helper methods
    }
}
