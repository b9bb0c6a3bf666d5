/*
 * Extends search results with the closing-tag ranges of elements declared in XAML, so a
 * declaration there covers both its start and end tags. Both overloads add end tags only when the
 * target is ElementDeclarations. GetXamlFileIndex finds the element's first XAML file, and that
 * index picks both the file and the start range used to locate the matching end tag.
 */
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;

namespace ObreRio
{
    internal static class XamlSearcherHelper
    {
        /// <summary>
        /// Returns the position of the first XAML file among the element's files, or -1 when there
        /// is none; for files [cs, xaml] the result is 1.
        /// </summary>
        static int GetXamlFileIndex(IElement element)
        {
            int count = 0;
            foreach (ISourceFile file in element.Files)
            {
                if (SourceModelUtils.IsXamlFile(file as SourceFile))
                    return count;
                count++;
            }
            return -1;
        }
        /// <summary>
        /// For other targets the input collection itself is returned; otherwise a new collection
        /// holds the input ranges followed by end-tag ranges, using NameRanges at the same index as
        /// Files.
        /// </summary>
        public static FileSourceRangeCollection AddEndTagRangesIfNeed(IElementCollection references, FileSourceRangeCollection ranges, SearchTarget searchTarget)
        {
            if (searchTarget != SearchTarget.ElementDeclarations)
                return ranges;

            FileSourceRangeCollection coll = new FileSourceRangeCollection();
            coll.AddRange(ranges);
            foreach (IElement reference in references)
            {
                int fileIndex = GetXamlFileIndex(reference);
                if (fileIndex >= 0)
                {
                    SourceRange endRange;
                    SourceFile file = reference.Files[fileIndex] as SourceFile;
                    // An end-tag range is added only when RetrieveEndTagRange reports success.
                    bool bR = SourceModelUtils.RetrieveEndTagRange(reference, file, (SourceRange)reference.NameRanges[fileIndex], out endRange);
                    if (bR)
                        coll.Add(new FileSourceRange(file, endRange));
                }
            }
            return coll;
        }

        /// <summary>
        /// Add end tag ranges if need. Do not use for attributes
        /// </summary>
        public static FileSourceRangeCollection AddEndTagRangesIfNeed(Dictionary<IElement, FileSourceRange> ranges, SearchTarget searchTarget)
        {
            // Unlike the overload above, the start range comes from each dictionary value, and
            // each end-tag range directly follows its start range.
            FileSourceRangeCollection coll = new FileSourceRangeCollection();
            if (searchTarget != SearchTarget.ElementDeclarations)
            {
                foreach (FileSourceRange range in ranges.Values)
                {
                    coll.Add(range);
                }
                return coll;
            }
            foreach (KeyValuePair<IElement, FileSourceRange> item in ranges)
            {
                coll.Add(item.Value);
                IElement reference = item.Key;
                int fileIndex = GetXamlFileIndex(reference);
                if (fileIndex >= 0)
                {
                    SourceRange endRange;
                    SourceFile file = reference.Files[fileIndex] as SourceFile;
                    bool bR = SourceModelUtils.RetrieveEndTagRange(reference, file, item.Value.Range, out endRange);
                    if (bR)
                        coll.Add(new FileSourceRange(file, endRange));
                }                
            }
            return coll;
        }
    }
}
