namespace DevExpress.CodeRush.StructuralParser
{
	public static partial class SourceModelUtils
	{
		/// <summary>
		/// The range in a markup element's end tag (&lt;/name&gt;) that matches nameRange in its start tag
		/// (the whole name or its part after a prefix); false where the element at nameRange has no end tag.
		/// </summary>
		public static bool RetrieveEndTagRange(IElement element, SourceFile file, SourceRange nameRange, out SourceRange endRange)
		{
			endRange = SourceRange.Empty;
			if (file == null || nameRange.IsEmpty)
				return false;
			XmlElement tag = FindTagWithName(file, nameRange);
			if (tag == null || tag.IsEmptyTag || tag.CloseTagNameRange.IsEmpty)
				return false;
			SourceRange startName = tag.NameRange;
			SourceRange closeName = tag.CloseTagNameRange;
			int shift = nameRange.Start.Line == startName.Start.Line ? nameRange.Start.Offset - startName.Start.Offset : 0;
			int length = nameRange.End.Line == nameRange.Start.Line ? nameRange.End.Offset - nameRange.Start.Offset : closeName.End.Offset - closeName.Start.Offset - shift;
			endRange = new SourceRange(closeName.Start.Line, closeName.Start.Offset + shift, closeName.Start.Line, closeName.Start.Offset + shift + length);
			return true;
		}
		static XmlElement FindTagWithName(LanguageElement parent, SourceRange nameRange)
		{
			for (int i = 0; i < parent.NodeCount; i++)
			{
				LanguageElement node = parent.Nodes[i] as LanguageElement;
				if (node == null)
					continue;
				XmlElement tag = node as XmlElement;
				if (tag != null && tag.NameRange.Contains(nameRange))
					return tag;
				if (node.Range.IsEmpty || node.Range.Contains(nameRange))
				{
					XmlElement found = FindTagWithName(node, nameRange);
					if (found != null)
						return found;
				}
			}
			return null;
		}
	}
}
