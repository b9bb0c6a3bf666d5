namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// Generates a language's source text for elements; each language's generator derives from it
	/// (the parser services hand one out per language or file extension).
	/// </summary>
	public abstract class CodeGen
	{
		public abstract string GenerateCode(LanguageElement element);
	}
}
