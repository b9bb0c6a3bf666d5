namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// The inheritance model a Visual C++ elaborated type names (class __single_inheritance X):
	/// as the C++ parser records it.
	/// </summary>
	public enum InheritanceModel
	{
		Undeclared,
		Public,
		Private,
		Virtual
	}
}
