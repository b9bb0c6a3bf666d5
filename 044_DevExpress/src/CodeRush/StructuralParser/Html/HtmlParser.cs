using System;
using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser.Css;
using DevExpress.CodeRush.StructuralParser.JavaScript;
using DevExpress.CodeRush.StructuralParser.Xml;
using Hap = HtmlAgilityPack;

namespace DevExpress.CodeRush.StructuralParser.Html
{
	/// <summary>
	/// The parser of HTML and ASP.NET pages, of Razor pages (with C# or Visual Basic code) and, in
	/// XML mode, of XAML and XML. HTML Agility Pack reads the tags of a page; System.Xml reads XML.
	/// Every element, attribute and value gets its range; a &lt;script&gt; block's code is read
	/// by the JavaScript parser and a &lt;style&gt; block's by the CSS parser. Server code
	/// (&lt;% %&gt; blocks, Razor's @{ } and @functions { }) goes to the C# or Visual Basic
	/// parser that the language service hands out, where one is registered.
	/// </summary>
	public class HtmlParser : ParserBase
	{
		static readonly string[] _HtmlExtensions = { ".htm", ".html", ".aspx", ".ascx", ".asax", ".asmx", ".ashx", ".master", ".skin", ".sitemap", ".browser" };
		static readonly string[] _XmlExtensions = { ".xaml", ".xml", ".config" };
		const string STR_CSharp = "CSharp";
		const string STR_Basic = "Basic";

		readonly bool _IsXml;
		readonly bool _IsRazor;
		DotNetLanguageType _CodeLanguage;
		SourceTextMap _Map;
		SourceFile _File;

		public HtmlParser()
			: this(false)
		{
		}
		/// <summary>With isXml, reads XAML or XML (case-sensitive, well-formed tags).</summary>
		public HtmlParser(bool isXml)
		{
			_IsXml = isXml;
			_CodeLanguage = DotNetLanguageType.CSharp;
		}
		/// <summary>With isRazor, reads a Razor page whose code is in codeLanguage.</summary>
		public HtmlParser(bool isRazor, bool isXml, DotNetLanguageType codeLanguage)
			: this(isXml)
		{
			_IsRazor = isRazor;
			_CodeLanguage = codeLanguage;
		}

		public override string Language { get { return _IsXml ? "XAML" : "HTML"; } }

		public override bool SupportsFileExtension(string fileExtension)
		{
			if (string.IsNullOrEmpty(fileExtension))
				return false;
			if (_IsRazor)
				return string.Equals(fileExtension, _CodeLanguage == DotNetLanguageType.Basic ? ".vbhtml" : ".cshtml", StringComparison.OrdinalIgnoreCase);
			foreach (string extension in _IsXml ? _XmlExtensions : _HtmlExtensions)
				if (string.Equals(extension, fileExtension, StringComparison.OrdinalIgnoreCase))
					return true;
			return false;
		}

		protected override LanguageElement DoParse(ParserContext parserContext, ISourceReader reader)
		{
			LanguageElement root = parserContext.Context;
			_Map = SourceTextMap.Read(reader ?? parserContext.SourceReader);
			_File = parserContext.SourceFile;
			if (_File != null && parserContext.Document != null)
				_File.SetDocument(parserContext.Document);
			if (_IsRazor && _File != null)
				_File.AspPageLanguage = _CodeLanguage;
			if (_IsXml)
			{
				XmlTreeBuilder builder = new XmlTreeBuilder(_Map, false);
				builder.CreateElement = name => new ServerControlElement(name);
				builder.Build(root);
			}
			else
			{
				Hap.HtmlDocument document = new Hap.HtmlDocument();
				document.LoadHtml(_Map.Text);
				foreach (Hap.HtmlNode node in document.DocumentNode.ChildNodes)
					AddNode(root, node);
			}
			if (root is SourceFile)
				root.SetRange(_Map.GetRange(0, _Map.Text.Length));
			return root;
		}

