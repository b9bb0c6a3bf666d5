using System;
using System.Collections;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis;

namespace DevExpress.Refactor.Core
{
    using CodeRush = DevExpress.CodeRush.Core.CodeRush;
    /// <summary>
    /// 'Nearest element' detection.
    /// </summary>

    public sealed partial class NearestElementDetection
    {
        /// <summary>
        /// Only static members are exposed, so the private constructor keeps the type from being
        /// instantiated.
        /// </summary>
        private NearestElementDetection() { }

        /// <summary>
        /// Gets reference locations list.
        /// </summary>
        /// <param name="active">Elements.</param>
        /// <returns>List of references.</returns>
        private static ArrayList GetAllReferences(LanguageElement active)
        {
            if (active == null)
                return new ArrayList();

            // Local references are searched within the enclosing method or accessor, so a
            // declaration outside any member gets whatever the refactoring service returns for a
            // null context.
            LanguageElement lContext = active.GetParentMethodOrAccessor();
            return CodeRush.Refactoring.FindAllLocalReferences(lContext, active);
        }

        /// <summary>
        /// Gets first reference.
        /// </summary>
        /// <param name="list">List of references.</param>
        /// <returns>Reference.</returns>
        private static LanguageElement GetFirstReference(ArrayList list)
        {
            if (list == null || list.Count == 0)
                return null;

            // The first entry is taken as the earliest use, so the list must come back in source
            // order.
            return list[0] as LanguageElement;
        }

        /// <summary>
        /// Gets previous parent to return after all returns in block.
        /// </summary>
        /// <param name="prevParent">Parent element.</param>
        /// <returns>New parent element.</returns>
        private static LanguageElement GetPreviousParent(LanguageElement prevParent)
        {
            if (prevParent == null)
                return null;

            // A method or property is never a place to move a declaration to, so the walk stops
            // with no result.
            if (prevParent is Method || prevParent is Property)
                return null;

            // The walk back over elements that complete a previous one is capped at 20 steps, so a
            // long else-if chain or a malformed tree cannot loop forever.
            int lCount = 20;
            // Steps back from an else or catch to the statement it completes, because a
            // declaration cannot be put between an if and its else.
            while (prevParent.CompletesPrevious && lCount > 0)
            {
                prevParent = prevParent.PreviousCodeSibling;
                lCount--;
            }

            return prevParent;
        }

        /// <summary>
        /// Gets reference's on-line parent.
        /// </summary>
        /// <param name="reference">Reference element.</param>
        /// <returns>Parent element.</returns>
        private static LanguageElement GetFirstReferenceParent(LanguageElement reference)
        {
            if (reference == null)
                return null;

            LanguageElement lCurrent = reference;
            LanguageElement lParent = reference.Parent;

            // Climbs to the child directly under the enclosing method, property or anonymous
            // method, which is the top-level statement holding the reference.
            while (lParent != null)
            {
                lCurrent = lParent;
                lParent = lParent.Parent;

                if (lParent is Method || lParent is Property || lParent is AnonymousMethodExpression)
                    break;
            }

            return GetPreviousParent(lCurrent);
        }

        /// <summary>
        /// Gets off-line element-parent.
        /// </summary>
        /// <param name="list">List of references.</param>
        /// <param name="parent">Parent element.</param>
        /// <param name="firstReference">First reference.</param>
        /// <returns>Element containing the first reference.</returns>
        private static LanguageElement GetNearestInParent(ArrayList list, LanguageElement parent, LanguageElement firstReference)
        {
            if (list == null || list.Count == 0 || parent == null || firstReference == null)
                return null;

            // An if condition wrapped in parentheses is lifted to the if itself, so the
            // declaration lands before the whole if and not inside its condition.
            if ((parent is ParenthesizedExpression) && (parent.Parent is If))
                parent = parent.Parent;

            if (CodeRush.Refactoring.HasExpression(parent))
            {
                LanguageElement lExpression = CodeRush.Refactoring.GetElementExpression(parent);
                if (lExpression != null)
                {
                    // Unwraps one level of parentheses so the detail nodes checked below belong to
                    // the inner expression.
                    if (lExpression is ParenthesizedExpression)
                        lExpression = ((ParenthesizedExpression)lExpression).Expression;

                    // When the parent's own expression names the reference directly, the
                    // declaration has to come before the whole parent and cannot go inside one of
                    // its children.
                    if (IsValidParentExpression(lExpression, firstReference.Name))
                        return parent;
                }
            }

            // Otherwise the result is the first child whose range contains the first reference,
            // which is the nearest statement under this parent.
            for (int i = 0; i < parent.NodeCount; i++)
            {
                LanguageElement lNode = (LanguageElement)parent.Nodes[i];
                if (lNode != null && lNode.Range.Contains(firstReference.Range))
                    return lNode;
            }

            return null;
        }

