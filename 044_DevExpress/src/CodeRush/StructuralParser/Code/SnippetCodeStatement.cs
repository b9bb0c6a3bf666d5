using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// A statement given as code text (taken from a document, say): code generation writes the
	/// text as it is, with the language's statement terminator after it when AddTerminator is
	/// set, and inside a block of its own when NeedsBlock is set.
	/// </summary>
	[Serializable]
	public class SnippetCodeStatement : Statement, ISnippetCodeElement
	{
		string _Code;
		bool _AddTerminator;
		bool _NeedsBlock;

		public SnippetCodeStatement(string code)
			: this(code, false, false)
		{
		}
		public SnippetCodeStatement(string code, bool addTerminator)
			: this(code, addTerminator, false)
		{
		}
		public SnippetCodeStatement(string code, bool addTerminator, bool needsBlock)
		{
			_Code = code ?? string.Empty;
			_AddTerminator = addTerminator;
			_NeedsBlock = needsBlock;
		}

		public string Code
		{
			get { return _Code; }
			set { _Code = value ?? string.Empty; }
		}
		public bool AddTerminator
		{
			get { return _AddTerminator; }
			set { _AddTerminator = value; }
		}
		public bool NeedsBlock
		{
			get { return _NeedsBlock; }
			set { _NeedsBlock = value; }
		}

		protected internal override bool HasSameDataAs(LanguageElement other)
		{
			SnippetCodeStatement statement = (SnippetCodeStatement)other;
			return _Code == statement._Code && _AddTerminator == statement._AddTerminator && _NeedsBlock == statement._NeedsBlock;
		}
		public override string ToString()
		{
			return _Code;
		}
	}

	/// <summary>Several statements given as code text, written line by line.</summary>
	[Serializable]
	public class SnippetCodeStatementBlock : SnippetCodeStatement
	{
		public SnippetCodeStatementBlock(string code)
			: base(code)
		{
		}
		public SnippetCodeStatementBlock(string code, bool addTerminator)
			: base(code, addTerminator)
		{
		}
		public SnippetCodeStatementBlock(string code, bool addTerminator, bool needsBlock)
			: base(code, addTerminator, needsBlock)
		{
		}
	}
}
