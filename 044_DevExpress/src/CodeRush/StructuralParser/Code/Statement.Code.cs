namespace DevExpress.CodeRush.StructuralParser
{
	public partial class Statement
	{
		/// <summary>A statement of the given code: the generators write a plain statement's name as its code.</summary>
		public Statement(string code)
		{
			Name = code ?? string.Empty;
		}
	}
}
