/*
 * Implements IElementFrame for two points fixed at construction and reported unchanged on every
 * geometry request.
 */
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace FeatureAdvisor {
    internal class RectBinding : IElementFrame {
        Point _StartPoint;
        Point _EndPoint;
        public RectBinding(Point start, Point end) {
            _StartPoint = start;
            _EndPoint = end;
        }
        /// <summary>
        /// Start and end each become a zero-size Rect at their own point; no rectangle spanning
        /// both is built here.
        /// </summary>
        public ElementFrameGeometry CalculateGeometry() { 
            return new ElementFrameGeometry(
            _StartPoint, 
            new Rect(_StartPoint, new Size(0,0)), 
            _EndPoint, 
            new Rect(_EndPoint, new Size(0,0)));
        }
        public void CleanUp() {
        }
        public IElementFrame GetBaseFrame() { 
            return null; 
        }
    }
}
