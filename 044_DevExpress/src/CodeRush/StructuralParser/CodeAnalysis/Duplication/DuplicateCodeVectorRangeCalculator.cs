/*
 * Computes source ranges for a group of syntax elements, extending statements to whole lines.
 * CalcCombinedRange gives one range covering every element under the nodes that has a range. That
 * range is stretched to the end of the last node's line and clamped to the enclosing method,
 * property or event. CalcSpatialRanges instead collects separate ranges for the nodes and their
 * descendants and sorts them. It fetches the text they span through the given function and joins
 * neighbours that touch or are separated only by blank lines.
 */
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Engine.SearchActions;
using System;
using System.Collections.Generic;
using System.Linq;

namespace DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication
{
    public class DuplicateCodeVectorRangeCalculator
    {
        private bool IsMethodOrPropertyOrEvent(IElement node)
        {
            return ElementFilters.IsMethod(node) || ElementFilters.IsProperty(node) || ElementFilters.IsEvent(node);
        }
        private SourceRange GetWholeLineElementRange(IElement node)
        {
            if (node == null)
                return SourceRange.Empty;

            IStatement statement = node as IStatement;
            if (statement != null)
                return GetWholeLineStatementRange(statement);

            return IElementCollection.GetRange(node);
        }
        private SourceRange GetWholeLineStatementRange(IElement node)
        {
            IStatement statement = node as IStatement;
            if (statement == null)
                return SourceRange.Empty;

            SourceRange statementRange = IElementCollection.GetRange(statement);
            if (statementRange.IsEmpty)
                return SourceRange.Empty;

            SourcePoint endPoint = new SourcePoint(statementRange.End.Line + 1, 1);

            IElement nextSibling = statement.NextSibling;
            if (nextSibling != null)
            {

                SourceRange nextRange = IElementCollection.GetRange(nextSibling);
                if (nextRange.Start.Line == statementRange.End.Line)
                {
                    statementRange.End = nextRange.Start;
                }
                else
                {
                    statementRange.End = endPoint;
                }
            }
            else
            {
                statementRange.End = endPoint;
            }

            return statementRange;
        }
        /// <summary>
        /// When the last node is a statement, the end is replaced by that node's whole-line end,
        /// without comparing the two. Other nodes give an empty range and leave the range as it is.
        /// </summary>
        private SourceRange CorrectRangeByLastNode(SourceRange range, IEnumerable<IElement> nodes)
        {
            if (nodes == null)
                return range;

            IElement lastNode = LinqHelper.LastOrDefault(nodes);
            if (lastNode == null)
                return range;

            SourceRange lastNodeRange = GetWholeLineStatementRange(lastNode);
            if (!lastNodeRange.IsEmpty)
                range.End = lastNodeRange.End;

            return range;
        }
        /// <summary>
        /// Clamps both ends into the parent block's first range; an empty block range leaves the
        /// range unchanged.
        /// </summary>
        private SourceRange CorrectRangeByParentBlock(SourceRange range, IElement parentBlock)
        {
            if (parentBlock == null)
                return range;

            SourceRange blockRange = (SourceRange)parentBlock.FirstRange;
            if (blockRange.IsEmpty)
                return range;

            if (range.Start < blockRange.Start)
                range.Start = blockRange.Start;

            if (range.End > blockRange.End)
                range.End = blockRange.End;

            return range;
        }
        /// <summary>
        /// Joins each range with the one after it when the second starts where the first ends, or
        /// when only blank lines lie between them. Walking from the end means RemoveAt doesn't
        /// shift ranges not yet visited, and a joined range is then compared with the one before
        /// it.
        /// </summary>
        private void MergeRanges(List<SourceRange> result, int topLine, string[] lines)
        {
            for (int i = result.Count - 2; i >= 0; i--)
            {
                SourceRange currentRange = result[i];
                SourceRange prevRange = result[i+1];
                if (prevRange.Start == currentRange.End)
                {
                    result[i] = new SourceRange(currentRange.Start, prevRange.End);
                    result.RemoveAt(i+1);
                }
                else
                {
                    bool allEmpty = true;
                    // lines[0] is topLine. Row j covers the lines strictly between the end of the
                    // current range and the start of the next, plus the end line itself when the
                    // range stops at its column 1. For an end past column 1 of line 12, a next start
                    // on line 15 and topLine 10, j runs over 3..4, which are lines 13 and 14.
                    int firstRow = currentRange.End.Line - topLine + (currentRange.End == new SourcePoint(currentRange.End.Line, 1) ? 0 : 1);
                    for (int j = firstRow; j < prevRange.Start.Line - topLine; j++)
                    {
                        if (!string.IsNullOrEmpty(lines[j].Trim()))
                        {
                            allEmpty = false;
                            break;
                        }
                    }
                    if (allEmpty)
                    {
                        result[i] = new SourceRange(currentRange.Start, prevRange.End);
                        result.RemoveAt(i + 1);
                    }
                }
            }
        }
        /// <summary>
        /// Adds the element's range unless it is empty or lies inside a range already collected. It
        /// then recurses into all descendants with their whole-line ranges, so descendants
        /// contained in a kept range add nothing.
        /// </summary>
        private void FillElementRanges(IElement element, SourceRange elementRange, SourceRange parentRange, List<SourceRange> ranges)
        {
            if (element == null || ranges == null)
                return;

            SourceRange range = elementRange;

            bool alreadyContains = false;
            foreach (SourceRange prevRange in ranges)
            {
                if (prevRange.Contains(range))
                {
                    alreadyContains = true;
                    break;
                }
            }

            if (!alreadyContains && !range.IsEmpty)
                ranges.Add(range);

            foreach (IElement child in element.AllChildren)
            {
                SourceRange childRange = GetWholeLineElementRange(child);
                FillElementRanges(child, childRange, (!alreadyContains) ? range : SourceRange.Empty, ranges);
            }
        }

