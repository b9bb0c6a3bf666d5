namespace DevExpress.CodeRush.StructuralParser
{
	public partial class TypeReferenceExpression
	{
		/// <summary>C++: the storage class or qualifier written before the type in an argument (f(const int)).</summary>
		public ArrayStorageClassQualifier ArrayStorageClass { get; set; }
	}
}
