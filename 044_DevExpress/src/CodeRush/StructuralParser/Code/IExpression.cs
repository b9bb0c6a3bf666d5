namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>An expression of either model.</summary>
	public interface IExpression : IElement
	{
	}
}