        /// <summary>
        /// A method, property or event among the nodes becomes the parent block, and the last such
        /// node wins. Otherwise the enclosing member of the first node that has one is used.
        /// </summary>
        public SourceRange CalcCombinedRange(IEnumerable<IElement> nodes)
        {
            if (nodes == null)
                return SourceRange.Empty;

            // Elements with neither a range nor a name range are left out of the combined range.
            Predicate<IElement> hasRange = delegate(IElement element)
            {
                if (element == null)
                    return false;

                return !element.FirstRange.IsEmpty || !element.FirstNameRange.IsEmpty;
            };

            IElement parentBlock = null;
            IElementCollection mergedNodes = new IElementCollection();
            PredicateElementFilter filter = new PredicateElementFilter(hasRange);
            foreach (IElement node in nodes)
            {
                if (IsMethodOrPropertyOrEvent(node))
                    parentBlock = node;

                if (parentBlock == null)
                    parentBlock = node.ParentMethodOrPropertyOrEvent;

                IElementCollection elements = ElementCollector.Collect(node, filter);
                mergedNodes.AddRange(elements);
            }

            SourceRange range = IElementCollection.GetRange(mergedNodes);
            range = CorrectRangeByLastNode(range, nodes);
            return CorrectRangeByParentBlock(range, parentBlock);
        }

        /// <summary>
        /// Returns the ranges unmerged when fewer than two are found. Otherwise it sorts them and
        /// merges them over the text from the first range's start line to the last range's end
        /// line.
        /// </summary>
        public IEnumerable<SourceRange> CalcSpatialRanges(IEnumerable<IElement> nodes, GetLinesFunction func)
        {
            List<SourceRange> result = new List<SourceRange>();

            if (nodes == null || func == null)
                return result;

            foreach (IElement node in nodes)
            {
                SourceRange range = GetWholeLineElementRange(node);
                FillElementRanges(node, range, SourceRange.Empty, result);
            }

            if (result.Count < 2)
                return result;

            result.Sort(new SourceRangeComparer());

            int topLine = result[0].Start.Line;
            int bottomLine = result[result.Count - 1].End.Line;
            string lines = func.Invoke(topLine, bottomLine);
            // Splitting on all three line-ending forms keeps linesArray indexed by line offset
            // from topLine, as MergeRanges expects.
            string[] linesArray = lines.Split(new string[] { "\r\n", "\r", "\n" }, StringSplitOptions.None);

            MergeRanges(result, topLine, linesArray);

            return result;
        }
    }
}
