using System.Collections;

namespace DevExpress.CodeRush.StructuralParser
{
	public interface ITypeReferenceExpressionCollection : ICollection
	{
		ITypeReferenceExpression this[int index] { get; }
		int IndexOf(ITypeReferenceExpression t);
	}
}
