using System;
using System.Collections.Generic;
using System.Globalization;
using ExCSS;

namespace DevExpress.CodeRush.StructuralParser.Css
{
	/// <summary>
	/// The parser of style sheets (.css files and &lt;style&gt; blocks). ExCSS reads the rules
	/// and where each stands; the selectors and the declarations (as written, shorthands kept)
	/// are read from each rule's text, so that every selector, property and value gets its range.
	/// The style sheet is one CssStyleSheet node whose nodes are the rules.
	/// </summary>
	public class CssParser : ParserBase
	{
		SourceTextMap _Map;

		public override string Language { get { return "CSS"; } }

		public override bool SupportsFileExtension(string fileExtension)
		{
			return string.Equals(fileExtension, ".css", StringComparison.OrdinalIgnoreCase);
		}

		protected override LanguageElement DoParse(ParserContext parserContext, ISourceReader reader)
		{
			LanguageElement root = parserContext.Context;
			_Map = SourceTextMap.Read(reader ?? parserContext.SourceReader);
			StylesheetParser parser = new StylesheetParser(true, true, true, true, true, true, true);
			Stylesheet sheet = parser.Parse(_Map.Text);
			CssStyleSheet styleSheet = new CssStyleSheet();
			styleSheet.SetRange(_Map.GetRange(0, _Map.Text.Length));
			root.AddNode(styleSheet);
			foreach (IStylesheetNode node in sheet.Children)
				AddRule(styleSheet, node);
			if (root is SourceFile)
				root.SetRange(styleSheet.Range);
			return root;
		}

		void AddRule(LanguageElement parent, IStylesheetNode node)
		{
			StylesheetNode source = node as StylesheetNode;
			if (source == null || source.StylesheetText == null || !(node is IRule))
				return;
			int start = Math.Max(0, source.StylesheetText.Range.Start.Position - 1);
			int end = Math.Min(_Map.Text.Length, source.StylesheetText.Range.End.Position);
			BaseCssElement element = null;
			if (node is IStyleRule)
				element = ReadStyleRule(start, end);
			else if (node is IPageRule)
			{
				CssPageStyle page = new CssPageStyle();
				int brace = _Map.Find('{', start);
				foreach (CssPropertyDeclaration property in ReadDeclarations(brace + 1, FindClose(brace, end)))
					page.AddProperty(property);
				element = page;
			}
			else if (node is IMediaRule)
			{
				CssMediaDirective media = new CssMediaDirective();
				int brace = _Map.Find('{', start);
				foreach (string type in _Map.Substring(start + "@media".Length, brace).Split(','))
					if (type.Trim().Length > 0)
						media.MediaTypes.Add(type.Trim());
				media.SetRange(_Map.GetRange(start, end));
				parent.AddNode(media);
				foreach (IStylesheetNode child in node.Children)
					AddRule(media, child);
				return;
			}
			else if (node is IImportRule)
				element = ReadImport(start, end);
			else if (node is ICharsetRule)
				element = new CssCharsetDeclaration(_Map.Substring(start + "@charset".Length, end).Trim().TrimEnd(';').Trim().Trim('"', '\''));
			if (element == null)
				return;
			element.SetRange(_Map.GetRange(start, end));
			parent.AddNode(element);
		}

		CssStyleRule ReadStyleRule(int start, int end)
		{
			CssStyleRule rule = new CssStyleRule();
			int brace = _Map.Find('{', start);
			int selectorStart = start;
			for (int index = start; index <= brace; index++)
			{
				if (index < brace && _Map.Text[index] != ',')
					continue;
				CssSelector selector = ReadSelector(selectorStart, index);
				if (selector != null)
					rule.AddSelector(selector);
				selectorStart = index + 1;
			}
			rule.Name = _Map.Substring(start, brace).Trim();
			foreach (CssPropertyDeclaration property in ReadDeclarations(brace + 1, FindClose(brace, end)))
				rule.AddProperty(property);
			return rule;
		}

