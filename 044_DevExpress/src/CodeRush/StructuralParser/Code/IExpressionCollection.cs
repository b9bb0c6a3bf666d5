using System.Collections;

namespace DevExpress.CodeRush.StructuralParser
{
	public interface IExpressionCollection : ICollection
	{
		IExpression this[int index] { get; }
		int IndexOf(IExpression expression);
	}
}
