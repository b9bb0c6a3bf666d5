// Stand-in for the control suite's syntax editor (no registry serves it): a language read from a
// plain XML syntax file (styles, blocks, scopes, patterns), a document of text lines with a parser
// that finds the language's scopes in them, and a SyntaxBoxControl over the Windows Forms RichTextBox
// that shows the document coloured by those scopes. Only the members the parts call.
//
// Syntax file format (what SyntaxLoader reads):
//   <Language Name="C#">
//     <Style Name="CS Comment" ForeColor="Green" Bold="false" />
//     <Block Name="Code" Style="CS Code" MultiLine="true">            the language's main block
//       <Block Name="Comment" Style="CS Comment" MultiLine="true">    a child block, opened by its scopes
//         <Scope Start="/*" End="*/" Style="CS Comment" StartEscape="" EndEscape="" />
//       </Block>
//     </Block>
//   </Language>
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using DevExpress.ZenmeRix.Controls.Rallador.SourceCode;

namespace DevExpress.ZenmeRix.Controls.Rallador.SourceCode {
	/// <summary>A named text style of a language: colour and weight.</summary>
	public class TextStyle {
		public string Name { get; set; }
		public Color ForeColor { get; set; } = Color.Black;
		public bool Bold { get; set; }
	}

	/// <summary>A piece of text to find in a line, plain or a regular expression; a match right after the escape text doesn't count.</summary>
	public class Pattern {
		public Pattern(string text, bool isComplex, bool isSeparator, bool isKeyword) : this(text, isComplex, isSeparator, isKeyword, string.Empty) { }
		public Pattern(string text, bool isComplex, bool isSeparator, bool isKeyword, string escapeChar) {
			StringPattern = text ?? string.Empty;
			IsComplex = isComplex;
			IsSeparator = isSeparator;
			IsKeyword = isKeyword;
			EscapeChar = escapeChar ?? string.Empty;
		}
		public string StringPattern { get; private set; }
		public bool IsComplex { get; private set; }
		public bool IsSeparator { get; private set; }
		public bool IsKeyword { get; private set; }
		public string EscapeChar { get; private set; }

		/// <summary>The first match at or after start as (index, length), or index -1.</summary>
		internal int Find(string line, int start, out int length) {
			length = 0;
			while(start <= line.Length && StringPattern.Length > 0) {
				int index;
				if(IsComplex) {
					Match match = Regex.Match(line.Substring(start), StringPattern);
					if(!match.Success || match.Length == 0) return -1;
					index = start + match.Index;
					length = match.Length;
				} else {
					index = line.IndexOf(StringPattern, start, StringComparison.Ordinal);
					if(index < 0) return -1;
					length = StringPattern.Length;
				}
				bool escaped = EscapeChar.Length > 0 && index >= EscapeChar.Length && string.CompareOrdinal(line, index - EscapeChar.Length, EscapeChar, 0, EscapeChar.Length) == 0;
				if(!escaped) return index;
				start = index + 1;
			}
			return -1;
		}
	}

	/// <summary>A span of text that a start pattern opens and one of the end patterns closes.</summary>
	public class Scope {
		public Pattern Start { get; set; }
		public List<Pattern> EndPatterns { get; } = new List<Pattern>();
		public TextStyle Style { get; set; }
	}

	/// <summary>A kind of block in a language: opened by its scope patterns, holding child blocks.</summary>
	public class BlockType {
		public string Name { get; set; }
		public bool MultiLine { get; set; }
		public TextStyle Style { get; set; }
		public List<Scope> ScopePatterns { get; } = new List<Scope>();
		public List<BlockType> ChildBlocks { get; } = new List<BlockType>();
	}

	/// <summary>A language as a syntax file describes it: its styles and its main block.</summary>
	public class Language {
		public string Name { get; set; }
		public BlockType MainBlock { get; set; } = new BlockType();
		public TextStyle[] Styles { get; set; } = new TextStyle[0];
	}

	/// <summary>Reads a language from a syntax file (format at the top of this file).</summary>
	public class SyntaxLoader {
		Dictionary<string, TextStyle> styles;

