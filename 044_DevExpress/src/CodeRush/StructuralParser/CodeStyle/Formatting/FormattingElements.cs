using System.Collections.Generic;
using System.Text;

namespace DevExpress.CodeRush.StructuralParser.CodeStyle.Formatting
{
	/// <summary>An item that stands between two tokens of generated code: white space, a line break, a comment or a directive.</summary>
	public interface IFormattingElement
	{
	}

	/// <summary>An element of the code (a comment, a directive) that stands among the formatting after a token.</summary>
	public interface ILanguageFormattingElement : IFormattingElement
	{
		/// <summary>The formatting list that holds the element, or null.</summary>
		FormattingElements ParentFormattingElements { get; }
	}

	/// <summary>The kinds of formatting between tokens.</summary>
	public enum FormattingElementType
	{
		WS,
		EOL,
		Tab,
		/// <summary>A space (the cleanup rules name WS so).</summary>
		Space = WS
	}

	/// <summary>
	/// A run of one kind of formatting: CountConsecutive spaces, tabs or line breaks.
	/// CreatedByFormattingEngine is set for the ones the formatter adds; the others came with the
	/// generated code.
	/// </summary>
	public class FormattingElement : IFormattingElement
	{
		public FormattingElement(FormattingElementType type)
			: this(type, 1, false)
		{
		}
		public FormattingElement(FormattingElementType type, int countConsecutive, bool createdByFormattingEngine)
		{
			Type = type;
			CountConsecutive = countConsecutive;
			CreatedByFormattingEngine = createdByFormattingEngine;
		}

		public FormattingElementType Type { get; private set; }
		public int CountConsecutive { get; set; }
		public bool CreatedByFormattingEngine { get; private set; }

		public bool IsEol()
		{
			return Type == FormattingElementType.EOL;
		}
		public override string ToString()
		{
			string unit = Type == FormattingElementType.EOL ? "\r\n" : Type == FormattingElementType.Tab ? "\t" : " ";
			StringBuilder text = new StringBuilder();
			for (int i = 0; i < CountConsecutive; i++)
				text.Append(unit);
			return text.ToString();
		}
	}

	/// <summary>The formatting that follows a token, in order.</summary>
	public partial class FormattingElements : List<IFormattingElement>
	{
		public FormattingElements()
		{
		}
		public FormattingElements(IEnumerable<IFormattingElement> elements)
			: base(elements)
		{
		}

		/// <summary>Adds a run of count units of the type at the end.</summary>
		public void Add(FormattingElementType type, int count, bool createdByFormattingEngine)
		{
			if (count > 0)
				Add(new FormattingElement(type, count, createdByFormattingEngine));
		}
		/// <summary>Inserts a run of count units of the type at the index.</summary>
		public void Insert(int index, FormattingElementType type, int count, bool createdByFormattingEngine)
		{
			if (count > 0)
				Insert(index, new FormattingElement(type, count, createdByFormattingEngine));
		}
	}
}
