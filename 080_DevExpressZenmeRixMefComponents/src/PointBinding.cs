/*
 * Anchors an adornment frame to one fixed point. CalculateGeometry subtracts the text-view host
 * offset from the stored point and returns a zero-size frame at both the shifted and the original
 * point. The offset is read from the core view while it is set, otherwise from the WPF view.
 */
using DevExpress.CodeRush.Core;
using DevExpress.ZenmeRix.Adornments;
using DevExpress.ZenmeRix.Platform.Drawing;
using Microsoft.VisualStudio.Text.Editor;

namespace DevExpress.ZenmeRix.MefComponents
{
	public class PointBinding : IElementFrame
	{
		public PointBinding(TextView textView, Point point)
		{
			_StartPoint = point;
			_View = textView;
			_WpfView = TextViewServices.GetTextView(textView);
		}

		public virtual void CleanUp()
		{
			this._View = null;
			this._WpfView = null;
		}

		#region IElementFrame members

		public ElementFrameGeometry CalculateGeometry()
		{
			Point offset;
			if (_View != null)
				offset = _View.GetTextViewHostOffset();
			else
				offset = TextViewServices.GetTextViewHostOffset(_WpfView);
			// Example: a start point of (100, 50) with a host offset of (10, 5) gives (90, 45),
			// while (100, 50) is kept as the second frame point.
			Point righttop = _StartPoint.Offset(-offset.X.Value, -offset.Y.Value);
			return new ElementFrameGeometry(righttop, new Rect(righttop, Size.Zero), _StartPoint, new Rect(_StartPoint, Size.Zero));
		}

		public IElementFrame GetBaseFrame()
		{
			return null;
		}
		#endregion
		#region Fields
		private Point _StartPoint;
		private TextView _View;
		private IWpfTextView _WpfView;
		#endregion
	}
}
