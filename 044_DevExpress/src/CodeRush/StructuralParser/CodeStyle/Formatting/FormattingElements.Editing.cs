namespace DevExpress.CodeRush.StructuralParser.CodeStyle.Formatting
{
	public partial class FormattingElements
	{
		/// <summary>Appends one space.</summary>
		public void AddWhiteSpace()
		{
			Add(new FormattingElement(FormattingElementType.WS));
		}

		// The Organize Members rule's members.
		/// <summary>Removes the directive and the line break that ends its line.</summary>
		public void DeleteDirective(PreprocessorDirective directive)
		{
			int index = IndexOf(directive);
			if (index < 0)
				return;
			RemoveAt(index);
			if (index < Count)
			{
				FormattingElement plain = this[index] as FormattingElement;
				if (plain != null && plain.IsEol())
					RemoveAt(index);
			}
		}

		/// <summary>
		/// Drops the empty lines: of the line breaks that follow one another (spaces between them aside) one
		/// stays. With keepLast the formatting's last line break stays too, else a trailing run goes to one.
		/// </summary>
		public void DeleteEmptyLines(bool keepLast)
		{
			bool lineEnded = false;
			int lastEol = -1;
			for (int i = 0; i < Count; i++)
			{
				FormattingElement plain = this[i] as FormattingElement;
				if (plain == null)
				{
					lineEnded = false;
					continue;
				}
				if (!plain.IsEol())
					continue;
				if (plain.CountConsecutive > 1)
					plain.CountConsecutive = 1;
				if (lineEnded && !(keepLast && IsLastEol(i)))
				{
					RemoveRange(lastEol + 1, i - lastEol);
					i = lastEol;
					continue;
				}
				lineEnded = true;
				lastEol = i;
			}
		}

		bool IsLastEol(int index)
		{
			for (int i = index + 1; i < Count; i++)
			{
				FormattingElement plain = this[i] as FormattingElement;
				if (plain == null || plain.IsEol())
					return false;
			}
			return true;
		}

		// Inline method's member.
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

	/// <summary>Formatting runs in order, one a token.</summary>
	public class FormattingElementCollection : System.Collections.Generic.List<FormattingElements>
	{
	}
}
