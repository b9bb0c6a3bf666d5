using System;
using System.Collections;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>A list of type references (type arguments, base types).</summary>
	[Serializable]
	public class TypeReferenceExpressionCollection : ExpressionCollection, ITypeReferenceExpressionCollection
	{
		public TypeReferenceExpressionCollection()
		{
		}
		public TypeReferenceExpressionCollection(ICollection collection)
			: base(collection)
		{
		}

		public new TypeReferenceExpression this[int index]
		{
			get { return (TypeReferenceExpression)base[index]; }
			set { base[index] = value; }
		}

		ITypeReferenceExpression ITypeReferenceExpressionCollection.this[int index]
		{
			get { return base[index] as ITypeReferenceExpression; }
		}
		int ITypeReferenceExpressionCollection.IndexOf(ITypeReferenceExpression type)
		{
			return IndexOf(type);
		}
	}
}
