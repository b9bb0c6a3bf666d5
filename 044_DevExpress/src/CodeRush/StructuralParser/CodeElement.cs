using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>An element written in code (a declaration, a statement or an expression), as opposed to a file or project.</summary>
	[Serializable]
	public abstract class CodeElement : LanguageElement
	{
	}
}
