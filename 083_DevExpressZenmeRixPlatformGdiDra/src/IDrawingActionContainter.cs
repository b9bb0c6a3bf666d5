/*
 * Declares the sink that GdiVisualObjectHost passes to each visual's Render: it receives drawing
 * actions and property bindings, and BeginContainer takes a location and size while EndContainer
 * takes an object.
 */
namespace DevExpress.ZenmeRix.Platform.Gdi.Drawing {
    using DevExpress.ZenmeRix.Platform.Gdi.Drawing.Actions;
    using DevExpress.ZenmeRix.Platform.Drawing;


    interface IDrawingActionContainter {
        void AddDrawingAction(DrawingAction action);
        void BindProperty(Property p);
        object BeginContainer(Point location, Size size);
        void EndContainer(object container);

        void Close();
    }
}