		/// <summary>
		/// One selector of a rule's list: its simple selectors (across combinators) chained as
		/// child selectors of the first.
		/// </summary>
		CssSelector ReadSelector(int start, int end)
		{
			CssSelector first = null;
			CssSelector last = null;
			int index = _Map.SkipWhiteSpace(start);
			while (index < end)
			{
				char c = _Map.Text[index];
				if (char.IsWhiteSpace(c) || c == '>' || c == '+' || c == '~')
				{
					index++;
					continue;
				}
				int partEnd;
				CssSelector part = ReadSimpleSelector(index, end, out partEnd);
				part.SetRange(_Map.GetRange(index, partEnd));
				// a class's or an id's name follows its '.' or '#'
				if (part.SelectorType == CssSelectorType.Class || part.SelectorType == CssSelectorType.Hash)
					part.SetNameRange(_Map.GetRange(index + 1, partEnd));
				// a tag's class (div.name) is named after its dot
				else if (part.SelectorType == CssSelectorType.TagAndClass)
					part.SetNameRange(_Map.GetRange(index + part.Name.IndexOf('.') + 1, partEnd));
				if (first == null)
					first = part;
				else
					last.SetChildSelector(part);
				last = part;
				index = Math.Max(partEnd, index + 1);
			}
			if (first != null)
				first.SetRange(new SourceRange(first.Range.Start, last.Range.End));
			return first;
		}

		CssSelector ReadSimpleSelector(int start, int end, out int partEnd)
		{
			string text = _Map.Text;
			char c = text[start];
			if (c == '[')
			{
				partEnd = Math.Min(_Map.Find(']', start) + 1, end);
				return ReadAttributeSelector(_Map.Substring(start + 1, partEnd - 1));
			}
			int nameStart = c == '.' || c == '#' ? start + 1 : c == ':' ? (start + 1 < end && text[start + 1] == ':' ? start + 2 : start + 1) : start;
			partEnd = nameStart;
			while (partEnd < end && (char.IsLetterOrDigit(text[partEnd]) || text[partEnd] == '-' || text[partEnd] == '_' || (text[partEnd] == '*' && partEnd == nameStart)))
				partEnd++;
			string name = _Map.Substring(nameStart, partEnd);
			if (c == '.')
				return new CssSelector(name, CssSelectorType.Class);
			if (c == '#')
				return new CssSelector(name, CssSelectorType.Hash);
			if (c != ':')
			{
				if (partEnd == start)
					partEnd = start + 1;
				if (name.Length > 0 && name != "*" && partEnd + 1 < end && text[partEnd] == '.')
				{
					// A tag with a class (div.name) is one selector, named as written.
					partEnd++;
					while (partEnd < end && (char.IsLetterOrDigit(text[partEnd]) || text[partEnd] == '-' || text[partEnd] == '_'))
						partEnd++;
					return new CssSelector(_Map.Substring(start, partEnd), CssSelectorType.TagAndClass);
				}
				return new CssSelector(name, CssSelectorType.Element);
			}
			CssPseudoSelector pseudo;
			if (partEnd < end && text[partEnd] == '(')
			{
				int close = Math.Min(_Map.Find(')', partEnd), end);
				pseudo = new CssPseudoFunctionSelector { Param = _Map.Substring(partEnd + 1, close).Trim() };
				partEnd = Math.Min(close + 1, end);
			}
			else
				pseudo = new CssPseudoSelector();
			pseudo.Name = name;
			pseudo.PseudoClassType = GetPseudoClassType(name);
			return pseudo;
		}

		static CssAttributeSelector ReadAttributeSelector(string text)
		{
			CssAttributeSelector selector = new CssAttributeSelector();
			string[] operators = { "~=", "|=", "^=", "$=", "*=", "=" };
			AttributeSelectorEqualityType[] types = { AttributeSelectorEqualityType.Includes, AttributeSelectorEqualityType.DashMatch, AttributeSelectorEqualityType.PrefixMatch, AttributeSelectorEqualityType.SuffixMatch, AttributeSelectorEqualityType.SubstringMatch, AttributeSelectorEqualityType.Equals };
			selector.Name = text.Trim();
			for (int i = 0; i < operators.Length; i++)
			{
				int index = text.IndexOf(operators[i], StringComparison.Ordinal);
				if (index < 0)
					continue;
				selector.Name = text.Substring(0, index).Trim();
				string value = text.Substring(index + operators[i].Length).Trim();
				selector.IsStringValue = value.Length > 1 && (value[0] == '"' || value[0] == '\'');
				selector.Value = selector.IsStringValue ? value.Substring(1, value.Length - 2) : value;
				selector.EqualityType = types[i];
				break;
			}
			return selector;
		}

