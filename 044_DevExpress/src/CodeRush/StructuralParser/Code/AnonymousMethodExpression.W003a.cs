namespace DevExpress.CodeRush.StructuralParser
{
	public partial class AnonymousMethodExpression
	{
		SourceRange _BlockStart;
		/// <summary>The opening brace of a block body, as the parser found it; empty for an expression body.</summary>
		public SourceRange BlockStart
		{
			get { return _BlockStart; }
			set { _BlockStart = value; }
		}
	}
}
