/*
 * Decides whether a difference between an older and a newer parse of a source file looks like a
 * user edit or the output of an editor feature or refactoring. The comparison helpers check a new
 * element against the Delete entries of a CodeDifferenceCollection, and IsElementRealyNew combines
 * them to rule out moves, uncommenting and variables that only gained or lost an initializer. The
 * context helpers map caret points onto member or namespace nodes that share the same dotted path
 * in both trees, and CheckCompareWithErrors uses those pairs to decide whether parse errors still
 * allow a comparison. The text helpers hash binding ranges without regard to whitespace, find user
 * code while ignoring whitespace, and convert string indices to and from 1-based line and offset
 * points. The only shared state is the constant command and undo-description tables; the rest
 * reads CodeRush services such as options, the undo stack and the active document.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Interop;
using DevExpress.ZenmeRix.TextBuffers;
using System;
using System.Collections.Generic;
using System.Text;

namespace FeatureAdvisor
{
    public static class AdvisingHelper
    {
        /// <summary>
        /// Returns null when the element's first file is not a SourceFile, and also when that
        /// file's document is not an ITextBuffer, because the cast uses "as".
        /// </summary>
        public static ITextBuffer GetTextBuffer(IElement element)
        {
            SourceFile fileNode = element.FirstFile as SourceFile;
            if (fileNode == null)
                return null;
            else
                return fileNode.Document as ITextBuffer;
        }

        /// <summary>
        /// A file with no Document gets an empty language string and is rejected. Only "CSharp" and
        /// "Basic" pass, and newFile itself must not be null.
        /// </summary>
        public static bool IsLanguageValid(SourceFile newFile)
        {
            string lang = newFile.Document != null ? newFile.Document.Language : string.Empty;
            return lang == "CSharp" || lang == "Basic";
        }

        /// <summary>
        /// Accepts a name only when every character is a letter, a digit or an underscore. For
        /// example "_x1" passes, while "List&lt;T&gt;" or "a.b" fails on its first other character.
        /// A null element or an empty name is rejected before the loop runs.
        /// </summary>
        public static bool ElementNameIsValid(IElement element)
        {
            if (element == null || string.IsNullOrEmpty(element.Name))
                return false;

            string name = element.Name;
            for (int i = 0; i < name.Length; i++)
            {
                if (!(char.IsLetterOrDigit(name[i]) || name[i] == '_'))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Two nodes are similar when both are non-null and share ElementType and Name. Pairs that
        /// are not both methods count as similar on those two checks alone. Methods must also agree
        /// on MethodType and on their parameter lists, as judged by LiteModelUtils.ParametersMatch,
        /// so overloads with the same name are told apart.
        /// </summary>
        public static bool NodesAreSimilar(IElement firstNode, IElement secondNode)
        {
            if (firstNode == null || secondNode == null)
                return false;

            if (firstNode.ElementType != secondNode.ElementType)
                return false;

            if (firstNode.Name != secondNode.Name)
                return false;

            if (firstNode is Method && secondNode is Method)
            {
                Method m1 = (Method)firstNode;
                Method m2 = (Method)secondNode;
                if (m1.MethodType != m2.MethodType)
                    return false;
                bool retVal = LiteModelUtils.ParametersMatch(m1.Parameters, m2.Parameters);
                return retVal;
            }
            return true;
        }

        /// <summary>
        /// The counter only decides whether a ", " separator goes before a name, so an empty
        /// sequence yields an empty string and a single advice yields just its name.
        /// </summary>
        public static string ListToStr(IEnumerable<FeatureAdvice> advices)
        {
            StringBuilder sb = new StringBuilder();
            int i = 0;
            foreach (var advice in advices)
            {
                if (i > 0)
                    sb.Append(", ");
                sb.Append(advice.Name);
                i++;
            }
            return sb.ToString();
        }

        /// <summary>
        /// Builds a diagnostic text: a header with the count, then one CRLF-terminated line per
        /// difference with its type, the old element text and the new element text. Whichever side
        /// is null is written as empty.
        /// </summary>
        public static string DiffsToStr(CodeDifferenceCollection diffs)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("Diffs: count = ");
            sb.Append(diffs.Count);
            sb.Append("\r\n");
            foreach (CodeDifference difference in diffs)
            {
                string oldElementName = difference.Element == null ? string.Empty
                        : difference.Element.ToString();
                string newElementName = difference.NewElement == null ? string.Empty
                        : difference.NewElement.ToString();

                sb.Append(string.Format("{0}: {1} {2}\r\n", difference.Difference,
                        oldElementName, newElementName));
            }
            return sb.ToString();
        }

        /// <summary>
        /// Treats an element as not new when its former container was deleted: any Delete entry
        /// whose element has a direct child similar to this one. Only immediate children of each
        /// deleted element are inspected, not deeper descendants.
        /// </summary>
        public static bool IsNewElementParentedByDeleted(IElement element, CodeDifferenceCollection differences)
        {
            if (element == null) return false;
            foreach (CodeDifference diff in differences)
            {
                if (diff.Difference == CodeDifferenceType.Delete)
                {
                    foreach (IElement deleted in diff.Element.Children)
                    {
                        if (NodesAreSimilar(deleted, element))
                            return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Recognises an element produced by uncommenting code. It needs a deleted
        /// CommentedVariable whose first range intersects the new element and whose name occurs in
        /// the new element's text. An element that is not a LanguageElement, or that is not in a
        /// TextDocument, yields false.
        /// </summary>
        public static bool NewElementHadUncommented(IElement element, CodeDifferenceCollection differences)
        {
            LanguageElement langElement = element as LanguageElement;
            if (langElement == null)
                return false;
            TextDocument doc = langElement.Document as TextDocument;
            if (doc == null)
                return false;
            foreach (CodeDifference diff in differences)
            {
                if (diff.Difference == CodeDifferenceType.Delete)
                {
                    IElement checkingElement = diff.Element;
                    if (checkingElement.ElementType == LanguageElementType.CommentedVariable)
                    {
                        SourceRange diffRange = checkingElement.FirstRange.ToSourceRange();
                        // Both tests are needed: overlap alone would match any deletion near the
                        // element, and the name alone would match any text that merely mentions
                        // it.
                        if (diffRange.IntersectsWith(langElement.Range) && doc.GetText(langElement.Range).Contains(checkingElement.Name))
                            return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Looks up a content provider by name through the CodeRush content service.
        /// </summary>
        public static ContentProvider GetContentProvider(string name)
        {
            return CodeRush.Content.Get(name);
        }

        /// <summary>
        /// Walks the parent list from its last entry backwards. A namespace is returned as it is.
        /// For the first member found, the result is what GetParent finds for TypeDeclaration with
        /// AbstractClassTypeDeclaration also passed, or the member itself when that yields nothing.
        /// Returns null when the list holds neither a namespace nor a member, and for a null
        /// element.
        /// </summary>
        public static LanguageElement GetParentMemberOrNamespace(LanguageElement element)
        {
            if (element == null)
                return null;
            List<IElement> resultList = SourceModelUtils.GetParents(element);
            for (int i = resultList.Count - 1; i >= 0; i--)
            {
                IElement subResult = resultList[i];
                if (subResult.ElementType == LanguageElementType.Namespace)
                    return subResult as LanguageElement;

                IMemberElement memberNode = subResult as IMemberElement;
                if (memberNode != null)
                {
                    memberNode = memberNode.GetParent(LanguageElementType.TypeDeclaration, new LanguageElementType[] { LanguageElementType.AbstractClassTypeDeclaration }) as IMemberElement;
                    if (memberNode == null)
                        return subResult as LanguageElement;
                    else
                        return memberNode as LanguageElement;
                }
            }
            return null;
        }

        /// <summary>
        /// The caret counts as inside only when it is strictly after the end of the name range and
        /// strictly before the end of the block range. A caret on the name or at the block's end
        /// position is therefore outside. An empty block range or an empty caret gives false.
        /// </summary>
        static bool CaretInsideBlockElement(SourcePoint caret, DelimiterCapableBlock block)
        {
            if (block == null)
                return false;

            if (block.BlockRange.IsEmpty || caret.IsEmpty)
                return false;

            return caret > block.NameRange.End && caret < block.BlockRange.End;
        }

        /// <summary>
        /// A namespace is its own result, and a member is its own result only when the caret lies
        /// in its body. In every other case the nearest enclosing member or namespace is used. A
        /// member that is not a DelimiterCapableBlock becomes null through the "as" cast, fails the
        /// block test and takes the fallback.
        /// </summary>
        public static LanguageElement GetCurrentMemberOrNamespace(LanguageElement activeElement, SourcePoint caret)
        {
            if (activeElement == null || caret.IsEmpty)
                return null;

            LanguageElement parentElement = null;
            if (activeElement.ElementType == LanguageElementType.Namespace)
                parentElement = activeElement;
            else if (activeElement is IMemberElement && CaretInsideBlockElement(caret, activeElement as DelimiterCapableBlock))
            {
                parentElement = activeElement;
            }

            if (parentElement == null)
                parentElement = GetParentMemberOrNamespace(activeElement);
            return parentElement;
        }

        /// <summary>
        /// Inclusive containment by line and offset. For the range (3,5)-(5,2), the points (3,5),
        /// (4,1) and (5,2) are inside, while (3,4) and (5,3) are outside.
        /// </summary>
        static bool PointInsideRange(SourceRange range, SourcePoint caret)
        {
            // The endpoints are matched first, so a caret exactly at the start or the end is
            // inside without the line checks.
            if (range.Start == caret || range.End == caret)
                return true;

            if (range.Start.Line > caret.Line || range.End.Line < caret.Line)
                return false;

            // On the start line the caret offset must not be less than the start offset, and on
            // the end line it must not be greater than the end offset. Lines strictly between the
            // two are inside at any offset.
            bool inTop = range.Start.Line == caret.Line ? range.Start.Offset <= caret.Offset : range.Start.Line < caret.Line;
            bool inBottom = range.End.Line == caret.Line ? range.End.Offset >= caret.Offset : range.End.Line > caret.Line;
            return inTop && inBottom;
        }

        /// <summary>
        /// Depth-first search for the deepest element whose range contains the caret. Nodes are
        /// searched before DetailNodes, and the first child that matches wins, so with overlapping
        /// children the earlier one is chosen. When no child contains the caret, the element itself
        /// is returned.
        /// </summary>
        static LanguageElement GetChildAt(LanguageElement element, SourcePoint caret)
        {
            if (element == null || element.Range.IsEmpty)
                return null;

            if (!PointInsideRange(element.Range, caret))
                return null;

            LanguageElement retElement = null;
            foreach (LanguageElement childNode in element.Nodes)
            {
                retElement = GetChildAt(childNode, caret);
                if (retElement != null)
                    return retElement;
            }
            foreach (LanguageElement childNode in element.DetailNodes)
            {
                retElement = GetChildAt(childNode, caret);
                if (retElement != null)
                    return retElement;
            }
            return element;
        }

        /// <summary>
        /// Resolves the innermost element under the caret first, then widens it to its member or
        /// namespace. An empty caret, a null file, or a caret outside the file's range gives null.
        /// </summary>
        public static LanguageElement GetCurrentMemberOrNamespace(SourceFile fileNode, SourcePoint caret)
        {
            if (fileNode == null || caret.IsEmpty)
                return null;

            LanguageElement activeElement = GetChildAt(fileNode, caret);
            if (activeElement == null)
                return null;

            return GetCurrentMemberOrNamespace(activeElement, caret);
        }

        /// <summary>
        /// Structs are accepted here as well as classes and namespaces. The element must not be
        /// null.
        /// </summary>
        public static bool IsClassOrNamespace(IElement element)
        {
            return element.ElementType == LanguageElementType.Class ||
                element.ElementType == LanguageElementType.Namespace ||
                element.ElementType == LanguageElementType.Struct;
        }

        /// <summary>
        /// The category string is the enum value's name, so Template gives "Template", which
        /// matches STR_Template.
        /// </summary>
        public static string GetFeatureCategory(FeatureAdviceType type)
        {
            return type.ToString();
        }

        /// <summary>
        /// The reverse mapping accepts only "Template" and "Refactoring". Null, empty or any other
        /// text throws ArgumentException, so categories built from other enum values do not map
        /// back.
        /// </summary>
        public static FeatureAdviceType GetFeatureAdviceType(string featureCategory)
        {
            if (string.IsNullOrEmpty(featureCategory))
                throw new ArgumentException("Invalid value", "featureCategory");
            switch (featureCategory)
            {
                case AdvisingHelper.STR_Template:
                    return FeatureAdviceType.Template;
                case AdvisingHelper.STR_Refactoring:
                    return FeatureAdviceType.Refactoring;
                default:
                    throw new ArgumentException("Invalid value", "featureCategory");
            }
        }



        public static string GetOptionCategory()
        {
            return "Editor";
        }

        public static string GetOptionPageName()
        {
            return "Feature Advisor";
        }

        /// <summary>
        /// Options live on the "Feature Advisor" page of the "Editor" category. Returns null when
        /// CodeRush.Options is not available.
        /// </summary>
        public static DecoupledStorage GetOptionStorage()
        {
            if (CodeRush.Options != null)
                return CodeRush.Options.GetStorage(AdvisingHelper.GetOptionCategory(), AdvisingHelper.GetOptionPageName());
            return null;
        }

        /// <summary>
        /// Removes the indentation of the last line from every line that starts with it, after
        /// trimming outer whitespace and expanding tabs to tabSize spaces. For example, "    a\r\n
        /// b\r\n    c" trims to "a\r\n        b\r\n    c". The last line's indent is four spaces,
        /// so the result is "a\r\n    b\r\nc". Lines indented less than the last line keep their
        /// indent.
        /// </summary>
        public static string PlaneIndents(string code, int tabSize)
        {
            string tabReplacer = new string(' ', tabSize);
            string returnValue = code;
            returnValue = returnValue.Trim(new char[] { '\t', '\n', '\r', ' ' });
            returnValue = returnValue.Replace("\t", tabReplacer);

            // With no CRLF the code is a single line, so it is only trimmed; the tab expansion is
            // not applied to it.
            int lastPos = returnValue.LastIndexOf("\r\n");
            if (lastPos < 0)
                return code.Trim();

            // The scan from the last CRLF first consumes the line break, then the whitespace that
            // follows it. The first non-whitespace character stops it, so endPos ends just before
            // the last line's text.
            bool isNewLine = true;
            int endPos = lastPos;
            for (int i = lastPos; i < returnValue.Length; i++)
            {
                char chr = returnValue[i];
                if (isNewLine && (chr == '\r' || chr == '\n'))
                {
                    endPos++;
                    continue;
                }
                if (!char.IsWhiteSpace(chr))
                    break;

                isNewLine = false;
                endPos++;
            }

            if (endPos == lastPos)
                return code;  // no indents
            string extractString = returnValue.Substring(lastPos, endPos - lastPos);
            if (string.IsNullOrEmpty(extractString))
                return code;
            // The extracted piece is CRLF plus the indent, so only indents directly after a line
            // break are replaced, never spaces inside a line.
            returnValue = returnValue.Replace(extractString, "\r\n");

            return returnValue;
        }

        /// <summary>
        /// Prepends tabSize spaces to the first line and after every CRLF. For example, with
        /// tabSize 4, "a\r\nb" becomes "    a\r\n    b". Bare LF breaks get no indent.
        /// </summary>
        public static string IncreaseIndent(string code, int tabSize)
        {
            string tabReplacer = new string(' ', tabSize);
            code = tabReplacer + code;
            code = code.Replace("\r\n", "\r\n" + tabReplacer);
            return code;
        }

        /// <summary>
        /// Parses a source string with the given parser, using a context built on a source file
        /// with an empty name. Comments are kept in the tree and user formatting is saved. The
        /// errors out value is the context's error list, taken before Parse runs.
        /// </summary>
        public static LanguageElement Parse(string source, ParserBase parser, out ErrorList errors)
        {
            ParserContext context = new ParserContext();
            context.Context = parser.GetSourceFile(string.Empty);
            context.AllowCommentsInParseTree = true;
            context.SaveUserFormat = true;
            errors = context.Errors;
            return parser.Parse(context, new SourceStringReader(source));
        }

        /// <summary>
        /// True only when there is an active text document and it has an active text field.
        /// </summary>
        public static bool TextFieldIsActive()
        {
            if (TextDocument.Active == null)
                return false;
            return TextDocument.Active.TextFields.GetActiveField() != null;
        }

        /// <summary>
        /// Reports whether linked-identifier editing is currently active.
        /// </summary>
        public static bool LinksIsActive()
        {
            return CodeRush.LinkedIdentifiers.Active;
        }

        /// <summary>
        /// Prefers the old element and falls back to NewElement when Element is null, as for
        /// additions.
        /// </summary>
        public static LanguageElement GetFirstElement(CodeDifference diff)
        {
            if (diff.Element == null)
                return diff.NewElement as LanguageElement;
            return diff.Element as LanguageElement;
        }

        /// <summary>
        /// Sums the per-range hashes. Returns 0 when the buffer is null, when the buffer belongs to
        /// a different file than the advice, or when the advice has no binding ranges.
        /// </summary>
        public static long GetUserCodeBindingHashSum(FeatureAdvice advice, ITextBuffer textBuffer)
        {
            if (textBuffer == null || advice.FileName != textBuffer.FullName)
                return 0;

            long[] result = GetUserCodeBindingHash(advice, textBuffer);
            if (result == null)
                return 0;
            long retValue = 0;
            foreach (long hash in result)
            {
                retValue += hash;
            }
            return retValue;
        }

        /// <summary>
        /// The hash ignores spaces, CR, LF and tabs, so "a b\r\nc" and "ab c" hash alike. Null or
        /// empty text gives -1. Text made only of whitespace becomes empty after the removals and
        /// hashes as an empty string, not -1.
        /// </summary>
        public static long GetUserCodeBindingHash(string text)
        {
            if (string.IsNullOrEmpty(text))
                return -1;
            text = text.Replace(" ", string.Empty);
            text = text.Replace("\r", string.Empty);
            text = text.Replace("\n", string.Empty);
            text = text.Replace("\t", string.Empty);
            return text.GetHashCode();
        }

        /// <summary>
        /// Reads the range's text from the buffer and hashes it the same whitespace-insensitive
        /// way.
        /// </summary>
        public static long GetUserCodeBindingHash(SourceRange range, ITextBuffer textBuffer)
        {
            string text = textBuffer.GetText(range);
            return GetUserCodeBindingHash(text);
        }

        /// <summary>
        /// Produces one hash per input string, in the same order and with the same length as the
        /// input array.
        /// </summary>
        public static long[] GetUserCodeBindingHash(string[] strings)
        {
            long[] retValue = new long[strings.Length];
            for (int i = 0; i < strings.Length; i++)
            {
                retValue[i] = GetUserCodeBindingHash(strings[i]);
            }
            return retValue;
        }

        /// <summary>
        /// Gives one hash per binding range, in range order, so an array of this kind can be
        /// compared position by position. Returns null when the buffer is missing, when the advice
        /// has no ranges, or when the buffer's full name differs from the advice's file name.
        /// </summary>
        public static long[] GetUserCodeBindingHash(FeatureAdvice advice, ITextBuffer textBuffer)
        {
            if (textBuffer == null || advice.BindingRanges == null || 
                advice.FileName != textBuffer.FullName)
                return null;

            long[] retValue = new long[advice.BindingRanges.Length];

            for (int i = 0; i < advice.BindingRanges.Length; i++)
            {
                retValue[i] = GetUserCodeBindingHash(advice.BindingRanges[i], textBuffer);
            }
            return retValue;
        }

        /// <summary>
        /// Measures the whole text, using its length as the break position.
        /// </summary>
        private static void GetLinesWithEndOffset(string text, out int lines, out int endOffset)
        {
            AdvisingHelper.GetLinesWithEndOffset(text, text.Length, out lines, out endOffset);
        }

        private static void GetLinesWithEndOffset(string text, int breakPos, out int lines, out int endOffset)
        {
            lines = 0;
            endOffset = 0;
            if (string.IsNullOrEmpty(text))
                return;

            int prevPos = -1;
            lines = 1;
            while (true)
            {
                int startPos = prevPos < 0 ? 0 : prevPos;
                // The search count is limited to the characters before breakPos, so line breaks
                // after the break position are not counted.
                int newPos = text.IndexOf("\r\n", startPos, breakPos - startPos < text.Length ? breakPos - startPos : text.Length - 1);
                if (newPos < 0) break;
                lines++;
                prevPos = newPos + "\r\n".Length;
            }
            // Without any CRLF the offset is breakPos itself; otherwise it is measured from the
            // character after the last CRLF.
            endOffset = prevPos < 0 ? breakPos : breakPos - prevPos;
        }

        /// <summary>
        /// Works out the range that text covers when it starts at pStart. With a single line the
        /// end offset is pStart.Offset + length. With more lines it is endOffset + 1, because
        /// offsets are 1-based in a new line. "abc" at (5,10) ends at (5,13).
        /// </summary>
        static SourceRange GetTextRange(SourcePoint pStart, string text)
        {
            // Empty or null text yields SourceRange.Empty rather than a zero-width range at
            // pStart.
            if (string.IsNullOrEmpty(text))
                return SourceRange.Empty;
            int lines, endOffset;
            AdvisingHelper.GetLinesWithEndOffset(text, out lines, out endOffset);
            SourcePoint pEnd = new SourcePoint(pStart);
            pEnd.Line = lines == 1 ? pEnd.Line : pEnd.Line + lines - 1;
            pEnd.Offset = lines == 1 ? pEnd.Offset + endOffset : endOffset + 1;
            return new SourceRange(pStart, pEnd);
        }

        /// <summary>
        /// Converts a 1-based line and offset point into an index into text, whose first character
        /// sits at pTextStart. For example, with "ab\r\ncd" at (1,1), the point (2,2) skips one
        /// CRLF to index 4 and adds 2 - 1 to reach index 5, the 'd'.
        /// </summary>
        static int GetPosIndex(SourcePoint pTextStart, string text, SourcePoint pos, int startIndex = 0)
        {
            try
            {
                int endOffset = 0;
                SourcePoint nextPoint = pTextStart;
                // Only on the text's first line is the offset relative to pTextStart.Offset. Later
                // lines start at column 1, as the adjustment below shows.
                bool isFirstLine = nextPoint.Line == pos.Line;
                if (!isFirstLine)
                {
                    // One CRLF is skipped per line. Running out of line breaks before reaching
                    // pos.Line gives -1.
                    while (nextPoint.Line < pos.Line)
                    {
                        endOffset = text.IndexOf("\r\n", startIndex);
                        if (endOffset < 0)
                            return -1;

                        startIndex = endOffset + "\r\n".Length;
                        nextPoint.Line++;
                    }
                }
                startIndex = startIndex + pos.Offset - (isFirstLine ? pTextStart.Offset : 1);
                // A computed index beyond the text is pulled back to text.Length. Because IndexOf
                // searches from startIndex, it never returns a smaller index, so no other clamping
                // happens.
                endOffset = startIndex >= text.Length ? text.Length : text.IndexOf("\r\n", startIndex);
                if (endOffset < 0)
                    endOffset = text.Length;
                return endOffset < startIndex ? endOffset : startIndex;
            }
            catch (ArgumentOutOfRangeException)
            {
                // An offset before pTextStart.Offset on the first line makes startIndex negative.
                // IndexOf then throws, and the failure is reported as -1.
                return -1;
            }
        }

        /// <summary>
        /// The start is found relative to pTextStart, then the end is found relative to
        /// range.Start, continuing from the start index. For example, with "ab\r\ncd" at (1,1) and
        /// range (1,2)-(2,2), the indices are 1 and 5, giving "b\r\nc". Either lookup failing gives
        /// an empty string.
        /// </summary>
        public static string ExtractString(SourcePoint pTextStart, string text, SourceRange range)
        {
            int startIndex = GetPosIndex(pTextStart, text, range.Start, 0);
            if (startIndex < 0)
                return string.Empty;
            int endIndex = GetPosIndex(range.Start, text, range.End, startIndex);
            if (endIndex < 0)
                return string.Empty;
            return text.Substring(startIndex, endIndex - startIndex);
        }

        /// <summary>
        /// Advances index past CR, LF, tab and space, and returns the next other character without
        /// consuming it. At the end of the text it returns '\0'. skipped tells whether anything was
        /// passed over.
        /// </summary>
        private static char GetCharSkipingSpaces(string text, ref int index, out bool skipped)
        {
            skipped = false;
            while (index < text.Length)
            {
                char chr = text[index];
                if (chr != '\r' && chr != '\n' && chr != '\t' && chr != ' ')
                {
                    return chr;
                }

                index++;
                skipped = true;
            }
            return '\0';
        }

        /// <summary>
        /// Searches text for userCode while ignoring whitespace in both. start is the index of the
        /// first matched character and count runs to just past the last one, so inner whitespace is
        /// included. For example, "x = a +  b;" with "a+b" gives start 4 and count 6, which covers
        /// "a +  b". No match gives 0 and 0. An empty userCode matches at the first non-whitespace
        /// character with count 0.
        /// </summary>
        private static void FindUserCode(string text, string userCode, out int start, out int count)
        {
            int index = 0;
            while (index < text.Length)
            {
                bool skipped;
                char firstChar = GetCharSkipingSpaces(text, ref index, out skipped);
                start = index;
                count = 0;
                int index2 = 0;

                while (true)
                {
                    bool skipped2;
                    char chr2 = GetCharSkipingSpaces(userCode, ref index2, out skipped2);
                    // The end of userCode is tested after its whitespace has been skipped, so
                    // trailing whitespace in userCode does not have to appear in text.
                    if(index2 == userCode.Length)
                    {
                        count = index - start;
                        return;
                    }
                    char chr1 = GetCharSkipingSpaces(text, ref index, out skipped);
                    // On a mismatch, the scan starts over one character after start.
                    if(chr1 != chr2)
                    {
                        index = start + 1;
                        break;
                    }
                    index2++;
                    index++;
                }
            }
            start = count = 0;
        }

        /// <summary>
        /// Falls back to the active document when the buffer is not a TextDocument, and returns
        /// SourceRange.Empty when neither is available. The match is first expressed relative to
        /// the searched text, then shifted into document coordinates.
        /// </summary>
        public static SourceRange FindUserCodeRange(SourceRange searchingRange, string userCode, ITextBuffer buffer)
        {
            TextDocument doc = buffer as TextDocument;
            if (doc == null)
                doc = CodeRush.Documents.ActiveTextDocument;
            if (doc == null)
                return SourceRange.Empty;

            string text = doc.GetText(searchingRange);
            int start, count;
            // On no match, FindUserCode reports start 0 and count 0, so empty text reaches
            // GetTextRange.
            FindUserCode(text, userCode, out start, out count);

            int startLine, startOffset;
            // Passing start + 1 as the break position turns the zero-based index into a 1-based
            // offset. Index 4 on the first line gives offset 5, and the index right after a CRLF
            // gives offset 1.
            GetLinesWithEndOffset(text, start + 1, out startLine, out startOffset);
            SourceRange findedRange = GetTextRange(new SourcePoint( startLine, startOffset ), text.Substring(start, count));

            findedRange.Start.Offset = findedRange.Start.Line == 1 ? findedRange.Start.Offset + searchingRange.Start.Offset - 1 : findedRange.Start.Offset;
            findedRange.Start.Line += searchingRange.Start.Line - 1;
            findedRange.End.Offset = findedRange.End.Line == 1 ? findedRange.End.Offset + searchingRange.Start.Offset - 1 : findedRange.End.Offset;
            findedRange.End.Line += searchingRange.Start.Line - 1;
            return findedRange;
        }

        /// <summary>
        /// Narrows a range so that it excludes leading and trailing whitespace, by searching for
        /// the trimmed text inside the range. A null document, an empty range or a point range is
        /// returned unchanged.
        /// </summary>
        public static SourceRange GetTrimmedRange(TextDocument doc, SourceRange range)
        {
            if (doc == null || range.IsEmpty || range.IsPoint)
                return range;
            if (doc == null)
                return range;
            string text = doc.GetText(range);
            text = text.Trim(new char[]{'\r','\n','\t',' '});
            range = FindUserCodeRange(range, text, doc);
            return range;
        }

        static bool ChildrenAreEqual(IElement element1, IElement element2)
        {
            CodeDifferenceCollection diffs;
            return ChildrenAreEqual(element1, element2, out diffs);
        }

        /// <summary>
        /// Compares the two child lists with SourceTreeComparer. A null or empty difference
        /// collection counts as equal. A null element gives false and leaves childDifferences null.
        /// </summary>
        public static bool ChildrenAreEqual(IElement element1, IElement element2, out CodeDifferenceCollection childDifferences)
        {
            childDifferences = null;
            if (element1 == null || element2 == null)
                return false;

            SourceTreeComparer comparer = new SourceTreeComparer();

            childDifferences = comparer.FindCodeDifferences(element1.Children, element2.Children);
            return childDifferences == null || childDifferences.Count == 0;
        }

        /// <summary>
        /// Detects a Type element that became an Interface, or the reverse, while keeping its name
        /// and children equal. Such a pair counts as a modifier change rather than a new
        /// declaration.
        /// </summary>
        public static bool ElementModifierChanged(LanguageElement newElement, LanguageElement deletedElement)
        {
            if ((newElement.ElementType == LanguageElementType.Type && deletedElement.ElementType == LanguageElementType.Interface ||
                newElement.ElementType == LanguageElementType.Interface && deletedElement.ElementType == LanguageElementType.Type))
            {
                if (newElement.Name == deletedElement.Name && ChildrenAreEqual(newElement, deletedElement))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Tries each Delete entry as the former version of newElement.
        /// </summary>
        public static bool ElementModifierChanged(LanguageElement newElement, CodeDifferenceCollection differences)
        {
            if (newElement == null)
                return false;

            foreach (CodeDifference diff in differences)
            {
                if (diff.Difference == CodeDifferenceType.Delete &&
                    ElementModifierChanged(newElement, GetFirstElement(diff)))
                    return true;
            }
            return false;
        }

        public static bool IsUnclosedMember(LanguageElement element)
        {
            if (element == null)
                return false;
            Member member = element as Member;
            if (member == null || element.ElementType != LanguageElementType.File && element.ElementType != LanguageElementType.Namespace)
                return false;
            return member != null && member.Unclosed;
        }

        /// <summary>
        /// Detects an element moved to another nesting depth, for example wrapped into a namespace.
        /// The nodes must be similar, their parent chains must differ in length, and their children
        /// must be equal. Moves that keep the same depth are not detected, because only the lengths
        /// of the parent lists are compared.
        /// </summary>
        public static bool JustParentHasChanged(LanguageElement newElement, LanguageElement deletedElement)
        {
            if (!NodesAreSimilar(newElement, deletedElement))
                return false;
            List<IElement> newParentList = SourceModelUtils.GetParents(newElement);
            List<IElement> deletedParentList = SourceModelUtils.GetParents(deletedElement);
            if (newParentList == null || deletedParentList == null)
                return false;
            if (newParentList.Count != deletedParentList.Count &&
                ChildrenAreEqual(newElement, deletedElement))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Tries each Delete entry as the pre-move version of newElement.
        /// </summary>
        public static bool JustParentHasChanged(LanguageElement newElement, CodeDifferenceCollection differences)
        {
            if (newElement == null)
                return false;

            foreach (CodeDifference diff in differences)
            {
                if (diff.Difference == CodeDifferenceType.Delete &&
                    JustParentHasChanged(newElement, GetFirstElement(diff)))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// sourcePoints needs at least two entries. Entry 0 is a caret in the old file and entry 1
        /// is a caret in the new file. The first pair comes from entry 0. If either start node is a
        /// type declaration or a namespace, the enclosing namespaces are added when their names
        /// match. The pair from entry 1 is added only when no equal pair is already in the list.
        /// </summary>
        public static List<ComparingContext> GetContextPairs(SourceFile oldFileNode, SourceFile newFileNode, List<SourcePoint> sourcePoints)
        {
            List<ComparingContext> retValue = new List<ComparingContext>();

            LanguageElement oldStartNode, newStartNode;
            GetStartNodeLevel(oldFileNode, newFileNode, sourcePoints[0], true, out oldStartNode, out newStartNode);
            if (oldStartNode != null && newStartNode != null)
            {
                retValue.Add(new ComparingContext(oldStartNode, newStartNode));
            }

            if (LiteModelUtils.IsTypeDeclarationOrNamespace(oldStartNode) || LiteModelUtils.IsTypeDeclarationOrNamespace(newStartNode))
            {
                Namespace oldDecl = oldStartNode.GetParentNamespace();
                Namespace newDecl = newStartNode.GetParentNamespace();
                if (oldDecl != null && newDecl != null && oldDecl.Name == newDecl.Name)
                {
                    retValue.Add(new ComparingContext(oldDecl, newDecl));
                }
            }

            GetStartNodeLevel(oldFileNode, newFileNode, sourcePoints[1], false, out oldStartNode, out newStartNode);
            if (oldStartNode != null && newStartNode != null && !ContainsContext(retValue, oldStartNode, newStartNode))
            {
                retValue.Add(new ComparingContext(oldStartNode, newStartNode));
            }

            return retValue;
        }

        /// <summary>
        /// Builds the dotted name path below the file node. For example, method M in class C in
        /// namespace N gives "N.C.M". A null element or a file gives an empty string, which also
        /// ends the recursion.
        /// </summary>
        private static string GetFullPath(LanguageElement element)
        {
            if (element == null || element.ElementType == LanguageElementType.File)
                return string.Empty;
            LanguageElement parent = element.Parent;
            string parentPath = parent != null ? GetFullPath(parent) : string.Empty;
            if (!string.IsNullOrEmpty(parentPath))
                return parentPath + '.' + element.Name;
            return element.Name;
        }

        /// <summary>
        /// Finds the member or namespace at the caret in one file, then follows its path in the
        /// other file. DownByPath stops at the deepest node that exists there, and the caret file
        /// is then walked down to that same path, so both starts sit at the same depth. For
        /// example, "N.C.M" against a file holding only N.C yields N.C on both sides. An empty
        /// caret gives null for both, and a caret on no element gives the two whole files.
        /// </summary>
        private static void GetStartNodeLevel(SourceFile oldFileNode, SourceFile newFileNode, SourcePoint caret, bool fromOldToNew, out LanguageElement oldStart, out LanguageElement newStart)
        {
            oldStart = newStart = null;
            if (caret.IsEmpty)
                return;
            if (fromOldToNew)
            {
                // Swapping makes the caret refer to the old file; the results are swapped back
                // below so that the old and new sides keep their roles.
                ExchangeObjects<SourceFile>(ref oldFileNode, ref newFileNode);
            }
            LanguageElement newNode = AdvisingHelper.GetCurrentMemberOrNamespace(newFileNode, caret);
            oldStart = newNode != null ? DownByPath(oldFileNode, GetFullPath(newNode)) : oldFileNode;
            newStart = newNode != null ? DownByPath(newFileNode, GetFullPath(oldStart)) : newFileNode;

            if (fromOldToNew)
            {
                ExchangeObjects<LanguageElement>(ref oldStart, ref newStart);
            }
        }

        public static bool ContainsContext(List<ComparingContext> contexts, ComparingContext context)
        {
            return AdvisingHelper.ContainsContext(contexts, context._FirstNode, context._SecondNode);
        }

        public static bool ContainsContext(List<ComparingContext> contexts, IElement node1, IElement node2)
        {
            foreach (ComparingContext item in contexts)
            {
                if (item.AreEqual(node1, node2))
                    return true;
            }
            return false;
        }

        static void ExchangeObjects<T>(ref T obj1, ref T obj2)
        {
            T tmp = obj1;
            obj1 = obj2;
            obj2 = tmp;
        }

        /// <summary>
        /// Descends from element toward the node whose full path equals path, and returns the
        /// deepest file, namespace or member on the way. An element whose path is neither equal to
        /// path nor a dotted prefix of it yields null. The "." in the prefix test stops "N.C" from
        /// matching "N.Cx".
        /// </summary>
        private static LanguageElement DownByPath(LanguageElement element, string path)
        {
            if (element == null)
                return null;
            string fullPath = GetFullPath(element);
            // Only a file may have an empty path; any other element with an empty path cannot be
            // located and yields null.
            if ((element.ElementType != LanguageElementType.File) && string.IsNullOrEmpty(fullPath))
                return null;

            if (fullPath == path)
                return element;
            if (string.IsNullOrEmpty(fullPath) || path.StartsWith(fullPath + "."))
            {
                foreach (LanguageElement child in element.Nodes)
                {
                    // Children are searched only when the current element is a file, a namespace
                    // or a member, so descent never passes through other kinds of nodes.
                    if ((element.ElementType == LanguageElementType.File || element.ElementType == LanguageElementType.Namespace || element is IMemberElement))
                    {
                        LanguageElement subElement = DownByPath(child, path);
                        if (subElement != null)
                            return subElement;
                    }
                }

                if ((element.ElementType == LanguageElementType.File || element.ElementType == LanguageElementType.Namespace || element is IMemberElement))
                {
                    return element;
                }
            }
            return null;
        }

        /// <summary>
        /// Returns the siblings under the same parent whose full path equals this element's, the
        /// element itself included, which means nodes that share its name. Returns null when the
        /// element has no parent or has an empty path.
        /// </summary>
        public static List<LanguageElement> GetSimilarByPath(LanguageElement element)
        {
            if (element == null || element.Parent == null)
                return null;

            string fullPath = GetFullPath(element);
            if (string.IsNullOrEmpty(fullPath))
                return null;
            List<LanguageElement> retValue = new List<LanguageElement>();
            foreach (LanguageElement item in element.Parent.Nodes)
            {
                if (GetFullPath(item) == fullPath)
                    retValue.Add(item);
            }
            return retValue;
        }

        /// <summary>
        /// Only type declarations are expanded, because several siblings can share their path.
        /// </summary>
        static bool ContextNeedsToExpand(ComparingContext context)
        {
            if (context == null)
                return false;
            return context._FirstNode.ElementType == LanguageElementType.TypeDeclaration || context._SecondNode.ElementType == LanguageElementType.TypeDeclaration;
        }

        /// <summary>
        /// Without expansion, each side is a one-item list. With expansion, each side holds every
        /// sibling with the same path. A null context or a null node leaves both lists null.
        /// </summary>
        public static void ExpandContextIfNeed(ComparingContext context, out List<LanguageElement> firstNodes, out List<LanguageElement> secondNodes)
        {
            firstNodes = null;
            secondNodes = null;
            if (context == null || context._FirstNode == null || context._SecondNode == null)
                return;

            if (!AdvisingHelper.ContextNeedsToExpand(context))
            {
                firstNodes = new List<LanguageElement>() { context._FirstNode as LanguageElement };
                secondNodes = new List<LanguageElement>() { context._SecondNode as LanguageElement };
                return;
            }

            firstNodes = GetSimilarByPath(context._FirstNode as LanguageElement);
            secondNodes = GetSimilarByPath(context._SecondNode as LanguageElement);
        }

        /// <summary>
        /// True when at least one node in the list has no parse error inside its range. A null or
        /// empty list gives false.
        /// </summary>
        private static bool CheckNoErrors(AfterParseResult parseResult, List<LanguageElement> nodes)
        {
            if (nodes != null)
            {
                foreach (LanguageElement item in nodes)
                {
                    if (item != null && !AdvisingHelper.HasErrors(item, parseResult.ParsingErrors))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Each unclosed member in the list must end before every parse error. The result is true
        /// when there is no unclosed member or no error.
        /// </summary>
        private static bool AllErrorsAfterUnclosedMember(AfterParseResult newResult, List<LanguageElement> secondNodes)
        {
            bool retValue = true;
            foreach (LanguageElement item in secondNodes)
            {
                if(AdvisingHelper.IsUnclosedMember(item))
                {
                    foreach (Error error in newResult.ParsingErrors)
                    {
                        retValue = retValue && item.Range.EndsBefore(error.Line, error.Col);
                    }
                }
            }
            return retValue;
        }

        /// <summary>
        /// Allows comparison, returning true, when either result is missing, or when some context
        /// pair has an error-free node on both sides. With no pairs it returns false.
        /// needSaveOldResult is raised when a pair has errors on the old side only, and any errors
        /// on the new side lie beyond its unclosed members.
        /// </summary>
        public static bool CheckCompareWithErrors(AfterParseResult oldResult, AfterParseResult newResult,
                                                    List<SourcePoint> sourcePoints, out bool needSaveOldResult)
        {
            needSaveOldResult = false;
            if (oldResult == null || newResult == null)
                return true;

            bool retValue = false;
            List<ComparingContext> contexts = AdvisingHelper.GetContextPairs(oldResult.FileNode, newResult.FileNode, sourcePoints);

            foreach (ComparingContext item in contexts)
            {
                List<LanguageElement> oldNodes, newNodes;
                AdvisingHelper.ExpandContextIfNeed(item, out oldNodes, out newNodes);
                bool oldHasNoErrors = CheckNoErrors(oldResult, oldNodes);
                bool newHasNoErrors = CheckNoErrors(newResult, newNodes);
                retValue |= oldHasNoErrors && newHasNoErrors;
                needSaveOldResult |= !oldHasNoErrors && newHasNoErrors && AllErrorsAfterUnclosedMember(newResult, newNodes);
            }
            return retValue;
        }

        /// <summary>
        /// True when any error's line and column fall inside the node's range. A null node or a
        /// null error list gives false.
        /// </summary>
        public static bool HasErrors(LanguageElement node, ErrorList errors)
        {
            if (node == null || errors == null)
                return false;

            foreach (Error error in errors)
            {
                if(node.Range.Contains(error.Line, error.Col))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Treats a new Variable as the old InitializedVariable with its initializer removed, when
        /// a deleted one has the same name and MemberType.
        /// </summary>
        public static bool VariableCreatedFromInitializedVariable(Variable newElement, CodeDifferenceCollection differences)
        {
            if (newElement == null)
                return false;

            foreach (CodeDifference diff in differences)
            {
                if (diff.Difference == CodeDifferenceType.Delete)
                {
                    InitializedVariable initVar = diff.Element as InitializedVariable;
                    if (initVar != null)
                    {
                        if (initVar.Name != newElement.Name)
                            continue;
                        if (newElement.MemberType != initVar.MemberType)
                            continue;
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The reverse case: a new InitializedVariable matched to a deleted plain Variable with the
        /// same name and MemberType.
        /// </summary>
        public static bool InitializedVariableCreatedFromVariable(InitializedVariable newElement, CodeDifferenceCollection differences)
        {
            if (newElement == null)
                return false;

            foreach (CodeDifference diff in differences)
            {
                if (diff.Difference == CodeDifferenceType.Delete)
                {
                    Variable var = diff.Element as Variable;
                    if (var != null)
                    {
                        if (var.Name != newElement.Name)
                            continue;
                        if (newElement.MemberType != var.MemberType)
                            continue;
                        return true;
                    }
                }
            }
            return false;

        }

        /// <summary>
        /// An element is not really new when any of these checks traces it to a Delete entry. The
        /// "as" casts pass null to checks of the wrong kind, and each of those returns false on
        /// null.
        /// </summary>
        public static bool IsElementRealyNew(IElement newElement, CodeDifferenceCollection differences)
        {
            if (AdvisingHelper.IsNewElementParentedByDeleted(newElement, differences) ||
                AdvisingHelper.NewElementHadUncommented(newElement, differences) ||
                AdvisingHelper.JustParentHasChanged(newElement as LanguageElement, differences) ||
                AdvisingHelper.VariableCreatedFromInitializedVariable(newElement as Variable, differences) ||
                AdvisingHelper.InitializedVariableCreatedFromVariable(newElement as InitializedVariable, differences))
                return false;
            return true;
        }

        /// <summary>
        /// Flags detail nodes whose parent is a try/catch/finally or try element.
        /// </summary>
        public static bool IsInvalidDetailNode(IElement newElement)
        {
            LanguageElement node = newElement as LanguageElement;
            if (node == null || !node.IsDetailNode)
                return false;

            LanguageElement parent = node.Parent;
            if (parent == null)
                return false;
            return parent.ElementType == LanguageElementType.TryCatchFinally ||
                parent.ElementType == LanguageElementType.Try;
        }

        /// <summary>
        /// Command IDs are matched with Array.IndexOf, so their order does not matter. An ID counts
        /// only together with the command group GUID it is checked against in IsVSFeature.
        /// </summary>
        static int[] _StandardRefactoringSet = { 
			1550,
			1551,
			1552,
			1553,
			1554,
			1555,
			1556,
			1557,
			1558,
			1559,
			1560,
			1561
            };

        static int[] _EditorContextMenusCmdSet = {
			6401,
			6402,
			6417,
			6418,
			6419
            };

        /// <summary>
        /// True only for a command whose group and ID are both listed: the editor context-menu
        /// group with the first table, or the standard command set 2K group with the refactoring
        /// table.
        /// </summary>
        public static bool IsVSFeature(Guid commandGroup, int commandID)
        {
            if (commandGroup == VisualStudioCommands.GUID_EditorContextMenusCmds && Array.IndexOf(_EditorContextMenusCmdSet, commandID) >= 0)
               return true;
             if (commandGroup == VisualStudioCommands.CMDSETID_StandardCommandSet2K && Array.IndexOf(_StandardRefactoringSet, commandID) >= 0)
               return true;
 
             return false;
       }

        /// <summary>
        /// Takes a burst of added members as a sign that a feature ran: an Add of a Member on the
        /// third such addition, or any element named ClassNamePlaceholder. For example, three added
        /// methods return true on the third, while two return false.
        /// </summary>
        public static bool PossiblyFeatureHasExecuted(CodeDifferenceCollection differences)
        {
            if (differences == null)
                return false;

            int methodsCount = 0;
            foreach (CodeDifference diff in differences)
            {
                if (diff != null)
                {
                    LanguageElement newElement = AdvisingHelper.GetFirstElement(diff);
                    if (newElement != null)
                    {
                        if (newElement.Name == AdvisingHelper.STR_ClassNamePlaceholder)
                            return true;
                        if (diff.Difference == CodeDifferenceType.Add)
                        {
                            if (newElement is Member)
                                methodsCount++;
                            if (methodsCount > 2)
                                return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Requires a document and compares its language with "Basic" exactly.
        /// </summary>
        public static bool IsVBFile(SourceFile fileNode)
        {
            if (fileNode == null || fileNode.Document == null)
                return false;
            return fileNode.Document.Language == "Basic";

        }

        public const int INFINITE = 0xFFFF;

        /// <summary>
        /// Undo descriptions compared by LastUndoItemIsFeature.
        /// </summary>
        private const string STR_Duplicate_Line = "Duplicate Line";
        private const string STR_ImplementInterfaceStubs = "Implement interface stubs";
        private const string STR_ImplementOverride = "Implement Override";
        private const string STR_Rename = "Rename";
        private const string STR_DesignerGeneratedCode = "Designer Generated Code"; 


        private const string STR_InsertSnippetTemplate = "Insert Snippet Template";
        private const string STR_AutoIndent = "AutoIndent";
        private const string STR_DefineAProperty = "Define a Property";
        public const string STR_Template = "Template";
        public const string STR_Refactoring = "Refactoring";

        public const string STR_ClassNamePlaceholder = "ClassNamePlaceholder";

        /// <summary>
        /// Checks the final entry of the undo description array. A trailing "AutoIndent" entry is
        /// skipped once, so the entry before it is checked instead. A missing or empty array gives
        /// false.
        /// </summary>
        public static bool LastUndoItemIsFeature()
        {
            string[] undoDescriptions = CodeRush.UndoStack.GetUndoDescriptions();
            if (undoDescriptions == null)
                return false;
            int i = undoDescriptions.Length - 1;
            string lastItem = i >= 0 ? undoDescriptions[i--] : string.Empty;
            if (lastItem == AdvisingHelper.STR_AutoIndent)
                lastItem = i >= 0 ? undoDescriptions[i] : string.Empty;

            if (string.IsNullOrEmpty(lastItem))
                return false;

            if (lastItem == AdvisingHelper.STR_Duplicate_Line)
                return true;

            if (lastItem == AdvisingHelper.STR_ImplementOverride)
                return true;

            // Rename is matched as a substring, so any description containing "Rename" qualifies.
            // The other descriptions must match exactly.
            if (lastItem.Contains(AdvisingHelper.STR_Rename))
                return true;

            if (lastItem == AdvisingHelper.STR_ImplementInterfaceStubs)
                return true;

            if (lastItem == AdvisingHelper.STR_DesignerGeneratedCode)
                return true;

            if (lastItem == AdvisingHelper.STR_InsertSnippetTemplate)
                return true;

            if (lastItem == AdvisingHelper.STR_DefineAProperty)
                return true;
            return false;
        }

        public static bool IsAutoComplete(string name)
        {
            if (name == "Smart brackets")
                return true;
            if (name == "Smart parentheses")
                return true;
            return false;
        }

        /// <summary>
        /// Only the final undo entry is checked, with no skipping of "AutoIndent", and an empty
        /// stack gives false.
        /// </summary>
        public static bool LastUndoItemIsAutoComplete()
        {
            string[] undoDescriptions = CodeRush.UndoStack.GetUndoDescriptions();
            if (undoDescriptions == null)
                return false;
            int i = undoDescriptions.Length - 1;
            string lastItem = i >= 0 ? undoDescriptions[i] : string.Empty;
            return IsAutoComplete(lastItem);
        }

     }
}