		static CssPseudoClassType GetPseudoClassType(string name)
		{
			switch (name.ToLowerInvariant())
			{
				case "link": return CssPseudoClassType.Link;
				case "visited": return CssPseudoClassType.Visited;
				case "hover": return CssPseudoClassType.Hover;
				case "active": return CssPseudoClassType.Active;
				case "focus": return CssPseudoClassType.Focus;
				case "first-child": return CssPseudoClassType.FirstChild;
				case "lang": return CssPseudoClassType.Lang;
				case "first-line": return CssPseudoClassType.FirstLine;
				case "first-letter": return CssPseudoClassType.FirstLetter;
				case "before": return CssPseudoClassType.Before;
				case "after": return CssPseudoClassType.After;
				default: return CssPseudoClassType.Unknown;
			}
		}

		CssImportDirective ReadImport(int start, int end)
		{
			CssImportDirective directive = new CssImportDirective();
			string text = _Map.Substring(start + "@import".Length, end).Trim().TrimEnd(';').Trim();
			int sourceEnd;
			if (text.StartsWith("url(", StringComparison.OrdinalIgnoreCase))
			{
				sourceEnd = text.IndexOf(')');
				sourceEnd = sourceEnd < 0 ? text.Length : sourceEnd + 1;
				directive.Source = text.Substring(4, Math.Max(0, sourceEnd - 5)).Trim().Trim('"', '\'');
			}
			else
			{
				sourceEnd = text.Length > 0 && (text[0] == '"' || text[0] == '\'') ? text.IndexOf(text[0], 1) + 1 : text.IndexOf(' ');
				if (sourceEnd <= 0)
					sourceEnd = text.Length;
				directive.Source = text.Substring(0, sourceEnd).Trim('"', '\'');
			}
			foreach (string type in text.Substring(sourceEnd).Split(','))
				if (type.Trim().Length > 0)
					directive.SupportedMediaTypes.Add(type.Trim());
			return directive;
		}

		/// <summary>The index of the '}' that closes the block opened at brace, or end.</summary>
		int FindClose(int brace, int end)
		{
			int close = end;
			while (close > brace + 1 && _Map.Text[close - 1] != '}')
				close--;
			return close > brace + 1 ? close - 1 : end;
		}

		#region Declarations
		/// <summary>name: values [!important]; ... between start and end (comments and strings skipped).</summary>
		/// <summary>
		/// The declarations of an inline style (a style attribute's value: "color: red; margin: 0"),
		/// with their ranges where the text stands, from <paramref name="start"/>.
		/// </summary>
		public CssPropertyDeclarationCollection ParseDeclarations(string text, SourcePoint start)
		{
			_Map = new SourceTextMap(text ?? string.Empty, start.Line, start.Offset);
			CssPropertyDeclarationCollection result = new CssPropertyDeclarationCollection();
			foreach (CssPropertyDeclaration property in ReadDeclarations(0, _Map.Text.Length))
				result.Add(property);
			return result;
		}

		List<CssPropertyDeclaration> ReadDeclarations(int start, int end)
		{
			List<CssPropertyDeclaration> result = new List<CssPropertyDeclaration>();
			int index = start;
			while (index < end)
			{
				index = SkipSpaceAndComments(index, end);
				if (index >= end)
					break;
				if (_Map.Text[index] == ';')
				{
					index++;
					continue;
				}
				int declarationEnd = FindDeclarationEnd(index, end);
				CssPropertyDeclaration property = ReadDeclaration(index, declarationEnd);
				if (property != null)
					result.Add(property);
				index = declarationEnd + 1;
			}
			return result;
		}