		void AddNode(LanguageElement parent, Hap.HtmlNode node)
		{
			switch (node.NodeType)
			{
				case Hap.HtmlNodeType.Element:
					AddElement(parent, node);
					break;
				case Hap.HtmlNodeType.Text:
					AddText(parent, node.StreamPosition, Math.Min(GetEnd(node), GetEnd(node.ParentNode)));
					break;
				case Hap.HtmlNodeType.Comment:
					int start = node.StreamPosition;
					int end = start + node.OuterLength;
					if (_Map.At(start, "<!--"))
						AddComment(parent, start, end, start + 4, Math.Max(start + 4, end - 3));
					else
						AddText(parent, start, end);
					break;
			}
		}

		void AddElement(LanguageElement parent, Hap.HtmlNode node)
		{
			string name = node.OriginalName;
			HtmlElement element = CreateElement(node);
			parent.AddNode(element);
			int start = node.StreamPosition;
			int end = GetEnd(node);
			element.SetRange(_Map.GetRange(start, end));
			element.SetNameRange(_Map.GetRange(start + 1, start + 1 + name.Length));
			int tagEnd = start + 1 + name.Length;
			foreach (Hap.HtmlAttribute attribute in node.Attributes)
				tagEnd = Math.Max(tagEnd, AddAttribute(element, attribute));
			AddStyleSheetLink(node);
			int startTagEnd = _Map.Find('>', tagEnd);
			if (startTagEnd + 1 >= end || node.OuterLength == 0)
			{
				element.IsEmptyTag = true;
				element.InnerRange = _Map.GetRange(end, end);
				return;
			}
			int innerStart = startTagEnd + 1;
			int closeStart = end;
			if (end >= 2 && _Map.Text[end - 1] == '>')
			{
				int lt = _Map.Text.LastIndexOf("</", end - 1, end - innerStart, StringComparison.Ordinal);
				if (lt >= innerStart && string.Compare(_Map.Substring(lt + 2, lt + 2 + name.Length), name, StringComparison.OrdinalIgnoreCase) == 0)
				{
					closeStart = lt;
					element.CloseTagNameRange = _Map.GetRange(lt + 2, lt + 2 + name.Length);
				}
			}
			element.InnerRange = _Map.GetRange(innerStart, closeStart);
			HtmlScriptDefinition script = element as HtmlScriptDefinition;
			if (script != null)
			{
				ReadScript(script, innerStart, closeStart);
				return;
			}
			HtmlStyleDefinition style = element as HtmlStyleDefinition;
			if (style != null)
			{
				style.StyleText = _Map.Substring(innerStart, closeStart);
				style.TextRange = _Map.GetRange(innerStart, closeStart);
				_Map.ParseEmbedded(new CssParser(), style, innerStart, closeStart);
				return;
			}
			foreach (Hap.HtmlNode child in node.ChildNodes)
				AddNode(element, child);
		}

		/// <summary>
		/// Where a node ends in the text: an element after its end tag; one that has none (closed by another tag or
		/// by the text's end) after its last child, white space aside, and a void or self-closing one after its start tag. HtmlAgilityPack's
		/// OuterLength counts the end tags it adds and is off for a self-closing tag with attributes.
		/// </summary>
		int GetEnd(Hap.HtmlNode node)
		{
			Hap.HtmlNode close = node.EndNode;
			if (node.NodeType != Hap.HtmlNodeType.Element)
				return Math.Min(node.StreamPosition + node.OuterLength, _Map.Text.Length);
			if (close != null && close != node && close.Name.Length > 0)
				return close.StreamPosition + close.OuterLength;
			if (close != node && node.LastChild != null)
			{
				int end = GetEnd(node.LastChild);
				while (end > node.StreamPosition && char.IsWhiteSpace(_Map.Text[end - 1]))
					end--;
				return end;
			}
			int tagEnd = node.StreamPosition + 1 + node.OriginalName.Length;
			foreach (Hap.HtmlAttribute attribute in node.Attributes)
				tagEnd = Math.Max(tagEnd, attribute.ValueStartIndex + attribute.ValueLength);
			return Math.Min(_Map.Find('>', tagEnd) + 1, _Map.Text.Length);
		}

