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
			SnippetCodeElement snippet = element as SnippetCodeElement;
			if (snippet == null)
				return false;
			GenerateSnippetCodeElement(snippet);
			return true;
		}

		protected abstract void GenerateSnippetCodeElement(SnippetCodeElement snippet);
	}

	/// <summary>The C family's snippets: the text as it is, ending its line.</summary>
	public class CSnippetCodeGen : SnippetCodeGenBase
	{
		public CSnippetCodeGen(CodeGen codeGen)
			: base(codeGen)
		{
		}

		protected override void GenerateSnippetCodeElement(SnippetCodeElement snippet)
		{
			Code.Write(snippet.Code);
			Code.WriteLine();
		}
	}
}