		CssPropertyDeclaration ReadDeclaration(int start, int end)
		{
			string text = _Map.Text;
			int nameEnd = start;
			while (nameEnd < end && text[nameEnd] != ':' && text[nameEnd] != '=' && !char.IsWhiteSpace(text[nameEnd]))
				nameEnd++;
			int separator = SkipSpaceAndComments(nameEnd, end);
			if (nameEnd == start || separator >= end)
				return null;
			CssPropertyDeclaration property = new CssPropertyDeclaration(_Map.Substring(start, nameEnd));
			property.IsEqual = text[separator] == '=';
			property.SetNameRange(_Map.GetRange(start, nameEnd));
			int valuesEnd = end;
			while (valuesEnd > separator && char.IsWhiteSpace(text[valuesEnd - 1]))
				valuesEnd--;
			int important = valuesEnd > separator + 1 ? text.LastIndexOf("!important", valuesEnd - 1, valuesEnd - separator, StringComparison.OrdinalIgnoreCase) : -1;
			if (important > separator && important + "!important".Length == valuesEnd)
			{
				property.IsImportant = true;
				valuesEnd = important;
			}
			foreach (BaseCssElement value in ReadTerms(separator + 1, valuesEnd))
				property.AddValue(value);
			int rangeEnd = end < text.Length && text[end] == ';' ? end + 1 : valuesEnd + (property.IsImportant ? "!important".Length : 0);
			property.SetRange(_Map.GetRange(start, rangeEnd));
			return property;
		}

		/// <summary>The terms of a value: numbers with units, colors, strings, url(), functions and identifiers.</summary>
		List<BaseCssElement> ReadTerms(int start, int end)
		{
			List<BaseCssElement> result = new List<BaseCssElement>();
			string text = _Map.Text;
			ExpressionDelimiter delimiter = ExpressionDelimiter.None;
			int index = start;
			while (true)
			{
				index = SkipSpaceAndComments(index, end);
				if (index >= end)
					break;
				char c = text[index];
				if (c == ',' || c == '/')
				{
					delimiter = c == ',' ? ExpressionDelimiter.Comma : ExpressionDelimiter.Slash;
					index++;
					continue;
				}
				PrecedingSign sign = PrecedingSign.None;
				int termStart = index;
				if ((c == '-' || c == '+') && index + 1 < end && (char.IsDigit(text[index + 1]) || text[index + 1] == '.'))
				{
					sign = c == '-' ? PrecedingSign.Minus : PrecedingSign.Plus;
					index++;
				}
				int termEnd;
				CssTerm term = ReadTerm(index, end, out termEnd);
				term.Sign = sign;
				term.Delimiter = delimiter;
				term.SetRange(_Map.GetRange(termStart, termEnd));
				result.Add(term);
				delimiter = ExpressionDelimiter.None;
				index = Math.Max(termEnd, index + 1);
			}
			return result;
		}

		CssTerm ReadTerm(int start, int end, out int termEnd)
		{
			string text = _Map.Text;
			char c = text[start];
			if (c == '"' || c == '\'')
			{
				termEnd = Math.Min(_Map.Find(c, start + 1) + 1, end);
				return new CssStringLiteral { Name = _Map.Substring(start, termEnd), Value = _Map.Substring(start + 1, termEnd - 1) };
			}
			if (c == '#')
			{
				termEnd = start + 1;
				while (termEnd < end && char.IsLetterOrDigit(text[termEnd]))
					termEnd++;
				return new CssColorReference(_Map.Substring(start, termEnd));
			}
			if (char.IsDigit(c) || c == '.')
				return ReadNumber(start, end, out termEnd);
			termEnd = start;
			while (termEnd < end && (char.IsLetterOrDigit(text[termEnd]) || text[termEnd] == '-' || text[termEnd] == '_'))
				termEnd++;
			if (termEnd == start)
				termEnd = start + 1;
			string name = _Map.Substring(start, termEnd);
			if (termEnd < end && text[termEnd] == '(')
			{
				int close = FindParenClose(termEnd, end);
				if (string.Equals(name, "url", StringComparison.OrdinalIgnoreCase))
				{
					termEnd = Math.Min(close + 1, end);
					return new CssURIReference { Name = _Map.Substring(start, termEnd), URI = _Map.Substring(start + 4, close).Trim().Trim('"', '\'') };
				}
				CssFunctionReference function = new CssFunctionReference(name);
				foreach (BaseCssElement parameter in ReadTerms(termEnd + 1, close))
					function.AddParameter(parameter);
				termEnd = Math.Min(close + 1, end);
				return function;
			}
			return new CssIdentifierReference(name);
		}