		/// <summary>Records the full path of the style sheet that a &lt;link rel="stylesheet" href="..."&gt; links, in the page's IncludedStyleSheetFiles.</summary>
		void AddStyleSheetLink(Hap.HtmlNode node)
		{
			string href = node.GetAttributeValue("href", null);
			if (_File == null || string.IsNullOrEmpty(_File.FilePath) || string.IsNullOrEmpty(href) || !string.Equals(node.Name, "link", StringComparison.OrdinalIgnoreCase)
				|| node.GetAttributeValue("rel", string.Empty).IndexOf("stylesheet", StringComparison.OrdinalIgnoreCase) < 0 || href.IndexOf(':') >= 0)
				return;
			string path = System.IO.Path.GetFullPath(System.IO.Path.Combine(System.IO.Path.GetDirectoryName(_File.FilePath), href.Replace('/', System.IO.Path.DirectorySeparatorChar)));
			if (!_File.IncludedStyleSheetFiles.Contains(path))
				_File.IncludedStyleSheetFiles.Add(path);
		}

		HtmlElement CreateElement(Hap.HtmlNode node)
		{
			string name = node.OriginalName;
			if (string.Equals(name, "script", StringComparison.OrdinalIgnoreCase))
				return new HtmlScriptDefinition();
			if (string.Equals(name, "style", StringComparison.OrdinalIgnoreCase))
				return new HtmlStyleDefinition();
			if (string.Equals(name, "asp:ContentPlaceHolder", StringComparison.OrdinalIgnoreCase))
				return new ContentPlaceHolder(name);
			if (string.Equals(name, "asp:Content", StringComparison.OrdinalIgnoreCase))
				return new Content(name);
			if (name.IndexOf(':') > 0)
				return new ServerControlElement(name);
			return new HtmlElement(name);
		}

		/// <summary>Adds the attribute with its name and value ranges; returns the index after it.</summary>
		int AddAttribute(HtmlElement element, Hap.HtmlAttribute source)
		{
			HtmlAttribute attribute = new HtmlAttribute(source.OriginalName, Hap.HtmlEntity.DeEntitize(source.Value));
			int start = source.StreamPosition;
			int nameEnd = start + source.OriginalName.Length;
			int end = nameEnd;
			attribute.SetNameRange(_Map.GetRange(start, nameEnd));
			if (source.ValueStartIndex > nameEnd)
			{
				int valueStart = source.ValueStartIndex;
				int valueEnd = valueStart + source.ValueLength;
				attribute.SetValueRange(_Map.GetRange(valueStart, valueEnd));
				if (source.QuoteType == Hap.AttributeValueQuote.SingleQuote)
					attribute.AttributeQuoteType = QuoteType.SingleQuote;
				else if (source.QuoteType == Hap.AttributeValueQuote.DoubleQuote)
					attribute.AttributeQuoteType = QuoteType.DoubleQuote;
				end = attribute.AttributeQuoteType == QuoteType.None ? valueEnd : Math.Min(valueEnd + 1, _Map.Text.Length);
			}
			attribute.SetRange(_Map.GetRange(start, end));
			// A style attribute's CSS declarations stand below it, where the caret finds them.
			if (!attribute.ValueRange.IsEmpty)
				attribute.AddDetailNodes(attribute.StyleProperties);
			element.AddAttribute(attribute);
			return end;
		}

		void ReadScript(HtmlScriptDefinition script, int start, int end)
		{
			script.ScriptText = _Map.Substring(start, end);
			script.CodeRange = _Map.GetRange(start, end);
			string language = script.GetAttributeValue("language") ?? script.GetAttributeValue("type") ?? string.Empty;
			bool server = string.Equals(script.GetAttributeValue("runat"), "server", StringComparison.OrdinalIgnoreCase);
			if (server)
			{
				script.Language = language.Length > 0 ? GetCodeLanguage(language) : GetPageLanguage();
				ParseServerCode(script, start, end, script.Language);
				return;
			}
			if (language.Length > 0 && language.IndexOf("script", StringComparison.OrdinalIgnoreCase) < 0)
			{
				script.Language = DotNetLanguageType.Unknown;
				return;
			}
			script.Language = DotNetLanguageType.JavaScript;
			_Map.ParseEmbedded(new JavaScriptParser(), script, start, end);
		}

