/*
 * Creates the frame objects that tie adornments to editor positions. Each override of the base
 * binding manager picks a concrete binding type for one kind of position: a range, a pair of doc
 * points, a pair of edit points, a block of source points or a single point. Range and doc-point
 * requests return null when the view or the input is missing or empty. A single point given in
 * screen coordinates is first converted against the view before it is bound.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace DevExpress.ZenmeRix.MefComponents {
    public class SpanBindingManager : BindingManager {
        public SpanBindingManager() : base() { }
        private Point ConvertPointIfNeeded(TextView view, Point point, bool isScreenPoint) {
            if (view == null || !isScreenPoint)
                return point;

            // The casts truncate toward zero, so 12.7 becomes 12, before ToClientPoint maps the
            // value. With no view there is nothing to convert against, so the point is returned
            // unchanged.
            System.Drawing.Point textViewPoint = new System.Drawing.Point((int)point.X.Value, (int)point.Y.Value);
            return Point.ConvertFrom(view.ToClientPoint(textViewPoint));
        }
        public override IElementFrame CreateRangeBinding(TextView view, SourceRange range) {
            if (view == null || range.IsEmpty)
                return null;
            return new SpanCodeBinding(view, range);
        }
        public override IElementFrame CreateDocPointBinding(TextView view, DocPoint start, DocPoint end) {
            if (view == null || start == null || end == null)
                return null;
            return new SpanDocPointBinding(view, start, end);
        }
        public override IElementFrame CreateEditPointBinding(TextView view, EditPoint start, EditPoint end) {
            return new SpanEditPointBinding(view, start, end);
        }
        public override IElementFrame CreatePointBinding(TextView view, Point point, bool isScreenPoint) {
            Point newPoint = ConvertPointIfNeeded(view, point, isScreenPoint);
            return new PointBinding(view, newPoint);
        }
        public override IElementFrame CreateBlockPointsBinding(TextView view, SourcePoint startPoint, SourcePoint endPoint) {
            return new WpfBlockPointsBinding(view, startPoint, endPoint);
        }
    }
}
