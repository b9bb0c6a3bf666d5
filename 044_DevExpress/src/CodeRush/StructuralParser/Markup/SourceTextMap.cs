using System;
using System.Collections.Generic;
using System.IO;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// The text a markup or script parser reads, with where it starts in its document: turns
	/// character indexes (and the 1-based line and column that readers report) into the
	/// document's source points.
	/// </summary>
	internal class SourceTextMap
	{
		readonly List<int> _LineStarts = new List<int>();

		public SourceTextMap(string text, int startLine, int startOffset)
		{
			Text = text ?? string.Empty;
			StartLine = startLine < 1 ? 1 : startLine;
			StartOffset = startOffset < 1 ? 1 : startOffset;
			_LineStarts.Add(0);
			for (int i = 0; i < Text.Length; i++)
			{
				char c = Text[i];
				if (c == '\r' && i + 1 < Text.Length && Text[i + 1] == '\n')
					i++;
				if (c == '\r' || c == '\n')
					_LineStarts.Add(i + 1);
			}
		}
		/// <summary>Reads the whole text of the reader, with its start where it is a SourceStringReader.</summary>
		public static SourceTextMap Read(ISourceReader reader)
		{
			TextReader textReader = reader as TextReader;
			string text = textReader == null ? string.Empty : textReader.ReadToEnd();
			SourceStringReader stringReader = reader as SourceStringReader;
			if (stringReader == null)
				return new SourceTextMap(text, 1, 1);
			return new SourceTextMap(text, stringReader.StartLine, stringReader.StartOffset);
		}

		public string Text { get; private set; }
		public int StartLine { get; private set; }
		public int StartOffset { get; private set; }

		public SourcePoint GetPoint(int index)
		{
			if (index < 0)
				index = 0;
			if (index > Text.Length)
				index = Text.Length;
			int line = _LineStarts.BinarySearch(index);
			if (line < 0)
				line = ~line - 1;
			int column = index - _LineStarts[line];
			return new SourcePoint(StartLine + line, (line == 0 ? StartOffset : 1) + column);
		}
		public SourceRange GetRange(int start, int end)
		{
			return new SourceRange(GetPoint(start), GetPoint(end));
		}
		/// <summary>The index of a 1-based line and column as a reader of this text reports them.</summary>
		public int GetIndex(int line, int column)
		{
			if (line < 1)
				return 0;
			if (line > _LineStarts.Count)
				return Text.Length;
			return Math.Min(Text.Length, _LineStarts[line - 1] + Math.Max(column, 1) - 1);
		}
		/// <summary>The index of the first c at or after start, or the text's length.</summary>
		public int Find(char c, int start)
		{
			int index = start < Text.Length ? Text.IndexOf(c, Math.Max(start, 0)) : -1;
			return index < 0 ? Text.Length : index;
		}
		public int Find(string s, int start)
		{
			int index = start < Text.Length ? Text.IndexOf(s, Math.Max(start, 0), StringComparison.Ordinal) : -1;
			return index < 0 ? Text.Length : index;
		}
		public int SkipWhiteSpace(int index)
		{
			while (index < Text.Length && char.IsWhiteSpace(Text[index]))
				index++;
			return index;
		}
		public bool At(int index, string s)
		{
			return index >= 0 && index + s.Length <= Text.Length && string.CompareOrdinal(Text, index, s, 0, s.Length) == 0;
		}
		public string Substring(int start, int end)
		{
			start = Math.Max(0, Math.Min(start, Text.Length));
			end = Math.Max(start, Math.Min(end, Text.Length));
			return Text.Substring(start, end - start);
		}
		/// <summary>Parses a piece of this text with another parser, at the piece's place in the document.</summary>
		public LanguageElement ParseEmbedded(ParserBase parser, LanguageElement context, int start, int end)
		{
			SourcePoint point = GetPoint(start);
			SourceFile file = new SourceFile(string.Empty);
			using (SourceStringReader reader = new SourceStringReader(Substring(start, end), point.Line, point.Offset))
			{
				ParserContext parserContext = new ParserContext();
				parserContext.SourceFile = file;
				parserContext.Context = context ?? file;
				parserContext.SourceReader = reader;
				return parser.Parse(parserContext, reader);
			}
		}
	}
}
