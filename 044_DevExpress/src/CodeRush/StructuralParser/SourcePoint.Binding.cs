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

		/// <summary>
		/// Binds the point to the document's code (see BindToCode); pushable says whether text inserted exactly at it pushes
		/// it after the text (create overload keeps its method's start so while the overload is inserted there).
		/// </summary>
		public void BindToCode(IDisposableEditPointFactory factory, bool pushable)
		{
			BindToCode(factory);
			if (IsBoundToCode)
				IsAnchorPushable = pushable;
		}
	}
}
