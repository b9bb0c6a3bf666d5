using System;
using System.Text;

namespace DevExpress.CodeRush.StructuralParser.Xml
{
	/// <summary>
	/// The parser of XML files and of XML documentation comments (registered with ParserServices
	/// as the XML doc parser). System.Xml reads the text; the element model gets the elements,
	/// attributes, text, comments and processing instructions with their ranges.
	/// </summary>
	public class NewXmlParser : ParserBase, IXmlDocParser
	{
		static readonly string[] _Extensions = { ".xml", ".config", ".xsd", ".xsl", ".xslt", ".resx", ".csproj", ".vbproj", ".props", ".targets", ".manifest", ".vsct", ".nuspec" };

		public override string Language { get { return "HTML/XML"; } }

		public override bool SupportsFileExtension(string fileExtension)
		{
			if (string.IsNullOrEmpty(fileExtension))
				return false;
			foreach (string extension in _Extensions)
				if (string.Equals(extension, fileExtension, StringComparison.OrdinalIgnoreCase))
					return true;
			return false;
		}

		protected override LanguageElement DoParse(ParserContext parserContext, ISourceReader reader)
		{
			LanguageElement root = parserContext.Context;
			SourceTextMap map = SourceTextMap.Read(reader ?? parserContext.SourceReader);
			new XmlTreeBuilder(map, false).Build(root);
			if (root is SourceFile)
				root.SetRange(map.GetRange(0, map.Text.Length));
			return root;
		}

		/// <summary>
		/// The line prefixes are read as spaces, so every node keeps its place in the document;
		/// the comment's nodes are the XML elements and text of the comment, and its Name the
		/// comment's text without the prefixes.
		/// </summary>
		public XmlDocComment ParseXmlDocComment(string commentText, string linePrefix, int startLine, int startOffset)
		{
			commentText = commentText ?? string.Empty;
			StringBuilder xml = new StringBuilder(commentText.Length);
			StringBuilder name = new StringBuilder();
			bool lineStart = true;
			for (int i = 0; i < commentText.Length; i++)
			{
				char c = commentText[i];
				if (c == '\r' || c == '\n')
				{
					lineStart = true;
					xml.Append(c);
					name.Append(c);
					continue;
				}
				if (lineStart && char.IsWhiteSpace(c))
				{
					xml.Append(c);
					continue;
				}
				if (lineStart && !string.IsNullOrEmpty(linePrefix) && string.CompareOrdinal(commentText, i, linePrefix, 0, linePrefix.Length) == 0)
				{
					lineStart = false;
					xml.Append(' ', linePrefix.Length);
					i += linePrefix.Length - 1;
					continue;
				}
				lineStart = false;
				xml.Append(c);
				name.Append(c);
			}
			SourceTextMap map = new SourceTextMap(xml.ToString(), startLine, startOffset);
			XmlDocComment comment = new XmlDocComment();
			comment.Name = name.ToString().Trim();
			comment.SetCommentType(CommentType.SingleLine);
			comment.SetRange(map.GetRange(0, map.Text.TrimEnd().Length));
			comment.StartPos = 0;
			comment.EndPos = commentText.Length;
			new XmlTreeBuilder(map, true).Build(comment);
			return comment;
		}
	}
}
