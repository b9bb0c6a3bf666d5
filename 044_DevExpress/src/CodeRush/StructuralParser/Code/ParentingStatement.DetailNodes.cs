namespace DevExpress.CodeRush.StructuralParser
{
	public abstract partial class ParentingStatement
	{
		/// <summary>
		/// The range of the statement's head parts, kept as its detail nodes (the condition of an if
		/// or a loop, a for's initializers and incrementors, a catch's exception, the locked object):
		/// from the start of the first detail node to the end of the last. Parts the parser placed
		/// nowhere (an empty range) are passed over; SourceRange.Empty when none is placed.
		/// </summary>
		public SourceRange GetDetailNodeRange()
		{
			SourcePoint start = SourcePoint.Empty;
			SourcePoint end = SourcePoint.Empty;
			for (int i = 0; i < DetailNodeCount; i++)
			{
				LanguageElement node = DetailNodes[i] as LanguageElement;
				if (node == null || node.Range.IsEmpty)
					continue;
				if (start.IsEmpty || node.Range.Start < start)
					start = node.Range.Start;
				if (end.IsEmpty || node.Range.End > end)
					end = node.Range.End;
			}
			return start.IsEmpty ? SourceRange.Empty : new SourceRange(start, end);
		}
	}
}
