/*
 * Static helpers that collapse a property or event accessor onto one line or expand it onto
 * several, working on CodeRush's parsed source tree. The validation methods decide whether an
 * operation applies: the property kind, the caret or selection position, the accessor's height,
 * and whether the body is small enough. CollapseAccessor and ExpandAccessor build the new text
 * from a clone of the accessor, so the live tree is not altered while the text is prepared.
 * ReplaceAccessorCode then swaps that text into the document in place of the accessor's range and
 * optionally formats it. No state is held; everything comes from CodeRush's active language and
 * source services.
 */
using System;
using System.Text;
using DevExpress.Refactor.Diagnostics;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Constants;

namespace Refactor_Formatting
{
    public sealed class AccessorHelper
    {
        /// <summary>
        /// The constructor is private and every member is static, so the class is never
        /// instantiated.
        /// </summary>
        private AccessorHelper()
        {
        }

        #region TextUtil Helpers
        private static string GetElementCode(LanguageElement element)
        {
            // The code is generated in the active language, and the trailing line terminator is
            // removed so the result can be spliced or joined without a dangling newline.
            string result = CodeRush.Language.GenerateElement(element);
            return CodeRush.StrUtil.RemoveLastLineTerminator(result);
        }
        #endregion
        #region Validation Helpers
        public static bool AreValidPropertyAttributes(Accessor accessor)
        {
            if (accessor == null)
                return false;
            // A null parent property also yields false, through the null check in the overload.
            return AreValidPropertyAttributes(accessor.GetParentProperty());
        }

        /// <summary>
        /// A property qualifies only when it has a body of its own. Abstract properties, explicit
        /// interface implementations and auto-implemented properties are all rejected.
        /// </summary>
        public static bool AreValidPropertyAttributes(Property property)
        {
            if (property == null)
                return false;
            if (property.IsAbstract)
                return false;
            if (property.IsExplicitInterfaceMember)
                return false;
            if (property.IsAutoImplemented)
                return false;
            return true;
        }

        public static string CollapseAccessor(Accessor accessor)
        {
            if (accessor == null)
                return string.Empty;

            // Working on a clone keeps the comment rewriting and the temporary reparenting below
            // away from the accessor in the live tree.
            Accessor accessor2 = accessor.Clone() as Accessor;
            // Single-line comments must be turned into delimited ones first, because once every
            // line is joined, a to-end-of-line comment would swallow the rest of the collapsed
            // code.
            ReplaceSingleLineCommentsToMultiLine(accessor2);

            // The clone is attached to the original parent only while its code is generated, and
            // it is detached again straight after.
            accessor2.SetParent(accessor.Parent);
            string result = GetElementCode(accessor2);
            accessor2.SetParent(null);

            // Replace all CRLFs with the statement delimiter
            string accessorTextSingleLine = result.Replace("\r\n", StatementDelimiter);
            // Replace tabs with spaces
            accessorTextSingleLine = accessorTextSingleLine.Replace("\t", " ");

            // Remove extra whitespace
            StringBuilder sb = new StringBuilder();
            // isSpace records whether the last appended character was a space, so a run of spaces
            // shrinks to one. In C#, "get\r\n{\r\n\treturn x;\r\n}" becomes "get {  return x; }"
            // after the two replacements, and then "get { return x; }". Only CRLF pairs are
            // replaced.
            bool isSpace = false;
            for (int i = 0; i < accessorTextSingleLine.Length; i++)
            {
                char character = accessorTextSingleLine[i];
                if (character == ' ')
                {
                    if (isSpace)
                        continue;
                    else
                        isSpace = true;
                }
                else
                    isSpace = false;
                sb.Append(character);
            }

            return sb.ToString();
        }

