namespace DevExpress.CodeRush.StructuralParser
{
	public partial class TypeReferenceExpression
	{
		/// <summary>Whether the reference is a type argument of a generic reference (the T of List&lt;T&gt;).</summary>
		public bool IsTypeArgument
		{
			get
			{
				ReferenceExpressionBase owner = Parent as ReferenceExpressionBase;
				return owner != null && owner.TypeArguments != null && owner.TypeArguments.Contains(this);
			}
		}
	}
}
