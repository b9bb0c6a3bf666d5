/*
 * Decides whether the caret in the active editor sits at a spot where it is accepted, by reading
 * the text just left and right of the caret and by checking the parsed element under the caret
 * against a series of syntax contexts. CaretPositionIsValid is the entry point: it calls each
 * private check in turn and rejects the position as soon as one of them fires. The text checks use
 * a regular expression for generic type names and edit points that step word by word. The tree
 * checks walk up from the active element. No state is stored: every call reads the current caret,
 * document and active element from CodeRush.
 */
using System;
using System.Text.RegularExpressions;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;

namespace CR_AutoDeclare
{
    /// <summary>
    /// Holds only static members; the protected constructor leaves instances possible only through
    /// a subclass.
    /// </summary>
    public class CaretAvailabilityHelper
    {        
        /// <summary>
        /// Matches a word followed by at least one "&lt;word" part, optional closing "&gt;"
        /// characters, and optional further comma-separated words with their own generic parts.
        /// "Dictionary&lt;string, List&lt;int&gt;&gt;" matches, and so does an unclosed
        /// "List&lt;int". A plain identifier such as "Foo" does not, because at least one '&lt;' is
        /// required.
        /// </summary>
        private const string strRegEx = 
@"\w+((\s*<\s*\w+)+)(\s*>)*(\s*,\s*\w+((\s*<\s*\w+)*)(\s*>)*)*";

        protected CaretAvailabilityHelper()
        {
        }

