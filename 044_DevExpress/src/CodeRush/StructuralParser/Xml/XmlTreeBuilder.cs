using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace DevExpress.CodeRush.StructuralParser.Xml
{
	/// <summary>
	/// Builds the element model of an XML text read by System.Xml's reader: elements with their
	/// attributes, text, comments and processing instructions, each with its range in the
	/// document. The reader gives where each node's name starts; the rest of each range (the
	/// attribute's value, the tag's end, the end tag) is found in the text from there. Markup
	/// (XAML, XML files) gets HTML elements and attributes; doc comments get XML elements and
	/// attributes. Where the text stops being well-formed, what was read so far stays, and the
	/// elements still open end at the error.
	/// </summary>
	internal class XmlTreeBuilder
	{
		readonly SourceTextMap _Map;
		readonly bool _DocComment;
		readonly Stack<Open> _Open = new Stack<Open>();

		class Open
		{
			public XmlNode Element;
			public int Start;
			public int InnerStart;
		}

		public XmlTreeBuilder(SourceTextMap map, bool docComment)
		{
			_Map = map;
			_DocComment = docComment;
		}

		/// <summary>Makes the element of a tag name; by default an XML element (doc comments) or an HTML element.</summary>
		public Func<string, XmlNode> CreateElement { get; set; }

		public void Build(LanguageElement root)
		{
			try
			{
				using (XmlTextReader reader = CreateReader())
				{
					IXmlLineInfo info = (IXmlLineInfo)reader;
					while (reader.Read())
						ReadNode(reader, info, root);
				}
			}
			catch (XmlException ex)
			{
				int end = _Map.GetIndex(ex.LineNumber, ex.LinePosition);
				while (_Open.Count > 0)
					Close(_Open.Pop(), end, end);
			}
		}

		/// <summary>
		/// A reader of the text as element content (doc comments, and files without an XML
		/// declaration, may hold several top elements), or as a document where it starts with
		/// its declaration. Prefixes are read as parts of names, declared or not.
		/// </summary>
		XmlTextReader CreateReader()
		{
			XmlTextReader reader;
			if (!_DocComment && _Map.Text.TrimStart().StartsWith("<?xml", StringComparison.Ordinal))
				reader = new XmlTextReader(new StringReader(_Map.Text));
			else
				reader = new XmlTextReader(_Map.Text, System.Xml.XmlNodeType.Element, null);
			reader.Namespaces = false;
			reader.DtdProcessing = DtdProcessing.Ignore;
			reader.XmlResolver = null;
			reader.WhitespaceHandling = WhitespaceHandling.All;
			return reader;
		}

		LanguageElement Current(LanguageElement root)
		{
			return _Open.Count > 0 ? _Open.Peek().Element : root;
		}

		void ReadNode(XmlReader reader, IXmlLineInfo info, LanguageElement root)
		{
			int at = _Map.GetIndex(info.LineNumber, info.LinePosition);
			switch (reader.NodeType)
			{
				case System.Xml.XmlNodeType.Element:
					ReadElement(reader, at, root);
					break;
				case System.Xml.XmlNodeType.EndElement:
					if (_Open.Count == 0)
						break;
					int closeStart = at - 2;
					int closeEnd = Math.Min(_Map.Find('>', at) + 1, _Map.Text.Length);
					Open open = _Open.Pop();
					SetCloseTag(open.Element, _Map.GetRange(at, at + reader.Name.Length));
					Close(open, closeStart, closeEnd);
					break;
				case System.Xml.XmlNodeType.Text:
				case System.Xml.XmlNodeType.SignificantWhitespace:
				case System.Xml.XmlNodeType.Whitespace:
					int textEnd = _Map.Find('<', at);
					string text = _Map.Substring(at, textEnd);
					// Blank text is left out, but in a doc comment a line break starts a new comment line.
					if (text.Trim().Length == 0 && !(_DocComment && text.IndexOfAny(new[] { '\r', '\n' }) >= 0))
						break;
					AddLeaf(root, CreateText(text), at, textEnd);
					break;
				case System.Xml.XmlNodeType.CDATA:
					int cdataStart = at - "<![CDATA[".Length;
					int cdataEnd = Math.Min(_Map.Find("]]>", at) + 3, _Map.Text.Length);
					AddLeaf(root, CreateText(_Map.Substring(cdataStart, cdataEnd)), cdataStart, cdataEnd);
					break;
				case System.Xml.XmlNodeType.Comment:
					Comment comment = new Comment();
					comment.Name = reader.Value;
					comment.SetCommentType(CommentType.MultiLine);
					int commentEnd = _Map.Find("-->", at) + 3;
					comment.StartPos = at - 4;
					comment.EndPos = commentEnd;
					AddLeaf(root, comment, at - 4, commentEnd);
					break;
				case System.Xml.XmlNodeType.ProcessingInstruction:
				case System.Xml.XmlNodeType.XmlDeclaration:
					XmlProcessingInstruction instruction = new XmlProcessingInstruction(reader.Name);
					int nameStart = at;
					AddLeaf(root, instruction, at - 2, _Map.Find("?>", at) + 2);
					instruction.SetNameRange(_Map.GetRange(nameStart, nameStart + reader.Name.Length));
					break;
			}
		}

		void ReadElement(XmlReader reader, int at, LanguageElement root)
		{
			XmlNode element = CreateElement != null ? CreateElement(reader.Name) : _DocComment ? (XmlNode)new XmlElement(reader.Name) : new HtmlElement(reader.Name);
			element.SetNameRange(_Map.GetRange(at, at + reader.Name.Length));
			Current(root).AddNode(element);
			int tagEnd = at + reader.Name.Length;
			bool isEmpty = reader.IsEmptyElement;
			if (reader.MoveToFirstAttribute())
			{
				IXmlLineInfo info = (IXmlLineInfo)reader;
				do
				{
					int nameStart = _Map.GetIndex(info.LineNumber, info.LinePosition);
					tagEnd = ReadAttribute(element, reader.Name, reader.Value, nameStart);
				}
				while (reader.MoveToNextAttribute());
				reader.MoveToElement();
			}
			int close = _Map.Find('>', tagEnd);
			Open open = new Open { Element = element, Start = at - 1, InnerStart = close + 1 };
			if (isEmpty)
			{
				SetEmptyTag(element);
				Close(open, close + 1, close + 1);
			}
			else
				_Open.Push(open);
		}

		/// <summary>Adds the attribute with its ranges; returns the index after it.</summary>
		int ReadAttribute(XmlNode element, string name, string value, int nameStart)
		{
			XmlAttribute attribute = _DocComment ? new XmlAttribute(name, value) : new HtmlAttribute(name, value);
			int end = nameStart + name.Length;
			attribute.SetNameRange(_Map.GetRange(nameStart, end));
			int equals = _Map.SkipWhiteSpace(end);
			if (equals < _Map.Text.Length && _Map.Text[equals] == '=')
			{
				int quote = _Map.SkipWhiteSpace(equals + 1);
				char quoteChar = quote < _Map.Text.Length ? _Map.Text[quote] : '"';
				int valueEnd = _Map.Find(quoteChar, quote + 1);
				attribute.AttributeQuoteType = quoteChar == '\'' ? QuoteType.SingleQuote : QuoteType.DoubleQuote;
				attribute.SetValueRange(_Map.GetRange(quote + 1, valueEnd));
				end = Math.Min(valueEnd + 1, _Map.Text.Length);
			}
			attribute.SetRange(_Map.GetRange(nameStart, end));
			HtmlElement htmlElement = element as HtmlElement;
			if (htmlElement != null)
				htmlElement.AddAttribute((HtmlAttribute)attribute);
			else
				element.AddDetailNode(attribute);
			return end;
		}

		/// <summary>The text of a doc comment, or of a document (as its elements and attributes are HTML's).</summary>
		XmlText CreateText(string text)
		{
			return _DocComment ? new XmlText(text) : new HtmlText(text);
		}

		void AddLeaf(LanguageElement root, LanguageElement leaf, int start, int end)
		{
			leaf.SetRange(_Map.GetRange(start, Math.Min(end, _Map.Text.Length)));
			Current(root).AddNode(leaf);
		}

		void Close(Open open, int innerEnd, int end)
		{
			open.Element.SetRange(_Map.GetRange(open.Start, end));
			HtmlElement html = open.Element as HtmlElement;
			if (html != null)
				html.InnerRange = _Map.GetRange(Math.Min(open.InnerStart, innerEnd), innerEnd);
		}

		static void SetEmptyTag(XmlNode element)
		{
			HtmlElement html = element as HtmlElement;
			if (html != null)
				html.IsEmptyTag = true;
			else
				((XmlElement)element).IsEmptyTag = true;
		}
		static void SetCloseTag(XmlNode element, SourceRange range)
		{
			HtmlElement html = element as HtmlElement;
			if (html != null)
				html.CloseTagNameRange = range;
			else
				((XmlElement)element).CloseTagNameRange = range;
		}
	}
}