		#region Server code
		/// <summary>Text between tags, with the server code blocks it holds.</summary>
		void AddText(LanguageElement parent, int start, int end)
		{
			int index = start;
			while (index < end)
			{
				int block = _IsRazor ? FindRazor(index, end) : FindAsp(index, end);
				if (block < 0)
					break;
				AddPlainText(parent, index, block);
				index = _IsRazor ? ReadRazor(parent, block, end) : ReadAsp(parent, block, end);
			}
			AddPlainText(parent, index, end);
		}

		void AddPlainText(LanguageElement parent, int start, int end)
		{
			string text = _Map.Substring(start, end);
			if (text.Trim().Length == 0)
				return;
			HtmlText node = new HtmlText(text);
			node.SetRange(_Map.GetRange(start, end));
			parent.AddNode(node);
		}

		void AddComment(LanguageElement parent, int start, int end, int textStart, int textEnd)
		{
			Comment comment = new Comment();
			comment.Name = _Map.Substring(textStart, textEnd);
			comment.SetCommentType(CommentType.MultiLine);
			comment.StartPos = start;
			comment.EndPos = end;
			comment.SetRange(_Map.GetRange(start, end));
			parent.AddNode(comment);
		}

		int FindAsp(int start, int end)
		{
			int index = _Map.Text.IndexOf("<%", start, end - start, StringComparison.Ordinal);
			return index;
		}

		/// <summary>Reads &lt;%-- --%&gt;, &lt;%@ %&gt;, &lt;%= %&gt; (and : #) or &lt;% %&gt; at start; returns the index after it.</summary>
		int ReadAsp(LanguageElement parent, int start, int limit)
		{
			if (_Map.At(start, "<%--"))
			{
				int commentEnd = Math.Min(_Map.Find("--%>", start + 4), limit);
				AddComment(parent, start, Math.Min(commentEnd + 4, _Map.Text.Length), start + 4, commentEnd);
				return Math.Min(commentEnd + 4, _Map.Text.Length);
			}
			int close = Math.Min(_Map.Find("%>", start + 2), limit);
			int end = Math.Min(close + 2, _Map.Text.Length);
			if (_Map.At(start, "<%@"))
			{
				AddDirective(parent, start, close, end);
				return end;
			}
			AspCodeEmbedding embedding = new AspCodeEmbedding();
			embedding.SetRange(_Map.GetRange(start, end));
			int codeStart = start + 2;
			bool isExpression = codeStart < close && "=:#$".IndexOf(_Map.Text[codeStart]) >= 0;
			if (isExpression)
				codeStart++;
			embedding.InnerRange = _Map.GetRange(codeStart, close);
			embedding.Name = _Map.Substring(start + 2, close);
			parent.AddNode(embedding);
			if (!isExpression)
				ParseServerCode(embedding, codeStart, close, GetPageLanguage());
			return end;
		}

