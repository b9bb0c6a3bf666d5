/*
 * Turns adornment anchors into frame bindings for a text view. Character ranges, document points
 * and edit points become range-tracking bindings. Pixel points become fixed point bindings. Block
 * points are handed to `GdiBlockPointsBinding` as given.
 */
#region Using Directives

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform.Drawing;

#endregion

namespace DevExpress.ZenmeRix.Gdi.Adornments
{    
    class GdiBindingManager : BindingManager
    {
        public override IElementFrame CreateRangeBinding(TextView view, SourceRange range)
        {
            // A null view or an empty range gives no binding (null) rather than a frame.
            if (view == null || range.IsEmpty)
                return null;

            return new GdiRangeBinding(view, range);
        }

        public override IElementFrame CreateDocPointBinding(TextView view, DocPoint start, DocPoint end)
        {
            if (view == null || start == null || end == null)
                return null;

            return new GdiDocPointBinding(view, start, end);
        }

        public override IElementFrame CreateEditPointBinding(TextView view, EditPoint start, EditPoint end)
        {
            // Unlike the range and doc-point cases, there is no null check here. The binding's
            // constructor reads the view's document and both edit points, so all three must be
            // non-null.
            return new GdiEditPointBinding(view, start, end);
        }

        public override IElementFrame CreatePointBinding(TextView view, Point point, bool isScreenPoint)
        {              
            // Screen coordinates are converted to the view's client coordinates. The same point is
            // then used as both the start and the end of the binding.
            if (isScreenPoint)
                point = Point.ConvertFrom(view.ToClientPoint(point.ConvertTo<System.Drawing.Point>()));

            return new GdiPointsBinding(view, point, point);
        }

        public override IElementFrame CreateBlockPointsBinding(TextView view, SourcePoint startPoint, SourcePoint endPoint)
        {    
            return new GdiBlockPointsBinding(view, startPoint, endPoint);
        }
    }
}
