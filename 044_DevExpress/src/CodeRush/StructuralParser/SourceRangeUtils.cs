namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>Ranges made of other ranges.</summary>
	public static class SourceRangeUtils
	{
		/// <summary>The range from <paramref name="first"/>'s start to <paramref name="last"/>'s end; empty when either is.</summary>
		public static SourceRange GetRange(SourceRange first, SourceRange last)
		{
			if (first.IsEmpty || last.IsEmpty)
				return SourceRange.Empty;
			return new SourceRange(first.Start, last.End);
		}
	}
}
