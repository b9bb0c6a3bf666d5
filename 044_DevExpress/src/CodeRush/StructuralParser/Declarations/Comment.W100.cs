namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>A comment among the elements of code (introduce parameter object passes over them in a method's body).</summary>
	public interface IComments : IElement
	{
	}

	public partial class Comment : IComments
	{
	}
}
