/*
 * Captures a frame's geometry once at construction and converts line and column positions into
 * coordinates relative to that frame. Later frame changes are not seen, so a new instance is
 * needed to pick them up.
 */
using System;
using System.Drawing;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Platform.Drawing;
using Point = DevExpress.ZenmeRix.Platform.Drawing.Point;
using Size = DevExpress.ZenmeRix.Platform.Drawing.Size;

namespace DevExpress.ZenmeRix.Adornments {
    public class ViewElementFrameInfo {
        IViewElementFrame _ViewElementFrame;
        ElementFrameGeometry _ElementFrameGeometry;
        public ViewElementFrameInfo(IViewElementFrame frame) {
            _ViewElementFrame = frame;
            _ElementFrameGeometry = frame.CalculateGeometry();
        }
        /// <summary>
        /// Takes the view point, adds the geometry offset and subtracts the frame location. For
        /// example, view point (50, 30), zero offset and location (40, 20) give (10, 10); a null
        /// view or geometry gives Point.Zero.
        /// </summary>
        Point GetPoint(TextView view, ElementFrameGeometry geometry, int line, int offset) {
            if (view == null || geometry == null)
                return Point.Zero;
            Point point = Point.ConvertFrom(view.GetPoint(line, offset));
            Point offsetByMouse = geometry.Offset;
            point = point.Offset(offsetByMouse);
            Point loc = geometry.Location;
            return point.Offset(-loc.X, -loc.Y);
        }
        public Point GetPoint(int line, int offset) {
            return GetPoint(this.TextView, this.ElementFrameGeometry, line, offset);
        }
        /// <summary>
        /// The bounds use the size of the geometry's start rect for every character.
        /// </summary>
        public Rect GetCharBounds(int line, int offset) {
            Point point = GetPoint(this.TextView, this.ElementFrameGeometry, line, offset);
            return new Rect(point, this.ElementFrameGeometry.StartRect.Size);
        }
        #region Properties
        public TextView TextView {
            get { return _ViewElementFrame.TextView; }
        }
        public SourceRange Range {
            get { return _ViewElementFrame.Range; }
        }
        public IViewElementFrame ViewElementFrame {
            get { return _ViewElementFrame; }
        }
        public ElementFrameGeometry ElementFrameGeometry {
            get { return _ElementFrameGeometry; }
        }
        #endregion
    }
}
