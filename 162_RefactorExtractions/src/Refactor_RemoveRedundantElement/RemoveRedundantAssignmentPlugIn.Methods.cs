/*
 * Decides when the two refactorings apply and rewrites the code for them. The active element is
 * narrowed to an initialized variable or an assignment and checked against caret and selection. It
 * is then paired with a later If whose body is a single plain `=` assignment to the same name. One
 * ElementBuilder produces the result: the If is rebuilt with the initial value substituted into
 * its body, and an else branch assigns that value. The declaration is regenerated without its
 * initializer. When the edit is applied, the If is replaced first and the declaration second.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix;
using DevExpress.Refactor.Core;
using DevExpress.Refactor.Diagnostics;
using System;

namespace Refactor_RemoveRedundantElement
{
    #region Methods

    public partial class RemoveRedundantAssignmentPlugIn
    {
        /// <summary>
        /// Field kind: true only for a field declared on its own, with element type exactly
        /// InitializedVariable, and only if CodeRush content availability also agrees. Conditional
        /// kind: the result is left entirely to content availability. Any other kind gives false.
        /// </summary>
        private bool CanRemoveRedundantAssignment(LanguageElement active, RedundantAssignmentType assignmentType)
        {
            if (active == null)
                return false;

            if (assignmentType == RedundantAssignmentType.Field)
            {
                if (active.ElementType == LanguageElementType.InitializedVariable
                    && ((InitializedVariable)active).IsField
                    && !((InitializedVariable)active).IsInDeclarationList)
                {
                    return CodeRush.Content.IsAvailable(rpRemoveAssignment, active);
                }
            }
            else if (assignmentType == RedundantAssignmentType.Conditional)
            {
                return CodeRush.Content.IsAvailable(rpInitializeConditionally, active);
            }

            return false;
        }
        /// <summary>
        /// Matches `int x = 0; if (flag) x = 5;`. The If has an expression and no else, its body
        /// holds one non-comment node, and that node is an `=` assignment whose left side has the
        /// active name. Compound operators such as `+=` are rejected.
        /// </summary>
        private bool IsAppropriateCondition(LanguageElement active, If condition)
        {
            if (active == null || condition == null)
                return false;

            if (!IsValidCondition(condition))
                return false;

            Assignment assignment = GetElementCodeNodes(condition)[0] as Assignment;
            if (assignment == null)
                return false;

            if (assignment.AssignmentOperator != AssignmentOperatorType.Assign)
                return false;

            string activeName = GetActiveElementName(active);
            Expression leftSide = assignment.LeftSide;

            return leftSide != null && leftSide.Name == activeName;
        }
        /// <summary>
        /// True when the active element is an assignment whose left side resolves to a field, as in
        /// `this.count = 0;`.
        /// </summary>
        private bool IsFieldReferenceAssignment(LanguageElement active)
        {
            if (active == null)
                return false;

            if (active.ElementType != LanguageElementType.Assignment)
                return false;

            IElement declaration = GetAssignmentDeclaration(active);
            if (!(declaration is IFieldElement))
                return false;

            return ((IFieldElement)declaration).IsField;
        }
        /// <summary>
        /// True for a declaration, plain or detail, that is itself a field.
        /// </summary>
        private bool IsFieldVariable(LanguageElement active)
        {
            if (active == null)
                return false;

            if (active.ElementType != LanguageElementType.InitializedVariable
                && active.ElementType != LanguageElementType.DetailInitializedVariable)
            {
                return false;
            }
            return ((InitializedVariable)active).IsField;
        }
        /// <summary>
        /// Comments are ignored when counting body statements, so `if (c) { // note  x = 1; }`
        /// still counts as a single statement.
        /// </summary>
        private bool IsValidCondition(If condition)
        {
            if (condition == null)
                return false;

            if (condition.Expression == null)
                return false;

            if (condition.HasElseStatement)
                return false;

            if (GetElementCodeNodes(condition).Count != 1)
                return false;

            return true;
        }
        /// <summary>
        /// Offered only with no selection. For a declaration the caret must lie between the start
        /// of the name and the end of the initializer, or at the start of the element. For example,
        /// in `int count = 5;` any caret position from `c` to after `5` qualifies. For an
        /// assignment the caret must be on the left side.
        /// </summary>
        private bool IsValidSelection(LanguageElement active, TextViewSelection selection, SourcePoint caret)
        {
            if (active == null || selection == null)
                return false;

            if (selection.Exists)
                return false;

            switch (active.ElementType)
            {
                case LanguageElementType.InitializedVariable:
                case LanguageElementType.DetailInitializedVariable:

                    InitializedVariable initializedVariable = active as InitializedVariable;
                    if (initializedVariable == null)
                        return false;

                    // A declaration without an initializer has nothing redundant to remove.
                    if (initializedVariable.Expression == null)
                        return false;

                    SourceRange caretRange = new SourceRange(initializedVariable.NameRange.Start,
                        initializedVariable.Expression.Range.End);

                    if (caretRange.Contains(caret))
                        return true;

                    if (active.Range.Start == caret)
                        return true;

                    break;
                case LanguageElementType.Assignment:

                    Assignment assignment = active as Assignment;
                    if (assignment == null)
                        return false;

                    if (assignment.LeftSide == null)
                        return false;

                    return assignment.LeftSide.Range.Contains(caret);
            }

            return false;
        }

        /// <summary>
        /// Unavailable unless the element resolves, the caret and selection check passes, and
        /// CanRemoveRedundantAssignment accepts the requested kind. There is no partially available
        /// result.
        /// </summary>
        private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea, RedundantAssignmentType assignmentType)
        {
            if (ea == null)
                return RefactoringAvailability.Unavailable;

            LanguageElement active = GetValidActiveElement(ea.Element);
            if (active == null)
                return RefactoringAvailability.Unavailable;

            if (!IsValidSelection(active, ea.TextView.Selection, ea.Caret))
                return RefactoringAvailability.Unavailable;

            if (CanRemoveRedundantAssignment(active, assignmentType))
                return RefactoringAvailability.FullyAvailable;

            return RefactoringAvailability.Unavailable;
        }

        /// <summary>
        /// Builds `if (&lt;simplified copy of condition&gt;) &lt;body&gt;`, in which the body is a
        /// clone of the original statements. Uses of the active name in that body are replaced by
        /// its initial value. Example: `int x = 0; if (f) y = x + 1;` yields `if (f) y = 0 + 1;`.
        /// </summary>
        private void AddNewIfStatement(ElementBuilder builder, LanguageElement active, If condition)
        {
            if (builder == null || active == null || condition == null)
                return;
            // Cloned so that simplifying the expression does not alter the live syntax tree.
            Expression conditionExpression = condition.Expression.Clone() as Expression;
            If ifStatement = builder.AddIf(null, conditionExpression.Simplify());

            LanguageElementCollection conditionElements = GetElementNodeClones(condition);
            string identifier = GetActiveElementName(active);
            Expression exp = GetActiveElementExpression(active);

            if (exp != null)
            {
                // A bare `{1, 2}` is valid only inside a declaration, so it is turned into an
                // array creation before it is used in an assignment.
                if (exp is ArrayInitializerExpression)
                    exp = GenerateNewArrayCreationExpression(active, exp as ArrayInitializerExpression, active.Name);
                else
                    exp = exp.Clone() as Expression;
            }

            // For assignments, the left side is passed along so that qualified references such as
            // `this.x` can be matched against it.
            Expression leftAssignmentSide = active is Assignment ? (active as Assignment).LeftSide : null;
            ReplaceActiveReferences(conditionElements, identifier, exp, leftAssignmentSide);
            builder.AddNodes(ifStatement, conditionElements);
        }
        /// <summary>
        /// Appends `else &lt;target&gt; &lt;op&gt; &lt;initial value&gt;`, which keeps the value
        /// the variable had before the If when the condition is false. For `int x = 0;` this gives
        /// `else x = 0;`.
        /// </summary>
        private void AddNewElseStatement(ElementBuilder builder, LanguageElement active, If condition)
        {
            Else elseStatement = builder.AddElse(null);
            Expression activeExpression = GetActiveElementExpression(active);

            if (activeExpression is ArrayInitializerExpression)
                activeExpression = GenerateNewArrayCreationExpression(active,
                    (ArrayInitializerExpression)activeExpression, active.Name);

            // Either the name as a string or a cloned left-side expression, so the result is typed
            // as object.
            object activeIdentifier = GetActiveElementIdentifier(active);
            AssignmentOperatorType assignmentType = GetAssignmentOperatorType(active);
            builder.AddAssignment(elseStatement, activeIdentifier, activeExpression, assignmentType);
        }
        /// <summary>
        /// Declarations always use plain `=`. An assignment keeps its own operator, so `x += 1`
        /// becomes `x += 1` in the else branch.
        /// </summary>
        private AssignmentOperatorType GetAssignmentOperatorType(LanguageElement active)
        {
            if (active == null)
                return AssignmentOperatorType.Unknown;

            if (active.ElementType == LanguageElementType.InitializedVariable
                || active.ElementType == LanguageElementType.DetailInitializedVariable)
            {
                return AssignmentOperatorType.Assign;
            }

            if (active.ElementType == LanguageElementType.Assignment)
                return (active as Assignment).AssignmentOperatorType;

            return AssignmentOperatorType.Assign;
        }
        /// <summary>
        /// Generates text in the active language and strips the final line break, so the text can
        /// be inserted inline.
        /// </summary>
        private string GenerateCode(LanguageElement element)
        {
            string languageCode = CodeRush.Language.GenerateElement(element);
            return CodeRush.StrUtil.RemoveLastLineTerminator(languageCode);
        }
        /// <summary>
        /// Declarations are cut by their full range. Assignments use the parser's cut range for the
        /// statement.
        /// </summary>
        private SourceRange GetActiveElementCutRange(LanguageElement active)
        {
            if (active == null)
                return SourceRange.Empty;

            if (active.ElementType == LanguageElementType.InitializedVariable
                || active.ElementType == LanguageElementType.DetailInitializedVariable)
            {
                return active.Range;
            }

            if (active.ElementType == LanguageElementType.Assignment)
                return active.GetCutRange();

            return SourceRange.Empty;
        }
        /// <summary>
        /// The initial value: the initializer of a declaration or the right side of an assignment.
        /// Null when the element is neither.
        /// </summary>
        private Expression GetActiveElementExpression(LanguageElement active)
        {
            if (active == null)
                return null;

            if (active.ElementType == LanguageElementType.InitializedVariable
                || active.ElementType == LanguageElementType.DetailInitializedVariable)
            {
                return ((InitializedValue)(active as InitializedVariable)).Expression;
            }
            if (active.ElementType == LanguageElementType.Assignment)
                return (active as Assignment).Expression;
            return null;
        }
        /// <summary>
        /// The target for the else assignment. Returns an empty string when the element is null or
        /// of another kind.
        /// </summary>
        private object GetActiveElementIdentifier(LanguageElement active)
        {
            if (active == null)
                return string.Empty;

            if (active.ElementType == LanguageElementType.InitializedVariable
                || active.ElementType == LanguageElementType.DetailInitializedVariable)
            {
                return (active as InitializedVariable).Name;
            }
            if (active.ElementType == LanguageElementType.Assignment)
            {
                return (((active as Assignment).LeftSide).Clone() as LanguageElement);
            }

            return string.Empty;
        }
        /// <summary>
        /// Assignments are named after their left side, so `this.x = 0` compares by that
        /// expression's name.
        /// </summary>
        private string GetActiveElementName(LanguageElement active)
        {
            if (active == null)
                return string.Empty;

            if (active.ElementType == LanguageElementType.InitializedVariable
                || active.ElementType == LanguageElementType.DetailInitializedVariable)
            {
                return ((InitializedVariable)active).Name;
            }
            if (active.ElementType == LanguageElementType.Assignment)
                return ((Assignment)active).LeftSide.Name;

            return string.Empty;
        }
        private IElementCollection GetActiveElementReferences(LanguageElement active)
        {
            if (active.ElementType == LanguageElementType.InitializedVariable
                || active.ElementType == LanguageElementType.DetailInitializedVariable)
            {
                return active.FindAllReferences();
            }
            if (active.ElementType == LanguageElementType.Assignment)
            {
                IElement scope = GetAssignmentDeclaration(active);
                if (scope != null)
                {
                    LanguageElement method = active.GetParentMethodOrAccessor();
                    if (method != null)
                    {
                        return scope.FindAllReferences(method);
                    }
                }
            }

            return null;
        }
        /// <summary>
        /// Resolves the left side of an assignment to its declaration. Null for non-assignments or
        /// a missing left side.
        /// </summary>
        private IElement GetAssignmentDeclaration(LanguageElement active)
        {
            Assignment assigmnet = active as Assignment;
            if (assigmnet == null)
                return null;

            Expression leftSide = assigmnet.LeftSide;
            if (leftSide == null)
                return null;

            return leftSide.GetDeclaration();
        }
        /// <summary>
        /// Returns the element itself when it already opens a scope; otherwise walks up to the
        /// nearest block, member, accessor, anonymous method or global-scope element. Returns null
        /// on reaching a SourceFile or running out of parents.
        /// </summary>
        private LanguageElement GetScope(LanguageElement active)
        {
            LanguageElement element = active;
            if (element is ParentingStatement ||
                element is Method ||
                element is Property ||
                element is Event ||
                element is Accessor ||
                element is AnonymousMethodExpression ||
                ScriptScopeModel.IsGlobalScopeElement(element))
            {
                return element;
            }
            else
            {
                do
                {
                    element = element.Parent;
                    if (element == null)
                        return null;

                    if (ScriptScopeModel.IsGlobalScopeElement(element))
                        return element;

                    // Stop at files because the outer scope will search the whole tree.
                    if (element is SourceFile)
                        return null;

                } while (element is ParentingStatement == false
                         && element is Method == false
                         && element is Property == false
                         && element is Event == false
                         && element is Accessor == false
                         && element is AnonymousMethodExpression == false);

                return element;
            }
        }
        /// <summary>
        /// For a field assignment, only the very next code sibling is considered. For other cases,
        /// the scope's children after the active element are scanned, and the first If that
        /// IsAppropriateCondition accepts wins.
        /// </summary>
        private If GetConditionStatement(LanguageElement active)
        {
            if (active == null)
                return null;

            LanguageElement scope = GetScope(active);
            if (scope == null)
                return null;

            if (IsFieldReferenceAssignment(active))
            {
                If isNextStatement = active.NextCodeSibling as If;

                if (IsAppropriateCondition(active, isNextStatement))
                    return isNextStatement;
                else
                    return null;
            }

            for (int i = scope.Nodes.IndexOf(active) + 1; i < scope.NodeCount; i++)
            {
                If condition = scope.Nodes[i] as If;
                if (condition != null)
                {
                    if (IsAppropriateCondition(active, condition))
                        return condition;
                }
            }

            return null;
        }
        /// <summary>
        /// Returns the direct children without comments. An empty collection is returned for null.
        /// </summary>
        private LanguageElementCollection GetElementCodeNodes(LanguageElement element)
        {
            LanguageElementCollection nodes = new LanguageElementCollection();
            if (element == null)
                return nodes;

            foreach (LanguageElement element1 in element.Nodes)
            {
                if(!(element1 is Comment))
                {
                    nodes.Add(element1);
                }
            }

            return nodes;
        }
        /// <summary>
        /// Builds `new T[] {...}` from a bare initializer. For `int[] a = {1, 2};` the type
        /// reference `int[]` gives element type `int`, which is cloned into `new int[] {1, 2}`.
        /// When no type can be found, for example when the element is an assignment rather than a
        /// declaration, the initializer is returned unchanged.
        /// </summary>
        private Expression GenerateNewArrayCreationExpression(LanguageElement active,
            ArrayInitializerExpression expression, string name)
        {
            if (active == null || expression == null || name == string.Empty)
                return null;

            // The initializers are copied into a new collection, so the array creation gets its
            // own list.
            ExpressionCollection initializers = new ExpressionCollection();
            initializers.AddRange(expression.Initializers);

            TypeReferenceExpression memberTypeReference = null;
            InitializedVariable initializedVariable = active as InitializedVariable;
            if (initializedVariable != null)
            {
                memberTypeReference = initializedVariable.MemberTypeReference;
                if (memberTypeReference == null)
                {
                    memberTypeReference = new TypeReferenceExpression(initializedVariable.MemberType);
                }
                else
                {
                    ITypeReferenceExpression element = memberTypeReference.GetElementType();
                    if (element != null)
                        memberTypeReference = (element.ToLanguageElement()) as TypeReferenceExpression;

                    if (memberTypeReference != null)
                        memberTypeReference = memberTypeReference.Clone() as TypeReferenceExpression;
                }
            }
            if (memberTypeReference == null)
                return expression;

            ArrayCreateExpression creationExpression = new ArrayCreateExpression(memberTypeReference)
            {
                Initializer = new ArrayInitializerExpression(initializers)
            };

            return creationExpression;
        }
        /// <summary>
        /// Clones each child while keeping the original parent link, so that later reference
        /// replacement can still walk parents and resolve declarations. Each comment is copied at
        /// most once. It is copied either with the code element it belongs to or as a standalone
        /// node, and createdComments tracks which comments have already been copied.
        /// </summary>
        private LanguageElementCollection GetElementNodeClones(LanguageElement element)
        {
            LanguageElementCollection nodes = new LanguageElementCollection();
            if (element == null)
                return nodes;

            CommentCollection createdComments = new CommentCollection();

            foreach (LanguageElement node in element.Nodes)
            {
                if (node is CodeElement)
                {
                    CodeElement codeElem = node as CodeElement;
                    CodeElement clone = codeElem.Clone() as CodeElement;
                    clone.SetParent(codeElem.Parent);
                    if (codeElem.CommentCount > 0)
                    {
                        foreach (Comment eachComment in codeElem.Comments)
                        {
                            if (!createdComments.Contains(eachComment))
                            {
                                createdComments.Add(eachComment);
                                clone.AddCommentNode(eachComment);
                            }
                        }
                    }
                    nodes.Add(clone);
                }
                else
                {
                    if (node is Comment)
                    {
                        if (createdComments.Contains(node))
                            continue;

                        createdComments.Add(node as Comment);
                    }
                    LanguageElement clone = node.Clone() as LanguageElement;
                    clone.SetParent(node.Parent);
                    nodes.Add(clone);
                }
            }

            return nodes;
        }
        /// <summary>
        /// Adds the new if and else to the shared builder, then generates both together. The caret
        /// text command at the front places the caret at the start of the inserted code when it is
        /// expanded.
        /// </summary>
        private string GetNewConditionCode(ElementBuilder builder, LanguageElement active, If condition)
        {
            if (builder == null || active == null || condition == null)
                return string.Empty;

            AddNewIfStatement(builder, active, condition);
            AddNewElseStatement(builder, active, condition);
            string fullCode = DevExpress.ZenmeRix.Constants.TextCommands.Caret + builder.GenerateCode();
            return CodeRush.StrUtil.RemoveLastLineTerminator(fullCode);
        }
        /// <summary>
        /// An assignment leaves no declaration behind, so an empty string is returned and nothing
        /// is reinserted in its place.
        /// </summary>
        private string GetNewVariableCode(ElementBuilder builder, LanguageElement active)
        {
            if (active == null)
                return string.Empty;

            if (active.ElementType == LanguageElementType.Assignment)
                return string.Empty;

            InitializedVariable variable = active as InitializedVariable;
            Variable newVariableElement = GetNewVariableElement(variable);
            return GenerateCode(newVariableElement);
        }
        /// <summary>
        /// Rebuilds the declaration with no initializer. The caret text command follows the name,
        /// which puts the caret after the name on insertion. Field modifiers and visibility are
        /// copied. In C++, an explicit visibility is not carried over, and default visibility is
        /// kept as default.
        /// </summary>
        private Variable GetNewVariableElement(InitializedVariable variable)
        {
            if (variable == null)
                return null;

            Variable newVarElement = new Variable();
            newVarElement.SetParent(variable.Parent);
            newVarElement.Name = variable.Name + DevExpress.ZenmeRix.Constants.TextCommands.Caret;
            newVarElement.MemberType = variable.MemberType;
            newVarElement.MemberTypeReference = variable.MemberTypeReference;

            if (variable.IsField)
            {
                newVarElement.AccessSpecifiers = variable.AccessSpecifiers.Clone();

                if (variable.Visibility != MemberVisibility.Default
                    && !CodeRush.Language.IsCPlusPlus)
                {
                    newVarElement.Visibility = variable.Visibility;
                }

                if (variable.IsDefaultVisibility)
                {
                    newVarElement.IsDefaultVisibility = variable.IsDefaultVisibility;
                    newVarElement.Visibility = MemberVisibility.Default;
                }
            }

            return newVarElement;
        }
        /// <summary>
        /// Both outputs start empty, so callers get empty strings rather than nulls when the
        /// builder or the element is missing.
        /// </summary>
        private void GetResultCode(ElementBuilder builder, LanguageElement active,
            If condition, out string newVariableCode, out string newConditionCode)
        {
            newVariableCode = string.Empty;
            newConditionCode = string.Empty;

            if (builder == null || active == null)
                return;

            newVariableCode = GetNewVariableCode(builder, active);
            newConditionCode = GetNewConditionCode(builder, active, condition);
        }
        /// <summary>
        /// Prefers the nearest InitializedVariable, either the element itself or an ancestor;
        /// otherwise the nearest Assignment is used. With the caret on `0` in `int x = 0;` this
        /// resolves to the declaration.
        /// </summary>
        private LanguageElement GetValidActiveElement(LanguageElement element)
        {
            if (element == null)
                return null;

            InitializedVariable variable = element as InitializedVariable;

            if (variable == null)
                variable = element.GetParent(LanguageElementType.InitializedVariable) as InitializedVariable;

            if (variable != null)
                return variable;

            Assignment assignment = element as Assignment;

            if (assignment == null)
                assignment = element.GetParent(LanguageElementType.Assignment) as Assignment;
            if (assignment != null)
                return assignment;

            return null;
        }
        /// <summary>
        /// Wraps a single element in a collection so that it uses the same traversal as the
        /// collection overload.
        /// </summary>
        private void ReplaceActiveReferences(LanguageElement scope, string activeName, Expression exp, Expression leftAssignmentSide)
        {
            if (scope == null)
                return;

            if (string.IsNullOrEmpty(activeName))
                return;

            if (exp == null)
                return;

            LanguageElementCollection scopes = new LanguageElementCollection();
            scopes.Add(scope);
            ReplaceActiveReferences(scopes, activeName, exp, leftAssignmentSide);
        }
        /// <summary>
        /// Visits both ordinary and detail children of each element.
        /// </summary>
        private void ReplaceActiveReferences(LanguageElementCollection scope, string activeName, Expression exp, Expression leftAssignmentSide)
        {
            if (scope == null)
                return;

            if (string.IsNullOrEmpty(activeName))
                return;

            if (exp == null)
                return;

            foreach (LanguageElement child in scope)
            {
                ReplaceActiveReferencesInNodes(child.Nodes, activeName, exp, leftAssignmentSide);
                ReplaceActiveReferencesInNodes(child.DetailNodes, activeName, exp, leftAssignmentSide);
            }
        }
        /// <summary>
        /// Replaces every matching reference with a fresh clone of the initial value and recurses
        /// into each node. A reference is left alone in four cases: it is qualified and does not
        /// match the assignment target's single-level qualifier; it is qualified and the active
        /// element is a declaration; it lies on the left side of an assignment, so in `x = x + 1`
        /// only the right-hand `x` is replaced; or it resolves to a type.
        /// </summary>
        private void ReplaceActiveReferencesInNodes(NodeList nodes, string activeName, Expression exp, Expression leftAssignmentSide)
        {
            if (nodes == null)
                return;

            if (string.IsNullOrEmpty(activeName))
                return;

            if (exp == null)
                return;

            for (int i = 0; i < nodes.Count; i++)
            {
                LanguageElement element = (LanguageElement)nodes[i];
                if (element is ElementReferenceExpression
                    && element.Name == activeName)
                {
                    LanguageElement parent = element.Parent;
                    if (parent != null)
                    {
                        IHasQualifier qualifiedElement = element as IHasQualifier;
                        if (qualifiedElement != null)
                        {
                            Expression elementQualifier = qualifiedElement.Qualifier;
                            if (elementQualifier != null && elementQualifier.Parent == element)
                            {
                                if (leftAssignmentSide == null)
                                    continue;
                                IHasQualifier leftAssignmentSideQualifier = leftAssignmentSide as IHasQualifier;
                                if (leftAssignmentSideQualifier != null)
                                {
                                    Expression leftAssignmentSideQualifierName = leftAssignmentSideQualifier.Qualifier;
                                    if (leftAssignmentSideQualifierName == null
                                        || leftAssignmentSideQualifierName.Name != elementQualifier.Name
                                        || (elementQualifier is IHasQualifier
                                            && (elementQualifier as IHasQualifier).Qualifier != null))
                                    {
                                        continue;
                                    }
                                }
                            }
                        }

                        Assignment parentAssignment = element.GetParent(LanguageElementType.Assignment) as Assignment;
                        if (parentAssignment != null)
                        {
                            if (parentAssignment.LeftSide.Range.Contains(element.Range))
                                continue;
                        }

                        IElement declaration = element.GetDeclaration();
                        if (declaration != null)
                        {
                            if (declaration is ITypeElement)
                                continue;
                        }

                        Expression replacement = exp.Clone() as Expression;
                        // Parentheses preserve meaning under a unary operator; for example, `-x`
                        // with `x = a + b` becomes `-(a + b)`.
                        if (parent is UnaryOperatorExpression)
                            replacement = new ParenthesizedExpression(replacement);

                        if (element.IsDetailNode)
                            parent.ReplaceDetailNode(element, replacement);
                        else
                            parent.ReplaceNode(element, replacement);
                    }
                }

                ReplaceActiveReferences(element, activeName, exp, leftAssignmentSide);
            }
        }

        /// <summary>
        /// The If is located after the active element, so it is rewritten first. This leaves the
        /// earlier range of the declaration unaffected. For a field declaration, the If is
        /// rewritten only when ScriptScopeModel reports suitable usage. The declaration is then
        /// deleted, and the regenerated code is inserted where it started. For a field with no
        /// matching If, `private int x = 0;` becomes `private int x;`.
        /// </summary>
        private void ReplaceRedundantAssignment(TextDocument document, LanguageElement active,
            If condition, string newVarCode, string newConditionCode)
        {
            if (document == null || active == null || newVarCode == null || newConditionCode == null)
                return;

            bool isFieldVariable = IsFieldVariable(active);

            if (condition != null)
            {
                if (!isFieldVariable || (ScriptScopeModel.IsSuitableUsage(active)))
                {
                    // Replace the condition with the new code.
                    SourceRange conditionInitRange = condition.Range.Clone();
                    document.DeleteText(conditionInitRange);
                    CodeRush.TextExpansions.Insert(document, conditionInitRange.Start, newConditionCode, false, true);
                }
            }

            // The start is captured before deletion, because the insertion point must be the
            // original position.
            SourceRange activeInitRange = active.Range.Clone();

            // Delete the declaration.
            SourceRange deletedRange = GetActiveElementCutRange(active);
            document.DeleteText(deletedRange);

            // Replace the initial active declaration.
            CodeRush.TextExpansions.Insert(document, activeInitRange.Start, newVarCode, false, true);
        }
        private void RemoveRedundantAssignment(TextDocument document, LanguageElement active, If condition)
        {
            if (document == null || active == null)
                return;

            string newVarCode;
            string newConditionCode;
            // Uses the builder for the active language, so the generated code matches the
            // document.
            ElementBuilder builder = CodeRush.Language.GetActiveElementBuilder();
            GetResultCode(builder, active, condition, out newVarCode, out newConditionCode);
            ReplaceRedundantAssignment(document, active, condition, newVarCode, newConditionCode);
        }
        /// <summary>
        /// Logs and stops when the document or element is missing. It also stops when no matching
        /// If exists, except for field declarations, whose initializer can be removed on its own.
        /// </summary>
        private void ApplyRefactoring(TextDocument document, LanguageElement active)
        {
            if (document == null)
            {
                Log.SendErrorWithStackTrace("Active TextDocument is null.");
                return;
            }

            if (active == null)
            {
                Log.SendErrorWithStackTrace("Active element is null.");
                return;
            }

            If condition = GetConditionStatement(active);
            if (condition == null && !IsFieldVariable(active))
            {
                Log.SendErrorWithStackTrace("Could not obtain a conditional statement.");
                return;
            }

            RemoveRedundantAssignment(document, active, condition);
        }

    }
    #endregion
}