        /// <summary>
        /// Gets parent element range.
        /// </summary>
        /// <param name="parent">Parent element.</param>
        /// <returns>Source range.</returns>
        private static SourceRange GetParentRange(LanguageElement parent)
        {
            if (parent == null)
                return SourceRange.Empty;

            return parent.Range;
        }

        /// <summary>
        /// Detects whether references list has out-of-scope references.
        /// </summary>
        /// <param name="list">List of references.</param>
        /// <param name="parent">Parent element.</param>
        /// <returns><b>True</b> if references out of scope exist, otherwise <b>false</b>.</returns>
        private static bool AreOutsideReferencesExist(ArrayList list, LanguageElement parent)
        {
            if (list == null || list.Count == 0 || parent == null)
                return false;

            // A reference outside the parent's range means the declaration cannot move inside this
            // parent, so the caller has to climb higher.
            for (int i = 0; i < list.Count; i++)
            {
                LanguageElement lElement = (LanguageElement)list[i];
                if (lElement == null)
                    continue;

                if (parent.Range.Contains(lElement.Range))
                    continue;

                return true;
            }

            // Even when every reference lies inside, a parent that is an expression or a single
            // simple statement cannot hold a declaration, so it counts as out of scope and the
            // climb goes on.
            if ((parent is Return) ||
                (parent is Assignment) ||
                (parent is MethodCall) ||

                (parent is IndexerExpression) ||
                (parent is TypeCastExpression) ||
                (parent is InitializedVariable) ||

                (parent is AssignmentExpression) ||
                (parent is MethodCallExpression) ||
                (parent is ConditionalExpression) ||
                (parent is UnaryOperatorExpression) ||
                (parent is BinaryOperatorExpression) ||
                (parent is ObjectCreationExpression) ||
                (parent is MethodReferenceExpression) ||
                (parent is QualifiedElementReference) ||
                (parent is ArrayInitializerExpression)
                )
                return true;

            return false;
        }

        /// <summary>
        /// Detects whether expression is complex.
        /// </summary>
        /// <param name="expression">Expression to check.</param>
        /// <returns>True if complext expression is found, otherwise false.</returns>
        private static bool IsComplexExpression(Expression expression)
        {
            if (expression == null)
                return false;

            // Only method calls count as complex here, because they may have side effects that
            // must not run again on every loop pass.
            if (expression is MethodCallExpression)
                return true;

            return false;
        }

