namespace DevExpress.CodeRush.StructuralParser
{
	public partial struct SourceRange
	{
		/// <summary>True when the range runs forward: its start comes no later than its end.</summary>
		public bool StartPrecedesEnd { get { return Start <= End; } }

		/// <summary>True when the two ranges overlap by more than a touching point.</summary>
		public bool Intersects(SourceRange range)
		{
			return range.Top < Bottom && range.Bottom > Top;
		}
	}
}
