using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeAnalysis.Xaml.Markup {
	/// <summary>
	/// An element of a XAML document: its start tag's span in the text and the spans of its name (in the start tag
	/// and, when it has one, in the end tag), with its child elements.
	/// </summary>
	public class MarkupElement {
		readonly List<MarkupElement> children = new List<MarkupElement>();

		MarkupElement(string documentText, XElement element, MarkupElement parent) {
			DocumentText = documentText;
			Name = element.Name.LocalName;
			Parent = parent;
		}

		public string Name { get; }
		public MarkupElement Parent { get; }
		public IReadOnlyList<MarkupElement> Children => children;
		/// <summary>The text of the whole document the element is in.</summary>
		public string DocumentText { get; }
		/// <summary>The start tag, from its '&lt;' to its '&gt;'.</summary>
		public TextSpan StartTagSpan { get; private set; }
		public TextSpan[] NameSpans { get; private set; }

		/// <summary>The root element of the document read with line information; null for an empty one.</summary>
		internal static MarkupElement Create(string text, XDocument document) {
			if (document?.Root == null)
				return null;
			SourceText source = SourceText.From(text);
			return Create(text, source, document.Root, null);
		}
		static MarkupElement Create(string text, SourceText source, XElement element, MarkupElement parent) {
			var result = new MarkupElement(text, element, parent);
			var lineInfo = (IXmlLineInfo)element;
			// The reader's position is that of the name (1-based line and column); the '<' stands before it.
			int nameStart = source.Lines[lineInfo.LineNumber - 1].Start + lineInfo.LinePosition - 1;
			int nameEnd = nameStart;
			while (nameEnd < text.Length && !char.IsWhiteSpace(text[nameEnd]) && text[nameEnd] != '>' && text[nameEnd] != '/')
				nameEnd++;
			string qualifiedName = text.Substring(nameStart, nameEnd - nameStart);
			int tagEnd = FindTagEnd(text, nameStart);
			result.StartTagSpan = TextSpan.FromBounds(nameStart - 1, tagEnd);
			var nameSpans = new List<TextSpan> { new TextSpan(nameStart, qualifiedName.Length) };
			foreach (XElement child in element.Elements())
				result.children.Add(Create(text, source, child, result));
			if (tagEnd >= 2 && text[tagEnd - 2] != '/') {
				int searchFrom = result.children.Count > 0 ? result.children.Last().EndOfElement : tagEnd;
				int endTag = text.IndexOf("</" + qualifiedName, searchFrom, System.StringComparison.Ordinal);
				if (endTag >= 0) {
					nameSpans.Add(new TextSpan(endTag + 2, qualifiedName.Length));
					result.EndOfElement = FindTagEnd(text, endTag + 2);
				}
			}
			if (result.EndOfElement == 0)
				result.EndOfElement = tagEnd;
			result.NameSpans = nameSpans.ToArray();
			return result;
		}
		int EndOfElement { get; set; }
		static int FindTagEnd(string text, int from) {
			char quote = '\0';
			for (int i = from; i < text.Length; i++) {
				char c = text[i];
				if (quote != '\0') {
					if (c == quote)
						quote = '\0';
				}
				else if (c == '"' || c == '\'')
					quote = c;
				else if (c == '>')
					return i + 1;
			}
			return text.Length;
		}
		/// <summary>The innermost element whose start tag holds the span; null when the span is in no start tag.</summary>
		public MarkupElement FindElement(TextSpan span) {
			foreach (MarkupElement child in children) {
				MarkupElement found = child.FindElement(span);
				if (found != null)
					return found;
			}
			if (StartTagSpan.Contains(span) || NameSpans.Any(n => n.Contains(span)))
				return this;
			return null;
		}
	}
}