        /// <summary>
        /// Accepts either text containing the generic pattern or a single identifier made of
        /// language-legal leading and trailing characters; null or empty is rejected.
        /// </summary>
        static bool IsValidType(string type)
        {
            if (CodeRush.StrUtil.IsNullOrEmpty(type))
                return false;

            Regex regex = new Regex(strRegEx);
            // IsMatch succeeds when any substring matches, so the character scan below runs only
            // for text with no generic-looking part.
            if (regex.IsMatch(type))
                return true;
            for (int i = 0; i < type.Length; i++)
            {
                if (i == 0)
                {
                    if (!CodeRush.Language.IsLeadingIdentifierChar(type[i]))
                    {
                        return false;
                    }
                }
                else if (!CodeRush.Language.IsTrailingIdentifierChar(type[i]))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Reads the caret line from column 0 up to the caret, trims spaces and tabs at both ends,
        /// and looks for a generic type ending exactly there.
        /// </summary>
        public static string TryRetrieveType(TextDocument doc)
        {
            var pt = CodeRush.Caret.SourcePoint;
            // Trimming the end lets "List<int> " with a trailing space still yield "List<int>".
            string source = doc.GetText(pt.Line, 0, pt.Line, pt.Offset).Trim(' ', '\t');
            return RetrieveType(source);
        }

        /// <summary>
        /// Returns the last generic-pattern match only if it reaches the end of the text, otherwise
        /// an empty string. For "x = new List&lt;int&gt;" the result is "List&lt;int&gt;". For
        /// "List&lt;int&gt; x" the only match ends at 9 while the length is 11, so the result is
        /// empty.
        /// </summary>
        public static string RetrieveType(string text)
        {
            var regex = new Regex(strRegEx);
            var res = regex.Matches(text);
            if (res.Count == 0)
                return string.Empty;
            var match = res[res.Count - 1];
            if ((match.Index + match.Length) != text.Length)
                return string.Empty;
            return res[res.Count - 1].Value;
        }

        /// <summary>
        /// Prefers a generic type ending at the caret, because word-by-word stepping would split it
        /// at '&lt;' and ','. Otherwise it falls back to the nearest word on the left.
        /// </summary>
        public static string GetLeftWord(TextDocument doc)
        {
            var type = TryRetrieveType(doc);
            if (!string.IsNullOrEmpty(type))
                return type;

            SourcePoint point = CodeRush.Caret.SourcePoint;
            return GetLeftWordAt(doc, point);
        }

        /// <summary>
        /// Steps a copy of the edit point one word left at a time until the text between it and the
        /// point is non-blank after trimming, or the line start is reached. At column 0 the loop
        /// never runs and the result is empty. Any exception from the edit point API also yields an
        /// empty string.
        /// </summary>
        public static string GetLeftWordAt(TextDocument doc, SourcePoint point)
        {
            if (doc == null)
                return string.Empty;

            try
            {
                var ep = doc.CreateEditPoint(point);
                var ep2 = ep.CreateEditPoint();
                var text = string.Empty;
                while (!ep2.AtStartOfLine)
                {
                    ep2.WordLeft(1);
                    text = doc.GetText(new SourceRange(ep2.Line, ep2.LineCharOffset, ep.Line, ep.LineCharOffset));
                    text = text.Trim();
                    if (!string.IsNullOrEmpty(text))
                        break;
                }
                return text;
            }
            catch
            {
                return string.Empty;
            }
        }

        public static string GetRightWord(TextDocument doc)
        {
            SourcePoint point = CodeRush.Caret.SourcePoint;
            return GetRightWordAt(doc, point);
        }

        /// <summary>
        /// Mirror of GetLeftWordAt, stepping right until non-blank text appears or the end of the
        /// line is reached. An empty result means only whitespace follows on the line.
        /// </summary>
        public static string GetRightWordAt(TextDocument doc, SourcePoint point)
        {
            if (doc == null)
                return "";

            try
            {
                var ep = doc.CreateEditPoint(point);
                var ep2 = ep.CreateEditPoint();
                var text = string.Empty;
                while (!ep2.AtEndOfLine)
                {
                    ep2.WordRight(1);
                    text = doc.GetText(new SourceRange(ep.Line, ep.LineCharOffset, ep2.Line, ep2.LineCharOffset));
                    text = text.Trim();
                    if (!string.IsNullOrEmpty(text))
                        break;
                }
                return text;
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Compares only the operator's first character, so a multi-character operator is matched
        /// by its leading character alone; a null or empty operator string never matches.
        /// </summary>
        static bool IsOperator(string op, char value)
        {
            if (CodeRush.StrUtil.IsNullOrEmpty(op))
                return false;
            return op[0] == value;
        }


        /// <summary>
        /// The left word must look like a type or identifier and must not end in punctuation or in
        /// the first character of a member, pointer or type access operator. "List&lt;int&gt;"
        /// passes because '&gt;' is a math symbol, not punctuation. "obj." fails on its last
        /// character.
        /// </summary>
        static bool LeftWordIsValid(string leftWord)
        {
            if (string.IsNullOrEmpty(leftWord))
                return false;

            // Keywords are rejected, except "var", which is compared case-insensitively.
            if (CodeRush.Language.IsKeyword(leftWord))
                if (string.Compare(leftWord, "var", true) != 0)
                    return false;

            char lastChar = leftWord[leftWord.Length - 1];

            if (IsValidType(leftWord) && 
                !char.IsPunctuation(lastChar) && 
                !IsOperator(CodeRush.Language.MemberAccessOperator, lastChar) && 
                !IsOperator(CodeRush.Language.PointerAccessOperator, lastChar) && 
                !IsOperator(CodeRush.Language.TypeAccessOperator, lastChar)) 
                return true;
            return false;
        }

        /// <summary>
        /// Empty text to the right, meaning end of line, is accepted. A following '(' or access
        /// operator is rejected. '=' and punctuation other than '@' are accepted, as is a keyword;
        /// any other word, such as a plain identifier, is rejected.
        /// </summary>
        static bool RightWordIsValid(string rightWord)
        {
            if (CodeRush.StrUtil.IsNullOrEmpty(rightWord))
                return true;

            char firstChar = rightWord[0];

            if (firstChar == '\0' || firstChar == '(' || IsOperator(CodeRush.Language.MemberAccessOperator, firstChar) ||
                IsOperator(CodeRush.Language.PointerAccessOperator, firstChar) || IsOperator(CodeRush.Language.TypeAccessOperator, firstChar))
                return false;

            if (firstChar == '=' || firstChar == ' ' ||
                (char.IsPunctuation(firstChar) && firstChar != '@'))
                return true;

            if (CodeRush.Language.IsKeyword(rightWord))
                return true;

            return false;
        }

        /// <summary>
        /// Reports true only when the caret is on a parenting statement but neither inside its
        /// block body nor inside its parentheses or detail range. That is the statement's keyword
        /// part, such as just after "if".
        /// </summary>
        static bool IsOnParentingStatement()
        {
            LanguageElement element = CodeRush.Source.Active;
            if (element == null)
                return false;

            if (!(element is ParentingStatement))
                element = element.GetParentParentingStatement();

            if (!(element is ParentingStatement))
                return false;
            ParentingStatement statement = (ParentingStatement) element;

            SourceRange range = statement.BlockCodeRange;
            // For braced statements, only the text strictly between the braces counts as the body.
            if (statement.HasBlock)
                range = new SourceRange(statement.BlockStart.End, statement.BlockEnd.Start);

            SourcePoint pt = CodeRush.Documents.ActiveTextView.Caret.SourcePoint;

            if (!range.IsEmpty && range.Contains(pt))
                return false;

            range = statement.GetDetailNodeRange();
            var hasParens = statement as IHasParens;
            if (hasParens != null)
                range = hasParens.ParensRange;

            // An empty header range also yields false, so a statement without a measurable parens
            // or detail range never counts.
            if (range.IsEmpty || range.Contains(pt))
                return false;

            return true;
        }

        static bool IsInsideXMLComment()
        {
            LanguageElement element = CodeRush.Source.Active;
            if (element == null)
                return false;

            if (element is XmlElement || element is XmlText || element is XmlDocComment)
                return true;

            return false;
        }

        static bool IsInsideComment()
        {
            return CodeRush.Source.Active is Comment;
        }

        /// <summary>
        /// Climbs from the active element until it hits a statement or member. Finding a relational
        /// expression first yields true. The generic pattern can also match text such as "a &lt;
        /// b".
        /// </summary>
        static bool IsInsideRelationOperation()
        {
            LanguageElement element = CodeRush.Source.Active;
            while (element != null)
            {
                if (element is IStatement || element is IMemberElement)
                    break;
                if (element is IRelationalOperationExpression)
                    return true;
                element = element.Parent;
            }

            return false;
        }

        /// <summary>
        /// True when the active element lies within the expression on the right of its nearest
        /// enclosing assignment.
        /// </summary>
        static bool IsInsideAssignmentRightSide()
        {
            LanguageElement element = CodeRush.Source.Active;
            if (element == null)
                return false;
            Assignment assignment = element.GetParent(LanguageElementType.Assignment) as Assignment;
            if (assignment != null && assignment.Expression != null)
                return assignment.Expression.Range.Contains(element.Range);
            return false;
        }

        static RegionDirective GetRegionAtLine(NodeList nodes, int line)
        {
            if (nodes == null)
                return null;
            int count = nodes.Count;
            for (int i = 0; i < count; i++)
            {
                RegionDirective region = nodes[i] as RegionDirective;
                if (region != null)
                {
                    if (region.Range.End.Line >= line)
                    {
                        if (region.Range.Start.Line > line)
                            return null;
                        if (region.Range.Start.Line == line || region.Range.End.Line == line)
                            return region;
                        RegionDirective region1 = GetRegionAtLine(region.Nodes, line);
                        if (region1 != null)
                            return region1;
                    }
                }
            }
            return null;
        }

        static bool IsNearRegionDirective()
        {
            TextView view = CodeRush.TextViews.Active;
            SourceFile source = CodeRush.Source.ActiveFileNode as SourceFile;
            if (view == null || source == null || source.RegionRootNode == null)
                return false;
            int currentLine = view.Caret.Line;
            // A caret line of 0 is treated as no position.
            if (currentLine == 0)
                return false;
            return GetRegionAtLine(source.RegionRootNode.Nodes, currentLine) != null;
        }

        /// <summary>
        /// True when the caret is inside a property accessor but not inside its body block, for
        /// example on the get or set keyword. An accessor with an empty block range always yields
        /// true.
        /// </summary>
        static bool IsNearAccessorKeyword()
        {
            TextView view = CodeRush.TextViews.Active;
            if (view == null)
                return false;
            SourcePoint pt = view.Caret.SourcePoint;
            PropertyAccessor accessor = CodeRush.Source.ActivePropertyAccessor;
            if (pt.IsEmpty || accessor == null)
                return false;
            return !(!accessor.BlockRange.IsEmpty && accessor.BlockRange.Contains(pt));
        }

        /// <summary>
        /// Finds the nearest enclosing cast or conditional cast. The walk stops at a method,
        /// property or event, so a cast outside the current member is never returned.
        /// </summary>
        static LanguageElement GetActiveTypeCast()
        {
            LanguageElement element = CodeRush.Source.Active;
            while (element != null)
            {
                if (element is Method || element is Property || element is Event)
                    return null;
                if (element is ConditionalTypeCast || element is TypeCastExpression)
                    return element;
                element = element.Parent;
            }
            return null;
        }

        static bool IsNearTypeCast()
        {
            TextView view = CodeRush.TextViews.Active;
            if (view == null)
                return false;
            SourcePoint pt = view.Caret.SourcePoint;
            LanguageElement typeCast = GetActiveTypeCast();
            if (pt.IsEmpty || typeCast == null)
                return false;
            return (!typeCast.Range.IsEmpty && typeCast.Range.Contains(pt));
        }

        static BaseVariable GetActiveVariable ()
        {
            LanguageElement element = CodeRush.Source.Active;
            if (element == null)
                return null;
            return element is BaseVariable ? ((BaseVariable)element) : (element.GetParentStatementOrVariable() as BaseVariable);
        }

        /// <summary>
        /// Returns the declared variable only when its range is non-empty and fits on one line.
        /// </summary>
        static BaseVariable GetCompleteSingleLineVariable()
        {
            BaseVariable variable = GetActiveVariable();
            if (variable == null)
                return null;
            SourceRange range = variable.Range;
            if (range.IsEmpty || range.LineCount != 1)
                return null;
            return variable;
        }
        /// <summary>
        /// Treats the caret as inside a complete declaration for any single-line variable. It makes
        /// an exception when the variable lacks a name, or is not implicitly typed and lacks a
        /// type, and the caret lies within the declaration.
        /// </summary>
        static bool IsInsideCompleteVariable()
        {
            SourcePoint pt = CodeRush.Caret.SourcePoint;
            
            if (pt.IsEmpty)
                return false;

            BaseVariable variable = GetCompleteSingleLineVariable();

            if (variable == null || variable.Range.IsEmpty || variable.Range.LineCount != 1)
                return false;

            // Both '&&' operands bind tighter than '||', so a missing type counts only for
            // variables that are not implicitly typed.
            if (string.IsNullOrEmpty(variable.Name) || !(variable is IImplicitVariable) && string.IsNullOrEmpty(variable.MemberType))
            {
                SourceRange range = variable.Range;
                InitializedVariable initVar = variable as InitializedVariable;
                if (initVar != null)
                {
                    Expression initExp = initVar.Expression;
                    if (initExp != null)
                    {
                        if (!initExp.Range.Start.IsEmpty)
                        {
                            // Cuts the range at the start of the initializer, so a caret inside
                            // the initializer expression is not counted as part of the
                            // declaration.
                            if (initExp.Range.Start < range.End)
                                range.End = initExp.Range.Start;
                        }
                    }
                }
                if (!range.IsEmpty && range.Contains(pt))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// True when the active element is a query expression or has a from clause or query
        /// expression among its ancestors.
        /// </summary>
        static bool IsInsideQueryExpression()
        {
            SourcePoint pt = CodeRush.Caret.SourcePoint;
            if (pt.IsEmpty)
                return false;
            LanguageElement element = CodeRush.Source.Active;
            if (element == null)
                return false;
            if (element is QueryExpression)
                return true;
            return element.GetParent(LanguageElementType.FromClause) != null || element.GetParent(LanguageElementType.QueryExpression) != null;
        }

        static bool IsInsideReturnStatement()
        {
            LanguageElement element = CodeRush.Source.Active;
            if (element == null)
                return false;
            if (element is Return)
                return true;
            Return retNode = element.GetParent(LanguageElementType.Return, new LanguageElementType[] { LanguageElementType.LambdaExpression, LanguageElementType.AnonymousMethodExpression }) as Return;
            return retNode != null;
        }

        /// <summary>
        /// Uses GetLeftWord, so a generic type ending at the caret is judged as one left word.
        /// </summary>
        static bool SurroundingWordsAreNotValid()
        {
            TextDocument doc = CodeRush.Documents.ActiveTextDocument;
            string leftWord = GetLeftWord(doc);
            string rightWord = GetRightWord(doc);
            return !LeftWordIsValid(leftWord)|| !RightWordIsValid(rightWord); 
        }

        /// <summary>
        /// Despite the name, letters also count: any caret in the middle of a word or number
        /// triggers it.
        /// </summary>
        static bool SurroundingCharsAreDigits()
        {
            char leftChar = CodeRush.Caret.LeftChar;
            char rightChar = CodeRush.Caret.RightChar;
            return char.IsLetterOrDigit(leftChar) && char.IsLetterOrDigit(rightChar);
        }

        /// <summary>
        /// Combines the caret's own context flags: string or comment contents, visibility
        /// modifiers, and method or property names and types.
        /// </summary>
        static bool IsNearSignatureKeyword()
        {
            return CodeRush.Caret.InsideString || CodeRush.Caret.InsideComment ||
                 CodeRush.Caret.InsideXmlDocComment || CodeRush.Caret.OnDeclarationVisibility || CodeRush.Caret.OnMethodName ||
                   CodeRush.Caret.OnMethodType || CodeRush.Caret.OnMethodVisibility || CodeRush.Caret.OnPropertyName || CodeRush.Caret.OnPropertyType ||
                   CodeRush.Caret.OnPropertyVisibility;
        }

        static bool IsInsideCompilerDirective()
        {
            TextDocument doc = CodeRush.Documents.ActiveTextDocument;
            if (doc == null)
                return false;
            SourceFile fileNode = doc.FileNode as SourceFile;
            if (fileNode == null)
                return false;
            SourcePoint pt = CodeRush.Caret.SourcePoint;
            if (pt.IsEmpty)
                return false;
            // Tests the caret against each compiler directive's range in the file; null entries
            // are skipped.
            foreach (CompilerDirective directive in fileNode.CompilerDirectives)
            {
                if (directive != null)
                {
                    if (directive.Range.Contains(pt))
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Applies only when the caret is exactly at the end of a parameter's name. The left and
        /// right words are then taken from the name's start and judged by the same rules as at the
        /// caret.
        /// </summary>
        static bool IsNearDeclaredParameter()
        {
            TextDocument doc = CodeRush.Documents.ActiveTextDocument;
            LanguageElement activeElement = CodeRush.Source.Active;
            if (doc == null || activeElement == null)
                return false;
            Param param = activeElement as Param;
            if (param == null && activeElement != null)
                param = activeElement.GetParent(LanguageElementType.Param) as Param;
            if (param == null)
                return false;
            if (CodeRush.Caret.SourcePoint != param.NameRange.End)
                return false;
            string leftWord = GetLeftWordAt(doc, param.NameRange.Start);
            string rightWord = GetRightWordAt(doc, param.NameRange.Start);
            return !LeftWordIsValid(leftWord) || !RightWordIsValid(rightWord); 
        }
        
        /// <summary>
        /// The checks run in a fixed order and the first one that fires rejects the position, so
        /// later, more specific checks run only after the earlier ones have passed. A missing view
        /// or document, or an empty caret point, is rejected before any check runs.
        /// </summary>
        public static bool CaretPositionIsValid()
        {
            TextView view = CodeRush.Documents.ActiveTextView;
            TextDocument doc = CodeRush.Documents.ActiveTextDocument;
            SourcePoint pt = CodeRush.Caret.SourcePoint;

            if (view == null || doc == null || pt.IsEmpty)
                return false;

            if (IsNearSignatureKeyword())
                return false;

            if (IsInsideQueryExpression())
                return false;

            if (IsInsideCompleteVariable())
                return false;

            if (SurroundingCharsAreDigits())
                return false;

            // Reads document text through edit points, unlike most of the other checks, which
            // inspect the parse tree.
            if (SurroundingWordsAreNotValid())
                return false;

            if (IsOnParentingStatement())
                return false;

            if (IsInsideXMLComment())
                return false;

            if (IsInsideComment())
                return false;


            if (IsInsideRelationOperation())
                return false;

            if (IsNearRegionDirective())
                return false;

            if (IsNearAccessorKeyword())
                return false;

            if (IsNearTypeCast())
                return false;

            if (IsInsideReturnStatement())
                return false;

            if (IsInsideCompilerDirective())
                return false;

            if (IsNearDeclaredParameter())
                return false;

            if (IsInsideAssignmentRightSide())
                return false;

            // Reached only when none of the preceding checks fired.
            return true;
        }
    }
}
