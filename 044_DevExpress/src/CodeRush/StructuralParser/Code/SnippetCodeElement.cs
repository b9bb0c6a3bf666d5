using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// Code given as text, standing where an element is expected (a statement, a member): code
	/// generation writes the text as it is.
	/// </summary>
	[Serializable]
	public class SnippetCodeElement : CodeElement, ISnippetCodeElement
	{
		string _Code;

		public SnippetCodeElement()
			: this(string.Empty)
		{
		}
		public SnippetCodeElement(string code)
		{
			_Code = code ?? string.Empty;
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.SnippetCodeElement; } }

		/// <summary>The code, as it is written out.</summary>
		public string Code
		{
			get { return _Code; }
			set { _Code = value ?? string.Empty; }
		}

		protected internal override bool HasSameDataAs(LanguageElement other)
		{
			return _Code == ((SnippetCodeElement)other)._Code;
		}
		public override string ToString()
		{
			return _Code;
		}
	}
}
