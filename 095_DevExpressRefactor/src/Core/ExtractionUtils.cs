/*
 * Decides whether a selected source range inside a parsed code element can be extracted, and
 * supplies text helpers for placing extracted code. SelectionCanBeExtracted is the main entry: it
 * refuses empty or oversized selections and accepts a selected XML literal early. It then refuses
 * selections that cross flow breaks, With blocks, labels, local const boundaries or struct
 * constructors. After that it branches: a single selected expression is checked by
 * ExpressionCanBeExtracted, while other selections go through node coverage, node breaking, node
 * kinds, block containment and preprocessor directive checks. Text offsets go through the parser's
 * string service, and some rules depend on the active language, such as Basic for XML literals and
 * the Global keyword.
 */
using System;
using System.Collections;
using System.Drawing;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.PlugInCore;

namespace DevExpress.Refactor.Core {
    using CodeRush = DevExpress.CodeRush.Core.CodeRush;

    #region ExtractionUtils
    public sealed partial class ExtractionUtils {
        /// <summary>
        /// Limit used by IsLargeSelection: a range of 3000 lines is still checked, while one of
        /// 3001 lines is refused before any tree walking.
        /// </summary>
        const int LargeSelectionLineCount = 3000;
        #region Constructors
        /// <summary>
        /// The private constructor stops instances from being created; every other shown member is
        /// static.
        /// </summary>
        ExtractionUtils() {}
        #endregion Constructors
        /// <summary>
        /// Adds CRLF on each side of the expansion where non-blank text sits next to the insertion
        /// point, so the inserted code lands on its own line. For example, leftText "x = 1;" with a
        /// whitespace-only rightText gives "\r\n" + expansion, and non-blank text on both sides
        /// gives "\r\n" + expansion + "\r\n". A null or whitespace-only side adds nothing.
        /// </summary>
        static string FormatExpansion(string leftText, string rightText, string expansion) {
            string result = expansion;
            if (leftText != null && leftText.Trim() != string.Empty)
                result = String.Format("\r\n{0}", result);
            if (rightText != null && rightText.Trim() != string.Empty)
                result = String.Format("{0}\r\n", result);

            return result;
        }
        static bool DirectiveCanBeExtracted(PreprocessorDirective directive) {
            if (directive == null)
                return false;

            if (directive.ElementType == LanguageElementType.LineNoDirective)
                return false;

            if (directive.ElementType == LanguageElementType.CompilerCondition)
                return false;

            if (directive.ElementType == LanguageElementType.CompilerConditionAssignment)
                return false;

            if (directive.ElementType == LanguageElementType.CompilerDirectiveShortcut)
                return false;

            if (directive.ElementType == LanguageElementType.ExolicitLineState)
                return false;

            if (directive.ElementType == LanguageElementType.ResolveStatement)
                return false;

            if (directive.ElementType == LanguageElementType.LinePragmaWarning)
                return false;

            if (directive.ElementType == LanguageElementType.Region)
                return false;

            if (directive.ElementType == LanguageElementType.UsingStatement)
                return false;

            if (directive.ElementType == LanguageElementType.CompilerDirectiveExpression)
                return false;

            return true;
        }
        /// <summary>
        /// A null or empty array passes. Elements that are not PreprocessorDirective are skipped,
        /// and the first refused directive ends the loop with false.
        /// </summary>
        static bool DirectivesCanBeExtracted(LanguageElement[] directives) {
            if (directives == null || directives.Length == 0)
                return true;

            int count = directives.Length;
            for (int i = 0; i < count; i++) {
                PreprocessorDirective directive = directives[i] as PreprocessorDirective;
                if (directive != null) {
                    if (!DirectiveCanBeExtracted(directive))
                        return false;
                }
            }
            return true;
        }
        /// <summary>
        /// Gathers the nodes that the range touches in both the compiler directive tree and the
        /// region tree, and requires both lists to pass. A null target or an empty range returns
        /// false, unlike the array overload, which accepts empty input.
        /// </summary>
        static bool DirectivesCanBeExtracted(LanguageElement target, SourceRange range, RegionDirective rootRegion, CompilerDirective rootDirectives) {
            if (target == null || range.IsEmpty)
                return false;

            LanguageElement directivesRoot = rootDirectives;
            LanguageElement[] directives = SourceModelUtils.GetNodesAffectedByRange(directivesRoot, range);

            LanguageElement regionRoot = rootRegion;
            
            LanguageElement[] regions = SourceModelUtils.GetNodesAffectedByRange(regionRoot, range);

            return DirectivesCanBeExtracted(directives) && DirectivesCanBeExtracted(regions);
        }
        /// <summary>
        /// A statement is refused only when it is a method call that is either a base constructor
        /// call or has a MyClass expression anywhere beneath it, because the search passes true for
        /// a deep search. Every other non-null statement passes.
        /// </summary>
        static bool StatementCanBeExtracted(Statement statement) {
            if (statement == null)
                return false;

            if (statement is MethodCall) {
                MethodCall call = (MethodCall)statement;
                if (call.IsBaseConstructorCall)
                    return false;

                MyClassExpression myClass = call.FindChildByElementType(LanguageElementType.MyClassExpression, true) as MyClassExpression;
                if (myClass != null)
                    return false;
            }

            return true;
        }
        /// <summary>
        /// Walks every descendant of element and looks at member access expressions that lie fully
        /// inside the range and belong to a With block. It returns true when that With block starts
        /// or ends outside the range, which would separate the access from the object its With
        /// supplies, or when the With's own expression begins with a member access. It returns
        /// false when no such access exists.
        /// </summary>
        public static bool IsEnclosedInWith(LanguageElement element, SourceRange range) {
            IEnumerator enumerator = new SourceTreeEnumerator(element);
            while (enumerator.MoveNext()) {
                LanguageElement child = enumerator.Current as LanguageElement;
                if (child != null && range.Contains(child.Range)) {
                    if (child is MemberAccessExpression) {
                        MemberAccessExpression memberExpression = (MemberAccessExpression)child;
                        LanguageElement parentWith = memberExpression.ParentWith;
                        if (parentWith != null) {
                            if (!range.Contains(parentWith.Range))
                                return true;

                            // The cast takes for granted that a non-null ParentWith is a With
                            // node.
                            With with = (With)parentWith;
                            LanguageElement start = QualifiedExpressionHelper.GetStartElement(with.Expression);
                            if (start is MemberAccessExpression)
                                return true;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Only one case blocks extraction: a constructor method whose parent type declaration is a
        /// struct. Non-method targets, ordinary methods and constructors with no parent type all
        /// pass. nodes is only checked for null.
        /// </summary>
        static bool IsExtractionFromStructConstructorAllowed(LanguageElement target, LanguageElement[] nodes) {
            if (target == null || nodes == null)
                return false;

            if (!(target is Method))
                return true;

            Method method = (Method)target;
            if (!method.IsConstructor)
                return true;

            LanguageElement parentType = method.GetParentTypeDeclaration();
            if (parentType == null)
                return true;

            if (parentType.ElementType != LanguageElementType.Struct)
                return true;

            return false;
        }
        /// <summary>
        /// Searches the whole ancestor chain, not just the direct parent, for an
        /// ArgumentReferenceDirection node.
        /// </summary>
        static bool IsInsideArgumentDirection(Expression expression) {
            if (expression == null)
                return false;

            LanguageElement parentDirection = expression.GetParent(LanguageElementType.ArgumentReferenceDirection);
            if (parentDirection != null)
                return true;

            return false;
        }
        /// <summary>
        /// Climbs recursively through parentheses, so for ((x)) the first parent that is not a
        /// parenthesis decides. The result is true when that parent is a labeled expression or a
        /// LocalOrMyObjectReferenceExpression.
        /// </summary>
        static bool IsInsideSpecialExpression(Expression expression) {
            if (expression == null)
                return false;

            LanguageElement parent = expression.Parent;
            if (parent == null)
                return false;

            ParenthesizedExpression parentheses = parent as ParenthesizedExpression;
            if (parentheses != null)
                return IsInsideSpecialExpression(parentheses);

            return parent.ElementType == LanguageElementType.LabeledExpression ||
                parent.ElementType == LanguageElementType.LocalOrMyObjectReferenceExpression;
        }
        /// <summary>
        /// True only when the parent is an expression statement with no child nodes and exactly one
        /// detail, and that detail is this expression, that is, when the expression makes up the
        /// whole statement.
        /// </summary>
        static bool IsInsideExpressionStatement(Expression expression) {
            if (expression == null)
                return false;

            LanguageElement parent = expression.Parent;
            if (parent == null || parent.ElementType != LanguageElementType.ExpressionStatement)
                return false;

            return parent.NodeCount == 0 && parent.DetailNodeCount == 1 && parent.FirstDetail == expression;
        }
        /// <summary>
        /// Only the direct parent is checked: unlike the parenthesis-aware helpers, this one does
        /// not climb.
        /// </summary>
        public static bool IsInsideAddOrRemoveHandler(Expression expression) {
            if (expression == null)
                return false;

            LanguageElement parent = expression.Parent;
            if (parent == null)
                return false;

            return parent.ElementType == LanguageElementType.AddHandler ||
                parent.ElementType == LanguageElementType.RemoveHandler;
        }
        /// <summary>
        /// True when the direct parent is an initialized variable flagged IsObjectCreationInit.
        /// </summary>
        static bool IsObjectCreationInit(Expression expression) {
            if (expression == null)
                return false;

            LanguageElement parent = expression.Parent;
            if (parent == null)
                return false;

            InitializedVariable initializedVariable = parent as InitializedVariable;
            return initializedVariable != null && initializedVariable.IsObjectCreationInit;
        }
        /// <summary>
        /// True only for an array creation flagged as a stackalloc.
        /// </summary>
        static bool IsStackAllocCreation(Expression expression) {
            if (expression == null)
                return false;

            ArrayCreateExpression arrayCreateExpression = expression as ArrayCreateExpression;
            if (arrayCreateExpression == null)
                return false;

            return arrayCreateExpression.IsStackAlloc;
        }
        /// <summary>
        /// Passes false, so a trailing statement terminator counts as leftover text and makes the
        /// result false.
        /// </summary>
        public static bool LeadingAndTrailingRangesAreEmpty(string text, SourceRange parent, SourceRange child) {
            return LeadingAndTrailingRangesAreEmpty(text, parent, child, false);
        }
        /// <summary>
        /// Checks that the part of parent outside child is whitespace. It builds the gaps
        /// parent.Start→child.Start and child.End→parent.End and rebases them with
        /// ExtractFromDocument(parent.Start) before reading text, so text must hold the parent's
        /// contents starting at parent.Start. For example, parent "  Foo();" with child "Foo()"
        /// gives begin "  ", which trims to empty, and end ";". When the active terminator is ";",
        /// that returns true with allowStatementTerminator and false without it.
        /// </summary>
        public static bool LeadingAndTrailingRangesAreEmpty(string text, SourceRange parent, SourceRange child, bool allowStatementTerminator) {
            // Null text, an empty range, or a child not inside the parent all return false.
            if (text == null || parent.IsEmpty || child.IsEmpty)
                return false;

            if (!parent.Contains(child))
                return false;

            SourceRange beginRange = new SourceRange(parent.Start, child.Start);
            beginRange = beginRange.ExtractFromDocument(parent.Start);
            string begin = GetText(text, beginRange);

            if (begin.Trim() != string.Empty)
                return false;

            SourceRange endRange = new SourceRange(child.End, parent.End);
            endRange = endRange.ExtractFromDocument(parent.Start);
            string end = GetText(text, endRange);
            end = end.Trim();
            if (allowStatementTerminator) {
                string statementTerminator = CodeRush.Language.StatementTerminator;
                return end == string.Empty || end == statementTerminator;
            }

            return end == string.Empty;
        }
        /// <summary>
        /// Reads the text left of the range start and right of the range end, drops the other side
        /// of each call into dummy, and lets FormatExpansion pad the expansion. An empty start or
        /// end returns the expansion unchanged.
        /// </summary>
        public static string AdjustExpansion(TextDocument document, SourceRange range, string expansion) {
            SourcePoint start = range.Start;
            SourcePoint end = range.End;

            if (start.IsEmpty || end.IsEmpty)
                return expansion;

            string leftText = string.Empty;
            string rightText = string.Empty;
            string dummy = string.Empty;

            document.GetSurroundingText(start, out leftText, out dummy);
            document.GetSurroundingText(end, out dummy, out rightText);
            return FormatExpansion(leftText, rightText, expansion);
        }
        /// <summary>
        /// Same padding for a single insertion point, using both sides of that point.
        /// </summary>
        public static string AdjustExpansion(TextDocument document, SourcePoint point, string expansion) {
            if (point.IsEmpty)
                return expansion;

            string leftText = string.Empty;
            string rightText = string.Empty;
            document.GetSurroundingText(point, out leftText, out rightText);
            return FormatExpansion(leftText, rightText, expansion);
        }

        /// <summary>
        /// For a target that has a block, the selection must lie between the end of the block-start
        /// token and the start of the block-end token. For example, with "{" ending at (10,5) and
        /// "}" starting at (20,1), a selection (12,1)-(15,10) passes and one that includes either
        /// brace fails. If either delimiter range is empty the target is accepted, and targets
        /// without IHasBlock return false.
        /// </summary>
        public static bool IsInsideTargetBlock(LanguageElement target, SourceRange selectedRange) {
            IHasBlock hasBlock = target as IHasBlock;
            if (hasBlock != null) {
                SourceRange targetRange = SourceRange.Empty;
                if ((hasBlock.BlockStart != SourceRange.Empty) &&
                    (hasBlock.BlockEnd != SourceRange.Empty))
                    targetRange = new SourceRange(hasBlock.BlockStart.End, hasBlock.BlockEnd.Start);
                else
                    return true;

                return targetRange.Contains(selectedRange);
            }
            return false;
        }
        /// <summary>
        /// Returns true when the range cuts through the given nodes in any of three ways. The first
        /// is a node that completes its previous code sibling while that sibling lies outside the
        /// range. The second is a next sibling that completes the node but lies outside the range.
        /// The third is a node that is neither inside nor equal to the range. An empty range or no
        /// nodes gives false.
        /// </summary>
        public static bool RangeBrakesNodes(SourceRange range, LanguageElement[] nodes) {
            if (range == SourceRange.Empty)
                return false;

            if (nodes == null || nodes.Length == 0)
                return false;

            int count = nodes.Length;
            for (int i = 0; i < count; i++) {
                LanguageElement node = nodes[i];
                LanguageElement prev = node.PreviousCodeSibling;
                LanguageElement next = node.NextCodeSibling;

                if (node.CompletesPrevious && prev != null) {
                    if (!range.Contains(prev.Range))
                        return true;
                }

                if (next != null) {
                    if (next.CompletesPrevious && !range.Contains(next.Range))
                        return true;
                }

                if (!range.Contains(node.Range) && node.Range != range)
                    return true;
            }
            return false;
        }
        /// <summary>
        /// Builds the bounding range of all the nodes: it starts from the first non-empty node
        /// range and widens to the earliest start and the latest end. For example, (3,1)-(3,10) and
        /// (5,4)-(6,2) give (3,1)-(6,2). Null or empty input gives SourceRange.Empty.
        /// </summary>
        public static SourceRange GetRangeOccupiedByNodes(LanguageElement[] nodes) {
            if (nodes == null || nodes.Length == 0)
                return SourceRange.Empty;

            SourceRange result = SourceRange.Empty;

            for (int i = 0; i < nodes.Length; i++) {
                LanguageElement node = nodes[i];
                SourceRange range = node.Range;
                if (result == SourceRange.Empty)
                    result = node.Range;
                else {
                    if (result.Start > range.Start)
                        result.Start = range.Start;
                    if (result.End < range.End)
                        result.End = range.End;
                }
            }
            return result;
        }
        /// <summary>
        /// Compares the selection with the nodes' bounding range. An exact match returns true. A
        /// selection strictly inside the nodes returns false. A selection that covers the nodes
        /// returns true only when the extra text around them is whitespace, with text read as
        /// starting at the selection start. A partial overlap returns false, and ranges that do not
        /// touch return true.
        /// </summary>
        public static bool RangeIsAroundNodes(string text, SourceRange range, LanguageElement[] nodes) {
            if (text == null || range.IsEmpty || nodes == null)
                return false;

            SourceRange occupiedByNodes = GetRangeOccupiedByNodes(nodes);
            if (occupiedByNodes == range)
                return true;

            if (occupiedByNodes.Contains(range))
                return false;

            if (range.Contains(occupiedByNodes))
                return LeadingAndTrailingRangesAreEmpty(text, range, occupiedByNodes);

            if (range.Intersects(occupiedByNodes))
                return false;

            return true;
        }
        /// <summary>
        /// Computes where text ends if it is placed at start. The string is first turned into a
        /// relative range by the string service. For single-line text the point stays on start.Line
        /// with offset start.Offset + end offset - 1, so start (5,10) with relative end (1,3) gives
        /// (5,12). For multi-line text the line moves down by the extra lines and the relative
        /// offset is kept, so a relative end of (3,7) gives (7,7). Null or empty text returns a
        /// point built from start.
        /// </summary>
        public static SourcePoint GetTextEndPoint(string text, SourcePoint start) {
            if (text == null || text.Length == 0)
                return new SourcePoint(start);

            SourceRange range = ToSourceRange(text, 0, text.Length - 1);
            SourcePoint relativeEnd = range.End;
            int line = 0;
            int offset = 0;
            if (relativeEnd.Line == 1) {
                line = start.Line;
                offset = start.Offset + relativeEnd.Offset - 1;
            } else {
                line = start.Line + relativeEnd.Line - 1;
                offset = relativeEnd.Offset;
            }

            return new SourcePoint(line, offset);
        }
        /// <summary>
        /// Climbs through parentheses: the result is true when the direct parent, or the parent of
        /// an enclosing chain of parentheses, is an address-of expression.
        /// </summary>
        static bool IsInsideAddressOfExpression(Expression expression) {
            if (expression == null)
                return false;

            if (expression.Parent is AddressOfExpression)
                return true;

            ParenthesizedExpression parentheses = expression.Parent as ParenthesizedExpression;
            return parentheses != null && IsInsideAddressOfExpression(parentheses);
        }
        /// <summary>
        /// Same parenthesis-aware climb, looking for a Case or CaseClause parent.
        /// </summary>
        static bool IsInsideCase(Expression expression) {
            if (expression == null)
                return false;

            if (expression.Parent is Case || expression.Parent is CaseClause)
                return true;

            ParenthesizedExpression parenthesesExpression = expression.Parent as ParenthesizedExpression;
            return parenthesesExpression != null && IsInsideCase(parenthesesExpression);
        }
        /// <summary>
        /// Looks at the nearest enclosing statement or variable. The result is true only when that
        /// is a variable marked const or const volatile; an expression inside a plain statement
        /// gives false.
        /// </summary>
        static bool IsInsideConst(Expression expression) {
            if (expression == null)
                return false;

            LanguageElement statementOrVariable = expression.GetParentStatementOrVariable();
            if (statementOrVariable == null)
                return false;

            BaseVariable variable = statementOrVariable as BaseVariable;
            if (variable == null)
                return false;

            return variable.IsConst || variable.IsConstVolatile;
        }
        /// <summary>
        /// True when the direct parent is an InitializedValue flagged IsShortInitialize.
        /// </summary>
        static bool IsInsideShortInitializedVariable(Expression expression) {
            if (expression == null)
                return false;

            InitializedValue initializedValue = expression.Parent as InitializedValue;
            if (initializedValue == null)
                return false;

            return initializedValue.IsShortInitialize;
        }
        /// <summary>
        /// An object creation with no ObjectType is treated as an anonymous type creation.
        /// </summary>
        static bool IsAnonymousTypeCreationExpression(Expression expression) {
            if (expression == null)
                return false;

            ObjectCreationExpression objectCreation = expression as ObjectCreationExpression;
            if (objectCreation == null)
                return false;

            return objectCreation.ObjectType == null;
        }
        /// <summary>
        /// Searches every ancestor level for an XmlExpression node.
        /// </summary>
        static bool IsInsideXmlExpression(Expression expression) {
            if (expression == null)
                return false;

            LanguageElement parent = expression.GetParent(LanguageElementType.XmlExpression);
            return parent != null;
        }
        /// <summary>
        /// True for an XML element reference or an XML attribute reference.
        /// </summary>
        static bool IsXmlReference(Expression expression) {
            return expression != null && (expression.ElementType == LanguageElementType.XmlElementReference || expression.ElementType == LanguageElementType.XmlAttributeReference);
        }
        /// <summary>
        /// Does a deep search for an attribute reference first and then for an element reference;
        /// either one gives true.
        /// </summary>
        static bool ContainsXmlReferences(Expression expression) {
            if (expression == null)
                return false;

            LanguageElement xmlAttribute = expression.FindChildByElementType(LanguageElementType.XmlAttributeReference, true);
            if (xmlAttribute != null)
                return true;

            LanguageElement xmlElement = expression.FindChildByElementType(LanguageElementType.XmlElementReference, true);
            if (xmlElement != null)
                return true;

            return false;
        }
        /// <summary>
        /// These kinds end the climb in GetParentObjectInitializerExpression: reaching a statement,
        /// variable, anonymous method, method or property stops the search.
        /// </summary>
        static bool IsParentEndBlock(LanguageElement parent) {
            return parent is Statement ||
                parent is Variable ||
                parent is AnonymousMethodExpression ||
                parent is Method ||
                parent is Property;
        }
        /// <summary>
        /// Walks up from the expression and returns the first ObjectInitializerExpression it meets
        /// before any stop kind, so an initializer outside the enclosing statement or member is
        /// never returned. It returns null when none is found.
        /// </summary>
        static ObjectInitializerExpression GetParentObjectInitializerExpression(Expression expression) {
            if (expression == null)
                return null;

            LanguageElement prev = expression;
            LanguageElement parent = prev.Parent;
            while (parent != null) {
                if (IsParentEndBlock(parent))
                    return null;

                if (parent is ObjectInitializerExpression)
                    return (ObjectInitializerExpression)parent;

                prev = parent;
                parent = prev.Parent;
            }
            return null;
        }
        /// <summary>
        /// Outside any object initializer the expression is allowed. Inside one, it is allowed only
        /// when a deep search for an UnqualifiedElementReference finds nothing that casts to
        /// MemberAccessExpression.
        /// </summary>
        static bool CanExtractFromObjectInitializerExpression(Expression expression) {
            if (expression == null)
                return false;

            ObjectInitializerExpression initExpression = GetParentObjectInitializerExpression(expression);
            if (initExpression == null)
                return true;

            MemberAccessExpression memberAccessExpression = expression.FindChildByElementType(LanguageElementType.UnqualifiedElementReference, true) as MemberAccessExpression;
            return memberAccessExpression == null;
        }
        /// <summary>
        /// Returns the first InitializedVariable among the node's detail nodes, or null when the
        /// node is null or has none.
        /// </summary>
        static InitializedVariable GetInitializedVariableFromDetails(LanguageElement node) {
            if (node == null)
                return null;

            NodeList details = node.DetailNodes;
            int count = node.DetailNodeCount;
            for (int i = 0; i < count; i++) {
                InitializedVariable variable = details[i] as InitializedVariable;
                if (variable != null)
                    return variable;
            }

            return null;
        }
        /// <summary>
        /// True only when the expression is exactly the initializer of the variable declared in the
        /// nearest enclosing fixed statement.
        /// </summary>
        static bool IsInsideFixedStatementExpression(Expression expression) {
            if (expression == null)
                return false;

            Fixed fixedStatement = expression.GetParent(LanguageElementType.Fixed) as Fixed;
            if (fixedStatement == null)
                return false;
            InitializedVariable variable = GetInitializedVariableFromDetails(fixedStatement);
            if (variable == null)
                return false;
            return variable.Expression == expression;
        }
        /// <summary>
        /// An assignment passes only when its direct parent is an anonymous method expression;
        /// anywhere else it is refused.
        /// </summary>
        static bool AssignmentExpressionCanBeExtracted(AssignmentExpression expression) {
            if (expression == null)
                return false;

            IAnonymousMethodExpression parentAnonymousMethodExpression = expression.Parent as IAnonymousMethodExpression;
            return parentAnonymousMethodExpression != null;
        }
        /// <summary>
        /// Passes true for isActiveExpression, so method references are refused.
        /// </summary>
        public static bool ExpressionCanBeExtracted(Expression expression) {
            return ExpressionCanBeExtracted(expression, true);
        }
        /// <summary>
        /// The expression must not be null: it is dereferenced with no check. The result is true
        /// only when the active language is "Basic" and the name is "Global".
        /// </summary>
        public static bool IsVBGlobalKeyword(Expression expression) {
            return CodeRush.Language.Active == "Basic" && expression.Name == "Global";
        }
        /// <summary>
        /// A chain of refusals where the first matching rule wins. Assignments are decided first
        /// and return at once, so none of the later rules apply to them. Passing false for
        /// isActiveExpression only lets method references through; every other rule still applies.
        /// </summary>
        public static bool ExpressionCanBeExtracted(Expression expression, bool isActiveExpression) {
            if (expression == null)
                return false;

            if (expression is AssignmentExpression)
                return AssignmentExpressionCanBeExtracted((AssignmentExpression)expression);

            if (SourceUtils.IsAssignmentLeftSide(expression))
                return false;

            if (expression is AttributeVariableInitializer)
                return false;

            if (expression is TypeReferenceExpression)
                return false;

            if (expression is PrimitiveExpression)
                return false;

            if (isActiveExpression && expression is MethodReferenceExpression)
                return false;

            if (expression is ArrayInitializerExpression)
                return false;

            if (expression is QualifiedNestedReference)
                return false;

            if (expression is AddressOfExpression)
                return false;

            if (expression is QueryExpressionBase && !(expression is QueryExpression))
                return false;

            if (expression is InExpression)
                return false;

            if (expression is QualifiedAliasExpression || IsVBGlobalKeyword(expression))
                return false;

            if (expression is MemberInitializerExpression)
                return false;

            if (expression is ObjectInitializerExpression)
                return false;

            if (!CanExtractFromObjectInitializerExpression(expression))
                return false;

            if (IsAnonymousTypeCreationExpression(expression))
                return false;

            if (IsInsideCase(expression))
                return false;

            if (IsInsideConst(expression))
                return false;

            if (IsInsideShortInitializedVariable(expression))
                return false;

            if (IsInsideAddressOfExpression(expression))
                return false;

            if (IsInsideFixedStatementExpression(expression))
                return false;

            if (IsObjectCreationInit(expression))
                return false;

            if (IsStackAllocCreation(expression))
                return false;

            if (IsInsideAddOrRemoveHandler(expression))
                return false;

            if (IsInsideSpecialExpression(expression))
                return false;

            if (IsInsideExpressionStatement(expression))
                return false;

            if (expression is ThisReferenceExpression)
                return false;

            if (expression is BaseReferenceExpression)
                return false;

            if (expression is DeleteExpression)
                return false;

            if (expression is ArgumentDirectionExpression || IsInsideArgumentDirection(expression))
                return false;

            // For an element reference whose Level is 1, the expression is refused when no source
            // tree resolver is registered or when the reference resolves to a local declaration.
            if (expression is ElementReferenceExpression && expression.Level == 1) {
                if (!ParserServices.HasSourceTreeResolver)
                    return false;

                ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
                IElement local = resolver.FindLocalDeclaration(expression);
                if (local != null)
                    return false;
            }

            if (IsReDimExpression(expression))
                return false;

            // Refuses an expression that is held among the detail nodes of its enclosing code
            // block.
            LanguageElement parentBlock = expression.GetParentCodeBlock();
            if (parentBlock != null && parentBlock.HasInDetails(expression))
                return false;

            // Any ArraySize ancestor, at any depth, makes the expression unextractable.
            LanguageElement parentArrayBound = expression.GetParent(LanguageElementType.ArraySize);
            if (parentArrayBound != null)
                return false;

            if (!IsValidExpressionType(expression))
                return false;

            if (IsEventAddExpression(expression))
                return false;

            if (IsRaiseExpression(expression))
                return false;

            if (!CanExtractAssociativeContainerExpression(expression))
                return false;

            // Await expressions are refused, and so are expressions that have an Await child found
            // by FindChildByElementType.
            if (expression is AwaitExpression || expression.FindChildByElementType(LanguageElementType.Await) != null)
                return false;

            return true;
        }
        /// <summary>
        /// Non-container expressions pass. A container needs at least one non-null first
        /// expression. It is refused when that first expression is the right side of a binary In
        /// operator.
        /// </summary>
        static bool CanExtractAssociativeContainerExpression(Expression expression) {
            if (expression == null)
                return false;

            AssociativeContainerExpression container = expression as AssociativeContainerExpression;
            if (container == null)
                return true;

            ExpressionCollection expressions = container.Expressions;
            if (expressions == null || expressions.Count == 0)
                return false;

            if (expressions[0] == null)
                return false;

            BinaryOperatorExpression binaryParent = expressions[0].Parent as BinaryOperatorExpression;
            if (binaryParent != null && binaryParent.RightSide == expressions[0] && binaryParent.BinaryOperator == BinaryOperatorType.In)
                return false;

            return true;
        }

        /// <summary>
        /// Passes no sibling list, so the declaration-list check and the lone-conditional-directive
        /// check in the other overload are skipped.
        /// </summary>
        public static bool NodeCanBeExtracted(LanguageElement node) {
            return NodeCanBeExtracted(null, node);
        }

        /// <summary>
        /// XML literals are supported only when the active language is Basic.
        /// </summary>
        public static bool LanguageSupportsXmlLiterals() {
            return CodeRush.Language.IsBasic;
        }

        /// <summary>
        /// True for an HtmlElement node, and only while the active language is Basic.
        /// </summary>
        public static bool IsXmlLiteralNode(LanguageElement node) {
            return node != null && node is HtmlElement && LanguageSupportsXmlLiterals();
        }

        /// <summary>
        /// A null list or a list with more than one item returns false; otherwise the first item is
        /// tested.
        /// </summary>
        public static bool IsSingleXmlLiteralNode(IList nodes) {
            if (nodes == null || nodes.Count > 1)
                return false;

            return IsXmlLiteralNode(nodes[0] as LanguageElement);
        }

        /// <summary>
        /// Wraps the literal and the selected range in an XmlLiteralExtraction expression; a null
        /// literal gives null.
        /// </summary>
        static Expression GetXmlLiteralExtraction(LanguageElement literal, SourceRange range) {
            if (literal == null)
                return null;

            return new XmlLiteralExtraction(literal, range);
        }
        static bool CanExtractPartialXmlLiteral(LanguageElement node) {
            if (node == null)
                return false;

            return XmlLiteralExtraction.IsPartialXmlLiteral(node);
        }

        /// <summary>
        /// When the attribute value is quoted, the value range is widened by one character on each
        /// side so the quotes are included. For example, (4,10)-(4,15) becomes (4,9)-(4,16).
        /// Unquoted values come back unchanged.
        /// </summary>
        static SourceRange GetValueRangeWithQuotes(HtmlAttribute node) {
            if (node == null)
                return SourceRange.Empty;

            SourceRange result = node.ValueRange;
            if (node.AttributeQuoteType == QuoteType.None)
                return result;

            return new SourceRange(result.Start.Line, result.Start.Offset - 1, result.End.Line, result.End.Offset + 1);
        }

        /// <summary>
        /// Takes the node at the range start, which must contain the whole range and count as a
        /// partial XML literal. For an attribute, an extraction is returned only for exactly the
        /// bare value of an unquoted attribute, or for the value together with its quotes.
        /// Selecting only the inside of a quoted value gives null. A text node that contains the
        /// range gives an extraction, and any other node gives null.
        /// </summary>
        static Expression GetPartialXmlLiteral(LanguageElement target, SourceRange range) {
            if (target == null || range.IsEmpty)
                return null;

            LanguageElement node = target.GetNodeAt(range.Start);
            if (node == null)
                return null;

            if (!node.Contains(range))
                return null;

            if (!CanExtractPartialXmlLiteral(node))
                return null;

            HtmlAttribute htmlAttributeNode = node as HtmlAttribute;
            if (htmlAttributeNode != null) {
                SourceRange rangeWithQuotes = GetValueRangeWithQuotes(htmlAttributeNode);
                if (htmlAttributeNode.ValueRange == range) {
                    if (htmlAttributeNode.AttributeQuoteType != QuoteType.None)
                        return null;

                    return GetXmlLiteralExtraction(htmlAttributeNode, range);
                }

                if (rangeWithQuotes == range)
                    return GetXmlLiteralExtraction(htmlAttributeNode, range);

                return null;
            }

            HtmlText htmlTextNode = node as HtmlText;
            if (htmlTextNode != null && htmlTextNode.Contains(range))
                return GetXmlLiteralExtraction(htmlTextNode, range);

            return null;
        }

        /// <summary>
        /// Returns null for languages other than Basic. A partial literal is tried first. Otherwise
        /// the root nodes inside the range are gathered from the affected nodes, and only a single
        /// root that is an XML literal element is accepted.
        /// </summary>
        public static Expression GetSelectedXmlLiteral(LanguageElement target, SourceRange range) {
            if (!LanguageSupportsXmlLiterals())
                return null;

            Expression partialLiteral = GetPartialXmlLiteral(target, range);
            if (partialLiteral != null)
                return partialLiteral;

            LanguageElement[] affectedNodes = SourceModelUtils.GetNodesAffectedByRange(target, range);
            int nodeCount = affectedNodes.Length;
            if (nodeCount == 0)
                return null;

            LanguageElement[] rootNodes = SourceModelUtils.GetRootNodesInsideRange(affectedNodes, range);
            if (rootNodes.Length == 0)
                return null;

            if (IsSingleXmlLiteralNode(rootNodes)) {
                LanguageElement xmlLiteral = rootNodes[0];
                return GetXmlLiteralExtraction(xmlLiteral, range);
            }

            return null;
        }

        /// <summary>
        /// Decides one node within the selected set. The node is refused when it is a detail of a
        /// parenting statement, a query identifier, an attributed element reference, or a
        /// conditional directive expression selected alone. A variable from a multi-variable
        /// declaration needs every variable of that list in nodes, so selecting only a from "int a,
        /// b;" fails. Statements go to StatementCanBeExtracted, and any other node passes only if
        /// it is a comment or a const.
        /// </summary>
        public static bool NodeCanBeExtracted(ArrayList nodes, LanguageElement node) {
            if (node == null)
                return false;

            if (node.IsDetailNode && node.Parent is ParentingStatement)
                return false;

            if (node is QueryIdent)
                return false;

            if (node.ElementType == LanguageElementType.ConditionalDirectiveExpression && nodes != null && nodes.Count == 1)
                return false;

            LanguageElementType type = node.ElementType;
            switch (type) {
                case LanguageElementType.AttributedElementReference:
                    return false;
            }

            Variable variable = node as Variable;
            if (variable != null) {
                if (variable.IsInDeclarationList && nodes != null) {
                    ArrayList declarationVariables = variable.GetDeclarationList();
                    for (int i = 0; i < declarationVariables.Count; i++) {
                        Variable child = declarationVariables[i] as Variable;
                        if (!nodes.Contains(child))
                            return false;
                    }
                }
                return true;
            }

            if (node is Statement)
                return StatementCanBeExtracted((Statement)node);

            return node is Comment || node is Const;
        }
        /// <summary>
        /// Copies the array into an ArrayList so the list overload, which NodeCanBeExtracted also
        /// uses for its declaration-list checks, can do the work.
        /// </summary>
        public static bool NodesCanBeExtracted(LanguageElement[] nodes) {
            if (nodes == null)
                return false;

            ArrayList arrayList = new ArrayList();
            for (int i = 0; i < nodes.Length; i++) {
                arrayList.Add(nodes[i]);
            }
            return NodesCanBeExtracted(arrayList);
        }
        /// <summary>
        /// True only for a non-empty list in which every item is a Label or a Comment.
        /// </summary>
        static bool CheckAllLabelsOrComments(ArrayList nodes) {
            if (nodes == null || nodes.Count == 0)
                return false;

            foreach (object node in nodes) {
                if (!(node is Label) && !(node is Comment))
                    return false;
            }
            return true;
        }
        /// <summary>
        /// A list with a single flow break or Exit passes only when it is a Return with an
        /// expression, so "return x;" passes while "return;" and "break;" do not. A single XML
        /// literal passes. A list of only labels and comments fails. Each node must pass
        /// NodeCanBeExtracted, and any Case fails. Finally, a list made up only of comments and
        /// variables that are not InitializedVariable fails: [comment, "int x;"] gives 1 + 1 == 2,
        /// so the result is false.
        /// </summary>
        public static bool NodesCanBeExtracted(ArrayList nodes) {
            if (nodes == null)
                return false;

            if (nodes.Count == 0)
                return false;

            if (nodes.Count == 1) {
                if (nodes[0] is FlowBreak || nodes[0] is Exit) {
                    FlowBreak flowBreak = (FlowBreak)nodes[0];
                    if (flowBreak is Return)
                        return ((Return)flowBreak).Expression != null;
                    return false;
                }
            }

            if (IsSingleXmlLiteralNode(nodes))
                return true;

            if (CheckAllLabelsOrComments(nodes))
                return false;

            int commentsCount = 0;
            int varCount = 0;
            for (int i = 0; i < nodes.Count; i++) {
                LanguageElement node = (LanguageElement)nodes[i];
                if (!NodeCanBeExtracted(nodes, node))
                    return false;

                if (node is Comment)
                    commentsCount++;

                if (node is Variable && !(node is InitializedVariable))
                    varCount++;

                if (node is Case)
                    return false;
            }

            if (varCount + commentsCount == nodes.Count)
                return false;

            return true;
        }
        /// <summary>
        /// A null target or an empty range returns false; otherwise every node the range touches is
        /// checked.
        /// </summary>
        public static bool NodesCanBeExtracted(LanguageElement target, SourceRange range) {
            if (target == null)
                return false;

            if (range == SourceRange.Empty)
                return false;

            LanguageElement[] affectedNodes = SourceModelUtils.GetNodesAffectedByRange(target, range);
            return NodesCanBeExtracted(affectedNodes);
        }
        /// <summary>
        /// Passes false, so a trailing statement terminator after the selected expression is not
        /// tolerated.
        /// </summary>
        public static bool SelectionCanBeExtracted(LanguageElement target, SourceRange range, string selectionText) {
            return SelectionCanBeExtracted(target, range, selectionText, false);
        }
        /// <summary>
        /// Reads the region and compiler directive roots from the target's file; both stay null
        /// when the target has no file. target is dereferenced here before any null check.
        /// </summary>
        public static bool SelectionCanBeExtracted(LanguageElement target, SourceRange range, string selectionText, bool allowStatementTerminator) {
            RegionDirective regionRootNode = null;
            CompilerDirective compilerDirectiveRootNode = null;
            SourceFile file = target.FileNode;
            if (file != null) {
                regionRootNode = file.RegionRootNode;
                compilerDirectiveRootNode = file.CompilerDirectiveRootNode;
            }
            return SelectionCanBeExtracted(target, range, selectionText,
                regionRootNode,
                compilerDirectiveRootNode, allowStatementTerminator);
        }
        /// <summary>
        /// True when exactly one of the two is inside the range. For example, selecting "const int
        /// N = 5;" without a later use of N gives true, and so does selecting the use without the
        /// declaration.
        /// </summary>
        static bool ConstDeclarationAndReferenceAreNotInSameRange(IFieldElement declaration, Expression reference, SourceRange range) {
            if (range.Contains(((IElement)declaration).FirstRange)) {
                return !range.Contains(reference.Range);
            } else {
                return range.Contains(reference.Range);
            }
        }
        /// <summary>
        /// Visits every element reference under the target. For each one that resolves to a local
        /// const, it returns true as soon as the range separates that declaration from the
        /// reference.
        /// </summary>
        static bool ContainsLocalConstReferences(LanguageElement target, SourceRange range) {
            SourceTreeEnumerator enumerator = new SourceTreeEnumerator(target, new ElementTypeFilter(LanguageElementType.ElementReferenceExpression));
            while (enumerator.MoveNext()) {
                Expression reference = enumerator.Current as Expression;
                if (reference != null) {
                    IFieldElement declaration = reference.GetDeclaration() as IFieldElement;
                    if (declaration != null) {
                        if (declaration.IsLocal && declaration.IsConst) {
                            if (ConstDeclarationAndReferenceAreNotInSameRange(declaration, reference, range))
                                return true;
                        }
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// An empty range means the whole target is searched.
        /// </summary>
        static bool ContainsAnonymousTypes(LanguageElement target) {
            return ContainsAnonymousTypes(target, SourceRange.Empty);
        }
        /// <summary>
        /// True when some object creation with no ObjectType lies inside the range, or anywhere
        /// under the target when the range is empty.
        /// </summary>
        static bool ContainsAnonymousTypes(LanguageElement target, SourceRange range) {
            if (target == null)
                return false;

            SourceTreeEnumerator enumerator = new SourceTreeEnumerator(target);
            while (enumerator.MoveNext()) {
                ObjectCreationExpression objectCreation = enumerator.Current as ObjectCreationExpression;
                if (objectCreation != null) {
                    if (range.IsEmpty || range.Contains(objectCreation.Range))
                        if (IsAnonymousTypeCreationExpression(objectCreation))
                            return true;
                }
            }

            return false;
        }
        /// <summary>
        /// Passes false for the statement-terminator allowance.
        /// </summary>
        public static bool SelectionCanBeExtracted(LanguageElement target, SourceRange range, string selectionText, RegionDirective rootRegion, CompilerDirective rootDirectives) {
            return SelectionCanBeExtracted(target, range, selectionText, rootRegion, rootDirectives, false);
        }
        /// <summary>
        /// Cheap checks run first. A selected XML literal then returns true before the flow-break,
        /// With, label, const and struct constructor checks, so those rules never apply to XML
        /// literals. The remaining checks are ordered so that the first failure returns false.
        /// </summary>
        public static bool SelectionCanBeExtracted(LanguageElement target, SourceRange range, string selectionText, RegionDirective rootRegion, CompilerDirective rootDirectives, bool allowStatetementTerminator) {
            if (selectionText == null || target == null || range == SourceRange.Empty)
                return false;

            if (IsLargeSelection(range))
                return false;

            Expression xmlLiteral = GetSelectedXmlLiteral(target, range);
            if (xmlLiteral != null)
                return true;

            LanguageElement[] affected = SourceModelUtils.GetNodesAffectedByRange(target, range);
            int count = affected.Length;
            if (count == 0)
                return false;

            // Refuses selections containing flow breaks or yields that leave the selected range.
            if (SourceUtils.ContainsOutSideFlowBreaksOrYields(target, range))
                return false;

            if (IsEnclosedInWith(target, range))
                return false;

            if (SeparatesFlowBreakLabels(target, range))
                return false;

            if (ContainsLocalConstReferences(target, range))
                return false;

            if (!IsExtractionFromStructConstructorAllowed(target, affected))
                return false;

            // A single selected expression is attached to the source tree while the checks, which
            // read its parents, run. The finally block detaches it even when a check throws.
            Expression expression = SourceUtils.GetSelectedExpression(target, range);
            if (expression != null) {
                SourceUtils.AttachToSourceTree(expression);
                try {
                    // The expression must be extractable, lie inside the target's block, and be
                    // fully selected, with only whitespace and, when allowed, a terminator around
                    // it.
                    if (ExpressionCanBeExtracted(expression) && IsInsideTargetBlock(target, range) &&
                        SourceUtils.IsFullySelected(selectionText, expression, range, allowStatetementTerminator))
                        return true;
                    else
                        return false;
                } finally {
                    SourceUtils.DetachFromSourceTree(expression);
                }
            } else {
                // Other selections are handled through the root nodes inside the range. Those
                // nodes must be exactly covered, left unbroken, extractable and inside the target
                // block.
                LanguageElement[] result = SourceModelUtils.GetRootNodesInsideRange(affected, range);
                if (result.Length == 0)
                    return false;

                if (!RangeIsAroundNodes(selectionText, range, result))
                    return false;

                if (RangeBrakesNodes(range, result) && expression == null)
                    return false;

                if (!NodesCanBeExtracted(result))
                    return false;

                if (!IsInsideTargetBlock(target, range))
                    return false;


                // When the first node sits in a delimiter-capable block, the selection must also
                // lie within that block's delimiters, not only within the target's.
                if (result[0].Parent is DelimiterCapableBlock && !IsInsideTargetBlock(result[0].Parent, range))
                    return false;
                // Directive and region nodes touched by the range are checked last.
                if (!DirectivesCanBeExtracted(target, range, rootRegion, rootDirectives))
                    return false;
                return true;
            }
        }
        /// <summary>
        /// Delegates to the parser's string service; when no service is registered it returns
        /// string.Empty.
        /// </summary>
        public static string GetText(string text, SourceRange range) {
            if (!ParserServices.HasStringService)
                return string.Empty;

            IStringService service = ParserServices.StringService;
            return service.GetText(text, range);
        }
        /// <summary>
        /// Maps character indexes in text to a line/offset range through the string service; it
        /// returns SourceRange.Empty when no service is registered.
        /// </summary>
        public static SourceRange ToSourceRange(string text, int start, int end) {
            if (!ParserServices.HasStringService)
                return SourceRange.Empty;

            IStringService service = ParserServices.StringService;
            return service.ToSourceRange(text, start, end);
        }
        /// <summary>
        /// True only when the direct parent is a ReDim statement.
        /// </summary>
        public static bool IsReDimExpression(Expression expression) {
            if (expression == null)
                return false;

            LanguageElement parent = expression.Parent;
            return parent != null && parent.ElementType == LanguageElementType.ReDimStatement;
        }
        /// <summary>
        /// Everything passes when no source model service is registered. For a reference
        /// expression, or one with clean qualified references, the declaration is resolved, and the
        /// expression is refused when it names an enumeration, a namespace or a type.
        /// </summary>
        public static bool IsValidExpressionType(Expression expression) {
            if (!ParserServices.HasSourceModelService)
                return true;

            if (QualifiedExpressionHelper.HasCleanReferences(expression) || expression is ReferenceExpressionBase) {
                ISourceModelService service = ParserServices.SourceModelService;
                if (service == null)
                    return true;

                IElement decl = CodeRush.Source.GetDeclaration(expression);
                if (decl is IEnumerationElement || decl is INamespaceElement || decl is ITypeElement)
                    return false;
            }
            return true;
        }
        /// <summary>
        /// True when the expression is an element reference passed directly as an argument to the
        /// nearest enclosing object creation, and the created type resolves to a delegate. For
        /// example, the method name in new EventHandler(OnClick) makes this true. A missing object
        /// type gives false.
        /// </summary>
        public static bool IsEventAddExpression(Expression expression) {
            if (expression == null)
                return false;

            IObjectCreationExpression objectCreation = expression.GetParent(LanguageElementType.ObjectCreationExpression) as IObjectCreationExpression;
            if (objectCreation == null || objectCreation.Arguments.IndexOf(expression) < 0)
                return false;

            if (objectCreation.ObjectType == null)
                return false;

            if (!(expression is IElementReferenceExpression))
                return false;

            IElement objectType = CodeRush.Source.GetDeclaration(objectCreation.ObjectType);

            if (objectType is IDelegateElement)
                return true;

            return false;
        }
        /// <summary>
        /// True only when the direct parent is a RaiseEvent statement.
        /// </summary>
        public static bool IsRaiseExpression(Expression expression) {
            if (expression == null)
                return false;

            return expression.Parent is RaiseEvent;
        }
        /// <summary>
        /// Wraps code in an XML embedded-expression marker: "x + 1" becomes "&lt;%= x + 1 %&gt;".
        /// Null or empty input gives an empty string.
        /// </summary>
        public static string AddXmlEmbedding(string code) {
            if (String.IsNullOrEmpty(code))
                return String.Empty;
            return String.Format("<%= {0} %>", code);
        }

        /// <summary>
        /// The line count is cast to int and compared with the 3000-line limit; only a strictly
        /// larger count counts as large.
        /// </summary>
        public static bool IsLargeSelection(SourceRange range) {
            return (int)range.LineCount > LargeSelectionLineCount;
        }
    }
    #endregion ExractionUtils
}
