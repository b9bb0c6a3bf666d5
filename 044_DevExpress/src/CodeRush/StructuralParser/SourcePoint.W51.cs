namespace DevExpress.CodeRush.StructuralParser
{
	public partial struct SourcePoint
	{
		/// <summary>
		/// Compares by line, then offset, as CompareTo does, whether or not either point is bound to a document's
		/// text (the later linked-identifier engine, 115, compares a link's edit points so).
		/// </summary>
		public int UnboundCompareTo(SourcePoint other)
		{
			return CompareTo(other);
		}
	}
}
