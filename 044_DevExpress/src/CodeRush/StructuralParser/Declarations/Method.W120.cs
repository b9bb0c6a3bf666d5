namespace DevExpress.CodeRush.StructuralParser
{
	public partial class Method
	{
		/// <summary>The code of the method's body without its delimiters, whose text method to property moves into an accessor (w120): BlockCodeRange.</summary>
		public SourceRange ExtendedBlockCodeRange
		{
			get { return BlockCodeRange; }
		}
	}
}
