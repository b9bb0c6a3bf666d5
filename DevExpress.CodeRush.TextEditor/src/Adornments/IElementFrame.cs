using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.Foundation.Adornments {
	/// <summary>Where an adornment is in one view: the lines of its span and the rectangles they cover.</summary>
	public interface IElementFrame {
		LinePositionSpan LineSpan { get; }
		bool HideInCollapsedSpan { get; }
		TextSpanFrameGeometry CalculateGeometry();
		void CleanUp();
	}
}
