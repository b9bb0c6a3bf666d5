namespace DevExpress.CodeRush.StructuralParser
{
	public partial class AnonymousMethodExpression
	{
		SourceRange _BlockEnd;
		/// <summary>The closing brace of a block body, as the parser found it; empty for an expression body.</summary>
		public SourceRange BlockEnd
		{
			get { return _BlockEnd; }
			set { _BlockEnd = value; }
		}
	}
}
