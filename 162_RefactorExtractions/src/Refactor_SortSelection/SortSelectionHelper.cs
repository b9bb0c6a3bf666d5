/*
 * Builds and applies one text replacement that rewrites a run of selected code elements in sorted
 * order. CanSortSelectedElements sorts a copy with a SelectedElementsComparer and reports whether
 * the order would change. SortSelectedElements sorts the elements, takes the union of their ranges
 * and joins their texts with line breaks. It drops the final break, replaces the union range with
 * the result and then formats that range. Every member is static and nothing is kept between
 * calls.
 */
using System;
using System.Text;
using System.Collections;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.StructuralParser;
namespace Refactor_SortSelection
{
    public class SortSelectionHelper
    {
        /// <summary>
        /// The protected constructor keeps outside code from creating instances; callers use the
        /// static members.
        /// </summary>
        protected SortSelectionHelper()
        {
        }
        #region Static Methods
        private static SourceRange GetElementRange(LanguageElement element)
        {
            return element.Range;
        }
        public static SourceRange GetTotalRange(TextDocument document, LanguageElementCollection selectesElements)
        {
            if (selectesElements.Count == 0)
                return SourceRange.Empty;
            SourceRange range = GetElementRange(selectesElements[0]);
            foreach (LanguageElement element in selectesElements)
                range = SourceRange.Union(range, element.Range);
            return range;
        }
        private static string GetElementText(TextDocument document, LanguageElement element)
        {
            SourceRange range = GetElementRange(element);
            // An element with an empty range adds no text but still gets a line break in
            // GenerateElements.
            if (range.IsEmpty)
                return string.Empty;
            return document.GetText(range);
        }
        /// <summary>
        /// Every element's text is followed by CRLF, so elements "a" and "b" give "a\r\nb\r\n".
        /// Text that lay between elements, such as blank lines, is not carried over.
        /// </summary>
        private static string GenerateElements(TextDocument document, LanguageElementCollection elements)
        {
            StringBuilder sb = new StringBuilder();
            foreach (LanguageElement element in elements)
            {
                string text = GetElementText(document, element);
                sb.Append(text);
                sb.Append("\r\n");
            }
            string str = sb.ToString();
            return str;
        }
        /// <summary>
        /// Prepends CRLF only when StrUtil reports that a line terminator is needed at the paste
        /// point; the end terminator stays empty.
        /// </summary>
        private static void AddTerminatorsIfNeeded(TextDocument document, SourcePoint pastePoint, ref string expansion)
        {
            string startTerminator = String.Empty;
            if (CodeRush.StrUtil.IsStartLineTerminatorNeeded(document, pastePoint))
                startTerminator = "\r\n";
            string endTerminator = String.Empty;
            expansion = string.Format("{0}{1}{2}", startTerminator, expansion, endTerminator);
        }
        /// <summary>
        /// Returns true only when both lists are non-null, have the same count and hold the same
        /// node at each position under !=.
        /// </summary>
        private static bool EqualCollection(NodeList first, NodeList second)
        {
            if (first == null || second == null)
                return false;
            if (first.Count != second.Count)
                return false;
            int count = first.Count;
            for (int i = 0; i < count; i++)
            {
                if (first[i] != second[i])
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Sorts a copy, so the caller's list keeps its order. The result is true only if sorting
        /// would move something: an already sorted selection gives false, as does a null comparer.
        /// </summary>
        private static bool IsNeedSortSelection(NodeList selectedElements, IComparer comparer)
        {
            if (comparer == null)
                return false;
            NodeList sortedElements = new NodeList();
            sortedElements.AddRange(selectedElements);
            sortedElements.Sort(comparer);
            if (!EqualCollection(sortedElements, selectedElements))
                return true;
            return false;
        }
        /// <summary>
        /// Returns null for a missing document, fewer than two elements or a file node that is not
        /// a SourceFile. Otherwise the elements are sorted into a new collection, and the change
        /// covers their union range with the joined sorted texts.
        /// </summary>
        private static FileChange GetNamespaceGroupChange(TextDocument document, NodeList selectedElements, SelectedElementsSortMode sortMode)
        {
            if ((document == null) || ((selectedElements == null) || (selectedElements.Count <= 1)))
                return null;
            SourceFile sourceFile = document.FileNode as SourceFile;
            if (sourceFile == null)
                return null;
            SelectedElementsComparer comparer = new SelectedElementsComparer(sortMode);
            LanguageElementCollection elementsCollection = new LanguageElementCollection();
            elementsCollection.AddRange(selectedElements);
            elementsCollection.Sort(comparer);
            try
            {
                SourceRange revisionGroupRange = GetTotalRange(document, elementsCollection);
                var replaceValue = GenerateElements(document, elementsCollection);
                // Removes the trailing CRLF added after the last element, so the replacement ends
                // where the last element's text ended.
                replaceValue = CodeRush.StrUtil.RemoveLastLineTerminator(replaceValue);
                return new FileChange(sourceFile.FilePath, revisionGroupRange, replaceValue);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Changes are applied first and the range is formatted afterwards; if the list is null or
        /// empty, or there is no format range, neither step runs.
        /// </summary>
        private static void ApplyChanges(FileChangeCollection changes, FormatRange formatRange)
        {
            if ((changes == null) || (changes.Count == 0) || (formatRange == null))
                return;
            CodeRush.File.ApplyChanges(changes, false);
            formatRange.Format();
        }
        #endregion

        #region Static External Methods
        /// <summary>
        /// Fewer than two elements can never be reordered, so false is returned. Otherwise true
        /// only when this sort mode would change the current order.
        /// </summary>
        public static bool CanSortSelectedElements(NodeList selectedElements, SelectedElementsSortMode sortMode)
        {
            if ((selectedElements == null) || (selectedElements.Count <= 1))
                return false;
            SelectedElementsComparer comparer = new SelectedElementsComparer(sortMode);
            return IsNeedSortSelection(selectedElements, comparer);
        }

        /// <summary>
        /// Any missing piece makes this return silently without touching the document.
        /// </summary>
        public static void SortSelectedElements(TextDocument document, NodeList selectedElements, SelectedElementsSortMode sortMode)
        {
            if (document == null)
                return;
            if (!(document.FileNode is SourceFile))
                return;
            FileChangeCollection fileChanges = new FileChangeCollection();
            FileChange discussionsInFileChange = GetNamespaceGroupChange(document, selectedElements, sortMode);
            if (discussionsInFileChange == null)
                return;
            fileChanges.Add(discussionsInFileChange);
            // Formatting is limited to the range of the one change just built.
            FormatRange formatRange = new FormatRange(document, discussionsInFileChange.Range);
            ApplyChanges(fileChanges, formatRange);
        }
        #endregion
    }
}
