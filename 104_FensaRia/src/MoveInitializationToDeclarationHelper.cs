/*
 * Decides whether a local variable's first plain assignment could be merged into its declaration.
 * IsAvailable accepts either the declaration or the assigned reference and pairs the variable with
 * its first assignment. It then runs IsValidVariable and IsValidAssignment. Finally,
 * ConstainsUsedReferences checks that nothing the right-hand side depends on is declared or
 * referenced between the declaration and that assignment. Lookups use the ScopeResolveResult
 * mappings when they are available and otherwise fall back to parser calls such as
 * FindAllReferences and GetDeclaration; the class keeps no state between calls.
 */
using System;
using System.Collections.Generic;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Common;

namespace FensaRia {
    public class MoveInitializationToDeclarationHelper : ContentAvailabilityHelperBase {
        /// <summary>
        /// The element may be either a variable declaration or a reference expression, and both
        /// paths end with a variable and a candidate assignment. The result is true when an
        /// assignment sits directly after the declaration, or when no dependency of its right-hand
        /// side falls between the two.
        /// </summary>
        public override bool IsAvailable(ScopeResolveResult resolveResult, IElement element) {
            IVariableDeclarationStatement variable = element as IVariableDeclarationStatement;
            IElementReferenceExpression reference = element as IElementReferenceExpression;

            if (variable == null && reference == null) {
                return false;
            }

            IAssignmentStatement assignment = null;

            if (variable != null) {
                if(!variable.IsLocal) {
                    return false;
                }
                // Only the enclosing assignment of the variable's first reference is considered,
                // which may not be an assignment to the variable at all; IsValidAssignment rejects
                // that case.
                assignment = GetAssignmentStatement(resolveResult, variable);
            }
            else {
                // Starting from a reference, the assignment counts only when the reference is its
                // left side, and the variable is then resolved from that reference.
                assignment = GetAssignmentStatement(reference);
                variable = reference.GetDeclaration(false) as IVariableDeclarationStatement;
            }

            if (!IsValidVariable(resolveResult, variable)) {
                return false;
            }

            if(!IsValidAssignment(variable, assignment)) {
                return false;
            }

            // The name range is preferred, and the whole range's start is used when the name range
            // is empty.
            TextPoint endPoint = assignment.FirstNameRange.Start;

            if(endPoint.IsEmpty) {
                endPoint = assignment.FirstRange.Start;
            }

            // An assignment that is the declaration's next sibling and matches by name range has
            // nothing in between, so the dependency scan is skipped.
            IAssignmentStatement nextAssignment = variable.NextSibling as IAssignmentStatement;

            if(nextAssignment != null && nextAssignment.FirstNameRange == assignment.FirstNameRange) {
                return true;
            }

            // The span runs from the end of the variable's name to the start of the assignment, so
            // code inside it would be skipped over if the assignment moved up into the
            // declaration.
            TextRange filterRange = new TextRange(variable.FirstNameRange.End, endPoint);

            return !ConstainsUsedReferences(assignment, filterRange);
        }

        /// <summary>
        /// Recursively adds every element reference and method reference in the subtree, the root
        /// included, visiting parents before children.
        /// </summary>
        void CollectReferenceExpressions(List<IExpression> list, IElement element) {
            if (list == null || element == null) {
                return;
            }

            if (element is IElementReferenceExpression) {
                list.Add(element as IElementReferenceExpression);
            }
            else if (element is IMethodReferenceExpression) {
                list.Add(element as IMethodReferenceExpression);
            }

            IElementCollection children = element.Children;

            for (int i = 0; i < children.Count; i++) {
                IElement child = children[i];

                CollectReferenceExpressions(list, child);
            }
        }

