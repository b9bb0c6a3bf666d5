namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>How inline assembler is written: asm("...") at file level, __asm, or _asm.</summary>
	public enum AssemblerStatementType
	{
		InlineAssembler,
		Old,
		New
	}
}
