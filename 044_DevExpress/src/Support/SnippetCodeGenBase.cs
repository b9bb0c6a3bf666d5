namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>Writes snippet elements: code kept as text.</summary>
	public abstract class SnippetCodeGenBase : LanguageElementCodeGenBase
	{
		protected SnippetCodeGenBase(CodeGen codeGen)
			: base(codeGen)
		{
		}

		public override bool GenerateElement(LanguageElement element)
		{
			SnippetCodeStatement statement = element as SnippetCodeStatement;
			if (statement != null)
			{
				GenerateSnippetCodeStatement(statement);
				return true;
			}
			SnippetCodeElement snippet = element as SnippetCodeElement;
			if (snippet == null)
				return false;
			GenerateSnippetCodeElement(snippet);
			return true;
		}

		protected abstract void GenerateSnippetCodeElement(SnippetCodeElement snippet);

		/// <summary>The statement terminator written after a snippet statement that asks for one.</summary>
		protected virtual string StatementTerminator { get { return string.Empty; } }

		/// <summary>
		/// A snippet statement: its lines as they are, less the indent they share after the first
		/// (the writer indents them as deep as the statement stands), then the terminator if it
		/// asks for one; as other statements, with no line end after the last line. One that needs a block is written as the language writes a block
		/// holding it.
		/// </summary>
		protected virtual void GenerateSnippetCodeStatement(SnippetCodeStatement statement)
		{
			if (statement.NeedsBlock)
			{
				Block block = new Block();
				block.ForceDelimiters = true;
				block.AddNode(new SnippetCodeStatement(statement.Code, statement.AddTerminator, false));
				CodeGen.GenerateElement(block);
				return;
			}
			string[] lines = statement.Code.Replace("\r\n", "\n").Split('\n');
			int sharedIndent = int.MaxValue;
			for (int i = 1; i < lines.Length; i++)
				if (lines[i].Trim().Length > 0)
					sharedIndent = System.Math.Min(sharedIndent, lines[i].Length - lines[i].TrimStart().Length);
			for (int i = 0; i < lines.Length; i++)
			{
				string line = i == 0 ? lines[i].Trim() : (lines[i].Trim().Length == 0 ? string.Empty : lines[i].Substring(sharedIndent).TrimEnd());
				if (i == lines.Length - 1 && statement.AddTerminator)
					line += StatementTerminator;
				if (i == lines.Length - 1 && line.Length == 0 && lines.Length > 1)
					break;
				if (i > 0)
					Code.WriteLine();
				Code.Write(line);
			}
		}
	}

	/// <summary>
	/// The C family's snippets: the text as it is, less the line break it ends with (the lines
	/// around it are broken by the element list that holds it; "\r\n" alone is a blank line).
	/// </summary>
	public class CSnippetCodeGen : SnippetCodeGenBase
	{
		public CSnippetCodeGen(CodeGen codeGen)
			: base(codeGen)
		{
		}

		protected override void GenerateSnippetCodeElement(SnippetCodeElement snippet)
		{
			string code = snippet.Code ?? string.Empty;
			Code.Write(code.EndsWith("\n") ? code.Substring(0, code.Length - (code.EndsWith("\r\n") ? 2 : 1)) : code);
		}

		protected override string StatementTerminator { get { return ";"; } }
	}

	/// <summary>Visual Basic's snippets: as the C family's, with no terminator after a statement (its line ends it).</summary>
	public class VBSnippetCodeGen : CSnippetCodeGen
	{
		public VBSnippetCodeGen(CodeGen codeGen)
			: base(codeGen)
		{
		}

		protected override string StatementTerminator { get { return string.Empty; } }
	}
}
