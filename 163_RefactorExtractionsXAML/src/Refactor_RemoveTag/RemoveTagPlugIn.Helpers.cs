/*
 * Decides whether Remove Tag applies and computes the ranges it will delete. The element under the
 * caret must resolve to a non-empty HTML element whose outer and inner ranges are both non-empty.
 * Without a selection the caret must be inside the element but outside its content. With a
 * selection, both ends must lie outside the content's interior. On success the start and end
 * strikethrough ranges are stored in fields that the preview and apply handlers read.
 */
using System;
using System.Linq;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.Refactor.Core;
using DevExpress.CodeRush.StructuralParser;
using Refactor_Tags;
using DevExpress.CodeRush.Menus;
using DevExpress.Refactor.Core.ASP;

namespace Refactor_RemoveTag
{
    public partial class RemoveTagPlugIn
    {
        #region Helpers
        private bool IsCaretAtNonEmptyHtmlElement(LanguageElement element, TextViewSelection selection)
        {
            if (element == null || element.ElementType == LanguageElementType.Unknown)
                return false;

            HtmlElement htmlElement = TagHelper.GetHtmlElement(element);
            if (htmlElement == null)
                return false;

            if (htmlElement.IsEmptyTag)
                return false;

            SourceRange elementRange = htmlElement.Range;
            SourceRange innerRange = htmlElement.InnerRange;

            if (elementRange.IsEmpty || innerRange.IsEmpty)
                return false;

            if (selection == null || !selection.Exists)
            {
                SourcePoint point = CodeRush.Caret.SourcePoint;
                // With no selection, the caret must sit on the tags themselves, not between them
                // in the content.
                if (!elementRange.Contains(point) || innerRange.Contains(point))
                    return false;
            }
            else
            {
                if (!IsValidSelection(elementRange, innerRange, selection.LogicalRange))
                    return false;
            }

            DetermineStrikeThroughRange(htmlElement, elementRange, innerRange);

            return !_StrikethroughStart.IsEmpty && !_StrikethroughEnd.IsEmpty;
        }

        private bool IsValidSelection(SourceRange elementRange, SourceRange innerRange, SourceRange selectionRange)
        {
            if (selectionRange == SourceRange.Empty)
                return false;

            // Shrinking the inner range by one step at each end lets a selection that ends exactly
            // on the content boundary still count as valid.
            SourceRange selectableBounds = GetRangeWithoutBounds(innerRange);

            return elementRange.Contains(selectionRange) && !selectableBounds.Contains(selectionRange.Start) && !selectableBounds.Contains(selectionRange.End);

        }

        private SourceRange GetRangeWithoutBounds(SourceRange range)
        {
            // An empty range is returned unchanged rather than offset into a meaningless range.
            if (range == SourceRange.Empty)
                return range;

            SourcePoint start = range.Start.OffsetPoint(0, 1);
            SourcePoint end = range.End.OffsetPoint(0, -1);
            return new SourceRange(start, end);
        }

        private void DetermineStrikeThroughRange(HtmlElement htmlElement, SourceRange elementRange, SourceRange innerRange)
        {
            if (elementRange == SourceRange.Empty)
                return;

            // For Tag or CloseTag element types, both fields take the whole element range, and
            // Apply treats equal ranges as one deletion.
            if (htmlElement.ElementType == LanguageElementType.Tag || htmlElement.ElementType == LanguageElementType.CloseTag)
            {
                _StrikethroughStart = elementRange;
                _StrikethroughEnd = elementRange;
                return;
            }

            // Otherwise the start range runs from the element start to the content start, and the
            // end range from the content end to the element end.
            _StrikethroughStart = new SourceRange(elementRange.Start, innerRange.Start);
            _StrikethroughEnd = new SourceRange(innerRange.End, elementRange.End);
        }
        #endregion
    }
}
