using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using DevExpress.CodeRush.StructuralParser.CodeStyle.Formatting;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// Collects the code a generator writes as tokens, each with the formatting that follows it
	/// (spaces, tabs, line breaks) and the indent level its line starts with; the tokens of each
	/// element are kept in their own list (see CodeGenTokens), so a formatter can change the spacing
	/// and line breaks before the text is put out. Flush writes the text to the underlying writer;
	/// every line but the first starts with the line prefix, then the indent.
	/// </summary>
	public partial class CodeWriter
	{
		readonly TextWriter _Writer;
		readonly CodeGenOptions _Options;
		readonly string _LinePrefix;
		CodeGenTokens _Root;
		FormattingElements _Leading;
		readonly Stack<CodeGenTokens> _Lists = new Stack<CodeGenTokens>();
		FormattingToken _LastTextToken;
		int _Indent;

		public CodeWriter(TextWriter writer, CodeGenOptions options, string linePrefix)
		{
			if (writer == null)
				throw new ArgumentNullException("writer");
			_Writer = writer;
			_Options = options ?? CodeGenOptions.Default;
			_LinePrefix = linePrefix ?? string.Empty;
			Reset();
		}
		public CodeWriter(CodeGenOptions options)
			: this(new StringWriter(new StringBuilder()), options, string.Empty)
		{
		}

		public CodeGenOptions Options { get { return _Options; } }
		public TextWriter Writer { get { return _Writer; } }
		/// <summary>The indent level of the lines written from now on.</summary>
		public int Indent
		{
			get { return _Indent; }
			set { _Indent = Math.Max(0, value); }
		}
		/// <summary>All tokens written since the last flush.</summary>
		public CodeGenTokens Tokens { get { return _Root; } }
		/// <summary>Gives the token type of a piece of text; null gives type 0 to every token.</summary>
		internal Func<string, int> TokenTypeResolver { get; set; }

		void Reset()
		{
			_Root = new CodeGenTokens(null);
			_Leading = new FormattingElements();
			_Lists.Clear();
			_Lists.Push(_Root);
			_LastTextToken = null;
		}

		public void IncreaseIndent()
		{
			_Indent++;
		}
		public void DecreaseIndent()
		{
			if (_Indent > 0)
				_Indent--;
		}

		/// <summary>
		/// Writes text: white space at its ends becomes formatting, line breaks inside it end the
		/// line, and the rest of each line is one token.
		/// </summary>
		public void Write(string text)
		{
			if (string.IsNullOrEmpty(text))
				return;
			string[] lines = text.Replace("\r\n", "\n").Split('\n');
			for (int i = 0; i < lines.Length; i++)
			{
				if (i > 0)
					WriteLine();
				WriteLinePart(lines[i]);
			}
		}
		public void Write(string format, params object[] args)
		{
			Write(args == null || args.Length == 0 ? format : string.Format(format, args));
		}
		/// <summary>Writes one token of the given type.</summary>
		public void WriteToken(int type, string text)
		{
			if (string.IsNullOrEmpty(text))
				return;
			FormattingToken token = new FormattingToken(type, text, CurrentList.Element, _Indent);
			CurrentList.Add(token);
			_LastTextToken = token;
		}
		public void WriteLine()
		{
			AddFormatting(FormattingElementType.EOL, 1);
		}
		public void WriteLine(string text)
		{
			Write(text);
			WriteLine();
		}
		public void WriteLine(string format, params object[] args)
		{
			Write(format, args);
			WriteLine();
		}

		void WriteLinePart(string line)
		{
			int start = 0;
			while (start < line.Length && (line[start] == ' ' || line[start] == '\t'))
				AddFormatting(line[start++] == ' ' ? FormattingElementType.WS : FormattingElementType.Tab, 1);
			int end = line.Length;
			while (end > start && (line[end - 1] == ' ' || line[end - 1] == '\t'))
				end--;
			if (end > start)
			{
				string text = line.Substring(start, end - start);
				WriteToken(TokenTypeResolver == null ? 0 : TokenTypeResolver(text), text);
			}
			for (int i = end; i < line.Length; i++)
				AddFormatting(line[i] == ' ' ? FormattingElementType.WS : FormattingElementType.Tab, 1);
		}

		/// <summary>
		/// Adds formatting after the last token written (before the first one at the start); each
		/// space, tab or line break is an element of its own, which a formatter can remove.
		/// </summary>
		void AddFormatting(FormattingElementType type, int count)
		{
			FormattingElements target = _LastTextToken == null ? _Leading : _LastTextToken.NewFormattingElements;
			for (int i = 0; i < count; i++)
				target.Add(new FormattingElement(type));
		}

		CodeGenTokens CurrentList { get { return _Lists.Peek(); } }

		/// <summary>Starts the token list of an element nested in the one being written.</summary>
		public void BeginElement(LanguageElement element)
		{
			CodeGenTokens tokens = new CodeGenTokens(element);
			CurrentList.Add(new FormattingToken(tokens, _Indent));
			_Lists.Push(tokens);
		}
		/// <summary>Ends the element started last and returns its tokens.</summary>
		public CodeGenTokens EndElement()
		{
			if (_Lists.Count <= 1)
				throw new InvalidOperationException("No element was started.");
			return _Lists.Pop();
		}

		/// <summary>Writes the collected tokens as text to the underlying writer and starts anew.</summary>
		public void Flush()
		{
			Renderer renderer = new Renderer(this);
			renderer.Add(_Leading);
			renderer.Add(_Root);
			Reset();
			_Writer.Flush();
		}

		/// <summary>The text of the collected tokens (GetText).</summary>
		public string Code { get { return GetText(); } }
		/// <summary>The text of the collected tokens, without flushing them.</summary>
		public string GetText()
		{
			StringWriter text = new StringWriter();
			Renderer renderer = new Renderer(this, text);
			renderer.Add(_Leading);
			renderer.Add(_Root);
			return text.ToString();
		}

		/// <summary>Puts tokens out: indent at the start of each line, spaces only between tokens on a line.</summary>
		class Renderer
		{
			readonly CodeWriter _Owner;
			readonly TextWriter _Out;
			bool _AtLineStart = true;
			bool _FirstLine = true;
			readonly StringBuilder _PendingSpace = new StringBuilder();

			public Renderer(CodeWriter owner)
				: this(owner, owner._Writer)
			{
			}
			public Renderer(CodeWriter owner, TextWriter output)
			{
				_Owner = owner;
				_Out = output;
			}

			public void Add(CodeGenTokens tokens)
			{
				foreach (FormattingToken token in tokens)
				{
					if (token.IsNested)
						Add(token.NestedTokens);
					else
						Add(token);
					Add(token.NewFormattingElements);
				}
			}
			void Add(FormattingToken token)
			{
				if (token.Value.Length == 0)
					return;
				if (_AtLineStart)
				{
					if (!_FirstLine)
						_Out.Write(_Owner._LinePrefix);
					for (int i = 0; i < token.Indent; i++)
						_Out.Write(_Owner._Options.IndentString);
				}
				else
					_Out.Write(_PendingSpace.ToString());
				_PendingSpace.Length = 0;
				_Out.Write(token.Value);
				_AtLineStart = false;
			}
			public void Add(FormattingElements elements)
			{
				foreach (IFormattingElement item in elements)
				{
					FormattingElement element = item as FormattingElement;
					if (element == null)
						continue;
					if (element.IsEol())
					{
						_Out.Write(element.ToString());
						_PendingSpace.Length = 0;
						_AtLineStart = true;
						_FirstLine = false;
					}
					else if (!_AtLineStart)
						_PendingSpace.Append(element.ToString());
				}
			}
		}
	}
}
