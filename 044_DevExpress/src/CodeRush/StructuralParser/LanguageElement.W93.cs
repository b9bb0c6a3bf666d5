namespace DevExpress.CodeRush.StructuralParser
{
	public abstract partial class LanguageElement
	{
		/// <summary>True when the point lies between the start of the first child node and the end of the last
		/// (decompose parameters asks it of any statement; a statement with a body answers it the same way).</summary>
		public bool PointInNodes(SourcePoint point)
		{
			if (NodeCount == 0)
				return false;
			return FirstChild.Range.Start <= point && point <= LastChild.Range.End;
		}
	}
}
