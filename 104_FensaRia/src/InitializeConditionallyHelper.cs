/*
 * Checks whether a variable's first value can be folded into a later if statement that has no else
 * and only assigns that same variable. IsAvailable accepts a local declaration or an assignment
 * and filters out unsuitable kinds. CanRemoveRedundantAssignment then finds the matching if
 * through GetConditionStatement and IsAppropriateCondition. It rejects the case when the target is
 * read between the two statements, read inside the if's condition, or is an out parameter with a
 * return in between. When a ScopeResolveResult is given, its reference and declaration mappings
 * are used; otherwise references and declarations are resolved directly from the syntax tree.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.StructuralParser;

namespace FensaRia
{
    /// <summary>
    /// Holds no fields, so every check depends only on its arguments.
    /// </summary>
    internal class InitializeConditionallyHelper : ContentAvailabilityHelperBase
    {
        /// <summary>
        /// A local declaration is tried first, then an assignment; anything else is unavailable.
        /// </summary>
        public override bool IsAvailable(ScopeResolveResult resolveResult, IElement element)
        {
            IElement active = element as ILocalDeclaration;
            if (active == null)
            {
                active = element as IAssignmentStatement;
                if (active != null)
                {
                    // An assignment with an erase statement anywhere below it is rejected; the
                    // loop returns on the first match, so it only tests whether one exists.
                    ElementTypeFilter filter = new ElementTypeFilter(LanguageElementType.EraseStatement);
                    foreach (IElement eraseElement in SourceModelUtils.GetElementEnumerator(active, filter))
                        return false;
                }
            }
            if (active == null)
                return false;

            // Parameters and implicit variables are refused even though they got through one of
            // the casts above.
            if (active is IParameterElement)
                return false;

            if (active is IImplicitVariable)
                return false;

            // A variable declaration statement with no initializer expression has no first value
            // to fold.
            if (active is IVariableDeclarationStatement && (active as IVariableDeclarationStatement).Expression == null)
                return false;

            // Code inside a method recognized by IsInitializeComponent is never offered.
            if (element.GetParent(LanguageElementType.MethodScope) is IMethodElement method && method.IsInitializeComponent())
                return false;

            return CanRemoveRedundantAssignment(resolveResult, active);
        }
        /// <summary>
        /// The if must be found first, because both later checks measure positions between the
        /// active statement and that if.
        /// </summary>
        bool CanRemoveRedundantAssignment(ScopeResolveResult resolveResult, IElement active)
        {
            if (active == null)
                return false;

            IIfStatement condition = GetConditionStatement(resolveResult, active);
            if (condition == null)
                return false;
            if (IsOutParameterInitialization(resolveResult, active, condition))
                return false;

            return !IsReferencedBeforeCondition(resolveResult, active, condition);
        }

        /// <summary>
        /// True only for an assignment to an out parameter with a return between it and the if; on
        /// that path the method exits with the first value, so the caller rejects the case.
        /// </summary>
        bool IsOutParameterInitialization(ScopeResolveResult resolveResult, IElement active, IIfStatement condition)
        {
            if (active == null || condition == null)
                return false;

            if (!(active is IAssignmentStatement aStatement))
                return false;

            IElement aLeftDeclaration = GetAssignmentLeftSideDeclaration(resolveResult, aStatement);
            if (aLeftDeclaration == null)
                return false;

            if (!(aLeftDeclaration is IParameterElement param))
                return false;

            if (param.Direction != ArgumentDirection.Out)
                return false;

            return HasReturnStatementsBetweenActiveAndCondition(active, condition);
        }

        bool HasReturnStatementsBetweenActiveAndCondition(IElement active, IIfStatement condition)
        {
            if (active == null || condition == null)
                return false;

            // Every return in the whole parent member is enumerated, not just those in the current
            // block; position then picks the ones that lie in between.
            IMemberElement member = active.ParentMember;
            ElementTypeFilter filter = new ElementTypeFilter(LanguageElementType.ReturnStatement);
            IEnumerable<IElement> returnStatements = SourceModelUtils.GetElementEnumerator(member, filter);

            // The window runs from the end of the active element's first name range to the start
            // of the if's range.
            TextPoint start = active.FirstNameRange.End;
            TextPoint end = condition.FirstNameRange.Start;

            foreach (object element in returnStatements)
            {
                IReturnStatement returnStatement = element as IReturnStatement;
                if (returnStatement != null)
                {
                    TextPoint seekPoint = returnStatement.FirstNameRange.Start;
                    if (seekPoint.CompareTo(start) > 0 && seekPoint.CompareTo(end) < 0)
                        return true;
                    else
                        continue;
                }
            }

            return false;
        }
        /// <summary>
        /// True when any reference to active starts inside the if's condition expression.
        /// References come from the resolve result's mapping when a resolve result exists; if that
        /// mapping is null, no references are found and the result is false.
        /// </summary>
        bool ConditionHasActiveReferences(ScopeResolveResult resolveResult, IElement scope, IElement active, IIfStatement condition)
        {
            if (scope == null || active == null || condition == null)
                return false;

            IElementCollection references = null;
            if (resolveResult != null)
            {
                DeclarationReferencesMapping mapping = resolveResult.GetDeclarationReferencesMapping();
                if (mapping != null)
                    references = mapping[active];
            }
            else
                references = active.FindAllReferences(scope);
            if (references == null || references.Count == 0)
                return false;

            IExpression expression = condition.Condition;
            // Only the start point of each reference is tested, so a reference counts when its
            // name begins within the condition.
            foreach (IElement reference in (NodeList)references)
            {
                TextPoint seekPoint = reference.FirstNameRange.Start;
                if (ElementRangeContainsPoint(expression, seekPoint))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Looks for the point in the element's own first name range, then in each argument, then
        /// along the source chain, and finally recursively in every child; the first hit returns
        /// true.
        /// </summary>
        bool ElementRangeContainsPoint(IElement element, TextPoint point)
        {
            if (element == null)
                return false;

            TextRange range = element.FirstNameRange;
            if (range.Contains(point))
                return true;

            if (element is IWithArguments withArgs)
            {
                IExpressionCollection args = withArgs.Args;
                if (args != null)
                {
                    foreach (IExpression arg in args)
                    {
                        range = arg.FirstNameRange;
                        if (range.Contains(point))
                            return true;
                    }
                }
            }

            if (element is IWithSource withSource)
            {
                IExpression source = withSource.Source;
                while (source != null)
                {
                    range = source.FirstNameRange;
                    if (range.Contains(point))
                        return true;

                    // Walks down a chain such as a.b.c to a.b and then to a, stopping at a source
                    // that has no source of its own.
                    if (source is IWithSource)
                        source = (source as IWithSource).Source;
                    else
                        break;
                }
            }

            foreach (IElement child in element.Children)
            {
                if (ElementRangeContainsPoint(child, point))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Only the textual name is produced; IsAppropriateCondition uses it for a plain string
        /// comparison.
        /// </summary>
        string GetActiveElementName(IElement active)
        {
            if (active == null)
                return string.Empty;

            if (active is ILocalDeclaration)
                return active.Name;

            if (active is IAssignmentStatement)
                return (active as IAssignmentStatement).LeftSide.Name;

            return string.Empty;
        }
        /// <summary>
        /// Local declarations are searched within their nearest enclosing scope. Assignments search
        /// for references to the left side's declaration across the whole parent member. Other
        /// kinds return null, which callers treat as no references.
        /// </summary>
        IElementCollection GetActiveElementReferences(ScopeResolveResult resolveResult, IElement active)
        {
            IElement scope = GetActiveElementScope(active);
            if (active is ILocalDeclaration)
                return active.FindAllReferences(scope);
            if (active is IAssignmentStatement)
            {
                IElement leftSideDeclaration = GetAssignmentLeftSideDeclaration(resolveResult, active);
                if (leftSideDeclaration != null)
                    return leftSideDeclaration.FindAllReferences(active.ParentMember);
            }
            return null;
        }
        /// <summary>
        /// Climbs from the parent to the first statement, member, anonymous method or script global
        /// scope element; returns null if the root is reached first.
        /// </summary>
        IElement GetActiveElementScope(IElement active)
        {
            if (active == null)
                return null;

            IElement element = active.Parent;
            for (; element != null; element = element.Parent)
            {
                if (element is IStatement || element is IMemberElement || element is IAnonymousMethodExpression || ScriptScopeModel.IsGlobalScopeElement(element))
                    break;
            }
            return element;
        }
        /// <summary>
        /// For an indexed target such as arr[i] = x, the declaration of arr (the indexer's source)
        /// is returned instead of the element's. When a mapping exists its answer is final, even if
        /// it is null; otherwise GetDeclaration resolves from the tree.
        /// </summary>
        IElement GetAssignmentLeftSideDeclaration(ScopeResolveResult resolveResult, IElement element)
        {
            if (!(element is IAssignmentStatement assignment))
                return null;
            IExpression left = assignment.LeftSide;
            if (left == null)
                return null;

            IIndexerExpression indexer = left as IIndexerExpression;
            if (resolveResult != null)
            {
                ReferenceDeclarationMapping mapping = resolveResult.GetReferenceDeclarationMapping();
                if (mapping != null)
                {
                    if (indexer != null && indexer.Source != null)
                        return mapping[indexer.Source];
                    else
                        return mapping[left];
                }
            }
            if (indexer != null)
            {
                if (indexer.Source == null)
                    return left.GetDeclaration(false);
                return indexer.Source.GetDeclaration(false);
            }
            return left.GetDeclaration(false);
        }
        /// <summary>
        /// Comment nodes are dropped so that the count and the [0] lookup in the condition checks
        /// see only code.
        /// </summary>
        IElementCollection GetElementCodeNodes(IElement element)
        {
            IElementCollection result = new IElementCollection();
            if (element == null)
                return result;

            foreach (IElement child in (NodeList)element.CodeChildren)
            {
                if (child is Comment)
                    continue;

                result.Add(child);
            }
            return result;
        }
        /// <summary>
        /// Targets that are not locals, such as fields or out parameters, only match an if that is
        /// the immediate next sibling. Locals may match any later if in the same scope;
        /// IsReferencedBeforeCondition later rejects reads in between.
        /// </summary>
        IIfStatement GetConditionStatement(ScopeResolveResult resolveResult, IElement active)
        {
            if (active == null)
                return null;


            IElement scope = GetActiveElementScope(active);
            if (scope == null)
                return null;

            if (!IsLocalDeclarationReferenceAssignment(resolveResult, scope, active))
            {
                IIfStatement nextSibling = active.NextSibling as IIfStatement;
                if (IsAppropriateCondition(resolveResult, active, nextSibling))
                    return nextSibling;
                else
                    return null;
            }

            IElementCollection codeChildren = scope.CodeChildren;
            // The search returns the first suitable if after active; later ifs are never
            // considered once one matches.
            for (int i = codeChildren.IndexOf(active) + 1; i < codeChildren.Count; i++)
            {
                IIfStatement result = codeChildren[i] as IIfStatement;
                if (result != null && IsAppropriateCondition(resolveResult, active, result))
                    return result;
            }
            return null;
        }
        /// <summary>
        /// Requires a valid if whose single code node is a plain = assignment to the same name. It
        /// also requires the same qualifiers and indexers for assignments, and no qualifier for
        /// locals.
        /// </summary>
        bool IsAppropriateCondition(ScopeResolveResult resolveResult, IElement active, IIfStatement condition)
        {
            if (active == null || condition == null)
                return false;

            if (!this.IsValidCondition(resolveResult, active, condition))
                return false;

            // Index 0 cannot go out of range because IsValidCondition has already required exactly
            // one code node.
            if (!(this.GetElementCodeNodes(condition)[0] is IAssignmentStatement innerAssignment))
                return false;
            // Compound operators such as += depend on the old value, so only plain = qualifies.
            if (innerAssignment.AssignmentOperator != AssignmentOperatorType.Assign)
                return false;

            string activeElementName = GetActiveElementName(active);
            IExpression innerLeftSide = innerAssignment.LeftSide;
            if (innerLeftSide == null || innerLeftSide.Name != activeElementName)
                return false;

            // For a local declaration, an inner target with any source, such as this.x, does not
            // match a local x; for assignments the qualifier chains must agree.
            if (active is IAssignmentStatement assignment)
            {
                IExpression outerLeftSide = assignment.LeftSide;

                if (!CodeHelper.CheckQualifiers(innerLeftSide as IWithSource, outerLeftSide as IWithSource))
                    return false;

                // For indexers the result rests entirely on comparing the index expressions, so
                // the checks below are skipped.
                if (outerLeftSide is IIndexerExpression)
                    return CodeHelper.CheckIndexerExpressions(outerLeftSide as IIndexerExpression, innerLeftSide as IIndexerExpression);
                else if (outerLeftSide is IMethodCallExpression && innerLeftSide is IMethodCallExpression)
                {
                    // Indexed properties appear as method calls; both sides must resolve to
                    // indexed properties before their arguments are compared.
                    if (outerLeftSide.GetDeclaration(false) is IPropertyElement outerDeclar && outerDeclar.IsIndexed)
                        if (innerLeftSide.GetDeclaration(false) is IPropertyElement innerDeclar && innerDeclar.IsIndexed)
                            return CodeHelper.CheckIndexerExpressions(outerLeftSide as IWithArguments, innerLeftSide as IWithArguments);
                }
                // Targets reached through an indexer or a call, such as a[i].b or f().b, are
                // refused.
                if (HasIndexerExpression(outerLeftSide))
                    return false;
                // A target whose source chain contains a member access is also refused.
                if (HasTopMemberAccessSource(outerLeftSide))
                    return false;
                return true;
            }
            else if (active is ILocalDeclaration)
                if (innerLeftSide is IWithSource withSrc && withSrc.Source != null)
                    return false;
            return true;
        }

        /// <summary>
        /// True when any source in the chain is an indexer or a method call, for example a[i].b or
        /// f().b. An indexer at the top returns false because IsAppropriateCondition handles that
        /// case before calling this.
        /// </summary>
        private bool HasIndexerExpression(IExpression exp)
        {
            if (exp == null)
                return false;

            if (exp is IIndexerExpression)
                return false;

            IWithSource withSource = exp as IWithSource;
            while (withSource != null)
            {
                IExpression source = withSource.Source;
                if (source is IIndexerExpression)
                    return true;

                if (source is IMethodCallExpression)
                    return true;

                withSource = source as IWithSource;
            }

            return false;
        }

        /// <summary>
        /// True if any link in the source chain is a member access expression; a plain name, with
        /// no source, returns false.
        /// </summary>
        private bool HasTopMemberAccessSource(IExpression activeLeftSide)
        {
            IWithSource activeWithSource = activeLeftSide as IWithSource;
            while (activeWithSource != null)
            {
                var withSourceSource = activeWithSource.Source;
                if (withSourceSource is IMemberAccessExpression)
                    return true;

                activeWithSource = withSourceSource as IWithSource;
            }

            return false;
        }
        /// <summary>
        /// True for a local declaration, or for an assignment whose left side resolves to a local
        /// declaration; this choice widens GetConditionStatement's search.
        /// </summary>
        bool IsLocalDeclarationReferenceAssignment(ScopeResolveResult resolveResult, IElement scope, IElement active)
        {
            if (active == null)
                return false;

            if (active is ILocalDeclaration)
                return true;

            if (active.ElementType != LanguageElementType.AssignmentStatement)
                return false;
            IElement leftSideDeclaration = GetAssignmentLeftSideDeclaration(resolveResult, active);
            return leftSideDeclaration is ILocalDeclaration;
        }
        /// <summary>
        /// Reports a reference that starts strictly after the end of active and strictly before the
        /// start of the if. For example, x = 0; Use(x); if (c) x = 1; fails because Use(x) reads
        /// the first value.
        /// </summary>
        bool IsReferencedBeforeCondition(ScopeResolveResult resolveResult, IElement active, IIfStatement condition)
        {
            if (active == null || condition == null)
                return false;

            IElementCollection references = this.GetActiveElementReferences(resolveResult, active);
            if (references == null || references.Count == 0)
                return false;

            SourcePoint activeEnd = active.FirstNameRange.End;
            SourcePoint conditionStart = condition.FirstNameRange.Start;

            foreach (IElement element in (NodeList)references)
            {
                SourcePoint start = element.FirstNameRange.ToSourceRange().Start;
                if (start < conditionStart && start > activeEnd)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// The if must have a condition, no else and exactly one code node, and its condition must
        /// not read the target. For assignments, the target is the left side's declaration.
        /// </summary>
        bool IsValidCondition(ScopeResolveResult resolveResult, IElement active, IIfStatement condition)
        {
            if (active == null || condition == null)
                return false;

            if (condition.Condition == null)
                return false;

            if (condition.HasElseStatement)
                return false;

            if (GetElementCodeNodes(condition).Count != 1)
                return false;

            if (active is ILocalDeclaration)
                if (ConditionHasActiveReferences(resolveResult, active.ParentMember, active, condition))
                    return false;

            if (active is IAssignmentStatement)
            {
                IElement leftSideDeclaration = GetAssignmentLeftSideDeclaration(resolveResult, active);
                if (ConditionHasActiveReferences(resolveResult, active.ParentMember, leftSideDeclaration, condition))
                    return false;
            }
            return true;
        }
    }
}
