namespace DevExpress.CodeRush.StructuralParser.CodeStyle.Formatting
{
	/// <summary>Inline method's member (w99).</summary>
	public partial class FormattingElements
	{
		/// <summary>Removes the first line break: one of a run of several, else the run itself.</summary>
		public void RemoveFirstEOL()
		{
			for (int i = 0; i < Count; i++)
			{
				FormattingElement plain = this[i] as FormattingElement;
				if (plain == null || !plain.IsEol())
					continue;
				if (plain.CountConsecutive > 1)
					plain.CountConsecutive--;
				else
					RemoveAt(i);
				return;
			}
		}
	}
}
