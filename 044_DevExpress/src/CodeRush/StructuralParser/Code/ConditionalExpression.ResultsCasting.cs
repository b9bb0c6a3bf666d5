namespace DevExpress.CodeRush.StructuralParser
{
	public partial class ConditionalExpression
	{
		/// <summary>
		/// Visual Basic: the result is to be converted to the target's type, so the generator writes the IIf function
		/// (whose Object result converts to the target) in place of the typed If operator.
		/// </summary>
		public bool IsNeededResultsCasting { get; set; }
	}
}