		/// <summary>&lt;%@ Name attr="value" ... %&gt;</summary>
		void AddDirective(LanguageElement parent, int start, int close, int end)
		{
			int nameStart = _Map.SkipWhiteSpace(start + 3);
			int nameEnd = nameStart;
			while (nameEnd < close && (char.IsLetterOrDigit(_Map.Text[nameEnd]) || _Map.Text[nameEnd] == '_'))
				nameEnd++;
			string name = _Map.Substring(nameStart, nameEnd);
			AspDirective directive;
			if (string.Equals(name, "Page", StringComparison.OrdinalIgnoreCase))
				directive = new PageDirective();
			else if (string.Equals(name, "Control", StringComparison.OrdinalIgnoreCase))
				directive = new ControlDirective();
			else if (string.Equals(name, "Register", StringComparison.OrdinalIgnoreCase))
				directive = new RegisterDirective();
			else if (string.Equals(name, "Master", StringComparison.OrdinalIgnoreCase))
				directive = new MasterDirective();
			else if (string.Equals(name, "Import", StringComparison.OrdinalIgnoreCase))
				directive = new AspImportDirective();
			else
				directive = new AspDirective(name);
			directive.Name = name;
			directive.SetRange(_Map.GetRange(start, end));
			directive.SetNameRange(_Map.GetRange(nameStart, nameEnd));
			directive.InnerRange = _Map.GetRange(nameEnd, close);
			directive.IsEmptyTag = true;
			ReadDirectiveAttributes(directive, nameEnd, close);
			parent.AddNode(directive);
			string language = directive.GetAttributeValue("Language");
			if (language != null && _File != null)
				_File.AspPageLanguage = GetCodeLanguage(language);
		}

		void ReadDirectiveAttributes(HtmlElement directive, int start, int end)
		{
			int index = _Map.SkipWhiteSpace(start);
			while (index < end)
			{
				int nameEnd = index;
				while (nameEnd < end && !char.IsWhiteSpace(_Map.Text[nameEnd]) && _Map.Text[nameEnd] != '=')
					nameEnd++;
				if (nameEnd == index)
					break;
				HtmlAttribute attribute = new HtmlAttribute(_Map.Substring(index, nameEnd));
				attribute.SetNameRange(_Map.GetRange(index, nameEnd));
				int attributeEnd = nameEnd;
				int equals = _Map.SkipWhiteSpace(nameEnd);
				if (equals < end && _Map.Text[equals] == '=')
				{
					int quote = _Map.SkipWhiteSpace(equals + 1);
					char quoteChar = quote < end ? _Map.Text[quote] : ' ';
					int valueStart = quoteChar == '"' || quoteChar == '\'' ? quote + 1 : quote;
					int valueEnd = valueStart;
					while (valueEnd < end && (quoteChar == '"' || quoteChar == '\'' ? _Map.Text[valueEnd] != quoteChar : !char.IsWhiteSpace(_Map.Text[valueEnd])))
						valueEnd++;
					attribute.Value = _Map.Substring(valueStart, valueEnd);
					attribute.SetValueRange(_Map.GetRange(valueStart, valueEnd));
					attribute.AttributeQuoteType = quoteChar == '"' ? QuoteType.DoubleQuote : quoteChar == '\'' ? QuoteType.SingleQuote : QuoteType.None;
					attributeEnd = attribute.AttributeQuoteType == QuoteType.None ? valueEnd : Math.Min(valueEnd + 1, end);
				}
				attribute.SetRange(_Map.GetRange(index, attributeEnd));
				directive.AddAttribute(attribute);
				index = _Map.SkipWhiteSpace(attributeEnd);
			}
		}

		/// <summary>The next '@' that starts Razor code ("@@" and an e-mail address's '@' don't), or -1.</summary>
		int FindRazor(int start, int end)
		{
			for (int index = start; index < end; index++)
			{
				if (_Map.Text[index] != '@')
					continue;
				if (index + 1 < end && _Map.Text[index + 1] == '@')
				{
					index++;
					continue;
				}
				if (index > 0 && char.IsLetterOrDigit(_Map.Text[index - 1]))
					continue;
				if (index + 1 < end && (_Map.Text[index + 1] == '{' || _Map.Text[index + 1] == '(' || _Map.Text[index + 1] == '*' || char.IsLetter(_Map.Text[index + 1]) || _Map.Text[index + 1] == '_'))
					return index;
			}
			return -1;
		}

