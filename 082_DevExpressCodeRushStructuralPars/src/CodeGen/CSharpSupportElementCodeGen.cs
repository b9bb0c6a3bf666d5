namespace DevExpress.CodeRush.StructuralParser.CSharp
{
	/// <summary>Writes C# attributes ([target: Name(arguments)]) and comments (// and /* */).</summary>
	public class CSharpSupportElementCodeGen : CSupportElementCodeGen
	{
		public CSharpSupportElementCodeGen(CodeGen codeGen)
			: base(codeGen)
		{
		}
	}
}
