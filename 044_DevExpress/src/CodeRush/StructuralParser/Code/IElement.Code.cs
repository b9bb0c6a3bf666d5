namespace DevExpress.CodeRush.StructuralParser
{
	public partial interface IElement
	{
		/// <summary>The nearest ancestor that is a statement or a variable, or null.</summary>
		IElement GetParentStatementOrVariable();
	}
}
