namespace DevExpress.CodeRush.Core {
	public abstract partial class TextView {
		public void EnsureSpanIsVisible(int startLine, int startOffset, int endLine, int endOffset) {
			MakeVisible(startLine, startOffset, endLine, endOffset);
		}
	}
}
