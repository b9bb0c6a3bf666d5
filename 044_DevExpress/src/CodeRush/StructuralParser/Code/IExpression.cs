namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>An expression of either model.</summary>
	public interface IExpression : IElement
	{
		/// <summary>The type the expression yields, as the resolver finds it; null where it finds none.</summary>
		IElement Resolve(ISourceTreeResolver resolver);
		/// <summary>True when the expression stands alone as a statement (i++;).</summary>
		bool IsStatement { get; }
	}
}
