using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.Foundation.Adornments {
	/// <summary>The frame of a span in a view; the IDE integration measures its rectangles.</summary>
	public abstract class TextSpanFrame : IElementFrame {
		public bool HideInCollapsedSpan { get; set; }
		public abstract LinePositionSpan LineSpan { get; }
		protected abstract TextSpanFrameGeometry CalculateTextSpanGeometry();
		public TextSpanFrameGeometry CalculateGeometry() {
			return CalculateTextSpanGeometry() ?? TextSpanFrameGeometry.GetZeroGeometry();
		}
		public virtual void CleanUp() {
		}
	}
}