		CssTerm ReadNumber(int start, int end, out int termEnd)
		{
			string text = _Map.Text;
			termEnd = start;
			while (termEnd < end && (char.IsDigit(text[termEnd]) || text[termEnd] == '.'))
				termEnd++;
			double number;
			double.TryParse(_Map.Substring(start, termEnd), NumberStyles.Float, CultureInfo.InvariantCulture, out number);
			int unitStart = termEnd;
			while (termEnd < end && (char.IsLetter(text[termEnd]) || text[termEnd] == '%'))
				termEnd++;
			string unit = _Map.Substring(unitStart, termEnd);
			CssNumberLiteral literal = CreateNumber(unit);
			literal.Name = _Map.Substring(start, termEnd);
			literal.Value = number;
			return literal;
		}

		static CssNumberLiteral CreateNumber(string unit)
		{
			switch (unit.ToLowerInvariant())
			{
				case "": return new CssNumberLiteral();
				case "%": return new CssPercentLiteral();
				case "px": return new CssLengthLiteral { Unit = CssMeasureUnit.px };
				case "em": return new CssLengthLiteral { Unit = CssMeasureUnit.em };
				case "ex": return new CssLengthLiteral { Unit = CssMeasureUnit.ex };
				case "in": return new CssLengthLiteral { Unit = CssMeasureUnit.@in };
				case "cm": return new CssLengthLiteral { Unit = CssMeasureUnit.cm };
				case "mm": return new CssLengthLiteral { Unit = CssMeasureUnit.mm };
				case "pt": return new CssLengthLiteral { Unit = CssMeasureUnit.pt };
				case "pc": return new CssLengthLiteral { Unit = CssMeasureUnit.pc };
				case "deg": return new CssAngleLiteral { Unit = CssMeasureUnit.deg };
				case "rad": return new CssAngleLiteral { Unit = CssMeasureUnit.rad };
				case "grad": return new CssAngleLiteral { Unit = CssMeasureUnit.grad };
				case "ms": return new CssTimeLiteral { Unit = CssMeasureUnit.ms };
				case "s": return new CssTimeLiteral { Unit = CssMeasureUnit.s };
				case "hz": return new CssFrequencyLiteral { Unit = CssMeasureUnit.Hz };
				case "khz": return new CssFrequencyLiteral { Unit = CssMeasureUnit.kHz };
				default: return new CssLengthLiteral();
			}
		}

		int FindParenClose(int open, int end)
		{
			int depth = 0;
			for (int index = open; index < end; index++)
			{
				char c = _Map.Text[index];
				if (c == '"' || c == '\'')
					index = Math.Min(_Map.Find(c, index + 1), end);
				else if (c == '(')
					depth++;
				else if (c == ')' && --depth == 0)
					return index;
			}
			return end;
		}

		int FindDeclarationEnd(int start, int end)
		{
			int depth = 0;
			for (int index = start; index < end; index++)
			{
				char c = _Map.Text[index];
				if (c == '"' || c == '\'')
					index = Math.Min(_Map.Find(c, index + 1), end);
				else if (c == '(')
					depth++;
				else if (c == ')')
					depth--;
				else if (c == ';' && depth <= 0)
					return index;
				else if (_Map.At(index, "/*"))
					index = Math.Min(_Map.Find("*/", index + 2) + 1, end);
			}
			return end;
		}

		int SkipSpaceAndComments(int index, int end)
		{
			while (index < end)
			{
				if (char.IsWhiteSpace(_Map.Text[index]))
					index++;
				else if (_Map.At(index, "/*"))
					index = Math.Min(_Map.Find("*/", index + 2) + 2, end);
				else
					break;
			}
			return index;
		}
		#endregion
	}
}
