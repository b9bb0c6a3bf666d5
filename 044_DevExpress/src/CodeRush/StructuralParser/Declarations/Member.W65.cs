namespace DevExpress.CodeRush.StructuralParser
{
	public abstract partial class Member
	{
		/// <summary>
		/// Whether the member's block was opened and never closed: its closing delimiter is missing (no range,
		/// or the zero-width token the parser puts in its place).
		/// </summary>
		public bool Unclosed
		{
			get
			{
				SourceRange start = BlockStart;
				SourceRange end = BlockEnd;
				return !start.IsEmpty && !start.IsPoint && (end.IsEmpty || end.IsPoint);
			}
		}
	}
}
