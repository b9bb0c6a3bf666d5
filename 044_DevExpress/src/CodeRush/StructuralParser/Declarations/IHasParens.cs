namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// An element written with a pair of parentheses (a parameter list): ParensRange runs from the
	/// opening to the closing one, and is a point when the parentheses hold nothing.
	/// </summary>
	public interface IHasParens
	{
		SourceRange ParensRange { get; }
	}
}
