namespace DevExpress.CodeRush.Foundation.Adornments {
	/// <summary>A view's visible lines, read once for a pass over many adornments.</summary>
	public interface ITextViewCached {
		void GetTopAndBottomLines(out int topLine, out int bottomLine);
	}
}