		/// <summary>Reads @* *@, @{ }, @functions { }, @model T, @inherits T or @expression at start; returns the index after it.</summary>
		int ReadRazor(LanguageElement parent, int start, int limit)
		{
			string text = _Map.Text;
			if (text[start + 1] == '*')
			{
				int commentEnd = Math.Min(_Map.Find("*@", start + 2), limit);
				int end = Math.Min(commentEnd + 2, _Map.Text.Length);
				AddComment(parent, start, end, start + 2, commentEnd);
				return end;
			}
			AspCodeEmbedding embedding = new AspCodeEmbedding();
			embedding.IsRazorEmbedding = true;
			if (text[start + 1] == '{')
				return AddRazorBlock(parent, embedding, start, start + 1, limit);
			if (text[start + 1] == '(')
			{
				int close = FindClosing(start + 1, limit, '(', ')');
				return AddRazorExpression(parent, embedding, start, start + 1, Math.Min(close + 1, limit), Math.Min(close + 1, limit));
			}
			int wordEnd = start + 1;
			while (wordEnd < limit && (char.IsLetterOrDigit(text[wordEnd]) || text[wordEnd] == '_'))
				wordEnd++;
			string word = text.Substring(start + 1, wordEnd - start - 1);
			if (word == "functions")
			{
				int brace = _Map.SkipWhiteSpace(wordEnd);
				if (brace < limit && text[brace] == '{')
				{
					embedding.IsFunctionsEmbedding = true;
					return AddRazorBlock(parent, embedding, start, brace, limit);
				}
			}
			if (word == "section")
				return AddRazorSection(parent, start, wordEnd, limit);
			if (word == "model" || word == "inherits" || (word == "ModelType" && _CodeLanguage == DotNetLanguageType.Basic) || (word == "Inherits" && _CodeLanguage == DotNetLanguageType.Basic))
				return AddRazorTypeDirective(parent, word, start, wordEnd, limit);
			int expressionEnd = wordEnd;
			while (expressionEnd < limit)
			{
				char c = text[expressionEnd];
				if (c == '(' || c == '[')
					expressionEnd = Math.Min(FindClosing(expressionEnd, limit, c, c == '(' ? ')' : ']') + 1, limit);
				else if (c == '.' && expressionEnd + 1 < limit && (char.IsLetter(text[expressionEnd + 1]) || text[expressionEnd + 1] == '_'))
				{
					expressionEnd++;
					while (expressionEnd < limit && (char.IsLetterOrDigit(text[expressionEnd]) || text[expressionEnd] == '_'))
						expressionEnd++;
				}
				else
					break;
			}
			return AddRazorExpression(parent, embedding, start, start + 1, expressionEnd, expressionEnd);
		}

		int AddRazorBlock(LanguageElement parent, AspCodeEmbedding embedding, int start, int brace, int limit)
		{
			int close = FindClosing(brace, limit, '{', '}');
			int end = Math.Min(close + 1, limit);
			embedding.SetRange(_Map.GetRange(start, end));
			embedding.InnerRange = _Map.GetRange(brace + 1, close);
			embedding.Name = _Map.Substring(brace + 1, close);
			parent.AddNode(embedding);
			ParseServerCode(embedding, brace + 1, close, _CodeLanguage);
			return end;
		}

		int AddRazorExpression(LanguageElement parent, AspCodeEmbedding embedding, int start, int codeStart, int codeEnd, int end)
		{
			embedding.SetRange(_Map.GetRange(start, end));
			embedding.InnerRange = _Map.GetRange(codeStart, codeEnd);
			embedding.SetNameRange(embedding.InnerRange);
			embedding.Name = _Map.Substring(codeStart, codeEnd);
			parent.AddNode(embedding);
			return end;
		}

		/// <summary>@section Name {: the section's header; its body's markup is read after it, as the page's.</summary>
		int AddRazorSection(LanguageElement parent, int start, int wordEnd, int limit)
		{
			int nameStart = _Map.SkipWhiteSpace(wordEnd);
			int nameEnd = nameStart;
			while (nameEnd < limit && (char.IsLetterOrDigit(_Map.Text[nameEnd]) || _Map.Text[nameEnd] == '_'))
				nameEnd++;
			int brace = _Map.SkipWhiteSpace(nameEnd);
			int end = brace < limit && _Map.Text[brace] == '{' ? brace + 1 : nameEnd;
			RazorSection section = new RazorSection();
			section.Name = _Map.Substring(nameStart, nameEnd);
			section.SetNameRange(_Map.GetRange(nameStart, nameEnd));
			section.SetRange(_Map.GetRange(start, end));
			parent.AddNode(section);
			return end;
		}

