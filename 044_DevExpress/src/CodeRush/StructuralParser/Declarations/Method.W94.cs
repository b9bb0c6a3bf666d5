namespace DevExpress.CodeRush.StructuralParser
{
	public partial class Method
	{
		/// <summary>Where C#'s unsafe modifier stands (082 records it); empty without one.</summary>
		public SourceRange UnsafeRange { get; set; }
		/// <summary>Where C++'s const before the return type stands, as a parser records it; empty without one.</summary>
		public SourceRange ConstRange { get; set; }
		/// <summary>Where a Visual Basic function's As clause stands (the Visual Basic builder records it); empty without one.</summary>
		public SourceRange AsRange { get; set; }
		/// <summary>A Visual Basic Declare's character set (Ansi, Unicode, Auto), as written; null without one.</summary>
		public string CharsetModifier { get; set; }
	}
}
