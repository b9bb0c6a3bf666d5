using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>Inline assembler (__asm { ... }, __asm mov eax, 1, asm("...")): its code as written.</summary>
	[Serializable]
	public class AssemblerStatement : Statement
	{
		public override LanguageElementType ElementType { get { return LanguageElementType.AssemblerStatement; } }
		public AssemblerStatementType StatementType { get; set; }
		public string AssemblerCode { get; set; }
	}
}
