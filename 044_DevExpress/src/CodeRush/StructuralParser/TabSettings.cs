namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// A language's tab settings: the indent size (one tab stop) and whether indents are written
	/// as spaces or as tabs (with spaces for the rest of the last tab stop).
	/// </summary>
	public class TabSettings : ITabSettings
	{
		readonly bool _InsertSpaces;
		readonly int _TabSize;

		public TabSettings(bool insertSpaces, int tabSize)
		{
			_InsertSpaces = insertSpaces;
			_TabSize = tabSize > 0 ? tabSize : 1;
		}
		public int IndentationSize { get { return _TabSize; } }
		/// <summary>The whitespace that fills column columns.</summary>
		public string GetIndentationString(int column)
		{
			if (column <= 0)
				return string.Empty;
			if (_InsertSpaces)
				return new string(' ', column);
			return new string('\t', column / _TabSize) + new string(' ', column % _TabSize);
		}
	}

	/// <summary>
	/// The settings of a language the IDE keeps none for: four-column indents of spaces.
	/// </summary>
	public class DefaultTabSettings : TabSettings
	{
		public DefaultTabSettings()
			: base(true, 4)
		{
		}
	}
}
