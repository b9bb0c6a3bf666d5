namespace DevExpress.CodeRush.StructuralParser
{
	public partial class Property
	{
		/// <summary>An indexer's opening bracket: its parameter list's opening delimiter.</summary>
		public SourceRange IndexOpenRange { get { return ParamOpenRange; } }
		/// <summary>An indexer's closing bracket: its parameter list's closing delimiter.</summary>
		public SourceRange IndexCloseRange { get { return ParamCloseRange; } }
	}
}