        /// <summary>
        /// Decides whether a body is small enough to collapse. Any compiler directive inside it
        /// rules it out. An empty body passes only for set, add, remove and raise accessors, so an
        /// empty get fails. A single node in a get must be a return or a throw, while other kinds
        /// accept any statement. Several nodes pass only when all of them sit on one line.
        /// </summary>
        public static bool ContainsSingleNodeOrNoNodes(LanguageElement element)
        {
            if (element == null)
                return false;

            if (IncludesCompilerDirectives(element))
                return false;

            if(element.NodeCount == 0)
                return element.ElementType == LanguageElementType.PropertySet ||
                    element.ElementType == LanguageElementType.EventAdd ||
                    element.ElementType == LanguageElementType.EventRemove ||
                    element.ElementType == LanguageElementType.EventRaise;
            else if(element.NodeCount == 1)
            {
                if (element.ElementType == LanguageElementType.PropertyGet)
                {
                    return ContainsSingleNode(element, LanguageElementType.Return) || ContainsSingleNode(element, LanguageElementType.Throw);
                }
                else
                    return element.Nodes[0] is Statement;
            }
            else
            {
                int currentElementLine = 0;
                foreach (LanguageElement e in element.Nodes)
                {
                    if (currentElementLine == 0)
                        currentElementLine = e.StartLine;
                    if (currentElementLine != e.EndLine)
                        return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Only the first node's type is examined; the caller above reaches this only when the node
        /// count is one.
        /// </summary>
        public static bool ContainsSingleNode(LanguageElement element, LanguageElementType nodeType)
        {
            if (element == null)
                return false;
            LanguageElement node = (LanguageElement)element.Nodes[0];
            return node != null && node.ElementType == nodeType;
        }

        /// <summary>
        /// For a one-statement body, the statement is regenerated as text with cursor markers and
        /// wrapped in a snippet element ending in a line break, so the statement gets its own line
        /// in the generated body. Bodies with no nodes or several nodes are generated as they
        /// stand.
        /// </summary>
        public static string ExpandAccessor(Accessor accessor)
        {
            if (accessor == null)
                return string.Empty;
            Accessor accessorCopy = accessor.Clone() as Accessor;

            // Add extra line for readability if it's a single-line get (IF it isn't just a one-liner)
            if (accessorCopy.NodeCount == 1)
            {
                LanguageElement e = accessorCopy.Nodes[0] as LanguageElement;
                string text = GetElementCode(e);

                // Inject a caret into throw/return statements so this always ends up 
                // on the return/throw statement (not the var name)
                if (e is Throw)
                    text = TextCommands.Caret + text + TextCommands.BlockAnchor;
                else if (e is Return)
                    text = TextCommands.Caret + text;

                accessorCopy.RemoveAllNodes();
                // Replacing the parsed node with a raw snippet lets the marker text pass into the
                // generated output unchanged.
                accessorCopy.AddNode(new SnippetCodeElement(text + "\r\n"));
            }

            accessorCopy.SetParent(accessor.Parent);
            string result = GetElementCode(accessorCopy);
            accessorCopy.SetParent(null);
            return result;
        }
        /// <summary>
        /// Looks at most two levels up: the element itself, its parent, then its grandparent. A
        /// caret on an identifier inside "return x;" finds the accessor through the Return's
        /// parent. Deeper nesting returns null.
        /// </summary>
        internal static Accessor GetActiveAccessor(LanguageElement active)
        {
            if (active == null)
                return null;
            Accessor accessor = active as Accessor;
            if (accessor == null)
            {
                LanguageElement parent = active.Parent;
                accessor = parent as Accessor;
                if(accessor == null && parent != null)
                    accessor = parent.Parent as Accessor;
            }
            return accessor;
        }
        /// <summary>
        /// The same search as the overload above, but the result is discarded unless it is the
        /// requested kind, such as PropertyGet.
        /// </summary>
        public static Accessor GetActiveAccessor(LanguageElement active, LanguageElementType accessorType)
        {
            if (active == null)
                return null;
            Accessor accessor = GetActiveAccessor(active);
            if (accessor != null && accessor.ElementType == accessorType)
                return accessor;
            return null;
        }
        /// <summary>
        /// Returns the element itself if it is a property, otherwise its nearest Property ancestor,
        /// or null.
        /// </summary>
        public static Property GetActiveProperty(LanguageElement active)
        {
            if (active == null)
                return null;
            Property property = active as Property;
            if (property == null)
                property = active.GetParent(LanguageElementType.Property) as Property;
            return property;
        }

        /// <summary>
        /// Scans every directive of the active source file and reports true if any lies wholly
        /// inside the element's range.
        /// </summary>
        private static bool IncludesCompilerDirectives(LanguageElement element)
        {
            if (element == null)
                return false;
            CompilerDirectiveCollection directives = CodeRush.Source.CompilerDirectives;
            if (directives == null)
                return false;
            SourceRange range = element.Range;
            foreach(CompilerDirective directive in directives)
            {
                if(range.Contains(directive.Range))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// A null accessor gives false here and in IsSingleLineAccessor, so for null the two are
        /// not opposites.
        /// </summary>
        public static bool IsMultiLineAccessor(Accessor accessor)
        {
            if (accessor == null)
                return false;
            return accessor.StartLine != accessor.EndLine;
        }

        public static bool IsSingleLineAccessor(Accessor accessor)
        {
            if (accessor == null)
                return false;
            return accessor.StartLine == accessor.EndLine;
        }

        /// <summary>
        /// With a selection, only an exact match of the accessor's range counts. Without one, the
        /// caret may lie anywhere from the accessor's start to the end of its keyword name, or
        /// within the opening or closing brace ranges, which are skipped when empty. For a getter,
        /// the caret may also sit exactly at the start of the first statement.
        /// </summary>
        public static bool IsValidAccessorSelection(Accessor accessor, TextViewSelection selection, SourcePoint caret)
        {
            if (accessor == null || selection == null)
                return false;
            if (selection.Exists)
                return accessor.Range == selection.LogicalRange;
            SourceRange beginningRange = new SourceRange(accessor.Range.Start, accessor.NameRange.End);
            if (beginningRange.Contains(caret))
                return true;
            SourceRange bodyStart = accessor.BlockStart;
            if (!bodyStart.IsEmpty && bodyStart.Contains(caret))
                return true;
            SourceRange bodyEnd = accessor.BlockEnd;
            if (!bodyEnd.IsEmpty && bodyEnd.Contains(caret))
                return true;

            // cursor at open curly brace on same line as accessor start,  e.g. get {|
            if (accessor.ElementType == LanguageElementType.PropertyGet && 
                accessor.NodeCount > 0 &&
                ((LanguageElement)accessor.Nodes[0]).Range.Start == caret)
                return true;

            return false;
        }

        /// <summary>
        /// A collapse needs a multi-line accessor and an expand needs a single-line one; any other
        /// operation value gives false.
        /// </summary>
        public static bool IsValidAccessorHeight(Accessor accessor, AccessorOperation operation)
        {
            switch (operation)
            {
                case AccessorOperation.Collapse:
                    return IsMultiLineAccessor(accessor);

                case AccessorOperation.Expand:
                    return IsSingleLineAccessor(accessor);
            }
            return false;
        }

        /// <summary>
        /// This is narrower than AreValidPropertyAttributes: it rejects abstract properties and
        /// those declared directly in an interface, but does not check for explicit implementations
        /// or auto-implemented properties.
        /// </summary>
        public static bool IsValidProperty(LanguageElement active)
        {
            if (active == null)
                return false;
            Property property = GetActiveProperty(active);
            if (property == null)
                return false;
            if (property.IsAbstract)
                return false;
            Interface methodInterface = property.Parent as Interface;
            if (methodInterface != null)
                return false;
            return true;
        }

        /// <summary>
        /// A selection must cover either the whole property or exactly its name. Without one, the
        /// caret must be on the start word, right at the end of the name, or within either brace
        /// range.
        /// </summary>
        public static bool IsValidPropertySelection(Property property, TextViewSelection selection, SourcePoint caret)
        {
            if (property == null || selection == null)
                return false;
            SourceRange nameRange = property.NameRange;
            if (selection.Exists)
            {
                if (property.Range == selection.LogicalRange)
                    return true;
                if (nameRange == selection.LogicalRange)
                    return true;
            }
            else
            {
                if (CodeRush.Source.GetStartWordRange(property).Contains(caret))
                    return true;
                if (nameRange.End == caret)
                    return true;
                if (property.BlockStart.Contains(caret) || property.BlockEnd.Contains(caret))
                    return true;
            }
            return false;
        }
        #endregion

        #region Replacement Helpers
        public static void ReplaceAccessorCode(TextDocument document, LanguageElement accessor, string newCode)
        {
            ReplaceAccessorCode(document, accessor, newCode, true);
        }
        /// <summary>
        /// Each guard logs an error and returns before the document is touched, so a failed call
        /// leaves the text unchanged.
        /// </summary>
        public static void ReplaceAccessorCode(TextDocument document, LanguageElement accessor, string newCode, bool format)
        {
            if (document == null)
            {
                Log.SendErrorWithStackTrace("Active TextDocument is null.");
                return;
            }

            if (accessor == null)
            {
                Log.SendErrorWithStackTrace("Active Accessor is null.");
                return;
            }

            if (CodeRush.StrUtil.IsNullOrEmpty(newCode))
            {
                Log.SendErrorWithStackTrace("Can't replace Accessor -- code is null or empty.");
                return;
            }

            // The range is cloned so that its start point stays available for the insertion after
            // the accessor's text has been deleted.
            SourceRange range = accessor.Range.Clone();
            document.DeleteText(range);
            // The insertion returns the range that the new text occupies, and only that range is
            // formatted.
            SourceRange insertRange = CodeRush.TextExpansions.Insert(document, range.Start, newCode);
            if (format)
            {
                SourceRange currentSelection;
                document.GetSelection(out currentSelection);
                document.Format(insertRange, !currentSelection.IsEmpty);
            }
        }
        #endregion

        #region SLC to DLC helpers
        /// <summary>
        /// Only the element's direct nodes and detail nodes are visited. Statements nested deeper,
        /// such as those inside an if block, keep their comments as they are.
        /// </summary>
        private static void ReplaceSingleLineCommentsToMultiLine(LanguageElement element)
        {
            if (element == null)
                return;
            ReplaceSingleLineCommentsToMultiLineInNodes(element.Nodes);
            ReplaceSingleLineCommentsToMultiLineInNodes(element.DetailNodes);
        }

        private static void ReplaceSingleLineCommentsToMultiLineInNodes(NodeList nodeList)
        {
            if (nodeList == null)
                return;
            foreach (object node in nodeList)
            {
                Statement statement = node as Statement;
                if (statement != null && statement.CommentCount > 0)
                {
                    // Removing at i moves the next comment into slot i, so i steps back; with
                    // MultiLine support, the re-added copy also lands in the list and is looked at
                    // again, but it is no longer single-line.
                    for (int i = 0; i < statement.CommentCount; i++)
                    {
                        Comment comment = statement.Comments[i];
                        if (comment.CommentType == CommentType.SingleLine)
                        {
                            Comment comment2 = comment.Clone() as Comment;
                            // In a language without delimited comments, a single-line comment is
                            // dropped rather than converted.
                            if (CodeRush.Language.SupportsMultiLineComments())
                            {
                                comment2.CommentType = CommentType.MultiLine;
                                comment2.IsDetailNode = true;
                                comment2.SetTarget(statement);

                                // first remove the element and then re-add it to get propert precedence
                                statement.Comments.RemoveAt(i);
                                statement.AddComment(comment2);

                                // remove the old comment gathered by the parser from the parent
                                LanguageElement parent = statement.Parent;
                                // The parser may also have listed the original comment among the
                                // parent's nodes, so it is removed there, leaving only the
                                // re-added copy attached to the statement.
                                if (parent.Nodes.IndexOf(comment) >= 0)
                                    parent.RemoveNode(comment);
                            }
                            else
                                statement.Comments.RemoveAt(i);
                            i--;
                        }
                    }
                }
            }
        }
        #endregion

        #region Helper Properties
        /// <summary>
        /// The separator put between joined lines: " : " for Basic, where a colon separates
        /// statements on one line, and a single space for other languages.
        /// </summary>
        private static string StatementDelimiter
        {
            get
            {
                if (CodeRush.Language.IsBasic)
                    return " : ";
                else
                    return " ";
            }
        }
        #endregion
    }
}
