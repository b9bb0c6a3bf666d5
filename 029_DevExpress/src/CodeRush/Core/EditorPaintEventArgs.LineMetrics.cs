namespace DevExpress.CodeRush.Core {
	public partial class EditorPaintEventArgs {
		/// <summary>The measures of one text line of the painted view.</summary>
		public LineMetrics LineMetrics {
			get { return new LineMetrics(LineHeight); }
		}
	}

	/// <summary>The height of a text line and its half, where a line's middle is drawn.</summary>
	public class LineMetrics {
		readonly int _Height;
		public LineMetrics(int height) {
			_Height = height;
		}
		public int Height { get { return _Height; } }
		public double Half { get { return _Height / 2.0; } }
	}
}