		int AddRazorTypeDirective(LanguageElement parent, string word, int start, int wordEnd, int limit)
		{
			RazorTypeDirective directive = word.StartsWith("model", StringComparison.OrdinalIgnoreCase) || word == "ModelType" ? (RazorTypeDirective)new RazorModelDirective() : new RazorInheritsDirective();
			int typeStart = _Map.SkipWhiteSpace(wordEnd);
			int lineEnd = typeStart;
			while (lineEnd < limit && _Map.Text[lineEnd] != '\r' && _Map.Text[lineEnd] != '\n')
				lineEnd++;
			string type = _Map.Substring(typeStart, lineEnd).TrimEnd();
			directive.Model = type.TrimEnd(';');
			directive.ModelRange = _Map.GetRange(typeStart, typeStart + directive.Model.Length);
			directive.SetNameRange(_Map.GetRange(start + 1, wordEnd));
			directive.SetRange(_Map.GetRange(start, typeStart + type.Length));
			directive.IsEmptyTag = true;
			parent.AddNode(directive);
			return typeStart + type.Length;
		}

		/// <summary>The index of the bracket that closes the one at open (strings skipped), or limit.</summary>
		int FindClosing(int open, int limit, char openChar, char closeChar)
		{
			string text = _Map.Text;
			int depth = 0;
			for (int index = open; index < limit; index++)
			{
				char c = text[index];
				if (c == '"' || c == '\'')
				{
					int quote = index;
					index++;
					while (index < limit && text[index] != c && text[index] != '\n')
					{
						if (text[index] == '\\' && c == '"')
							index++;
						index++;
					}
					if (index >= limit)
						index = quote;
					continue;
				}
				if (c == openChar)
					depth++;
				else if (c == closeChar && --depth == 0)
					return index;
			}
			return limit;
		}

		DotNetLanguageType GetPageLanguage()
		{
			if (_File != null && _File.AspPageLanguage != DotNetLanguageType.Unknown)
				return _File.AspPageLanguage;
			return _CodeLanguage;
		}

		static DotNetLanguageType GetCodeLanguage(string language)
		{
			if (string.IsNullOrEmpty(language))
				return DotNetLanguageType.CSharp;
			string lower = language.Trim().ToLowerInvariant();
			if (lower == "vb" || lower == "visualbasic" || lower == "vbscript" || lower == "basic")
				return DotNetLanguageType.Basic;
			if (lower.IndexOf("javascript", StringComparison.Ordinal) >= 0 || lower == "jscript" || lower == "js")
				return DotNetLanguageType.JavaScript;
			return DotNetLanguageType.CSharp;
		}

		/// <summary>
		/// Hands server code to the C# or Visual Basic parser of the language service; the code's
		/// elements become the embedding's nodes. Without a language service (or a parser for the
		/// language) the embedding keeps only its ranges.
		/// </summary>
		void ParseServerCode(HtmlElement embedding, int start, int end, DotNetLanguageType language)
		{
			if (!ParserServices.HasLanguageService)
				return;
			ParserBase parser = ParserServices.LanguageService.GetParserFromLanguageID(language == DotNetLanguageType.Basic ? STR_Basic : STR_CSharp);
			if (parser == null)
				return;
			LanguageElement result = _Map.ParseEmbedded(parser, embedding, start, end);
			if (result == null || result == embedding || result.Parent != null)
				return;
			List<LanguageElement> nodes = new List<LanguageElement>();
			foreach (LanguageElement node in result.Nodes)
				nodes.Add(node);
			foreach (LanguageElement node in nodes)
			{
				result.RemoveNode(node);
				embedding.AddNode(node);
			}
		}
		#endregion
	}
}
