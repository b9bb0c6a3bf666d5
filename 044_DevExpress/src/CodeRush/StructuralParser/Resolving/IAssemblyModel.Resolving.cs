namespace DevExpress.CodeRush.StructuralParser
{
	public partial interface IAssemblyModel
	{
		/// <summary>The element of the assembly with the given full name (a type or a namespace); null when it holds none.</summary>
		IElement FindElementByFullName(string fullName, bool caseSensitive);
	}
}
