/*
 * Offers a refactoring that splits an object creation carrying an object initializer into a plain
 * construction followed by one assignment per initialized member, optionally grouped in a With
 * block. The provider's CheckAvailability handler runs GetAvailability, which requires an
 * initializer, a matching caret or selection, an allowed context and initializer values that can
 * be moved. Apply gathers everything it needs from the current tree first (temp-variable need,
 * deletion range, variable reference ranges and the generated code), then deletes the old text,
 * inserts the new code as a text expansion and links the variable's references. The preview
 * strikes through the text to be replaced, and options are loaded lazily and reloaded when their
 * page changes.
 */
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Constants;
using DevExpress.Refactor.Core;

namespace Refactor_Initializers {
    public partial class ConvertToCreateSetPlugIn : StandardPlugIn {

        /// <summary>
        /// Cached options; null until Options is first read, and replaced whenever the matching
        /// options page reports a change.
        /// </summary>
        private ConvertToCreateSetOptions _Options;

        /// <summary>
        /// InitializeComponent must run first because it creates rpConverToCreate, which
        /// LoadUserInterfaceText then writes to; the text set here overrides the text assigned in
        /// the designer.
        /// </summary>
        public ConvertToCreateSetPlugIn() {
            InitializeComponent();
            LoadUserInterfaceText();
        }