        /// <summary>
        /// For example, with "int x; int y = 5; x = y + 1;", the right side references y, whose
        /// declaration starts inside the span, so the result is true and the action is unavailable.
        /// </summary>
        bool ConstainsUsedReferences(IAssignmentStatement assignment, TextRange filterRange) {
            if (assignment == null) {
                return false;
            }

            // A literal right side depends on nothing, so it can always be moved.
            if (assignment.Expression is IPrimitiveExpression) {
                return false;
            }

            List<IExpression> references = new List<IExpression>();
            CollectReferenceExpressions(references, assignment.Expression);

            if(references.Count == 0) {
                return false;
            }

            // The first test catches dependencies declared inside the span; the loop below catches
            // dependencies that are only used, such as assigned, inside it.
            List<IElement> declarations = GetDeclarationsForExpressions(references);
            List<IElement> filteredElements = FilterElementsByRange(declarations, filterRange);

            if (filteredElements.Count > 0) {
                return true;
            }

            // Searches within the assignment's parent member; any reference to a dependency whose
            // name starts inside the span blocks the move.
            foreach (IElement element in declarations) {
                IElementCollection allReferences = element.FindAllReferences(assignment.ParentMember);

                if (allReferences != null) {
                    foreach (IElement usedReference in allReferences) {
                        TextRange nameRange = usedReference.FirstNameRange;

                        if (filterRange.Contains(nameRange.Start.Line, nameRange.Start.Offset)) {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Compares two literals by the string form of their values, so 0 and 0 both give "0" and
        /// match. Null literals only match each other, and a literal with a null value never
        /// matches.
        /// </summary>
        bool ExpressionsAreEqual(IPrimitiveExpression first, IPrimitiveExpression second) {
            if (first == null || second == null) {
                return false;
            }

            if (first.PrimitiveType == PrimitiveType.Null || second.PrimitiveType == PrimitiveType.Null) {
                return first.PrimitiveType == second.PrimitiveType;
            }

            object firstValue = first.Value;
            object secondValue = second.Value;

            if (firstValue == null || secondValue == null) {
                return false;
            }

            return firstValue.ToString() == secondValue.ToString();
        }

        /// <summary>
        /// Two references match when their names are equal and either neither has a source or both
        /// sources end in the same last name segment.
        /// </summary>
        bool ExpressionsAreEqual(IElementReferenceExpression first, IElementReferenceExpression second) {
            if (first == null || second == null) {
                return false;
            }

            if (first.Name == second.Name) {
                IExpression firstSource = first.Source;
                IExpression secondSource = second.Source;

                if (firstSource == null && secondSource == null) {
                    return true;
                }

                if (firstSource != null && secondSource != null) {
                    string firstSourceName = GetSourceExpressionName(firstSource);
                    string secondSourceName = GetSourceExpressionName(secondSource);

                    return firstSourceName == secondSourceName;
                }
            }

            return false;
        }

        /// <summary>
        /// Keeps the elements whose start lies inside the span. A non-local variable declaration is
        /// kept wherever it is, so the right side is counted as dependent whenever it reads one,
        /// unless the span is empty.
        /// </summary>
        List<IElement> FilterElementsByRange(List<IElement> elements, TextRange filterRange) {
            List<IElement> result = new List<IElement>();

            if(elements == null || elements.Count == 0 || filterRange == TextRange.Empty) {
                return result;
            }

            for (int i = 0; i < elements.Count; i++) {
                IElement container = elements[i];

                if (container != null) {
                    IVariableDeclarationStatement variable = container as IVariableDeclarationStatement;

                    // Non-local declarations skip the position test entirely.
                    if(variable != null && !variable.IsLocal) {
                        result.Add(container);

                        continue;
                    }

                    TextPoint containerStartPoint = container.FirstNameRange.Start;

                    if(containerStartPoint.IsEmpty) {
                        containerStartPoint = container.FirstRange.Start;
                    }

                    if(filterRange.Contains(containerStartPoint.Line, containerStartPoint.Offset)) {
                        result.Add(container);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns null unless the reference is the exact left-side object of its parent
        /// assignment; a reference used on the right side does not count.
        /// </summary>
        IAssignmentStatement GetAssignmentStatement(IElementReferenceExpression reference) {
            if (reference == null) {
                return null;
            }

            IAssignmentStatement assignment = reference.Parent as IAssignmentStatement;

            if (assignment == null) {
                return null;
            }

            IExpression assignee = assignment.LeftSide;

            if (assignee == null) {
                return null;
            }

            if (assignee != reference) {
                return null;
            }

            return assignment;
        }

        /// <summary>
        /// When a resolve result is given but provides no mapping, allReferences stays null and the
        /// method returns null instead of falling back to FindAllReferences.
        /// </summary>
        IAssignmentStatement GetAssignmentStatement(ScopeResolveResult resolveResult, IVariableDeclarationStatement variable) {
            if(variable == null) {
                return null;
            }

            IElementCollection allReferences = null;

            if (resolveResult != null) {
                DeclarationReferencesMapping map = resolveResult.GetDeclarationReferencesMapping();

                if(map != null) {
                    allReferences = map[variable];
                }
            }
            else {
                allReferences = variable.FindAllReferences(variable.ParentMember);
            }

            if(allReferences == null || allReferences.Count == 0) {
                return null;
            }

            // Takes the first reference returned and climbs to its nearest enclosing assignment
            // statement, which may belong to another variable.
            return allReferences[0].GetParent(LanguageElementType.AssignmentStatement) as IAssignmentStatement;
        }

        /// <summary>
        /// Resolves each expression to its declaration; unresolved and null expressions are
        /// dropped, and duplicates are kept.
        /// </summary>
        List<IElement> GetDeclarationsForExpressions(List<IExpression> expressions) {
            List<IElement> result = new List<IElement>();

            if(expressions == null) {
                return result;
            }

            for (int i = 0; i < expressions.Count; i++) {
                IExpression expression = expressions[i];

                if (expression != null) {
                    IElement declaration = expression.GetDeclaration(false);

                    if (declaration != null) {
                        result.Add(declaration);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the part of the name after the last type access operator. For example, if the
        /// operator is ".", then "System.Guid" becomes "Guid" and can match a plain "Guid".
        /// </summary>
        string GetSourceExpressionName(IExpression exp) {
            if (exp == null) {
                return string.Empty;
            }

            string name = exp.Name;
            string typeAccessOperator = DevExpress.CodeRush.StructuralParser.ParserServices.LanguageService.TypeAccessOperator;

            int lastTypeAccessOperator = name.LastIndexOf(typeAccessOperator);

            // Index 0 is excluded, so a name that begins with the operator is returned unchanged.
            if(lastTypeAccessOperator > 0) {
                name = name.Substring(lastTypeAccessOperator + typeAccessOperator.Length);
            }

            return name;
        }

        /// <summary>
        /// True when the initializer equals what DefaultValueGenerator produces for the variable's
        /// resolved type, so a default-valued declaration is treated as having no initializer.
        /// </summary>
        bool IsDefaultInitialization(ScopeResolveResult resolveResult, IVariableDeclarationStatement variable, IExpression exp) {
            if (variable == null || exp == null) {
                return false;
            }

            // The base type of the declared type reference is preferred, and the type reference
            // itself is used when there is no base type.
            ITypeReferenceExpression typeReference = variable.Type.BaseType;

            if (typeReference == null) {
                typeReference = variable.Type;
            }

            if(typeReference == null) {
                return false;
            }

            ITypeElement referencedType = null;

            if(resolveResult != null) {
                ReferenceDeclarationMapping map = resolveResult.GetReferenceDeclarationMapping();

                if(map != null) {
                    referencedType = map[typeReference] as ITypeElement;
                }
            }

            if (referencedType == null) {
                referencedType = typeReference.GetDeclaration(false) as ITypeElement;
            }

            // referencedType may still be null here if neither the mapping nor GetDeclaration
            // resolved it.
            Expression defaultValue = DevExpress.CodeRush.StructuralParser.CodeAnalysis.DefaultValueGenerator.GetDefaultInitializerForType(referencedType);

            // Only a literal compared with a literal, or a reference compared with a reference,
            // can match; any other mix returns false.
            if(defaultValue is IPrimitiveExpression && exp is IPrimitiveExpression) {
                return ExpressionsAreEqual(exp as IPrimitiveExpression, defaultValue as IPrimitiveExpression);
            }
            else if(defaultValue is IElementReferenceExpression && exp is IElementReferenceExpression) {
                return ExpressionsAreEqual(exp as IElementReferenceExpression, defaultValue as IElementReferenceExpression);
            }

            return false;
        }

        /// <summary>
        /// True when the element appears among its parent's Children but not among the parent's
        /// CodeChildren.
        /// </summary>
        bool IsDetailNode(IElement element) {
            if (element == null) {
                return false;
            }

            IElement parent = element.Parent;

            if (parent == null) {
                return false;
            }

            IElementCollection undesirableChildElements = new IElementCollection();

            foreach (IElement container in parent.Children) {
                bool containerIsDesired = false;

                foreach (IElement desirableElement in parent.CodeChildren) {
                    if (container == desirableElement) {
                        containerIsDesired = true;

                        break;
                    }
                }

                if (!containerIsDesired) {
                    undesirableChildElements.Add(container);
                }
            }

            return undesirableChildElements.Contains(element);
        }

        /// <summary>
        /// Walks up from the element's parent to the nearest member or anonymous method and returns
        /// null if there is none, which limits reference searches to that body.
        /// </summary>
        IElement GetReferencesScope(IElement element) {
             IElement parent = element.Parent;

            do {
                if(parent == null || parent is IMemberElement || parent is IAnonymousMethodExpression) {
                    break;
                }

                parent = parent.Parent;
            }
            while(parent != null);

            return parent;
        }

        /// <summary>
        /// Accepts only a plain "=" assignment to the variable by name, in the same scope, that is
        /// the variable's first referencing assignment, with an unqualified left side and a right
        /// side that passes the active-reference check.
        /// </summary>
        bool IsValidAssignment(IVariableDeclarationStatement variable, IAssignmentStatement assignment) {
            if (variable == null || assignment == null || assignment.LeftSide == null) {
                return false;
            }

            // Compound operators such as += read the old value, so they cannot become an
            // initializer.
            if(assignment.AssignmentOperator != AssignmentOperatorType.Assign) {
                return false;
            }

            if (variable.Name != assignment.LeftSide.Name) {
                return false;
            }

            // The parents are compared by range rather than by identity, using the name range or,
            // when that is empty, the full range.
            IElement variableScope = variable.Parent;
            IElement assignmentScope = assignment.Parent;

            if(variableScope == null || assignmentScope == null) {
                return false;
            }

            TextRange variableScopeRange = variableScope.FirstNameRange;

            if (variableScopeRange.IsEmpty) {
                variableScopeRange = variableScope.FirstRange;
            }

            TextRange assignmentScopeRange = assignmentScope.FirstNameRange;

            if (assignmentScopeRange.IsEmpty) {
                assignmentScopeRange = assignmentScope.FirstRange;
            }

            if (variableScopeRange != assignmentScopeRange) {
                return false;
            }

            // References are searched in the enclosing member or anonymous method, so the first
            // one found decides which assignment comes first.
            IElementCollection allReferences = variable.FindAllReferences(GetReferencesScope(variable));

            if (allReferences == null || allReferences.Count == 0) {
                return false;
            }

            // The candidate must be the enclosing assignment of this first reference, so a later
            // reassignment is rejected.
            IAssignmentStatement firstAssignment = allReferences[0].GetParent(LanguageElementType.AssignmentStatement) as IAssignmentStatement;

            if (firstAssignment == null) {
                return false;
            }

            TextRange assignRange = assignment.FirstNameRange;

            if (assignRange.IsEmpty) {
                assignRange = assignment.FirstRange;
            }

            if (assignRange != firstAssignment.FirstNameRange) {
                return false;
            }

            IExpression leftSide = assignment.LeftSide;

            if (leftSide != null) {
                // Rejects a left side that is the source of a parent qualified expression, or one
                // that has its own source, as in a member access with the same name as the
                // variable.
                IWithSource isNameExpression = leftSide.Parent as IWithSource;

                if (isNameExpression != null && isNameExpression.Source == leftSide) {
                    return false;
                }

                if (leftSide is IWithSource && ((IWithSource)leftSide).Source != null) {
                    return false;
                }
            }

            // The final check passes the variable's references and the right side to
            // CodeHelper.ExpressionHasActiveReferences, and a true result rejects the assignment.
            if (CodeHelper.ExpressionHasActiveReferences(allReferences, assignment.Expression)) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The variable must be a local, non-parameter declaration whose initializer is missing or
        /// equals its type's default.
        /// </summary>
        bool IsValidVariable(ScopeResolveResult resolveResult, IVariableDeclarationStatement variable) {
            if (variable == null) {
                return false;
            }

            // Should be a local variable.
            if (!variable.IsLocal) {
                return false;
            }

            if (variable is IParameterElement) {
                return false;
            }

            // A non-default initializer means the declaration is already initialized, so there is
            // nothing to move.
            if(VariableHasExpression(resolveResult, variable)) {
                return false;
            }

            // A declaration whose parent is a statement is also rejected when IsDetailNode reports
            // it as a non-code child of that parent.
            IElement parent = variable.Parent;

            if (parent is IStatement) {
                // It could be in a multiple-declaration statement. If it's in a multiple-declaration statement, it should not be a detail node.

                if (IsDetailNode(variable)) {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// True only for an initializer that is present and differs from the type's default. For
        /// example, "int x = 0;" returns false when the generated default for int is the literal 0.
        /// </summary>
        bool VariableHasExpression(ScopeResolveResult resolveResult, IVariableDeclarationStatement variable) {
            if(variable == null) {
                return false;
            }

            IExpression exp = variable.Expression;

            if(exp == null) {
                return false;
            }

            if (exp != null && variable.Type != null && IsDefaultInitialization(resolveResult, variable, exp)) {
                return false;
            }

            return true;
        }

    }
}
