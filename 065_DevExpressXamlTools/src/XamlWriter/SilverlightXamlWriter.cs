/*
 * Adapts the WPF XAML writer for Silverlight by inspecting each object before the base writer sees
 * it. A Path can get a temporary size derived from its geometry, and visual or drawing brushes are
 * replaced by a fallback brush from the settings. Image brushes and path geometries are written by
 * hand, and a Viewbox gives way to its child. Everything else passes to the base writer unchanged.
 */
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using DevExpress.XamlTools.Common.ReaderWmf;
namespace DevExpress.XamlTools.XamlWriter {
    internal class SilverlightXamlWriter : WpfXamlWriter {
    	/// <summary>
    	/// Copied from the settings once in Initialize. When true, Path elements are written with a
    	/// Width and Height computed from their geometry bounds.
    	/// </summary>
    	bool isSizeSetToPathElement;
        
		public SilverlightXamlWriter(SilverlightXamlWriterSettings settings) : base(settings) {
			Initialize(settings);
		}
        
		public SilverlightXamlWriter(SilverlightXamlWriterSettings settings, GeometrySettings geometrySettings) : base(settings, geometrySettings) {
			Initialize(settings);
		}
		
		/// <summary>
		/// Shared by both constructors. It also sets the inherited skipFrozenAttribute flag to
		/// true.
		/// </summary>
		void Initialize(SilverlightXamlWriterSettings settings) {
            this.isSizeSetToPathElement = settings.IsSizeSetToPathElement;
            skipFrozenAttribute = true;
        }

        protected override void RenderBitmapImage(BitmapImage bitmapImage, string imagePath, StringBuilder sb) {
            RenderBitmapImageWithResolvedPath(bitmapImage, imagePath, sb);
        }

        protected override void WriteObjectWithKey(object key, object obj, StringBuilder sb, bool isRoot) {
            bool widthAndHeightChanged = false;
            object originalWidth = DependencyProperty.UnsetValue, originalHeight = DependencyProperty.UnsetValue;
            if(obj is Path && isSizeSetToPathElement) {
                Path path = (Path)obj;
                double deltaThickness;
                // The stroke extends the drawn shape past the geometry, and a mitered join scales
                // that allowance by half the miter limit. Example: thickness 2 and miter limit 10
                // give 2 * 10 / 2 = 10, so bounds with Right 50 give Width 60.
                if(path.Stroke != null) {
                    deltaThickness = path.StrokeThickness;
                    if(path.StrokeLineJoin == PenLineJoin.Miter)
                        deltaThickness *= path.StrokeMiterLimit / 2;
                }
                else
                    deltaThickness = 0;
                double width = path.Data.Bounds.Right + deltaThickness;
                // A negative right or bottom edge falls back to the plain extent. Example: bounds
                // at X = -30 with width 20 have Right = -10, which gives 20 plus the allowance.
                if(width < 0)
                    width = path.Data.Bounds.Width + deltaThickness;
                double height = path.Data.Bounds.Bottom + deltaThickness;
                if(height < 0)
                    height = path.Data.Bounds.Height + deltaThickness;
                // ReadLocalValue returns DependencyProperty.UnsetValue when no local value is set.
                // The restore step below then clears the property instead of setting it.
                originalWidth = path.ReadLocalValue(FrameworkElement.WidthProperty);
                originalHeight = path.ReadLocalValue(FrameworkElement.HeightProperty);
                path.Width = width;
                path.Height = height;
                widthAndHeightChanged = true;
            }
            else if(obj is VisualBrush || obj is DrawingBrush) {
                // The fallback brush goes straight to the base writer in this call and does not
                // pass through the other cases.
                obj = ((SilverlightXamlWriterSettings)_settings).FallbackBrush;
            } 
            else if(obj is ImageBrush) {
                ImageBrush imageBrush = (ImageBrush)obj;
                sb.Append(IndentString).Append("<ImageBrush>").AppendLine();
                IncreaseIndent();
                sb.Append(IndentString).Append("<ImageBrush.ImageSource>").AppendLine();
                IncreaseIndent();
                RenderBitmapImage(imageBrush.ImageSource as BitmapImage, null, sb);
                DecreaseIndent();
                sb.Append(IndentString).Append("</ImageBrush.ImageSource>").AppendLine();
                DecreaseIndent();
                sb.Append(IndentString).Append("</ImageBrush>").AppendLine();
                return;
            }
            else if(obj is Viewbox)
                obj = ((Viewbox)obj).Child;
            else if(obj is PathGeometry) {
                PathGeometry pathGeometry = (PathGeometry)obj;
                sb.Append(IndentString).Append("<PathGeometry>").AppendLine();
                IncreaseIndent();
                sb.Append(IndentString).Append("<PathGeometry.Figures>").AppendLine();
                IncreaseIndent();
                // Each figure re-enters this method with no key and as a non-root object, so
                // figures get the same type handling as any other object.
                foreach(PathFigure pf in pathGeometry.Figures)
                    WriteObjectWithKey(null, pf, sb, false);
                DecreaseIndent();
                sb.Append(IndentString).Append("</PathGeometry.Figures>").AppendLine();
                DecreaseIndent();
                sb.Append(IndentString).Append("</PathGeometry>").AppendLine();
                return;
            }
            // Width and Height must stay set until the base writer has emitted them. They are
            // restored afterwards so the caller's Path keeps its original local sizes.
            base.WriteObjectWithKey(key, obj, sb, isRoot);
            if(widthAndHeightChanged) {
                Path path = (Path)obj;
                if(originalWidth == DependencyProperty.UnsetValue)
                    path.ClearValue(FrameworkElement.WidthProperty);
                else
                    path.SetValue(FrameworkElement.WidthProperty, originalWidth);
                if(originalHeight == DependencyProperty.UnsetValue)
                    path.ClearValue(FrameworkElement.HeightProperty);
                else
                    path.SetValue(FrameworkElement.HeightProperty, originalHeight);
            }
        }
    }
}
