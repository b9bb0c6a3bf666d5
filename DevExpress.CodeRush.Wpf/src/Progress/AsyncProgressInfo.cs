namespace DevExpress.CodeRush.Wpf {
	/// <summary>How far a long operation has come: Position of End steps.</summary>
	public struct AsyncProgressInfo {
		public AsyncProgressInfo(int position, int end) {
			Position = position;
			End = end;
		}
		public int Position { get; }
		public int End { get; }
		public AsyncProgressInfo Increment(int steps) => new AsyncProgressInfo(Position + steps, End);
		public AsyncProgressInfo SetToEnd() => new AsyncProgressInfo(End, End);
	}
}