        /// <summary>
        /// Evaluates whether expression is valid for reference parenting.
        /// </summary>
        /// <param name="expression">Examined expression.</param>
        /// <param name="referenceName">Reference's name.</param>
        /// <returns>True if expression is valid, otherwise false.</returns>
        private static bool IsValidParentExpression(LanguageElement expression, string referenceName)
        {
            // A null expression or name accepts the parent, so missing data never blocks a move to
            // it.
            if (expression == null || referenceName == null)
                return true;

            for (int i = 0; i < expression.DetailNodeCount; i++)
            {
                LanguageElement lMethod = (LanguageElement)expression.DetailNodes[i];
                if (lMethod != null && lMethod.Name == referenceName)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Selects element-expression from specified reference.
        /// </summary>
        /// <param name="element">Language element.</param>
        /// <returns>Expression reference.</returns>
        private static Expression GetDeclarationExpression(LanguageElement element)
        {
            if (element == null)
                return null;

            if (element is InitializedVariable)
                return (element as InitializedVariable).Expression;

            return null;
        }

        /// <summary>
        /// Returns the target element.
        /// </summary>
        /// <param name="target">Target element. </param>
        /// <returns>Target element.</returns>
        private static LanguageElement GetParentWithDelimiters(LanguageElement target)
        {
            if (target == null)
                return null;

            return target;
        }

        /// <summary>
        /// If the variable sits in a loop and its value carries from one pass to the next, the
        /// declaration has to stay outside the loop. Sets parentElement to that loop and returns
        /// true in that case.
        /// </summary>
        private static bool AreAssignmentsPresentInLoop(ref LanguageElement parentElement, string referenceName)
        {
            if (parentElement == null || referenceName == null)
                return false;

            LanguageElement lParentLoop = parentElement;
            // The element itself may be the loop; otherwise the nearest enclosing loop or finally
            // target is looked up, and only a real loop goes on.
            if (!lParentLoop.IsLoop)
                lParentLoop = parentElement.GetParentLoopOrFinallyTarget();

            if (lParentLoop == null || !lParentLoop.IsLoop)
                return false;

            ArrayList lNodes = new ArrayList();
            foreach (IElement lNode in parentElement.AllChildren)
            {
                lNodes.Add(lNode);
            }

            AssignmentAnalysisResult lResult = AssignmentAnalysis.Detect(lNodes, referenceName);
            // These results show the variable is assigned before it is read, or is not found at
            // all, so each pass starts fresh and the declaration can go inside the loop.
            if (lResult == AssignmentAnalysisResult.PossiblyAssigned ||
                lResult == AssignmentAnalysisResult.AssignedBeforeReferenced ||
                lResult == AssignmentAnalysisResult.FirstUseIsAssignment ||
                lResult == AssignmentAnalysisResult.NotReferencedAndNotAssigned ||
                lResult == AssignmentAnalysisResult.AssignedOnly)
                return false;

            parentElement = lParentLoop;
            return true;
        }

        /// <summary>
        /// Selects target element within specified parent element.
        /// </summary>
        /// <param name="list">List of references.</param>
        /// <param name="element">Reference declaration element.</param>
        /// <param name="parentElement">Parent element.</param>
        /// <param name="firstReference">First reference to analyze.</param>
        /// <returns>Target element.</returns>
        private static LanguageElement GetTargetElementInParent(ArrayList list, LanguageElement element,
                                                                LanguageElement parentElement,
                                                                LanguageElement firstReference)
        {
            if (list == null || parentElement == null || firstReference == null)
                return parentElement;

            // At method level the target is the top-level statement that holds the first
            // reference.
            if ((parentElement is Method) ||
                (parentElement is AnonymousMethodExpression))
                return GetFirstReferenceParent(firstReference);

            LanguageElement lParent = parentElement.Parent;
            // Because of operator precedence this reads as (lParent != null && lParent is Return)
            // || lParent is Assignment. The is test is false for null, so the result matches a
            // plain null check.
            if (lParent != null && (lParent is Return) || (lParent is Assignment))
                return lParent;

            LanguageElement lCurrent = GetNearestInParent(list, parentElement, firstReference);

            LanguageElement lLastPrevious = lCurrent;
            if (lCurrent == null)
                lLastPrevious = parentElement;

            // When the declaration and the first use are in different statements, the loop-carry
            // check below decides whether the declaration must stay outside the loop.
            LanguageElement lSourceStatement = element.GetParentParentingStatement();
            LanguageElement lTargetStatement = firstReference.GetParentParentingStatement();
            if (lSourceStatement == null || lTargetStatement == null ||
                lSourceStatement != null && lTargetStatement != null &&
                lSourceStatement.Range != lTargetStatement.Range)
            {
                if (AreAssignmentsPresentInLoop(ref parentElement, firstReference.Name))
                    return parentElement;
            }

            int lCount = 20;
            // Same 20-step cap as in GetPreviousParent, to back out of else or catch parts.
            while (lLastPrevious.CompletesPrevious && lCount > 0)
            {
                lLastPrevious = lLastPrevious.PreviousCodeSibling;
                lCount--;
            }

            // A declaration cannot sit between case labels, so the switch itself becomes the
            // target.
            if (lLastPrevious is Case)
                return lLastPrevious.Parent;

            LanguageElement lParentSibling = lLastPrevious.Parent;
            if (lParentSibling is For || lParentSibling is ForEach)
            {
                // An initializer that calls a method is kept outside a for or foreach body, so the
                // call is not repeated on every pass.
                if (element is InitializedValue && IsComplexExpression((element as InitializedValue).Expression))
                    return lParentSibling;
            }

            return lLastPrevious;
        }

        /// <summary>
        /// Gets nearest target element outside references' scopes.
        /// </summary>
        /// <param name="element">Reference declaration element.</param>
        /// <param name="list">List of references.</param>
        /// <param name="first">First initialized reference.</param>
        /// <returns>Target element.</returns>
        private static LanguageElement GetNearestTargetElement(LanguageElement element, ArrayList list,
                                                               LanguageElement first)
        {
            if (list == null || list.Count == 0 || first == null)
                return null;

            LanguageElement lNearestElement = first.Parent;
            // Climbs until the element holds every reference and can take a declaration, stopping
            // at the method or anonymous method boundary.
            while (lNearestElement != null && AreOutsideReferencesExist(list, lNearestElement) == true &&
                   !(lNearestElement is Method) && !(lNearestElement is AnonymousMethodExpression))
            {
                lNearestElement = lNearestElement.Parent;
            }

            LanguageElement lElement = GetTargetElementInParent(list, element, lNearestElement, first);
            // The target is rounded up to the enclosing statement or variable, because only those
            // can take an inserted declaration.
            if (lElement != null && !(lElement is Variable) && !(lElement is Statement))
                lElement = lElement.GetParentStatementOrVariable();

            return lElement;
        }

        /// <summary>
        /// Add detail nodes to a collection.
        /// </summary>
        /// <param name="list">The destination collection.</param>
        /// <param name="element">The source element.</param>
        private static void AddFromDetailNodes(ArrayList list, LanguageElement element)
        {
            if (list == null || element == null)
                return;

            // A bare reference with no detail nodes is a leaf, so it is added on its own.
            if (element.DetailNodeCount == 0 && element is ElementReferenceExpression)
                AddElementToList(list, element);

            for (int i = 0; i < element.DetailNodeCount; i++)
            {
                LanguageElement lDetail = element.DetailNodes[i] as LanguageElement;
                if (lDetail != null)
                {
                    if (lDetail is ElementReferenceExpression)
                        AddElementToList(list, lDetail);
                    else
                        GetExpressionReferencesRecursive(list, lDetail);
                }
            }
        }

        /// <summary>
        /// Gets expression element references recursively.
        /// </summary>
        /// <param name="list">Refernce list.</param>
        /// <param name="element">Expression element.</param>
        private static void GetExpressionReferencesRecursive(ArrayList list, LanguageElement element)
        {
            if (list == null || element == null)
                return;

            // Detail nodes are read for leaves and for nodes that carry both nodes and details.
            // Child nodes are handled by the loop below, which reads their details and then
            // recurses into them.
            if (element.NodeCount == 0 || (element.NodeCount != 0 && element.DetailNodeCount != 0))
                AddFromDetailNodes(list, element);

            for (int i = 0; i < element.NodeCount; i++)
            {
                LanguageElement lNode = element.Nodes[i] as LanguageElement;
                if (lNode != null)
                {
                    AddFromDetailNodes(list, lNode);
                    GetExpressionReferencesRecursive(list, lNode);
                }
            }
        }

        /// <summary>
        /// Gets list of expression references.
        /// </summary>
        /// <param name="element">Reference element.</param>
        /// <returns>List of references.</returns>
        private static ArrayList GetExpressionReferences(LanguageElement element)
        {
            ArrayList lList = new ArrayList();
            if (element == null)
                return lList;

            // Only initialized variables have an initializer expression; any other element gives
            // an empty list.
            LanguageElement lExpression = GetDeclarationExpression(element);
            if (lExpression == null)
                return lList;

            GetExpressionReferencesRecursive(lList, lExpression);
            return lList;
        }

        /// <summary>
        /// Gets element's text.
        /// </summary>
        /// <param name="document">Text document.</param>
        /// <param name="reference">Reference element.</param>
        /// <returns>Element's text.</returns>
        private static string GetElementText(TextDocument document, LanguageElement reference)
        {
            string lElementText = String.Empty;
            if (document == null || reference == null)
                return lElementText;

            // For a qualified reference only its name part is taken, so "a.b" matches on "b".
            if (reference is QualifiedElementReference)
                lElementText = document.GetText(reference.NameRange);
            else
                lElementText = document.GetText(reference.Range);

            // Falls back to the element's own text when the document returns nothing for the
            // range, for example when the range is empty.
            if (lElementText == String.Empty)
                lElementText = reference.ToString();

            return lElementText;
        }

        /// <summary>
        /// Evaluates whether reference is assigned.
        /// </summary>
        /// <param name="lAnalysisResult">Analysis result.</param>
        /// <returns>true if reference is assigned, otherwise false.</returns>
        private static bool IsReferenceAssigned(AssignmentAnalysisResult lAnalysisResult)
        {
            return lAnalysisResult == AssignmentAnalysisResult.AssignedBeforeReferenced ||
                   lAnalysisResult == AssignmentAnalysisResult.PossiblyAssigned ||
                   lAnalysisResult == AssignmentAnalysisResult.FirstUseIsAssignment ||
                   lAnalysisResult == AssignmentAnalysisResult.AssignedOnly ||
                   lAnalysisResult == AssignmentAnalysisResult.AssignedOnly;
        }

        /// <summary>
        /// Evaluates whether reference is used.
        /// </summary>
        /// <param name="lAnalysisResult">Analysis result.</param>
        /// <returns>true if reference is used, otherwise false.</returns>
        private static bool IsReferenceUsed(AssignmentAnalysisResult lAnalysisResult)
        {
            // Every result other than AssignedOnly and NotReferencedAndNotAssigned counts as a use.
            return lAnalysisResult != AssignmentAnalysisResult.AssignedOnly &&
                   lAnalysisResult != AssignmentAnalysisResult.NotReferencedAndNotAssigned;
        }

        /// <summary>
        /// Gets nodes list between declaration element and target element exclusively.
        /// </summary>
        /// <param name="element">Declaration element.</param>
        /// <param name="targetElement">Target element.</param>
        /// <returns>list of nodes.</returns>
        private static ArrayList GetNodesBetweenTarget(LanguageElement element, LanguageElement targetElement)
        {
            ArrayList list = new ArrayList();
            if (element == null || targetElement == null)
                return list;

            LanguageElement lScopeElement = element.Parent;
            // Only siblings under the declaration's direct parent are checked, so nodes nested in
            // other blocks are skipped.
            return DevExpress.Refactor.Core.NearestElementDetection.GetNodesBetweenTarget(lScopeElement, element, targetElement);
        }

        /// <summary>
        /// Analyzes references in nodes for assigninig and passing to target element.
        /// </summary>
        /// <param name="targetElement">Resulting target element.</param>
        /// <param name="references">Element's references.</param>
        /// <param name="nodes">Elements between declaration and target element exclusively.</param>
        /// <param name="document">Resulting active document.</param>
        private static void AnalyzeExpressionReferencesInNodes(ref LanguageElement targetElement,
                                                               ArrayList references, ArrayList nodes,
                                                               TextDocument document)
        {
            // Nodes are walked from last to first, so an assignment in the earliest node is the
            // last one kept as the target. This moves the declaration up to before the first node
            // that reassigns a value its initializer reads.
            for (int i = nodes.Count - 1; i >= 0; i--)
            {
                LanguageElement lNode = nodes[i] as LanguageElement;
                if (lNode == null)
                    continue;

                for (int j = 0; j < references.Count; j++)
                {
                    LanguageElement lReference = references[j] as LanguageElement;
                    if (lReference == null)
                        continue;

                    string lText = GetElementText(document, lReference);
                    AssignmentAnalysisResult lResult = AssignmentAnalysis.Detect(lNode, lText);
                    if (IsReferenceAssigned(lResult))
                        targetElement = lNode;
                }
            }
        }

        /// <summary>
        /// Analyzes element-references in nodes list from declaration to target element exclusively.
        /// </summary>
        /// <param name="element">Reference declaration element.</param>
        /// <param name="targetElement">Resulting target element.</param>
        private static void AnalyzeElementReferences(LanguageElement element, ref LanguageElement targetElement)
        {
            // Class-level elements are skipped. The constructor test is always true once the type
            // is Class.
            if (element.ElementType == LanguageElementType.Class &&
                element.ElementType != LanguageElementType.Constructor)
                return;

            // Only values read by the initializer matter: if one is reassigned between the
            // declaration and the target, moving the initializer would change the value it
            // computes.
            ArrayList lReferences = GetExpressionReferences(element);
            if (lReferences == null || lReferences.Count == 0)
                return;

            ArrayList lNodes = GetNodesBetweenTarget(element, targetElement);
            if (lNodes == null)
                return;
            if (lNodes.Count == 0)
                return;

            // The active document supplies reference text, so nothing is adjusted when no document
            // is open.
            TextDocument lDocument = CodeRush.Documents.ActiveTextDocument;
            if (lDocument == null)
                return;

            AnalyzeExpressionReferencesInNodes(ref targetElement, lReferences, lNodes, lDocument);
        }

        /// <summary>
        /// Gets nearest element.
        /// </summary>
        ///
        /// <param name="element">Originating element.</param>
        /// <returns>Nearest element.</returns>
        public static LanguageElement GetTargetElement(LanguageElement element)
        {
            if (element == null)
                return null;

            ArrayList lReferences = GetAllReferences(element);
            return GetTargetElement(element, lReferences);
        }

        /// <summary>
        /// Gets nearest element.
        /// </summary>
        ///
        /// <param name="element">Originating element.</param>
        /// <param name="references">List of references.</param>
        /// <returns>Nearest element.</returns>
        public static LanguageElement GetTargetElement(LanguageElement element, ArrayList references)
        {
            if (element == null || references == null || references.Count == 0)
                return null;

            LanguageElement lFirst = GetFirstReference(references);
            LanguageElement lResultElement = GetNearestTargetElement(element, references, lFirst);

            AnalyzeElementReferences(element, ref lResultElement);
            // The target passes through unchanged; null stays null.
            return GetParentWithDelimiters(lResultElement);
        }

        /// <summary>
        /// Gets nodes list between source and target elements exclusively.
        /// </summary>
        /// <param name="scope">Scope element.</param>
        /// <param name="sourceElement">Source element.</param>
        /// <param name="targetElement">Target element.</param>
        /// <returns>List of nodes.</returns>
        public static ArrayList GetNodesBetweenTarget(LanguageElement scope, LanguageElement sourceElement,
                                                      LanguageElement targetElement)
        {
            if (scope == null || sourceElement == null || targetElement == null)
                return new ArrayList();

            SourceRange lSourceRange = sourceElement.Range;
            SourceRange lTargetRange = targetElement.Range;
            return GetNodesBetweenTarget(scope, lSourceRange, lTargetRange);
        }

        public static ArrayList GetNodesBetweenTarget(LanguageElement scope, SourceRange sourceRange,
                                                      SourceRange targetRange)
        {
            ArrayList list = new ArrayList();
            if (scope == null)
                return list;

            for (int i = 0; i < scope.NodeCount; i++)
            {
                LanguageElement lReference = (LanguageElement)scope.Nodes[i];
                if (lReference == null)
                    continue;

                SourceRange lRange = lReference.Range;
                // Only nodes lying strictly after the source and strictly before the target are
                // kept; any node that overlaps either end is left out.
                if (lRange.Start <= sourceRange.End || lRange.End >= targetRange.Start)
                    continue;

                list.Add(lReference);
            }

            return list;
        }

        /// <summary>
        /// Evaluates if specified element references is used in specified source range.
        /// </summary>
        /// <param name="nodes">Nodes between source and target elements.</param>
        /// <param name="referenceName">Reference's name.</param>
        /// <returns>true if reference is used, otherwise false.</returns>
        public static bool AnalyzeElementReferenceUse(ArrayList nodes, string referenceName)
        {
            // Only the empty string is tested, so a null name passes through to the analysis.
            if (nodes == null || nodes.Count == 0 || referenceName == String.Empty)
                return false;

            for (int i = nodes.Count - 1; i >= 0; i--)
            {
                LanguageElement lNode = nodes[i] as LanguageElement;
                if (lNode == null)
                    continue;

                AssignmentAnalysisResult lResult = AssignmentAnalysis.Detect(lNode, referenceName);
                if (IsReferenceUsed(lResult))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Evaluates if specified element references are used in specified source range.
        /// </summary>
        /// <param name="nodes">Nodes between source and target elements.</param>
        /// <param name="references">Reference elements.</param>
        /// <returns>true if references are used, otherwise false.</returns>
        public static bool AnalyzeElementReferencesUse(ArrayList nodes, ArrayList references)
        {
            if (nodes == null || nodes.Count == 0 || references == null || references.Count == 0)
                return false;

            TextDocument document = CodeRush.Documents.ActiveTextDocument;
            if (document == null)
                return false;

            for (int i = nodes.Count - 1; i >= 0; i--)
            {
                LanguageElement lNode = nodes[i] as LanguageElement;
                if (lNode == null)
                    continue;

                for (int j = 0; j < references.Count; j++)
                {
                    LanguageElement lReference = references[j] as LanguageElement;
                    if (lReference == null)
                        continue;

                    // References that resolve to a type, such as the type in a static call, are
                    // skipped, since a type name is not a value that can be read.
                    ITypeElement lDeclaration = (lReference.GetDeclaration(false)) as ITypeElement;
                    if (lDeclaration != null)
                        continue;

                    string lText = GetElementText(document, lReference);
                    AssignmentAnalysisResult lResult = AssignmentAnalysis.Detect(lNode, lText);
                    if (IsReferenceUsed(lResult))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Evaluates if specified element references are assigned in specified range.
        /// </summary>
        /// <param name="nodes">Nodes between source and target elements.</param>
        /// <param name="references">Reference elements.</param>
        /// <returns>true if references are assigned, otherwise false.</returns>
        public static bool AnalyzeElementReferencesAssign(ArrayList nodes, ArrayList references)
        {
            if (nodes == null || nodes.Count == 0 || references == null || references.Count == 0)
                return false;

            TextDocument document = CodeRush.Documents.ActiveTextDocument;
            if (document == null)
                return false;

            for (int i = nodes.Count - 1; i >= 0; i--)
            {
                LanguageElement lNode = nodes[i] as LanguageElement;
                if (lNode == null)
                    continue;

                for (int j = 0; j < references.Count; j++)
                {
                    LanguageElement lReference = references[j] as LanguageElement;
                    if (lReference == null)
                        continue;

                    string lText = GetElementText(document, lReference);
                    AssignmentAnalysisResult lResult = AssignmentAnalysis.Detect(lNode, lText);
                    if (IsReferenceAssigned(lResult))
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Evaluates if specified element reference is assigned in specified range.
        /// </summary>
        /// <param name="nodes">Nodes between source and target elements.</param>
        /// <param name="referenceName">Reference name.</param>
        /// <returns>true if reference is assigned, otherwise false.</returns>
        public static bool AnalyzeElementReferenceAssign(ArrayList nodes, string referenceName)
        {
            if (nodes == null || nodes.Count == 0 || String.IsNullOrEmpty(referenceName))
                return false;

            TextDocument document = CodeRush.Documents.ActiveTextDocument;
            if (document == null)
                return false;

            for (int i = nodes.Count - 1; i >= 0; i--)
            {
                LanguageElement lNode = nodes[i] as LanguageElement;
                if (lNode == null)
                    continue;

                AssignmentAnalysisResult lResult = AssignmentAnalysis.Detect(lNode, referenceName);
                if (IsReferenceAssigned(lResult))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Gets references used in the expression.
        /// </summary>
        /// <param name="expression">Expression element.</param>
        /// <returns>List of references.</returns>
        public static ArrayList GetExpressionReferences(Expression expression)
        {
            ArrayList lList = new ArrayList();
            if (expression == null)
                return lList;

            // A leaf expression is read only through its detail nodes, which covers a lone element
            // reference.
            if (expression.NodeCount == 0)
            {
                AddFromDetailNodes(lList, expression);
                return lList;
            }

            GetExpressionReferencesRecursive(lList, expression);
            return lList;
        }
    }
}
