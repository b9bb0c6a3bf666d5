/*
 * Static helpers over the CodeRush structural parser, used by a debugger visualizer to work with
 * parsed expressions. A multi-line expression is split into one source range per line. Lines
 * holding region or compiler directives, and lines in a false #if or #elif branch, are dropped,
 * and inner lines are trimmed of surrounding whitespace and comments. From a selection range the
 * code climbs to the outermost enclosing expression that a processor accepts as a top expression.
 * Per-type work is handed to processors from a provider kept in a static field, so
 * SetExpressionProcessorsProvider must run before any dispatching call gets a non-null expression.
 * Further helpers gather expressions whose evaluation may have side effects, caching purity
 * results in a caller-owned dictionary, and pick the operands that decide an and/or expression.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using Microsoft.VisualStudio.Debugger.Interop;

namespace CR_DebuggerVisualizer {
    internal static class ExpressionUtils {
        /// <summary>
        /// The left side of the assignment (statement or expression) whose right side is the
        /// expression, or null when the expression is assigned to nothing.
        /// </summary>
        public static Expression FindLeftSideOfAssignment(Expression expression) {
            if (expression == null)
                return null;
            // Matches only when the expression is the right side: for `a = b`, passing `b` returns
            // `a`, while passing `a` itself returns null.
            var assignment = expression.Parent as Assignment;
            if (assignment != null && assignment.Expression == expression)
                return assignment.LeftSide;
            var assignmentExpression = expression.Parent as AssignmentExpression;
            if (assignmentExpression != null && assignmentExpression.RightSide == expression)
                return assignmentExpression.LeftSide;
            return null;
        }
        /// <summary>
        /// Shared by every Expand, IsValidTopExpression, GetExpressionInfo and CanBeVisualized
        /// overload; it stays null until SetExpressionProcessorsProvider is called.
        /// </summary>
        static IExpressionProcessorsProvider _ExpressionProcessorsProvider;

        public static void SetExpressionProcessorsProvider(IExpressionProcessorsProvider provider) {
            _ExpressionProcessorsProvider = provider;
        }

        #region LineRange

        /// <summary>
        /// Builds one location per line range from GetLineRanges, so a three-line call whose middle
        /// line is only a comment yields two entries; a null expression yields an empty array
        /// rather than null.
        /// </summary>
        public static ExpressionLineLocation[] CalculateLineRanges(this Expression expression, SourceRange referencedVariableRange) {
            if(expression == null)
                return new ExpressionLineLocation[] { };
            var lineRanges = GetLineRanges(expression);
            var result = new ExpressionLineLocation[lineRanges.Length];
            for(int i = 0; i < lineRanges.Length; ++i) {
                SourceRange lineRange = lineRanges[i];
                // The expression range starts as the whole line range and is narrowed below only
                // when a name and its value, or a qualifier and its member, meet on this line.
                SourceRange expressionRange = lineRanges[i];
                Expression expr = expression;
                // For an attribute named argument such as `Name = value`, when the name ends and
                // the value starts on this line, the expression range becomes the value's full
                // range; later checks then use the value.
                if(expr is AttributeVariableInitializer) {
                    AttributeVariableInitializer attrInitiazler = (AttributeVariableInitializer)expr;
                    expr = attrInitiazler.RightSide;
                    SourceRange attrNameRange = attrInitiazler.LeftSide.Range;
                    if(lineRange.Contains(attrNameRange.End) && lineRange.Contains(expr.Range.Start)) {
                        expressionRange = expr.Range;
                    }
                }
                var qualified = expr as IHasQualifier;
                if(qualified != null) {
                    var qualifier = qualified.Qualifier;
                    // When the qualifier ends and the member name starts on this line, e.g.
                    // `obj.Method(x)`, the range starts at `Method` and runs to the line's end,
                    // leaving out the qualifier part.
                    if(qualifier != null && lineRange.Contains(qualifier.Range.End) && lineRange.Contains(expr.NameRange.Start)) {
                        expressionRange = new SourceRange(expr.NameRange.Start, lineRange.End);
                    }

                }
                // The line range is passed both as the first argument and as the line argument.
                result[i] = new ExpressionLineLocation(lineRanges[i], expressionRange, lineRange, referencedVariableRange);
            }
            return result;
        }
        /// <summary>
        /// A one-line expression keeps its full range; otherwise each line from StartLine to
        /// EndLine is examined, and skipped or empty lines add nothing, so the result can be
        /// shorter than the line count.
        /// </summary>
        static SourceRange[] GetLineRanges(Expression expression) {
            if(expression.Range.LineCount == 1)
                return new SourceRange[] { expression.Range };
            int startIndex = expression.StartLine;
            int endIndex = expression.EndLine;
            var result = new List<SourceRange>((int)expression.Range.LineCount);
            // Comments inside the expression are gathered once here and scanned again for each
            // line by the skip helpers.
            ElementEnumerable comments = new ElementEnumerable(expression, LanguageElementType.Comment, true);
            for(int i = startIndex; i <= endIndex; i++) {
                if(SkipLine(expression.FileNode, i))
                    continue;
                string lineText = expression.Document.GetText(i);
                // The range built from the line text alone is shifted down i - 1 lines so it lies
                // on document line i, covering the whole line.
                var workingLine = CodeRush.StrUtil.ToSourceRange(lineText, 0, lineText.Length - 1).OffsetRange(i - 1, 0);
                var workingStart = SourcePoint.Empty;
                var workingEnd = SourcePoint.Empty;

                // The first line starts at the expression's own start, so code before the
                // expression on that line is excluded; later lines start after leading whitespace
                // and comments.
                if(i > startIndex) {
                    workingStart = SkipLeadingComments(expression.Document, comments, i, lineText, workingLine);
                }
                else {
                    workingStart = expression.Range.Start;
                }

                // An empty start means the line holds nothing but whitespace or comments, so no
                // end is computed and the line is dropped.
                if(!workingStart.IsEmpty) {
                    if(i < endIndex) {
                        workingEnd = SkipClosingComments(expression.Document, comments, i, lineText, workingLine);
                    }
                    else {
                        workingEnd = expression.Range.End;
                    }
                }
                // Both points lie on the same line, so comparing offsets is enough; a range whose
                // start is not before its end is dropped.
                if(!workingStart.IsEmpty && !workingEnd.IsEmpty && workingStart.Offset < workingEnd.Offset) {
                    result.Add(new SourceRange(workingStart, workingEnd));
                }
            }
            return result.ToArray();
        }
        /// <summary>
        /// A line is left out if it is the first or last line of a region or compiler directive, or
        /// if it falls in a branch whose condition is false.
        /// </summary>
        static bool SkipLine(SourceFile fileNode, int line) {
            return
                ContainsRegionDirective(fileNode, line) ||
                ContainsPreprocessorDirective(fileNode, line) ||
                IsDeadCodeLine(fileNode, line);
        }

        #region Regions

        static bool ContainsRegionDirective(SourceFile fileNode, int line) {
            if(fileNode == null)
                return false;
            return ContainsRegionDirective(fileNode.Regions, line);
        }
        /// <summary>
        /// Nested regions are searched recursively, so a region boundary at any depth causes the
        /// line to be skipped.
        /// </summary>
        static bool ContainsRegionDirective(RegionDirectiveCollection regions, int line) {
            if(regions == null || regions.Count == 0)
                return false;
            foreach(RegionDirective region in regions) {
                if(region.StartLine == line || region.EndLine == line)
                    return true;
                if(ContainsRegionDirective(region.GetSubRegions(), line))
                    return true;
            }
            return false;
        }
        #endregion Regions

        #region Preprocessor

        static bool ContainsPreprocessorDirective(SourceFile file, int line) {
            if(file == null)
                return false;
            return ContainsPreprocessorDirective(file.CompilerDirectives, line);
        }
        /// <summary>
        /// Only a directive's first and last lines count here; lines between an #if and its #endif
        /// are judged by IsDeadCodeLine.
        /// </summary>
        static bool ContainsPreprocessorDirective(CompilerDirectiveCollection directives, int line) {
            if(directives == null || directives.Count == 0)
                return false;
            foreach(CompilerDirective directive in directives) {
                if(directive.StartLine == line || directive.EndLine == line)
                    return true;
            }
            return false;
        }
        static bool IsDeadCodeLine(SourceFile file, int line) {
            if(file == null)
                return false;
            return IsDeadCodeLine(file.CompilerDirectives, line);
        }
        static bool IsDeadCodeLine(CompilerDirectiveCollection directives, int line) {
            if(directives == null || directives.Count == 0)
                return false;
            var ifDirectivesStack = new Stack<CompilerDirective>();
            foreach(CompilerDirective directive in directives) {
                IfDirective ifDirective = directive as IfDirective;
                if(ifDirective != null)
                    ifDirectivesStack.Push(ifDirective);
                ElifDirective elifDirective = directive as ElifDirective;
                if(elifDirective != null) {
                    if(IsDeadCodeLine(ifDirectivesStack.Pop(), elifDirective, line))
                        return true;
                    ifDirectivesStack.Push(elifDirective);
                }
                EndIfDirective endIfDirective = directive as EndIfDirective;
                if(endIfDirective != null && IsDeadCodeLine(ifDirectivesStack.Pop(), endIfDirective, line))
                    return true;
            }
            return false;
        }
        /// <summary>
        /// The branch runs from the start directive's first line to the end directive's last line,
        /// both inclusive; only an #if or #elif start can make it dead, and only when its
        /// expression value is false.
        /// </summary>
        static bool IsDeadCodeLine(CompilerDirective startDirective, CompilerDirective endDirective, int line) {
            if(line < startDirective.StartLine)
                return false;
            if(line > endDirective.EndLine)
                return false;
            IfDirective ifDirective = startDirective as IfDirective;
            if(ifDirective != null)
                return !ifDirective.ExpressionValue;
            ElifDirective elifDirective = startDirective as ElifDirective;
            return elifDirective != null && !elifDirective.ExpressionValue;
        }

        #endregion Preprocessor

        #region Comments

        /// <summary>
        /// Leading whitespace is trimmed, then one leading comment at a time is removed until the
        /// range stops changing or collapses to a point; a collapsed range means the line has no
        /// code and returns an empty point.
        /// </summary>
        static SourcePoint SkipLeadingComments(IDocument document, ElementEnumerable comments, int line, string lineText, SourceRange workingRange) {
            workingRange = SkipLeadingWhitespace(document, workingRange);
            SourceRange prevRange = SourceRange.Empty;
            while(!workingRange.IsPoint && !prevRange.Equals(workingRange)) {
                prevRange = workingRange;
                workingRange = SkipLeadingComment(document, comments, line, lineText, workingRange);
            }
            if(workingRange.IsPoint)
                return SourcePoint.Empty;
            return workingRange.Start;
        }
        /// <summary>
        /// A block comment that starts above this line and ends below it covers the whole line, so
        /// an empty range is returned, which ends the caller's loop.
        /// </summary>
        static SourceRange SkipLeadingComment(IDocument document, ElementEnumerable comments, int line, string lineText, SourceRange workingRange) {
            foreach(Comment comment in comments) {
                if(comment.StartLine < line && comment.EndLine > line)
                    return SourceRange.Empty;
                // A comment that ends on this line is removed only if it began on an earlier line
                // or starts exactly at the current start; a comment later on the line is kept,
                // because code comes before it.
                if(comment.EndLine == line && workingRange.IntersectsWith(comment.Range)) {
                    if(comment.StartLine < line || comment.Range.Start == workingRange.Start) {
                        workingRange = new SourceRange(comment.Range.End, workingRange.End);
                        return SkipLeadingWhitespace(document, workingRange);
                    }
                }
            }
            return workingRange;
        }
        /// <summary>
        /// Only the start moves, forward by the end-point offset of the leading whitespace less
        /// one; the end is left unchanged.
        /// </summary>
        static SourceRange SkipLeadingWhitespace(IDocument document, SourceRange workingRange) {
            string text = document.GetText(workingRange);
            SourcePoint whitespaceEnd = CodeRush.StrUtil.GetLineEndPoint(CodeRush.StrUtil.GetLeadingWhiteSpace(text), 1);
            workingRange.Start.SetOffset(workingRange.Start.Offset + whitespaceEnd.Offset - 1);
            return workingRange;
        }
        /// <summary>
        /// This mirrors SkipLeadingComments from the right: trailing whitespace and comments are
        /// removed until nothing changes, and a range collapsed to a point gives an empty end.
        /// </summary>
        static SourcePoint SkipClosingComments(IDocument document, ElementEnumerable comments, int line, string lineText, SourceRange workingRange) {
            workingRange = SkipClosingWhitespace(document, workingRange);
            SourceRange prevRange = SourceRange.Empty;
            while(!workingRange.IsPoint && !prevRange.Equals(workingRange)) {
                prevRange = workingRange;
                workingRange = SkipClosingComment(document, comments, line, lineText, workingRange);
            }
            if(workingRange.IsPoint)
                return SourcePoint.Empty;
            return workingRange.End;
        }
        /// <summary>
        /// A comment that starts on this line is cut off if it is single-line (it runs to the line
        /// end), continues onto later lines, or ends exactly at the current end; the range is then
        /// cut at the comment start and trimmed again.
        /// </summary>
        static SourceRange SkipClosingComment(IDocument document, ElementEnumerable comments, int line, string lineText, SourceRange workingRange) {
            foreach(Comment comment in comments) {
                if(comment.StartLine < line && comment.EndLine > line)
                    return SourceRange.Empty;
                if(comment.StartLine == line && workingRange.IntersectsWith(comment.Range)) {
                    if(comment.CommentType == CommentType.SingleLine || comment.EndLine > line || comment.Range.End == workingRange.End) {
                        workingRange = new SourceRange(workingRange.Start, comment.Range.Start);
                        return SkipClosingWhitespace(document, workingRange);
                    }
                }
            }
            return workingRange;
        }
        /// <summary>
        /// The end is set to the end point of the right-trimmed text read from the range's start;
        /// the callers pass ranges that begin at the start of the line.
        /// </summary>
        static SourceRange SkipClosingWhitespace(IDocument document, SourceRange workingRange) {
            string text = document.GetText(workingRange);
            SourcePoint whitespaceEnd = CodeRush.StrUtil.GetLineEndPoint(text.TrimEnd(), 1);
            workingRange.End.SetOffset(whitespaceEnd.Offset);
            return workingRange;
        }
        #endregion Comments

        #endregion LineRange

        /// <summary>
        /// Parents are climbed while they fit inside the range, so the top of the stack is the
        /// outermost element within the selection. Reaching a query expression returns null unless
        /// an in-expression was met first. Elements are then popped from the outside in until one
        /// is a valid top expression, and crossing an anonymous method gives null.
        /// </summary>
        public static Expression GetTopExpression(this Expression expression, SourceRange range, IDeclarationCache cache, IVSDebuggerEngine vsDebugger) {
            if(expression == null || range.IsPoint)
                return null;
            LanguageElement currentParent = expression;
            Stack<LanguageElement> hierarchy = new Stack<LanguageElement>();
            bool conditionSourceFound = false;
            // A point range or a null expression has already returned null, so the walk starts
            // from a real selection.
            while(currentParent != null && range.Contains(currentParent.Range)) {
                if(!conditionSourceFound) {
                    if(currentParent is IInExpression) 
                        conditionSourceFound = true;
                    else if(currentParent is IQueryExpressionBase)
                        return null;
                }
                hierarchy.Push(currentParent);
                currentParent = currentParent.Parent;
            }
            if(hierarchy.Count == 0)
                return null;
            if(hierarchy.Peek() is IAnonymousMethodExpression)
                hierarchy.Pop();
            // A non-Expression parent becomes null through `as`; the null check in
            // IsValidTopExpression then returns false, so such parents are simply popped.
            while(hierarchy.Count > 0 && !(hierarchy.Peek() as Expression).IsValidTopExpression(cache, vsDebugger)) {
                if(hierarchy.Pop() is IAnonymousMethodExpression)
                    return null;
            }
            if(hierarchy.Count > 0) {
                // The loop stopped on an element that passed IsValidTopExpression, which is false
                // for null, so this cast holds.
                Expression result = (Expression)hierarchy.Pop();
                if(result.GetParent(LanguageElementType.Block) is Block)
                    return result;
                // An expression outside any code block is accepted only if it lies in no ASP code
                // embedding, or if the selection covers the whole embedding.
                var aspExpression = result.GetParent(LanguageElementType.AspCodeEmbedding) as AspCodeEmbedding;
                if(aspExpression != null && !range.Contains(aspExpression.Range))
                    return null;
                return result;
            }
            return null;
        }

        #region ExpressionInfo

        public static void Expand(this Expression expression, ExpressionInfo info, IDeclarationCache cache, IVSDebuggerEngine vsDebugger) {
            if(expression == null)
                return;
            // The processor is chosen by the expression's runtime type, so an overload typed as
            // the base Expression still reaches the processor for the concrete class.
            var processor = _ExpressionProcessorsProvider.GetExpressionProcessor(expression.GetType());
            processor.Expand(info, expression, cache, vsDebugger);
        }
        /// <summary>
        /// The generic overloads use the same runtime-type lookup; a null value returns early, just
        /// as in the extension forms.
        /// </summary>
        public static void Expand<TExpression>(TExpression expression, ExpressionInfo info, IDeclarationCache cache, IVSDebuggerEngine vsDebugger) {
            if(expression == null)
                return;
            var processor = _ExpressionProcessorsProvider.GetExpressionProcessor(expression.GetType());
            processor.Expand(info, expression, cache, vsDebugger);
        }
        /// <summary>
        /// Returns false for null, which GetTopExpression relies on when it pops non-Expression
        /// elements.
        /// </summary>
        public static bool IsValidTopExpression(this Expression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger) {
            if(expression == null)
                return false;
            var processor = _ExpressionProcessorsProvider.GetExpressionProcessor(expression.GetType());
            return processor.IsValidTopExpression(expression, cache, vsDebugger);
        }
        public static bool IsValidTopExpression<TExpression>(TExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger) {
            if(expression == null)
                return false;
            var processor = _ExpressionProcessorsProvider.GetExpressionProcessor(expression.GetType());
            return processor.IsValidTopExpression(expression, cache, vsDebugger);
        }
        public static ExpressionInfo GetExpressionInfo(this Expression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger) {
            if(expression == null)
                return null;
            var processor = _ExpressionProcessorsProvider.GetExpressionProcessor(expression.GetType());
            return processor.GetExpressionInfo(expression, cache, vsDebugger);
        }
        public static ExpressionInfo GetExpressionInfo<TExpression>(TExpression expression, IDeclarationCache cache, IVSDebuggerEngine vsDebugger) {
            if(expression == null)
                return null;
            var processor = _ExpressionProcessorsProvider.GetExpressionProcessor(expression.GetType());
            return processor.GetExpressionInfo(expression, cache, vsDebugger);
        }
        public static bool CanBeVisualized(this Expression expression, IDeclarationCache cache) {
            if(expression == null)
                return false;
            var processor = _ExpressionProcessorsProvider.GetExpressionProcessor(expression.GetType());
            return processor.CanBeVisualized(expression, cache);
        }
        public static bool CanBeVisualized<TExpression>(TExpression expression, IDeclarationCache cache) {
            if(expression == null)
                return false;
            var processor = _ExpressionProcessorsProvider.GetExpressionProcessor(expression.GetType());
            return processor.CanBeVisualized(expression, cache);
        }

        #endregion ExpressionInfo

        /// <summary>
        /// True only when the expression is an element reference whose declaration, resolved
        /// through the cache, is a variable; an unresolved reference gives false.
        /// </summary>
        public static bool IsVariableReference(this IExpression expression, IDeclarationCache cache) {
            if(expression == null)
                return false;
            var refExpression = expression as IElementReferenceExpression;
            if(refExpression == null)
                return false;
            IElement declaration = cache.FindDeclaration(refExpression);
            return refExpression.ReferencesVariable(declaration);
        }
        static bool ReferencesVariable(this IElementReferenceExpression expression, IElement declaration) {
            if(expression == null || declaration == null)
                return false;
            return declaration is IBaseVariable;
        }

        #region Csharp
        /// <summary>
        /// EPSE - Expression with Potential Side Effect
        /// </summary>
        public static IEnumerable<ExpressionPurity> GetEpseCalls(object expression, Dictionary<IExpression, ExpressionPurity> analyzedExpressions, IDeclarationCache declarationCache, IVSDebuggerEngine vsDebugger) {
            
            // The filter classifies each node in the subtree and also records its purity in
            // analyzedExpressions. The records of matching nodes are collected, and then the
            // expression of any enclosing With is processed in the same way and its results are
            // appended.
            if(expression == null)
               return Enumerable.Empty<ExpressionPurity>();
            Expression expr = expression as Expression;
            if(expr == null)
               return Enumerable.Empty<ExpressionPurity>();
            // The filter is not a pure test: each call may add or replace entries in
            // analyzedExpressions, and the lookup below depends on that.
            var filter = new PredicateElementFilter(element => IsEpseCall(element, analyzedExpressions, declarationCache, vsDebugger));
            var enumerable = new ElementEnumerable(expr, filter, true) {
                SkipScope = false
            };
            List<ExpressionPurity> list = new List<ExpressionPurity>();

            foreach (IExpression expressionElement in enumerable) {
                // Every path in IsEpseCall that returns true leaves an entry for the expression,
                // so this indexer finds each element the filter let through.
                ExpressionPurity result = analyzedExpressions[expressionElement];
                if(result != null)
                    list.Add(result);
            }
                
            Expression parentExpression = GetParentWithExpression(expr);
            if(parentExpression != null)
                list.AddRange(GetEpseCalls(parentExpression, analyzedExpressions, declarationCache, vsDebugger));
            return list;
        }
        /// <summary>
        /// Returns true when the expression may have side effects or cannot be evaluated by the
        /// debugger, caching each verdict as an ExpressionPurity keyed by the expression.
        /// </summary>
        static bool IsEpseCall(IElement element, Dictionary<IExpression, ExpressionPurity> analyzedExpressions, IDeclarationCache declarationCache, IVSDebuggerEngine vsDebugger) {
            IExpression expression = element as IExpression;
            if(expression == null)
                return false;
            if(analyzedExpressions.ContainsKey(expression)) {
                ExpressionPurity result = analyzedExpressions[expression];
                // Same rule as the final return: the expression is reported if it is NotPure,
                // cannot be evaluated with the debugger, or is exactly Unknown.
                if(result != null) 
                    return result.IsPure.HasFlag(Purity.NotPure) || result.IsPure.HasFlag(Purity.CannotEvaluateWithDebugger) || result.IsPure == Purity.Unknown;
                // A null value is the placeholder written just before analysis below, so meeting
                // it means this expression was reached again while its own purity was still being
                // worked out; it is marked as not evaluable and reported.
                analyzedExpressions[expression] = new ExpressionPurity(Purity.CannotEvaluateWithDebugger, expression.FirstNameRange, true);
                return true;
            }
            // An expression inside one already marked PureTree is taken as pure without further
            // analysis.
            if(analyzedExpressions.Any(e => expression.IsParentedBy(e.Key) && e.Value != null && e.Value.IsPure.HasFlag(Purity.PureTree)))
                return false;
            // The null placeholder is added before PurityChecker runs, which gets the same
            // dictionary, so reaching this expression again during that check goes to the
            // placeholder branch above.
            analyzedExpressions.Add(expression, null);
            Purity expressionResult = PurityChecker.IsPure(expression, declarationCache, vsDebugger, analyzedExpressions);
            // The entry can be cleared unless the result carries the CannotBeCleared flag.
            analyzedExpressions[expression] = new ExpressionPurity(expressionResult, expression.FirstNameRange, !expressionResult.HasFlag(Purity.CannotBeCleared));
            return expressionResult.HasFlag(Purity.NotPure) || expressionResult.HasFlag(Purity.CannotEvaluateWithDebugger) || expressionResult == Purity.Unknown;
        }
        #endregion Csharp 

        /// <summary>
        /// Null or any value that is not an Expression gives SourceRange.Empty.
        /// </summary>
        public static SourceRange GetRange<TExpression>(TExpression expression) where TExpression : class {
            var expr = expression as Expression;
            if(expr != null)
                return expr.GetRange();
            return SourceRange.Empty;
        }
        public static SourceRange GetRange(this Expression expression) {
            if(expression == null)
                return SourceRange.Empty;
            return expression.Range;
        }
        public static TExpression GetParentWithExpression<TExpression>(TExpression expression) where TExpression : class {
            var expr = expression as Expression;
            if(expr != null)
                return GetParentWithExpression(expr) as TExpression;
            return default(TExpression);
        }
        /// <summary>
        /// Applies only when the expression is a With element or has a With descendant. The nearest
        /// enclosing With is taken; if the expression is that With's own object expression or lies
        /// inside it, the search moves one more With outward. The result is that With's object
        /// expression, or null.
        /// </summary>
        public static Expression GetParentWithExpression(this Expression expression) {
            if(((expression.ElementType == LanguageElementType.With) || (expression.FindChildByElementType(LanguageElementType.With, true) != null))) {
                With parentWith = expression.GetParent(LanguageElementType.With) as With;
                if(parentWith != null) {
                    if((parentWith.Expression == expression) || expression.IsParentedBy(parentWith.Expression)) {
                        parentWith = parentWith.GetParent(LanguageElementType.With) as With;
                    }
                }
                if(parentWith != null) {
                    return parentWith.Expression;
                }
            }
            return null;
        }

        #region CompositeExpression

        /// <summary>
        /// For an &amp;&amp; or &amp; parent, the first false operand settles the result and is
        /// returned alone; for || or |, the first true operand is. For `a &amp;&amp; b &amp;&amp;
        /// c` with values true, false, true, only b is returned and c is never checked. With true,
        /// true, true all three are returned. An unevaluated or non-boolean operand before a
        /// deciding one gives null.
        /// </summary>
        public static IEnumerable<ExpressionTreeNode> FindConclusiveBooleanExpressionNodes(ExpressionTreeNode parentExpressionNode, IEnumerable<ExpressionTreeNode> expressionNodes) {
            if(parentExpressionNode == null || !parentExpressionNode.IsComplexBooleanExpression)
                return null;
            List<ExpressionTreeNode> inconclusiveBooleanExpressionNodes = new List<ExpressionTreeNode>();
            foreach(ExpressionTreeNode expressionNode in expressionNodes) {
                if(!expressionNode.IsEvaluated)
                    return null;
                bool isBooleanTrueValue = expressionNode.IsBooleanTrueValue;
                bool isBooleanFalseValue = expressionNode.IsBooleanFalseValue;
                if(!isBooleanFalseValue && !isBooleanTrueValue)
                    return null;
                if((parentExpressionNode.OperatorFamily == OperatorFamily.BooleanAnd || parentExpressionNode.OperatorFamily == OperatorFamily.BitwiseAnd) && isBooleanFalseValue)
                    return new[] {expressionNode};
                if((parentExpressionNode.OperatorFamily == OperatorFamily.BooleanOr || parentExpressionNode.OperatorFamily == OperatorFamily.BitwiseOr) && isBooleanTrueValue)
                    return new[] {expressionNode};
                inconclusiveBooleanExpressionNodes.Add(expressionNode);
            }
            return inconclusiveBooleanExpressionNodes;
        }

        #endregion CompositeExpression
    }

    /// <summary>
    /// Immutable result of one purity check: the Purity flags, the range of the expression's first
    /// name, and whether the entry may be cleared.
    /// </summary>
    class ExpressionPurity {
        readonly SourceRange _EpseCallRange;
        readonly Purity _IsPure;
        readonly bool _CanBeCleared;

        public ExpressionPurity(Purity isPure, SourceRange epseCallRange, bool canBeCleared) {
            _EpseCallRange = epseCallRange;
            _IsPure = isPure;
            _CanBeCleared = canBeCleared;
        }

        public SourceRange EpseCallRange {
            get { return _EpseCallRange; }
        }
        public Purity IsPure {
            get { return _IsPure; }
        }
        public bool CanBeCleared {
            get { return _CanBeCleared; }
        }
    }
}
