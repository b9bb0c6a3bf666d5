namespace DevExpress.CodeRush.StructuralParser
{
	public partial class TextString
	{
		/// <summary>
		/// The string's text as the source writes it (escape sequences kept) without its prefix
		/// (@, $) and its enclosing quotes.
		/// </summary>
		public string EscapedValue
		{
			get
			{
				string text = Name;
				if (string.IsNullOrEmpty(text))
					return text;
				text = text.TrimStart('@', '$');
				if (text.Length >= 2 && text[0] == '"' && text[text.Length - 1] == '"')
					return text.Substring(1, text.Length - 2);
				return text;
			}
		}
	}
}
