namespace DevExpress.CodeRush.StructuralParser
{
	public partial class Variable
	{
		/// <summary>
		/// Whether the variable follows another in one declaration list (b in "private int a, b;"): it takes
		/// the first variable's type and modifiers and has none written of its own.
		/// </summary>
		public bool InheritsModifiers
		{
			get { return PreviousVariable != null; }
		}
	}
}
