namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>A statement of either model.</summary>
	public interface IStatement : IElement
	{
	}
}
