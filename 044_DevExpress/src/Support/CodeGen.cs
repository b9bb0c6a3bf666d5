using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using DevExpress.CodeRush.StructuralParser.CodeStyle.Formatting;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// Generates a language's source text for elements; each language's generator derives from it
	/// (the parser services hand one out per language or file extension). It hands each element to
	/// the generator of its kind (expressions, members, statements, types, ...), which the language
	/// creates; the text goes through Code, which keeps the tokens of each element so that
	/// FormatTokens can lay them out before they are written.
	/// </summary>
	public abstract class CodeGen
	{
		CodeGenOptions _Options;
		CodeWriter _Code;
		ExpressionCodeGenBase _ExpressionGen;
		MemberCodeGenBase _MemberGen;
		StatementCodeGenBase _StatementGen;
		SupportElementCodeGenBase _SupportElementGen;
		TypeDeclarationCodeGenBase _TypeDeclarationGen;
		XmlCodeGenBase _XmlGen;
		NamespaceReferenceGenBase _NamespaceReferenceGen;
		NamespaceGenBase _NamespaceGen;
		SnippetCodeGenBase _SnippetGen;
		DirectiveCodeGenBase _DirectiveGen;
		TemplateCodeGenBase _TemplateGen;
		TemplateParameterCodeGenBase _TemplateParameterGen;
		HtmlXmlCodeGenBase _HtmlXmlGen;
		bool _GeneratorsCreated;
		readonly HashSet<LanguageElement> _Skipped = new HashSet<LanguageElement>();
		List<KeyValuePair<LanguageElement, CodeGenTokens>> _ToFormat = new List<KeyValuePair<LanguageElement, CodeGenTokens>>();
		int _Depth;

		protected CodeGen()
			: this(CodeGenOptions.Default)
		{
		}
		protected CodeGen(CodeGenOptions options)
		{
			_Options = options ?? CodeGenOptions.Default;
			_Code = CreateCodeWriter(new StringWriter(new StringBuilder()), string.Empty);
		}

		public CodeGenOptions Options
		{
			get { return _Options; }
			set { _Options = value ?? CodeGenOptions.Default; }
		}
		/// <summary>Where the code goes while it is generated.</summary>
		public CodeWriter Code
		{
			get { return _Code; }
			set
			{
				if (value == null)
					throw new ArgumentNullException("value");
				_Code = value;
				_Code.TokenTypeResolver = GetTokenType;
			}
		}
		/// <summary>Keep the formatting the elements came with where the generator can.</summary>
		public bool SaveFormat { get; set; }
		/// <summary>The code is written inside a support element (an attribute, a comment).</summary>
		public bool GeneratingInSupportElement { get; set; }
		/// <summary>Write the comments the elements' tokens hold.</summary>
		public bool GenCommentsFromToken { get; set; }

		#region Generators of each kind
		protected abstract ExpressionCodeGenBase CreateExpressionGen();
		protected abstract MemberCodeGenBase CreateMemberGen();
		protected abstract StatementCodeGenBase CreateStatementGen();
		protected abstract SupportElementCodeGenBase CreateSupportElementGen();
		protected abstract TypeDeclarationCodeGenBase CreateTypeDeclarationGen();
		protected abstract XmlCodeGenBase CreateXmlGen();
		protected abstract NamespaceReferenceGenBase CreateNamespaceReferenceGen();
		protected abstract NamespaceGenBase CreateNamespaceGen();
		protected abstract SnippetCodeGenBase CreateSnippetGen();
		protected abstract DirectiveCodeGenBase CreateDirectiveGen();
		protected abstract TemplateCodeGenBase CreateTemplateGen();
		protected abstract TemplateParameterCodeGenBase CreateTemplateParameterGen();
		protected abstract HtmlXmlCodeGenBase CreateHtmlXmlGen();

		void EnsureGenerators()
		{
			if (_GeneratorsCreated)
				return;
			_GeneratorsCreated = true;
			_ExpressionGen = CreateExpressionGen();
			_MemberGen = CreateMemberGen();
			_StatementGen = CreateStatementGen();
			_SupportElementGen = CreateSupportElementGen();
			_TypeDeclarationGen = CreateTypeDeclarationGen();
			_XmlGen = CreateXmlGen();
			_NamespaceReferenceGen = CreateNamespaceReferenceGen();
			_NamespaceGen = CreateNamespaceGen();
			_SnippetGen = CreateSnippetGen();
			_DirectiveGen = CreateDirectiveGen();
			_TemplateGen = CreateTemplateGen();
			_TemplateParameterGen = CreateTemplateParameterGen();
			_HtmlXmlGen = CreateHtmlXmlGen();
		}

		public ExpressionCodeGenBase ExpressionGen { get { EnsureGenerators(); return _ExpressionGen; } }
		public MemberCodeGenBase MemberGen { get { EnsureGenerators(); return _MemberGen; } }
		public StatementCodeGenBase StatementGen { get { EnsureGenerators(); return _StatementGen; } }
		public SupportElementCodeGenBase SupportElementGen { get { EnsureGenerators(); return _SupportElementGen; } }
		public TypeDeclarationCodeGenBase TypeDeclarationGen { get { EnsureGenerators(); return _TypeDeclarationGen; } }
		public XmlCodeGenBase XmlGen { get { EnsureGenerators(); return _XmlGen; } }
		public NamespaceReferenceGenBase NamespaceReferenceGen { get { EnsureGenerators(); return _NamespaceReferenceGen; } }
		public NamespaceGenBase NamespaceGen { get { EnsureGenerators(); return _NamespaceGen; } }
		public SnippetCodeGenBase SnippetGen { get { EnsureGenerators(); return _SnippetGen; } }
		public DirectiveCodeGenBase DirectiveGen { get { EnsureGenerators(); return _DirectiveGen; } }
		public TemplateCodeGenBase TemplateGen { get { EnsureGenerators(); return _TemplateGen; } }
		public TemplateParameterCodeGenBase TemplateParameterGen { get { EnsureGenerators(); return _TemplateParameterGen; } }
		public HtmlXmlCodeGenBase HtmlXmlGen { get { EnsureGenerators(); return _HtmlXmlGen; } }

		/// <summary>
		/// The generators in the order they are asked for an element: a kind that is also another
		/// kind (an accessor is a member, a delegate a type, a doc comment a comment) comes first.
		/// </summary>
		IEnumerable<LanguageElementCodeGenBase> Generators
		{
			get
			{
				EnsureGenerators();
				yield return _SnippetGen;
				yield return _XmlGen;
				yield return _TemplateGen;
				yield return _TemplateParameterGen;
				yield return _DirectiveGen;
				yield return _NamespaceReferenceGen;
				yield return _NamespaceGen;
				yield return _StatementGen;
				yield return _MemberGen;
				yield return _TypeDeclarationGen;
				yield return _ExpressionGen;
				yield return _SupportElementGen;
				yield return _HtmlXmlGen;
			}
		}
		#endregion

		#region Generating
		/// <summary>The code of the element.</summary>
		public virtual string GenerateCode(LanguageElement element)
		{
			return GenerateCode(element, 0);
		}
		/// <summary>
		/// The code of the element, to be inserted after precedingWhiteSpaceCount spaces: every
		/// line but the first starts with as many spaces.
		/// </summary>
		public string GenerateCode(LanguageElement element, int precedingWhiteSpaceCount)
		{
			return GenerateText(element, null, new string(' ', Math.Max(0, precedingWhiteSpaceCount)), 0);
		}
		/// <summary>The code of the element; with calculateIndent, every line is indented as deep as the element stands in its tree.</summary>
		public string GenerateCode(LanguageElement element, bool calculateIndent)
		{
			return GenerateText(element, null, string.Empty, calculateIndent ? GetIndentLevel(element) : 0);
		}
		/// <summary>
		/// Writes the element's code to the writer (the current one when it is Code); called
		/// outside any generation, the text goes out to the writer's TextWriter.
		/// </summary>
		public void GenerateCode(CodeWriter code, LanguageElement element)
		{
			if (code == null || element == null)
				return;
			CodeWriter previous = _Code;
			if (code != previous)
				Code = code;
			try
			{
				GenerateElement(element);
				if (_Depth == 0)
					code.Flush();
			}
			finally
			{
				if (code != previous)
					_Code = previous;
			}
		}
		/// <summary>The code of the element, written by the given generator of its kind.</summary>
		internal string GenerateCode(LanguageElement element, LanguageElementCodeGenBase generator)
		{
			return GenerateText(element, generator, string.Empty, 0);
		}

		string GenerateText(LanguageElement element, LanguageElementCodeGenBase generator, string linePrefix, int indent)
		{
			if (element == null)
				return string.Empty;
			CodeWriter previous = _Code;
			List<KeyValuePair<LanguageElement, CodeGenTokens>> previousToFormat = _ToFormat;
			int previousDepth = _Depth;
			StringWriter text = new StringWriter(new StringBuilder());
			Code = CreateCodeWriter(text, linePrefix);
			_Code.Indent = indent;
			_ToFormat = new List<KeyValuePair<LanguageElement, CodeGenTokens>>();
			_Depth = 0;
			try
			{
				// Through the language's own GenerateElement when no generator is named.
				if (generator == null)
					GenerateElement(element);
				else
					GenerateElement(element, generator);
				_Code.Flush();
				return text.ToString();
			}
			finally
			{
				_Code = previous;
				_ToFormat = previousToFormat;
				_Depth = previousDepth;
				if (_Depth == 0)
					_Skipped.Clear();
			}
		}
		CodeWriter CreateCodeWriter(TextWriter writer, string linePrefix)
		{
			CodeWriter code = new CodeWriter(writer, _Options, linePrefix);
			code.TokenTypeResolver = GetTokenType;
			return code;
		}

		/// <summary>The number of enclosing elements whose children are indented.</summary>
		protected virtual int GetIndentLevel(LanguageElement element)
		{
			int level = 0;
			if (element == null)
				return level;
			for (LanguageElement parent = element.Parent; parent != null; parent = parent.Parent)
				if (parent is Namespace || parent is TypeDeclaration || parent is Member || parent is ParentingStatement)
					level++;
			return level;
		}

		/// <summary>
		/// Writes the element: its tokens form a list of their own, laid out by FormatTokens once
		/// the outermost element is written.
		/// </summary>
		public virtual void GenerateElement(LanguageElement element)
		{
			GenerateElement(element, null);
		}
		void GenerateElement(LanguageElement element, LanguageElementCodeGenBase generator)
		{
			if (element == null || element.IsRemoved)
				return;
			CodeWriter code = _Code;
			code.BeginElement(element);
			CodeGenTokens tokens;
			_Depth++;
			try
			{
				if (generator == null || !generator.GenerateElement(element))
					Dispatch(element);
			}
			finally
			{
				_Depth--;
				tokens = code.EndElement();
			}
			element.NewTokens = tokens;
			_ToFormat.Add(new KeyValuePair<LanguageElement, CodeGenTokens>(element, tokens));
			if (_Depth > 0)
				return;
			// Laid out once the whole element is written, inner elements first, so that the line
			// breaks the enclosing elements write between their children are there to be counted.
			List<KeyValuePair<LanguageElement, CodeGenTokens>> written = _ToFormat;
			_ToFormat = new List<KeyValuePair<LanguageElement, CodeGenTokens>>();
			foreach (KeyValuePair<LanguageElement, CodeGenTokens> item in written)
				FormatTokens(item.Key, item.Value);
		}
		void Dispatch(LanguageElement element)
		{
			if (element is ElementList || element is SourceFile)
			{
				GenerateElementList(element);
				return;
			}
			if (element is MemberVisibilitySpecifier)
			{
				GenerateMemberVisibilitySpecifier((MemberVisibilitySpecifier)element);
				return;
			}
			foreach (LanguageElementCodeGenBase generator in Generators)
				if (generator != null && generator.GenerateElement(element))
					return;
			throw new NotSupportedException(string.Format("{0} can't generate code for {1}.", GetType().Name, element.ElementType));
		}

		/// <summary>A C++ access label: its visibility's keyword and a colon (public:).</summary>
		public virtual void GenerateMemberVisibilitySpecifier(MemberVisibilitySpecifier specifier)
		{
			_Code.Write(specifier.MemberVisibility.ToString().ToLowerInvariant() + ":");
		}

		/// <summary>Writes the elements of a list (or a file), each on a line of its own.</summary>
		protected virtual void GenerateElementList(LanguageElement element)
		{
			bool first = true;
			foreach (object item in element.Nodes)
			{
				LanguageElement node = item as LanguageElement;
				if (node == null || TakeSkipped(node))
					continue;
				if (!first)
					_Code.WriteLine();
				first = false;
				GenerateElement(node);
			}
		}

		/// <summary>
		/// Lays out the tokens the element wrote (their spacing and line breaks), once the element
		/// is written; a language's formatter does this. The base keeps them as they were written.
		/// </summary>
		protected virtual void FormatTokens(LanguageElement element, CodeGenTokens tokens)
		{
		}
		/// <summary>The language's token number of a piece of text; 0 where the language has none.</summary>
		protected virtual int GetTokenType(string text)
		{
			return 0;
		}

		/// <summary>Leaves the element out when the collection it stands in is written (another element wrote it).</summary>
		internal void AddSkipped(LanguageElement element)
		{
			if (element != null)
				_Skipped.Add(element);
		}
		internal bool TakeSkipped(LanguageElement element)
		{
			return element != null && _Skipped.Remove(element);
		}
		#endregion
	}
}
