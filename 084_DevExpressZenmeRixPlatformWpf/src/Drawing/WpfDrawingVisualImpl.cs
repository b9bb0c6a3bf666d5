/*
 * Canvas that stands for an IVisualObject in WPF and holds both ordinary UI elements and
 * DrawingVisuals. The visuals go into one DrawingVisualContainer child, while AddChild and
 * RemoveChild work directly on the Canvas children.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DevExpress.ZenmeRix.Platform.Drawing;

namespace DevExpress.ZenmeRix.Platform.Wpf.Drawing
{
    public class WpfDrawingVisualImpl : Canvas
    {
        IVisualObject _Obj;
        DrawingVisualContainer _DrawingVisualContainer;

        public WpfDrawingVisualImpl(IVisualObject obj)
        { 
            _Obj = obj;
            _DrawingVisualContainer = new DrawingVisualContainer();
            // Added first, so with equal z-index the DrawingVisual layer is drawn beneath elements
            // added later through AddChild.
            Children.Add(_DrawingVisualContainer); 
            // Copied once at construction.
            IsHitTestVisible = obj.IsHitTestVisible;
        }

        public void AddChild(UIElement element)
        {
            Children.Add(element);
        }

        public void RemoveChild(UIElement element)
        {
            Children.Remove(element);
        }

        public void AddDrawingVisual(DrawingVisual visual)
        {
            _DrawingVisualContainer.Add(visual);
        }

        public void RemoveDrawingVisual(DrawingVisual visual)
        {
            _DrawingVisualContainer.Remove(visual);
        }

        public IVisualObject VisualObject
        {
            get { return _Obj; }
        }
    }
}
