/*
 * Adapts the WPF XAML writer for Windows Runtime by inspecting each object before the base writer
 * sees it. A Path can get a temporary size derived from its geometry, and visual, drawing and
 * radial gradient brushes become a fallback brush. Image brushes and path geometries are written
 * by hand, and a Viewbox gives way to its child. Clip properties that are not rectangle geometries
 * are still written but enclosed in an XML comment.
 */
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Markup.Primitives;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using DevExpress.XamlTools.Common.ReaderWmf;
namespace DevExpress.XamlTools.XamlWriter {
    internal class WinRtXamlWriter : WpfXamlWriter {
    	/// <summary>
    	/// Taken from the settings in Initialize. When true, Path elements are sized from their
    	/// geometry bounds.
    	/// </summary>
    	bool isSizeSetToPathElement;
        
		public WinRtXamlWriter(WinRtXamlWriterSettings settings) : base(settings) {
			Initialize(settings);
		}

		/// <summary>
		/// Called by the only constructor. It also sets the inherited skipFrozenAttribute flag to
		/// true.
		/// </summary>
		void Initialize(WinRtXamlWriterSettings settings) {
            this.isSizeSetToPathElement = settings.IsSizeSetToPathElement;
            skipFrozenAttribute = true;
        }


        protected override void RenderBitmapImage(BitmapImage bitmapImage, string imagePath, StringBuilder sb) {
            RenderBitmapImageWithResolvedPath(bitmapImage, imagePath, sb);
        }

        protected override void WriteObjectWithKey(object key, object obj, StringBuilder sb, bool isRoot) {
            bool widthAndHeightChanged = false;
            object oldWidth = null, oldHeight = null;
            if(obj is Path && isSizeSetToPathElement) {
                Path path = (Path)obj;
                double deltaThickness;
                // Without a stroke nothing is added. With thickness 4, a Round join and Right 30,
                // the allowance is 4 and Width is 34. A Miter join with limit 6 makes it 4 * 6 / 2
                // = 12 and Width 42.
                if(path.Stroke != null) {
                    deltaThickness = path.StrokeThickness;
                    if(path.StrokeLineJoin == PenLineJoin.Miter)
                        deltaThickness *= path.StrokeMiterLimit / 2;
                }
                else
                    deltaThickness = 0;
                double width = path.Data.Bounds.Right + deltaThickness;
                if(width < 0)
                    width = path.Data.Bounds.Width + deltaThickness;
                double height = path.Data.Bounds.Bottom + deltaThickness;
                if(height < 0)
                    height = path.Data.Bounds.Height + deltaThickness;
                // ReadLocalValue yields DependencyProperty.UnsetValue when no local value exists.
                // The restore step then clears the property instead of setting it, so the Path
                // again has no local size.
                oldWidth = path.ReadLocalValue(FrameworkElement.WidthProperty);
                oldHeight = path.ReadLocalValue(FrameworkElement.HeightProperty);
                path.Width = width;
                path.Height = height;
                widthAndHeightChanged = true;
            }
            else if(obj is VisualBrush || obj is DrawingBrush || obj is RadialGradientBrush) {
                // This cast needs the settings given to the constructor to also be a
                // SilverlightXamlWriterSettings; otherwise it throws InvalidCastException.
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
                // Figures are written by recursion into this method as non-root objects with no
                // key.
                foreach(PathFigure pf in pathGeometry.Figures)
                    WriteObjectWithKey(null, pf, sb, false);
                DecreaseIndent();
                sb.Append(IndentString).Append("</PathGeometry.Figures>").AppendLine();
                DecreaseIndent();
                sb.Append(IndentString).Append("</PathGeometry>").AppendLine();
                return;
            }
            // The sizes are restored only after the base writer has written them, which keeps the
            // caller's Path unchanged.
            base.WriteObjectWithKey(key, obj, sb, isRoot);
            if(widthAndHeightChanged) {
                // The cast holds because obj is reassigned only in the branches that do not handle
                // a Path.
                Path path = (Path)obj;
                if(oldWidth == DependencyProperty.UnsetValue)
                    path.ClearValue(FrameworkElement.WidthProperty);
                else
                    path.SetValue(FrameworkElement.WidthProperty, oldWidth);
                if(oldHeight == DependencyProperty.UnsetValue)
                    path.ClearValue(FrameworkElement.HeightProperty);
                else
                    path.SetValue(FrameworkElement.HeightProperty, oldHeight);
            }
        }

        /// <summary>
        /// A RectangleGeometry clip is written normally. Any other value, null included, is written
        /// after a note line and inside an XML comment, so it stays visible in the output but is
        /// not read as markup.
        /// </summary>
        protected override void WriteClipProperty(string markupObjectName, StringBuilder innerElementsText, MarkupProperty markupProp) {
            bool needWrap = !(markupProp.Value is RectangleGeometry);
            if(needWrap)
                innerElementsText.Append(IndentString)
                    .Append("<!-- Only Rectangle clipping is supported in Windows Runtime -->\r\n")
                    .Append(IndentString)
                    .Append("<!-- \r\n");
            WriteInnerElement(markupObjectName, innerElementsText, markupProp);
            if(needWrap)
                innerElementsText.Append(IndentString).Append(" -->\r\n");
        }
    }
}
