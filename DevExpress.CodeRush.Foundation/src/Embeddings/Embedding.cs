namespace DevExpress.CodeRush.Foundation.Embeddings {
	/// <summary>
	/// A named code block that the selection can be embedded in: the lines written above the selected lines (Top)
	/// and below them (Bottom). The caption is what menus and the light bulb show.
	/// </summary>
	public class Embedding {
		string caption;

		public Embedding(string name, string[] top, string[] bottom) {
			Name = name;
			Top = top;
			Bottom = bottom;
			VisibleOnMenu = true;
		}

		public string Name { get; }
		public string[] Top { get; }
		public string[] Bottom { get; }
		/// <summary>The caption starts as the name.</summary>
		public string Caption {
			get { return caption ?? Name; }
			set { caption = value; }
		}
		public bool VisibleOnMenu { get; set; }
		public bool BeginGroup { get; set; }
	}
}
