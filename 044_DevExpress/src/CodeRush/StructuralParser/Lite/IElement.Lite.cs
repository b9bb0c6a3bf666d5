namespace DevExpress.CodeRush.StructuralParser
{
	public partial interface IElement
	{
		/// <summary>The model of the referenced assembly this element was read from; null for elements of source files.</summary>
		IAssemblyModel AssemblyModel { get; }
	}
}
