namespace DevExpress.ZenmeRix.Platform.Gdi.Drawing.Shapes {
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Drawing.Drawing2D;

    using DevExpress.ZenmeRix.Platform.Drawing;

    /// <summary>
    /// Shapes drawn, transformed and measured together, in the order they were added; disposing
    /// the collection disposes them all.
    /// </summary>
    class ShapeCollection : IDisposable {
        readonly List<Shape> _Shapes = new List<Shape>();

        public void Add(Shape shape) {
            _Shapes.Add(shape);
        }

        public void Transform(Matrix matrix) {
            foreach(Shape shape in _Shapes)
                shape.Transform(matrix);
        }

        public void Draw(Graphics graphics) {
            foreach(Shape shape in _Shapes)
                shape.Draw(graphics);
        }

        /// <summary>
        /// The union of the shapes' bounds; Rect.Empty when there are none.
        /// </summary>
        public Rect GetBounds() {
            Rect bounds = Rect.Empty;
            foreach(Shape shape in _Shapes) {
                RectangleF shapeBounds = shape.GetBounds();
                bounds = bounds.Combine(new Rect(shapeBounds.X, shapeBounds.Y, shapeBounds.Width, shapeBounds.Height));
            }
            return bounds;
        }

        public void Dispose() {
            foreach(Shape shape in _Shapes)
                shape.Dispose();
            _Shapes.Clear();
        }
    }
}
