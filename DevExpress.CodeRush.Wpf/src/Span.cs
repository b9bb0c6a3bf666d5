namespace DevExpress.CodeRush.Wpf {
	/// <summary>A run of text in a shown document: its start and length (a preview's highlighted spans).</summary>
	public struct Span {
		public Span(int start, int length) {
			Start = start;
			Length = length;
		}
		public int Start { get; }
		public int Length { get; }
		public int End => Start + Length;
	}
}
