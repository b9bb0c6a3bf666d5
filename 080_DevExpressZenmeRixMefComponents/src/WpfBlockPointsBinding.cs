/*
 * Supplies WPF geometry for the base block-points binding. CreateGeometry subtracts the text-view
 * host offset from both points and gives each point a frame one unit wide and one WPF line high.
 * The offset comes from the core view while it is set, otherwise from the WPF view. The
 * constructor resolves the WPF view from the core view, and CleanUp releases both after the base
 * cleanup.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform.Drawing;
using Microsoft.VisualStudio.Text.Editor;

namespace DevExpress.ZenmeRix.MefComponents
{
	public class WpfBlockPointsBinding : DevExpress.CodeRush.Core.Adornments.Bindings.BlockPointsBinding
	{
		private IWpfTextView _WpfView;
		private TextView _ZenmeRixView;
		#region Constructors
		public WpfBlockPointsBinding(TextView view, SourcePoint startPoint, SourcePoint endPoint)
			: base(view, startPoint, endPoint)
		{
			_ZenmeRixView = view;
			_WpfView = TextViewServices.GetTextView(view);
		}

		public override void CleanUp()
		{
			base.CleanUp();
			_WpfView = null;
			_ZenmeRixView = null;
		}
		#endregion
		protected override ElementFrameGeometry CreateGeometry(Point startPoint, Point endPoint)
		{
			Point offset;
			if (_ZenmeRixView != null)
				offset = _ZenmeRixView.GetTextViewHostOffset();
			else
				offset = TextViewServices.GetTextViewHostOffset(_WpfView);
			// Example: a start point of (120, 40) with a host offset of (20, 10) becomes (100,
			// 30); the end point is shifted the same way.
			Point lt = startPoint.Offset(-offset.X.Value, -offset.Y.Value);
			Point rb = endPoint.Offset(-offset.X.Value, -offset.Y.Value);
			
			// Example: with a line height of 16, each rectangle is 1 by 16, anchored at its
			// shifted point.
			Size size = new Size(new Coordinate(1), new Coordinate(_WpfView.LineHeight));
			return new ElementFrameGeometry(lt, new Rect(lt, size), rb, new Rect(rb, size));
		}
	}
}