        public override void InitializePlugIn() {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn() {
            base.FinalizePlugIn();
        }
        #region Utility Methods

        public void LoadUserInterfaceText() {
            rpConverToCreate.DisplayName = UI.ConvertToCreateSet.Name;
            rpConverToCreate.Description = UI.ConvertToCreateSet.Description;
            rpConverToCreate.ActionHintText = UI.ConvertToCreateSet.ActionHintText;
        }

        /// <summary>
        /// Returns true only when every initializer is a member initializer with a value, and no
        /// value's declaration starts inside the statement being rewritten; an empty initializer
        /// list passes, while a null initializer or a creation outside any statement fails.
        /// </summary>
        private bool HasValidInitializers(ObjectInitializerExpression initializer) {
            if(initializer == null)
                return false;
            LanguageElement parentStatement = GetParentStatement(initializer);
            if(parentStatement == null)
                return false;
            foreach(Expression expression in initializer.Initializers) {
                MemberInitializerExpression mi = expression as MemberInitializerExpression;
                if(mi == null)
                    return false;
                Expression value = mi.Value;
                if(value == null)
                    return false;
                IElement declaration = value.GetDeclaration();
                if(declaration != null) {
                    // A declaration inside the enclosing statement would be left behind in the
                    // deleted text once the assignments are emitted as separate statements, so the
                    // refactoring is refused.
                    if(parentStatement.Range.Contains(declaration.FirstRange.Start))
                        return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Rejects creations in a using statement's resource header (only its body is allowed),
        /// inside attribute arguments, or outside any method, property or event body, where no
        /// statements can be emitted.
        /// </summary>
        private bool HasValidParent(ObjectCreationExpression active) {
            if(active == null)
                return false;
            if(active.GetParent(LanguageElementType.Using) is UsingStatement usingStmt) {
                if(!usingStmt.BlockRange.Contains(active.Range)) {
                    return false;
                }
            }
            if(active.GetParent(LanguageElementType.AttributeArgument) != null)
                return false;
            if(active.GetParentMethodOrPropertyOrEvent() == null) {
                return false;
            }
            return true;
        }
        /// <summary>
        /// With a selection, only an exact match of the creation's range qualifies; without one,
        /// the caret may sit on the creation itself or, for a declared variable, on its name or its
        /// non-empty type range, e.g. on the type name in an explicitly typed declaration.
        /// </summary>
        private bool IsValidSelection(ObjectCreationExpression active, bool selectionExists, SourceRange selectionRange, SourcePoint caret) {
            if(active == null)
                return false;
            if(selectionExists) {
                return selectionRange == active.Range;
            }
            SourceRange activeRange = active.Range;
            if(activeRange.Contains(caret))
                return true;
            Variable variable = active.Parent as Variable;
            if(variable != null) {
                if(variable.NameRange.Contains(caret))
                    return true;
                SourceRange typeRange = variable.TypeRange;
                if(!typeRange.IsEmpty && typeRange.Contains(caret))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Checks run cheapest first and stop at the first failure; a creation with an empty Name
        /// is refused before the structural checks run.
        /// </summary>
        private RefactoringAvailability GetAvailability(CheckAvailabilityEventArgs ea) {
            ObjectCreationExpression active = GetActiveObjectExpression(ea.Element);
            if(active == null)
                return RefactoringAvailability.None;
            if(active.Name == string.Empty)
                return RefactoringAvailability.None;
            if(active.ObjectInitializer == null)
                return RefactoringAvailability.None;
            if(!IsValidSelection(active, ea.SelectionExists, ea.SelectionRange, ea.Caret))
                return RefactoringAvailability.None;
            if(!HasValidParent(active))
                return RefactoringAvailability.None;
            if(!HasValidInitializers(active.ObjectInitializer))
                return RefactoringAvailability.None;
            return RefactoringAvailability.Available;
        }
        /// <summary>
        /// Emits the statement that constructs the object from a clone whose initializer is
        /// cleared, so the document's own tree is left untouched. The name is wrapped in caret and
        /// block-anchor commands so the expansion places the caret on it.
        /// </summary>
        private void AddInitializedVariable(ElementBuilder builder, LanguageElement parentBlock, ObjectCreationExpression active, string varName, bool tempVarIsNeeded) {
            if(builder == null || active == null || varName == null)
                return;
            LanguageElement statement = null;
            varName = TextCommands.Caret + varName + TextCommands.BlockAnchor;
            ObjectCreationExpression clone = active.Clone() as ObjectCreationExpression;
            clone.ObjectInitializer = null;
            LanguageElement parent = active.Parent;
            // With implicit-variable style on, this branch wins even for an explicitly typed
            // declaration, as long as no temp variable is needed and the creation is not the right
            // side of an assignment.
            if(CodeRush.CodeStyle.UseImplicitVariable && !tempVarIsNeeded && !(parent is Assignment)) {
                statement = CreateImplicitVariable(varName, clone);
            }
            else if(tempVarIsNeeded || (parent is InitializedVariable && !(parent is ImplicitVariable) && !(parent is LetExpression))) {
                statement = new InitializedVariable();
                // A temp variable takes the created type; otherwise the original declaration's
                // type reference is copied, so an explicit declaration keeps its declared type.
                statement.Name = tempVarIsNeeded ? TextCommands.Caret + GetTempVarName(active) + TextCommands.BlockAnchor : varName;
                if(tempVarIsNeeded) {
                    ((InitializedVariable)statement).MemberTypeReference = active.ObjectType.Clone() as TypeReferenceExpression;
                }
                else {
                    ((InitializedVariable)statement).MemberTypeReference = (parent as InitializedVariable).MemberTypeReference.Clone() as TypeReferenceExpression;
                }
                ((InitializedVariable)statement).Expression = clone;
            }
            else if(parent is Assignment) {
                // For an assignment the construction is assigned straight to a clone of the
                // original left side, e.g. "p = new P()".
                Expression leftSideOfAssignment = (parent as Assignment).LeftSide.Clone() as Expression;
                statement = builder.BuildAssignment(leftSideOfAssignment, clone);
            }
            else {
                statement = CreateImplicitVariable(varName, clone);
            }
            builder.AddNode(parentBlock, statement);
        }
        private ImplicitVariable CreateImplicitVariable(string varName, Expression expression) {
            return new ImplicitVariable(varName, expression);
        }
        /// <summary>
        /// Emits one assignment per member initializer; when CreateWithBlock is set they are
        /// collected in a With whose qualifier is the assignment's left side or the variable name,
        /// and the With is added once after the loop, otherwise each assignment goes straight into
        /// the block.
        /// </summary>
        private void AddPropertyInitializer(ElementBuilder builder, LanguageElement parentBlock, ObjectCreationExpression active, string varName, bool tempVarIsNeeded) {
            if(builder == null || active == null || varName == null)
                return;
            ObjectInitializerExpression initilizer = active.ObjectInitializer;
            With withExpression = new With();
            Expression withQualifier;
            var parent = active.Parent;
            if(parent is Assignment parentAssignment) {
                withQualifier = parentAssignment.LeftSide.Clone() as Expression;
            }
            else {
                withQualifier = new SnippetExpression(varName);
            }
            withExpression.Expression = withQualifier;
            // The cast of each item to MemberInitializerExpression relies on HasValidInitializers
            // having already required every initializer to be one.
            foreach(MemberInitializerExpression init in initilizer.Initializers) {
                Assignment assignment = GetAssignment(builder, active, initilizer, init, varName, tempVarIsNeeded);
                if(Options.CreateWithBlock) {
                    withExpression.AddNode(assignment);
                }
                else {
                    builder.AddNode(parentBlock, assignment);
                }
            }
            if(Options.CreateWithBlock) {
                builder.AddNode(parentBlock, withExpression);
            }
        }
        /// <summary>
        /// Emits the statement that finally uses the built object. A plain assignment needs nothing
        /// more, since the construction already targets its left side, and a declaration statement
        /// is already complete; the remaining cases are traced below.
        /// </summary>
        private void AddSourceStatement(ElementBuilder builder, LanguageElement parentBlock, ObjectCreationExpression active, string varName, bool tempVarIsNeeded) {
            if(builder == null || active == null || varName == null)
                return;
            LanguageElement parent = active.Parent;
            if(parent is Assignment assignment) {
                // When a temp variable was built, the original left side is assigned from it
                // afterwards, e.g. "b = tempVar".
                if(tempVarIsNeeded) {
                    string newVarName = GetTempVarName(active);
                    Expression leftSideOfAssignment = assignment.LeftSide.Clone() as Expression;
                    Assignment mainAssignment = builder.BuildAssignment(leftSideOfAssignment, newVarName);
                    builder.AddNode(parentBlock, mainAssignment);
                }
            }
            else if(parent is Return) {
                Return returnStatement = new Return(new SnippetExpression(varName));
                builder.AddNode(parentBlock, returnStatement);
            }
            else {
                // For other contexts the enclosing statement is cloned and the creation inside it
                // is swapped for the variable name, e.g. a call "Use(new P { X = 1 })" is rebuilt
                // as "Use(newP)"; a Block is never cloned this way.
                if(!IsStatementVariable(parent)) {
                    LanguageElement parentStatement = GetParentStatement(active);
                    if(parentStatement != null && parentStatement.ElementType != LanguageElementType.Block) {
                        LanguageElement clonedParent = parentStatement.Clone() as LanguageElement;
                        ObjectCreationExpression clonedActive = active.Clone() as ObjectCreationExpression;
                        ReplaceOldNode(clonedParent, clonedActive, varName);
                        builder.AddNode(parentBlock, clonedParent);
                    }
                }
            }
        }
        /// <summary>
        /// Structural equality by name, child counts and recursive child names, used to find the
        /// clone of the creation inside the cloned statement, where reference equality cannot work.
        /// </summary>
        private bool ElementsAreEqual(LanguageElement x, LanguageElement y) {
            if(x == null || y == null)
                return false;
            if(x.Name != y.Name)
                return false;
            if(x.NodeCount != y.NodeCount)
                return false;
            if(x.DetailNodeCount != y.DetailNodeCount)
                return false;
            if(!NodesAreEqual(x.Nodes, y.Nodes))
                return false;
            if(!NodesAreEqual(x.DetailNodes, y.DetailNodes))
                return false;
            return true;
        }
        /// <summary>
        /// If any member initializer has the same name as the expression, returns a new
        /// "qualifier.Name" reference, e.g. qualifier "p" and member "X" give "p.X"; otherwise the
        /// expression is returned unchanged.
        /// </summary>
        private Expression FindInitializer(ExpressionCollection initializers, Expression expression, string qualifierName) {
            if(initializers == null || expression == null)
                return expression;
            foreach(Expression memberInitializer in initializers) {
                if(memberInitializer is MemberInitializerExpression && memberInitializer.Name == expression.Name) {
                    QualifiedElementReference er = new QualifiedElementReference(new ElementReferenceExpression(qualifierName), memberInitializer.Name, SourceRange.Empty);
                    return er;
                }
            }
            return expression;
        }
        /// <summary>
        /// Depth-first pre-order search: each node is tested before its descendants, and a node's
        /// whole subtree is searched before its next sibling, so the first match in that order is
        /// returned.
        /// </summary>
        private LanguageElement FindReplaceNode(NodeList nodes, LanguageElement searchNode) {
            if(nodes == null || searchNode == null)
                return null;
            NodeList nl = nodes;
            for(int i = 0; i < nl.Count; i++) {
                LanguageElement node = (LanguageElement)nl[i];
                if(ElementsAreEqual(node, searchNode)) {
                    return node;
                }
                LanguageElement res = FindReplaceNode(node, searchNode);
                if(res != null) {
                    return res;
                }
            }
            return null;
        }
        /// <summary>
        /// Searches ordinary child nodes before detail nodes.
        /// </summary>
        private LanguageElement FindReplaceNode(LanguageElement parent, LanguageElement searchNode) {
            if(parent == null || searchNode == null)
                return null;
            LanguageElement res;
            res = FindReplaceNode(parent.Nodes, searchNode);
            if(res != null) {
                return res;
            }
            res = FindReplaceNode(parent.DetailNodes, searchNode);
            if(res != null) {
                return res;
            }
            return null;
        }
        /// <summary>
        /// For a creation that is not directly a declaration statement's variable, the whole
        /// enclosing statement is removed because AddSourceStatement regenerates it; otherwise the
        /// parent (the declaration or assignment) is removed.
        /// </summary>
        private SourceRange GetActiveElementDeletionRange(ObjectCreationExpression active) {
            if(active == null)
                return SourceRange.Empty;
            if(!IsStatementVariable(active.Parent)) {
                LanguageElement parentStatement = GetParentStatement(active);
                if(parentStatement != null)
                    return parentStatement.Range.Clone();
            }
            return active.Parent.Range.Clone();
        }

        /// <summary>
        /// Resolves the target creation from the element under the caret: the element itself, its
        /// nearest enclosing creation, or the initial expression of a variable declaration when the
        /// caret is on the declaration.
        /// </summary>
        private ObjectCreationExpression GetActiveObjectExpression(LanguageElement element) {
            if(element == null)
                return null;
            ObjectCreationExpression objectCreation = element as ObjectCreationExpression;
            if(objectCreation == null)
                objectCreation = element.GetParent(LanguageElementType.ObjectCreationExpression) as ObjectCreationExpression;
            if(objectCreation == null) {
                InitializedVariable initializedVariable = element as InitializedVariable;
                if(initializedVariable != null)
                    objectCreation = initializedVariable.Expression as ObjectCreationExpression;
            }
            return objectCreation;
        }
        /// <summary>
        /// Matches an element reference whose qualifier is a MemberAccessExpression, the form used
        /// for member references inside an initializer such as ".X".
        /// </summary>
        private bool IsInitializerReference(LanguageElement element) {
            ElementReferenceExpression variable = element as ElementReferenceExpression;
            if(variable == null)
                return false;
            IHasQualifier hq = variable;
            if(hq == null)
                return false;
            return hq.Qualifier is MemberAccessExpression;
        }
        /// <summary>
        /// Recursively rewrites such member references into references on the real qualifier, e.g.
        /// ".X" becomes "p.X", replacing them in place among detail nodes; only detail nodes are
        /// visited, and the possibly replaced root is returned to the caller.
        /// </summary>
        private Expression ReplaceAllInitializerReferences(Expression expression, ExpressionCollection initializers, string qualifierName) {
            if(expression == null || initializers == null || initializers.Count == 0)
                return expression;
            if(IsInitializerReference(expression))
                expression = FindInitializer(initializers, expression, qualifierName);
            var detailNodes = expression.DetailNodes;
            if(detailNodes == null)
                return expression;
            foreach(var detailNode in detailNodes) {
                if(detailNode is Expression detailExpression) {
                    Expression replaceExpression = ReplaceAllInitializerReferences(detailExpression, initializers, qualifierName);
                    if(replaceExpression != null && detailExpression != replaceExpression) {
                        expression.ReplaceDetailNode(detailExpression, replaceExpression);
                    }
                }
            }
            return expression;
        }
        /// <summary>
        /// Returns the generated source text of the assignment's left side, e.g. "this.p", so
        /// member assignments target the same place; otherwise the variable name text is returned.
        /// </summary>
        private string GetAssignmentLeftSideQualifier(LanguageElement active, string varName) {
            if(!(active.Parent is Assignment assignment))
                return varName;
            Expression leftSide = assignment.LeftSide.Clone() as Expression;
            if(leftSide == null)
                return varName;
            return CodeRush.Language.GenerateExpressionCode(leftSide);
        }
        /// <summary>
        /// Builds the left side in one of three forms: "tempVar.X" for a temp variable, a
        /// leading-dot member access inside a With block, or "qualifier.X" with references in the
        /// value rewritten to that qualifier.
        /// </summary>
        private Assignment GetAssignment(ElementBuilder builder, ObjectCreationExpression active, ObjectInitializerExpression initilizer, MemberInitializerExpression init, string varName, bool tempVarIsNeeded) {
            if(builder == null || initilizer == null || init == null)
                return null;
            object assignmentLeftSide;
            string initName = init.Name;
            Expression value = init.Value;
            if(tempVarIsNeeded) {
                assignmentLeftSide = GetTempVarName(active) + CodeRush.Language.TypeAccessOperator + initName;
            }
            else if(Options.CreateWithBlock) {
                assignmentLeftSide = new QualifiedElementReference(new MemberAccessExpression(), initName, SourceRange.Empty);
            }
            else {
                string qualifierName = GetAssignmentLeftSideQualifier(active, varName);
                assignmentLeftSide = qualifierName + CodeRush.Language.TypeAccessOperator + initName;
                value = ReplaceAllInitializerReferences(value, initilizer.Initializers, qualifierName);
            }
            Assignment assignment = builder.BuildAssignment(assignmentLeftSide, value);
            // Comments attached to the member initializer are copied onto the assignment as
            // single-line comments, so they survive the split.
            if(init.CommentCount > 0) {
                foreach(object obj in init.Comments) {
                    Comment cmt = (obj as Comment).Clone() as Comment;
                    cmt.CommentType = CommentType.SingleLine;
                    cmt.IsDetailNode = true;
                    cmt.SetTarget(assignment);
                    assignment.AddCommentNode(cmt);
                }
            }
            return assignment;
        }
        /// <summary>
        /// Walks up the ancestors to the first statement that is not a detail node; the loop is
        /// capped at 100 levels, and null comes back when the chain ends first.
        /// </summary>
        private LanguageElement GetParentStatement(LanguageElement element) {
            if(element == null)
                return null;
            LanguageElement parent = element.Parent;
            for(int i = 0; i < 100; i++) // circuit-breaker
            {
                if(parent == null || (parent is IStatement && !parent.IsDetailNode))
                    break;
                parent = parent.Parent;
            }
            return parent;
        }
        /// <summary>
        /// Uses the declared variable's name, the assignment left side's name, or "new" plus the
        /// type name made unique within the member, e.g. "newPoint"; the result is wrapped in a
        /// link command so every occurrence in the expansion is edited together.
        /// </summary>
        private string GetVariableName(ObjectCreationExpression active) {
            string varName = string.Empty;
            if(active == null)
                return varName;
            LanguageElement parent = active.Parent as Variable;
            if(parent != null)
                varName = parent.Name;
            else {
                parent = active.Parent as Assignment;
                if(parent != null)
                    varName = (parent as Assignment).LeftSide.Name;
                else {
                    varName = "new" + active.Name;
                    varName = NameCollision.GetUniqueNameInsideScope(active.GetParentMethodOrPropertyOrEvent(), varName);
                }
            }
            return TextCommands.Link(varName);
        }
        /// <summary>
        /// Collects the variable's reference ranges, bound to the document so they follow the
        /// coming delete and insert. In the assignment case the declaration's name is included and
        /// the assignment's own left side is skipped, since that text is regenerated.
        /// </summary>
        private SourceRangeCollection GetVariableReferencesRanges(TextDocument document, ObjectCreationExpression active) {
            SourceRangeCollection varReferences = new SourceRangeCollection();
            if(document == null || active == null)
                return varReferences;
            Variable variable = active.Parent as Variable;
            Assignment assignment = null;
            if(variable == null) {
                assignment = active.Parent as Assignment;
                if(assignment != null)
                    variable = (assignment.LeftSide.GetDeclaration(true) as Variable);
                if(variable != null) {
                    SourceRange varDeclarationRange = variable.NameRange;
                    varDeclarationRange.BindToCode(document);
                    varReferences.Add(varDeclarationRange);
                }
            }
            if(variable == null)
                return varReferences;
            ReferenceSearcher searcher = new ReferenceSearcher();
            LanguageElement parent = variable.GetParentMethodOrAccessor();
            LanguageElementCollection allReferences = searcher.FindReferences(parent, variable);
            // A null reference list yields null rather than an empty collection;
            // SetupReferencesLinks accepts either.
            if(allReferences == null)
                return null;
            foreach(LanguageElement reference in allReferences) {
                if(assignment != null && assignment.LeftSide.Range == reference.Range)
                    continue;
                SourceRange varReferenceRange = reference.Range.Clone();
                varReferenceRange.BindToCode(document);
                varReferences.Add(varReferenceRange);
            }
            return varReferences;
        }
        /// <summary>
        /// Picks a unique "tempVar"-based name within the member and wraps it in a multi-link
        /// command so all its uses in the expansion stay linked.
        /// </summary>
        private string GetTempVarName(ObjectCreationExpression active) {
            string tempVarName = string.Empty;
            if(active == null)
                return tempVarName;
            tempVarName = "tempVar";
            return TextCommands.MultiLink(NameCollision.GetUniqueNameInsideScope(active.GetParentMethodOrAccessor(), tempVarName));
        }
        /// <summary>
        /// A temp variable is needed when the assignment's target resolves to a different type than
        /// the one created, e.g. "Base b = ..." receiving "new Derived { X = 1 }", where members
        /// set through b might exist only on Derived; unresolved types mean no temp.
        /// </summary>
        private bool IsBaseTypeUsedInAssignment(ObjectCreationExpression active) {
            Assignment assignment = active.Parent as Assignment;
            if(assignment == null)
                return false;
            ITypeElement leftSideTypeElement = assignment.LeftSide.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
            ITypeElement rightSideTypeElement = active.ObjectType.Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
            if(leftSideTypeElement == null || rightSideTypeElement == null)
                return false;
            return leftSideTypeElement.FullName != rightSideTypeElement.FullName;
        }
        /// <summary>
        /// True for a variable that is itself a declaration statement rather than a detail node of
        /// another element.
        /// </summary>
        private bool IsStatementVariable(LanguageElement parent) {
            if(parent == null)
                return false;
            return parent is Variable && !parent.IsDetailNode;
        }
        /// <summary>
        /// Compares two node lists pairwise by name and recursively by their children and detail
        /// nodes; unequal counts or any null entry make them unequal.
        /// </summary>
        private bool NodesAreEqual(NodeList x, NodeList y) {
            if(x == null || y == null)
                return false;
            if(x.Count != y.Count)
                return false;
            for(int i = 0; i < x.Count; i++) {
                LanguageElement le_x = (LanguageElement)x[i];
                LanguageElement le_y = (LanguageElement)y[i];
                if(le_x == null || le_y == null)
                    return false;
                if(le_x.Name != le_y.Name)
                    return false;
                if(!NodesAreEqual(le_x.Nodes, le_y.Nodes))
                    return false;
                if(!NodesAreEqual(le_x.DetailNodes, le_y.DetailNodes))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Finds the creation's clone inside the cloned statement and replaces it with a reference
        /// to the variable name, using detail-node replacement when the match is a detail node.
        /// </summary>
        private void ReplaceOldNode(LanguageElement parentStatementClone, ObjectCreationExpression activeClone, string varName) {
            if(parentStatementClone == null || activeClone == null || string.IsNullOrEmpty(varName))
                return;
            LanguageElement elementReplace = FindReplaceNode(parentStatementClone, activeClone);
            if(elementReplace == null)
                return;
            LanguageElement refElement = new ElementReferenceExpression(varName);
            LanguageElement parent = elementReplace.Parent;
            if(elementReplace.IsDetailNode) {
                parent.ReplaceDetailNode(elementReplace, refElement);
                return;
            }
            parent.ReplaceNode(elementReplace, refElement);
        }
        /// <summary>
        /// Adds the collected reference ranges to the first linked-identifier list found in the
        /// inserted expansion, so renaming the new variable updates the existing references; point
        /// ranges are skipped, and Invalidate refreshes the list.
        /// </summary>
        private void SetupReferencesLinks(TextDocument document, SourceRange expansionRange, SourceRangeCollection varReferencesRanges) {
            if(document == null || varReferencesRanges == null || varReferencesRanges.Count == 0)
                return;
            ILinkedIdentifier[] linkedIdentifiers = CodeRush.LinkedIdentifiers.Find(document, expansionRange);
            if(linkedIdentifiers == null || linkedIdentifiers.Length == 0)
                return;
            ILinkedIdentifierList linkedIdentifierList = linkedIdentifiers[0].List;
            if(linkedIdentifierList == null)
                return;
            foreach(SourceRange range in varReferencesRanges) {
                if(!range.IsPoint)
                    linkedIdentifierList.Add(range);
            }
            linkedIdentifierList.Invalidate();
        }
        private LanguageElement GetParentBlockStatement(ElementBuilder builder, ObjectCreationExpression active) {
            if(builder == null || active == null)
                return null;
            LanguageElement parentStatement = GetParentStatement(active);
            if(parentStatement == null)
                return null;
            // For these statement kinds the new statements must go into the container, so the
            // lookup moves up one level; so too for a statement with no body of its own (an
            // assignment, a call), which the source model also makes a delimiter-capable block.
            if(!(parentStatement is ParentingStatement) ||
                parentStatement.ElementType == LanguageElementType.Block ||
                parentStatement.ElementType == LanguageElementType.Switch ||
                parentStatement.ElementType == LanguageElementType.BreakStatement ||
                parentStatement is IFlowBreakStatement ||
                parentStatement is IYieldStatement ||
                parentStatement is IVariableDeclarationStatement)
                parentStatement = parentStatement.Parent;
            // Only a container that can take braces but has none (such as a single-statement body)
            // gets a new Block; otherwise null is returned and statements are added at the
            // builder's top level.
            DelimiterCapableBlock parentBlock = parentStatement as DelimiterCapableBlock;
            if(parentBlock == null)
                return null;
            if(parentBlock.HasDelimitedBlock)
                return null;
            // The new Block gives the several generated statements a braced body so they stay
            // together under the same container.
            Block newBlock = new Block();
            builder.AddStatement(null, newBlock);
            return newBlock;
        }
        /// <summary>
        /// Statement order is fixed: construction, then member assignments, then the statement that
        /// consumes the object. The trailing line terminator is removed so the insertion adds no
        /// extra line break at the deletion point.
        /// </summary>
        private string ConvertToCreateSet(ObjectCreationExpression active, bool tempVarIsNeeded) {
            if(active == null)
                return string.Empty;
            string varName = GetVariableName(active);
            ElementBuilder builder = CodeRush.Language.GetActiveElementBuilder();
            LanguageElement parentBlock = GetParentBlockStatement(builder, active);
            AddInitializedVariable(builder, parentBlock, active, varName, tempVarIsNeeded);
            AddPropertyInitializer(builder, parentBlock, active, varName, tempVarIsNeeded);
            AddSourceStatement(builder, parentBlock, active, varName, tempVarIsNeeded);
            string generatedCode = builder.GenerateCode();
            return CodeRush.StrUtil.RemoveLastLineTerminator(generatedCode);
        }
        /// <summary>
        /// All analysis runs before DeleteText, since positions and the parsed tree no longer match
        /// the text afterwards; only the reference ranges, bound to the document, are used after
        /// the edit.
        /// </summary>
        private void ApplyRefactoring(TextDocument document, ObjectCreationExpression active) {
            if(document == null || active == null)
                return;
            bool tempVarIsNeeded = IsBaseTypeUsedInAssignment(active);
            SourceRange deletionRange = GetActiveElementDeletionRange(active);
            SourceRangeCollection varReferences = GetVariableReferencesRanges(document, active);
            string codeToInsert = ConvertToCreateSet(active, tempVarIsNeeded);
            document.DeleteText(deletionRange);
            // The code is inserted as a text expansion at the start of the removed range so its
            // caret, anchor and link commands take effect.
            SourceRange expansionRange = CodeRush.TextExpansions.Insert(document, deletionRange.Start, codeToInsert, false, true);
            SetupReferencesLinks(document, expansionRange, varReferences);
        }
        private ConvertToCreateSetOptions LoadOptions() {
            _Options = OptConvertToCreateSet.LoadOptions();
            return _Options;
        }
        /// <summary>
        /// Loads options on first access and reuses the cached instance after that.
        /// </summary>
        public ConvertToCreateSetOptions Options {
            get {
                if(_Options == null)
                    _Options = LoadOptions();
                return _Options;
            }
        }
        #endregion Utility Methods
        #region Event Handlers

        private void rpConverToCreate_CheckAvailability(object sender, CheckAvailabilityEventArgs ea) {
            ea.Availability = GetAvailability(ea);
        }

        /// <summary>
        /// The target creation is resolved again from the event's element rather than reused from
        /// the availability check.
        /// </summary>
        private void rpConverToCreate_Apply(object sender, ApplyRefactoringEventArgs ea) {
            ObjectCreationExpression active = GetActiveObjectExpression(ea.Element);
            ApplyRefactoring(ea.TextDocument, active);
        }

        /// <summary>
        /// Reloads only when the changed pages include this plug-in's own options page.
        /// </summary>
        private void ConvertToCreateSetPlugIn_OptionsChanged(OptionsChangedEventArgs ea) {
            if(ea.OptionsPages.Contains(typeof(OptConvertToCreateSet))) {
                LoadOptions();
            }
        }

        /// <summary>
        /// Strikes through the whole declaration when the creation initializes a declaration
        /// statement, and otherwise only the creation expression.
        /// </summary>
        private void rpConverToCreate_PreparePreview(object sender, PrepareContentPreviewEventArgs ea) {
            ObjectCreationExpression active = GetActiveObjectExpression(((RefactoringEventArgs)ea).Element);
            if(active == null)
                return;
            SourceRange deletionRange;
            if(IsStatementVariable(active.Parent)) {
                deletionRange = active.Parent.Range.Clone();
            }
            else {
                deletionRange = active.Range.Clone();
            }
            ea.AddStrikethrough(deletionRange);
        }

        #endregion Event Handlers
    }
}
