namespace DevExpress.CodeRush.StructuralParser
{
	public partial class LanguageElement
	{
		/// <summary>
		/// The element before this one in document order (NextNode's reverse): the last descendant
		/// of the previous sibling, else the previous sibling, else the parent.
		/// </summary>
		public LanguageElement PreviousNode
		{
			get
			{
				LanguageElement previous = PreviousSibling;
				if (previous == null)
					return _Parent;
				while (previous.LastChild != null)
					previous = previous.LastChild;
				return previous;
			}
		}

		/// <summary>The ranges of the element's name (IElement.NameRanges): its NameRange.</summary>
		public ITextRangeCollection NameRanges { get { return ((IElement)this).NameRanges; } }
	}
}
