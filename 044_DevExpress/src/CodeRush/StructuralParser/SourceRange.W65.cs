namespace DevExpress.CodeRush.StructuralParser
{
	public partial struct SourceRange
	{
		/// <summary>
		/// Whether the range ends after the point at line and offset (the feature advisor's binding bounds).
		/// </summary>
		public bool EndsAfter(int line, int offset) { return EndsAfter(new SourcePoint(line, offset)); }
	}
}
