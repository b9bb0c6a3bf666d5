namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// A project's reference to a compiled assembly; its Name is the assembly's simple name.
	/// </summary>
	public partial interface IAssemblyReference : IElement
	{
	}
}
