namespace DevExpress.CodeRush.Win32.Structs {
	public partial struct RECT {
		/// <summary>The sides of a GDI+ rectangle.</summary>
		public RECT(System.Drawing.Rectangle rectangle)
			: this(rectangle.Left, rectangle.Top, rectangle.Right, rectangle.Bottom) {
		}
		/// <summary>The corner at the right and bottom edges.</summary>
		public POINT BottomRight {
			get { return new POINT(Right, Bottom); }
		}
	}
}