		public Language Load(string fileName) {
			XmlDocument xml = new XmlDocument();
			xml.Load(fileName);
			XmlElement root = xml.DocumentElement;
			Language language = new Language { Name = root.GetAttribute("Name") };
			styles = new Dictionary<string, TextStyle>(StringComparer.Ordinal);
			List<TextStyle> list = new List<TextStyle>();
			foreach(XmlElement element in root.SelectNodes("Style")) {
				TextStyle style = new TextStyle { Name = element.GetAttribute("Name"), Bold = IsTrue(element, "Bold") };
				string color = element.GetAttribute("ForeColor");
				if(color.Length > 0) style.ForeColor = ColorTranslator.FromHtml(color);
				list.Add(style);
				styles[style.Name] = style;
			}
			language.Styles = list.ToArray();
			XmlElement main = root.SelectSingleNode("Block") as XmlElement;
			if(main != null) language.MainBlock = ReadBlock(main);
			return language;
		}
		BlockType ReadBlock(XmlElement element) {
			BlockType block = new BlockType { Name = element.GetAttribute("Name"), MultiLine = IsTrue(element, "MultiLine"), Style = StyleOf(element) };
			foreach(XmlElement scopeElement in element.SelectNodes("Scope")) {
				Scope scope = new Scope { Style = StyleOf(scopeElement) ?? block.Style };
				scope.Start = new Pattern(scopeElement.GetAttribute("Start"), IsTrue(scopeElement, "Complex"), false, false, scopeElement.GetAttribute("StartEscape"));
				scope.EndPatterns.Add(new Pattern(scopeElement.GetAttribute("End"), IsTrue(scopeElement, "Complex"), false, false, scopeElement.GetAttribute("EndEscape")));
				block.ScopePatterns.Add(scope);
			}
			foreach(XmlElement child in element.SelectNodes("Block"))
				block.ChildBlocks.Add(ReadBlock(child));
			return block;
		}
		TextStyle StyleOf(XmlElement element) {
			TextStyle style;
			return styles.TryGetValue(element.GetAttribute("Style"), out style) ? style : null;
		}
		static bool IsTrue(XmlElement element, string name) {
			return string.Equals(element.GetAttribute(name), "true", StringComparison.OrdinalIgnoreCase);
		}
	}

	/// <summary>A place in a document: line and column, both from 0.</summary>
	public struct TextPoint {
		public TextPoint(int line, int column) { Line = line; Column = column; }
		public int Line { get; set; }
		public int Column { get; set; }
	}

	/// <summary>A run of text in one line that a language's scope colours.</summary>
	internal class StyledSpan {
		public StyledSpan(int line, int start, int length, TextStyle style) { Line = line; Start = start; Length = length; Style = style; }
		public int Line { get; private set; }
		public int Start { get; private set; }
		public int Length { get; private set; }
		public TextStyle Style { get; private set; }
	}

	/// <summary>Finds the scopes of the main block's child blocks in a document's lines.</summary>
	public class Parser {
		public Language Language { get; private set; }
		internal event EventHandler LanguageChanged;

		public void Init(Language language) {
			Language = language;
			if(LanguageChanged != null) LanguageChanged(this, EventArgs.Empty);
		}

		/// <summary>The styled runs of the lines; a multi-line block left open goes on into the next lines.</summary>
		internal List<StyledSpan> Parse(string[] lines) {
			List<StyledSpan> spans = new List<StyledSpan>();
			if(Language == null || Language.MainBlock == null) return spans;
			Scope open = null;
			BlockType openBlock = null;
			for(int i = 0; i < lines.Length; i++) {
				string line = lines[i];
				int pos = 0;
				while(pos <= line.Length) {
					int start = pos, startLength = 0;
					if(open == null) {
						BlockType block;
						open = FindStart(line, pos, out start, out startLength, out block);
						if(open == null) break;
						openBlock = block;
					}
					int endLength;
					int end = FindEnd(open, line, start + startLength, out endLength);
					int stop = end < 0 ? line.Length : end + endLength;
					TextStyle style = open.Style ?? openBlock.Style;
					if(stop > start && style != null) spans.Add(new StyledSpan(i, start, stop - start, style));
					if(end < 0) {
						if(!openBlock.MultiLine) open = null;
						break;
					}
					open = null;
					pos = Math.Max(stop, pos + 1);
				}
			}
			return spans;
		}
		Scope FindStart(string line, int pos, out int index, out int length, out BlockType found) {
			index = -1; length = 0; found = null;
			Scope result = null;
			foreach(BlockType block in Language.MainBlock.ChildBlocks)
				foreach(Scope scope in block.ScopePatterns) {
					if(scope.Start == null) continue;
					int len, at = scope.Start.Find(line, pos, out len);
					if(at >= 0 && (index < 0 || at < index)) { index = at; length = len; result = scope; found = block; }
				}
			return result;
		}
		static int FindEnd(Scope scope, string line, int pos, out int length) {
			length = 0;
			int index = -1;
			foreach(Pattern pattern in scope.EndPatterns) {
				int len, at = pattern.Find(line, pos, out len);
				if(at >= 0 && (index < 0 || at < index)) { index = at; length = len; }
			}
			return index;
		}
	}

	/// <summary>The text of a syntax box as lines, with the parser that colours them.</summary>
	public partial class SyntaxDocument {
		readonly List<string> lines = new List<string> { string.Empty };
		public SyntaxDocument() {
			Parser = new Parser();
			Parser.LanguageChanged += delegate { OnChange(); };
		}
		internal event EventHandler Change;
		public Parser Parser { get; private set; }
		public string[] Lines {
			get { return lines.ToArray(); }
			set { Text = string.Join("\n", value ?? new string[0]); }
		}
		public string Text {
			get { return string.Join(Environment.NewLine, lines); }
			set {
				lines.Clear();
				lines.AddRange((value ?? string.Empty).Replace("\r\n", "\n").Replace('\r', '\n').Split('\n'));
				OnChange();
			}
		}
		internal int Count { get { return lines.Count; } }
		internal string this[int line] { get { return lines[line]; } }

