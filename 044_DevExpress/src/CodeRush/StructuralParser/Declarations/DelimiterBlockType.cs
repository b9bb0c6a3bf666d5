namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>How a block's body is closed: not at all, by a delimiter (}) or by a terminator (End If).</summary>
	public enum DelimiterBlockType
	{
		None,
		BlockDelimiter,
		BlockTerminator
	}
}
