/*
 * Draws a selection box over the text range of an element frame, with optional direction arrows,
 * using two registered color properties. Render recalculates the geometry on every call and
 * converts it with ToLocation. It then passes the top-left corner of the start rectangle and the
 * bottom-left corner of the end rectangle to TextHighlighter, together with a flag that tells
 * whether the range starts and ends on the same row.
 */
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace DevExpress.CodeRush.PlugInCore {
    public class ReorderSelectorAdornment : VisualObjectAdornment {
        /// <summary>
        /// These are the names under which the colors are registered; the border color uses the key
        /// "PenColor".
        /// </summary>
        public const string FillColorPropertyName = "FillColor";
        public const string BorderColorPropertyName = "PenColor";
        public ColorProperty FillColorProperty, BorderColorProperty;

        SelectorArrowType _SelectorArrowType;
        SelectorPosition _SelectorPosition;
        bool _ShowArrows;
        /// <summary>
        /// No member of this class changes this value, so the box is always drawn with a gradient.
        /// </summary>
        bool _UseGradient = true;

        public ReorderSelectorAdornment(string feature, IElementFrame binding)
            : base(feature, binding) {
            AssignColorProperties();
        }

        void AssignColorProperties() {
            // The fill defaults to transparent and the border to RGB 73,161,235. If
            // RegisterProperty returns a different type, the cast through "as" leaves the field
            // null.
            FillColorProperty = RegisterProperty(FillColorPropertyName, new ColorProperty(Colors.Transparent)) as ColorProperty;
            BorderColorProperty = RegisterProperty(BorderColorPropertyName, new ColorProperty(Color.FromRgb(73, 161, 235))) as ColorProperty;
        }
        /// <summary>
        /// Compares the tops of the two rectangles. For example, tops of 40 and 40 return true,
        /// tops of 40 and 56 return false, and a null geometry returns false.
        /// </summary>
        bool IsCorrectRect(ElementFrameGeometry geometry) {
            if (geometry == null)
                return false;
            var start = geometry.StartRect.Top;
            var end = geometry.EndRect.Top;
            return start == end;
        }
        public override void Render(IDrawingSurface context) {
            var geometry = CalculateGeometry();
            geometry = geometry.ToLocation();
            var startPoint = geometry.StartRect.TopLeft;
            var endPoint = geometry.EndRect.BottomLeft;
            bool isCorrectRect = IsCorrectRect(geometry);

            TextHighlighter.DrawSelectionBox(context, BorderColorProperty, FillColorProperty, isCorrectRect, _UseGradient, startPoint, endPoint);
            // Arrows are drawn only after ShowArrows has been set, and they use the border color
            // and the same corner points as the box.
            if (_ShowArrows) {
                TextHighlighter.DrawArrows(context, _SelectorPosition, _SelectorArrowType, BorderColorProperty, isCorrectRect, startPoint, endPoint);
            }
        }

        public SelectorPosition SelectorPosition {
            set { _SelectorPosition = value; }
            get { return _SelectorPosition; }
        }
        public SelectorArrowType SelectorArrowType {
            set { _SelectorArrowType = value; }
            get { return _SelectorArrowType; }
        }
        public bool ShowArrows {
            set { _ShowArrows = value; }
            get { return _ShowArrows; }
        }
    }
}