		/// <summary>Inserts text at column x of line y (both clipped to the document) and returns the point after it.
		/// The stand-in keeps no undo buffer, so storeUndo only names the caller's wish.</summary>
		public TextPoint InsertText(string text, int x, int y, bool storeUndo) {
			y = Math.Max(0, Math.Min(y, lines.Count - 1));
			string line = lines[y];
			x = Math.Max(0, Math.Min(x, line.Length));
			string[] parts = (text ?? string.Empty).Replace("\r\n", "\n").Split('\n');
			string tail = line.Substring(x);
			lines[y] = line.Substring(0, x) + parts[0];
			for(int i = 1; i < parts.Length; i++) lines.Insert(y + i, parts[i]);
			int lastLine = y + parts.Length - 1;
			int column = lines[lastLine].Length;
			lines[lastLine] += tail;
			OnChange();
			return new TextPoint(lastLine, column);
		}

		/// <summary>Removes the text from start up to (not including) end.</summary>
		internal void DeleteRange(TextPoint start, TextPoint end) {
			string head = lines[start.Line].Substring(0, Math.Min(start.Column, lines[start.Line].Length));
			string tail = lines[end.Line].Substring(Math.Min(end.Column, lines[end.Line].Length));
			lines.RemoveRange(start.Line + 1, end.Line - start.Line);
			lines[start.Line] = head + tail;
			OnChange();
		}
		void OnChange() {
			if(Change != null) Change(this, EventArgs.Empty);
		}
	}
}

namespace DevExpress.ZenmeRix.Controls.Rallador.Windows.Forms {
	/// <summary>A syntax editor over the Windows Forms rich text box: shows its document, coloured by the document's language.</summary>
	public partial class SyntaxBoxControl : RichTextBox {
		SyntaxDocument document;
		bool updating;
		Font boldFont;

		public SyntaxBoxControl() {
			AcceptsTab = true;
			WordWrap = false;
			Caret = new Caret(this);
			Selection = new Selection(this);
			Document = new SyntaxDocument();
		}
		public Caret Caret { get; private set; }
		public Selection Selection { get; private set; }
		public SyntaxDocument Document {
			get { return document; }
			set {
				if(document != null) document.Change -= OnDocumentChange;
				document = value ?? new SyntaxDocument();
				document.Change += OnDocumentChange;
				ShowDocument();
			}
		}

		/// <summary>The character index of a point, clipped to the text.</summary>
		internal int IndexOf(TextPoint point) {
			int line = Math.Max(0, Math.Min(point.Line, document.Count - 1));
			int first = GetFirstCharIndexFromLine(line);
			if(first < 0) first = TextLength;
			return Math.Min(first + Math.Max(0, Math.Min(point.Column, document[line].Length)), TextLength);
		}
		internal TextPoint PointOf(int index) {
			int line = GetLineFromCharIndex(index);
			return new TextPoint(line, index - GetFirstCharIndexFromLine(line));
		}

		protected override void OnTextChanged(EventArgs e) {
			// What the user types goes back into the document.
			if(!updating) {
				updating = true;
				try { document.Lines = base.Lines; } finally { updating = false; }
			}
			base.OnTextChanged(e);
		}
		void OnDocumentChange(object sender, EventArgs e) {
			if(!updating) ShowDocument();
		}
		void ShowDocument() {
			int selectionStart = SelectionStart;
			updating = true;
			try {
				string[] lines = document.Lines;
				base.Lines = lines;
				SelectAll();
				SelectionColor = ForeColor;
				SelectionFont = Font;
				if(boldFont == null || boldFont.FontFamily.Name != Font.FontFamily.Name || boldFont.Size != Font.Size) boldFont = new Font(Font, FontStyle.Bold);
				foreach(StyledSpan span in document.Parser.Parse(lines)) {
					Select(IndexOf(new TextPoint(span.Line, span.Start)), span.Length);
					SelectionColor = span.Style.ForeColor;
					SelectionFont = span.Style.Bold ? boldFont : Font;
				}
				Select(Math.Min(selectionStart, TextLength), 0);
			} finally { updating = false; }
		}
	}

	/// <summary>The caret of a syntax box, as a document point.</summary>
	public partial class Caret {
		readonly SyntaxBoxControl control;
		internal Caret(SyntaxBoxControl control) { this.control = control; }
		public TextPoint Position {
			get { return control.PointOf(control.SelectionStart); }
			set { control.Select(control.IndexOf(value), 0); }
		}
	}

	/// <summary>The selected text of a syntax box.</summary>
	public partial class Selection {
		readonly SyntaxBoxControl control;
		internal Selection(SyntaxBoxControl control) { this.control = control; }

		/// <summary>Removes the selected text from the document and leaves the caret where it began.</summary>
		public void Delete() {
			if(control.SelectionLength == 0) return;
			int start = control.SelectionStart;
			control.Document.DeleteRange(control.PointOf(start), control.PointOf(start + control.SelectionLength));
			control.Select(Math.Min(start, control.TextLength), 0);
		}
	}
}
