namespace DevExpress.Refactor.Core.ASP {
	using System;
	using System.Text;
	using DevExpress.CodeRush.Core;
	using DevExpress.CodeRush.StructuralParser;

	/// <summary>
	/// A CSS rule a style refactoring writes into the page's head: its selector (the style's name
	/// after its indicator, '.' for a class and '#' for an id, qualified by the element's tag when
	/// the options ask for it), its declarations (the inline style's value), and where it goes:
	/// at the end of the head's style block, or in a new style block at the end of the head.
	/// </summary>
	public abstract class StyleDefinition {
		protected StyleDefinition(TextDocument document, string styleName, string styleValue, string elementType, StyleScopesOptions options) {
			Document = document;
			StyleName = styleName ?? string.Empty;
			StyleValue = styleValue ?? string.Empty;
			ElementType = elementType ?? string.Empty;
			Options = options ?? StyleScopesOptions.Default;
		}

		public TextDocument Document { get; private set; }
		/// <summary>The name the rule selects by (without its indicator).</summary>
		public string StyleName { get; private set; }
		/// <summary>The declarations, as the inline style held them (name: value; ...).</summary>
		public string StyleValue { get; private set; }
		/// <summary>The tag of the element the style came from.</summary>
		public string ElementType { get; private set; }
		public StyleScopesOptions Options { get; private set; }
		/// <summary>'.' for a class rule, '#' for an id rule.</summary>
		public abstract char CssClassIndicator { get; }

		/// <summary>
		/// True when the selector carries the element's tag: a qualified scope and a plain HTML tag
		/// (server control tags such as asp:Button have no CSS element).
		/// </summary>
		protected virtual bool IsQualified {
			get {
				return Options.StyleScope == StyleScopes.Qualified && ElementType.Length > 0 && ElementType.IndexOf(':') < 0;
			}
		}
		/// <summary>The rule's selector: div.name or .name (div#name or #name for an id).</summary>
		public string Selector {
			get { return (IsQualified ? ElementType : string.Empty) + CssClassIndicator + StyleName; }
		}

		/// <summary>The declarations, one "name: value;" each, in the order the style held them.</summary>
		public string[] GetDeclarations() {
			string[] parts = StyleValue.Split(';');
			System.Collections.Generic.List<string> result = new System.Collections.Generic.List<string>();
			foreach (string part in parts) {
				string declaration = part.Trim();
				if (declaration.Length == 0)
					continue;
				int colon = declaration.IndexOf(':');
				if (colon > 0)
					declaration = declaration.Substring(0, colon).Trim() + ": " + declaration.Substring(colon + 1).Trim();
				result.Add(declaration + ";");
			}
			return result.ToArray();
		}

		/// <summary>The rule's text: its selector, and its declarations indented between braces.</summary>
		public string StyleCode {
			get {
				string eol = LineTerminator;
				StringBuilder code = new StringBuilder();
				code.Append(Selector).Append(eol).Append('{').Append(eol);
				foreach (string declaration in GetDeclarations())
					code.Append('\t').Append(declaration).Append(eol);
				code.Append('}').Append(eol);
				return code.ToString();
			}
		}

		static string LineTerminator {
			get {
				string eol = CodeRush.StrUtil == null ? null : CodeRush.StrUtil.LineTerminator;
				return string.IsNullOrEmpty(eol) ? Environment.NewLine : eol;
			}
		}

		/// <summary>The head of the document's page, or null.</summary>
		protected HtmlElement GetHeadElement() {
			SourceFile file = Document == null ? null : Document.FileNode as SourceFile;
			return file == null ? null : AspHelper.GetHeadElement(file);
		}
		/// <summary>The style block among the head's children the rule goes into, or null.</summary>
		protected static HtmlStyleDefinition GetStyleBlock(HtmlElement head) {
			if (head == null)
				return null;
			for (int i = 0; i < head.NodeCount; i++) {
				HtmlStyleDefinition style = head.Nodes[i] as HtmlStyleDefinition;
				if (style != null && !style.InnerRange.IsEmpty)
					return style;
			}
			return null;
		}

		/// <summary>Where the rule goes: before the end tag of the head's style block, else of the head.</summary>
		public SourcePoint PreviewPoint {
			get {
				HtmlElement head = GetHeadElement();
				if (head == null)
					return SourcePoint.Empty;
				HtmlStyleDefinition style = GetStyleBlock(head);
				if (style != null)
					return style.InnerRange.End;
				return head.InnerRange.IsEmpty ? SourcePoint.Empty : head.InnerRange.End;
			}
		}

		/// <summary>
		/// Writes the rule: at the end of the head's style block when it has one, else in a new
		/// style block at the end of the head, or in a new head after the html tag when the page
		/// has none. The rule starts a line of its own.
		/// </summary>
		public void Insert() {
			HtmlElement head = GetHeadElement();
			if (Document == null)
				return;
			string eol = LineTerminator;
			if (head == null) {
				HtmlElement html = AspHelper.GetHtmlElement(Document.FileNode);
				if (html != null && !html.InnerRange.IsEmpty)
					Document.InsertText(html.InnerRange.Start, eol + "<head>" + eol + "<style type=\"text/css\">" + eol + StyleCode + "</style>" + eol + "</head>");
				return;
			}
			HtmlStyleDefinition style = GetStyleBlock(head);
			SourcePoint point;
			string code;
			if (style != null) {
				point = style.InnerRange.End;
				code = StyleCode;
			}
			else {
				if (head.InnerRange.IsEmpty)
					return;
				point = head.InnerRange.End;
				code = "<style type=\"text/css\">" + eol + StyleCode + "</style>" + eol;
			}
			string line = Document.GetLine(point.Line) ?? string.Empty;
			int column = Math.Min(Math.Max(point.Offset - 1, 0), line.Length);
			if (line.Substring(0, column).Trim().Length > 0)
				code = eol + code;
			Document.InsertText(point, code);
		}

		public override string ToString() {
			return StyleCode;
		}
	}

	/// <summary>A class rule (.name, or tag.name when qualified).</summary>
	public class StyleClassDefinition : StyleDefinition {
		public StyleClassDefinition(TextDocument document, string styleName, string styleValue, string elementType, StyleScopesOptions options)
			: base(document, styleName, styleValue, elementType, options) { }
		public override char CssClassIndicator { get { return '.'; } }
	}

	/// <summary>An id rule (#name, or tag#name when qualified).</summary>
	public class StyleIDDefinition : StyleDefinition {
		public StyleIDDefinition(TextDocument document, string styleName, string styleValue, string elementType, StyleScopesOptions options)
			: base(document, styleName, styleValue, elementType, options) { }
		public override char CssClassIndicator { get { return '#'; } }
	}

	/// <summary>
	/// The class rule of a server control's CssClass: always universal (.name), since the
	/// control's tag is no CSS element.
	/// </summary>
	public class StyleCssClassDefinition : StyleDefinition {
		public StyleCssClassDefinition(TextDocument document, string styleName, string styleValue, string elementType)
			: base(document, styleName, styleValue, elementType, null) { }
		public override char CssClassIndicator { get { return '.'; } }
		protected override bool IsQualified { get { return false; } }
	}
}
