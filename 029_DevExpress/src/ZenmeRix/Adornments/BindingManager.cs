/*
 * Abstract source of element frames that bind adornments to a text view. A frame can be built from
 * a source range, a pair of document points or edit points, a single point flagged as a screen
 * point or not, or block start and end points.
 */
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Platform.Drawing;
using DevExpress.CodeRush.Core;

namespace DevExpress.ZenmeRix.Adornments
{
    public abstract class BindingManager
    {
        public abstract IElementFrame CreateRangeBinding(TextView view, SourceRange range);
        public abstract IElementFrame CreateDocPointBinding(TextView view, DocPoint start, DocPoint end);
        public abstract IElementFrame CreateEditPointBinding(TextView view, EditPoint start, EditPoint end);
        public abstract IElementFrame CreatePointBinding(TextView view, Point point, bool isScreenPoint);
        public abstract IElementFrame CreateBlockPointsBinding(TextView view, SourcePoint startPoint, SourcePoint endPoint);
    }
}
