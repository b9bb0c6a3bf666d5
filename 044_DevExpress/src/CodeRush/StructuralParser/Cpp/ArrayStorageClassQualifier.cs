namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// The storage class or qualifier written before a C++ type in a call's or template's argument
	/// (f(const int), C&lt;static T&gt;): which word it was.
	/// </summary>
	public enum ArrayStorageClassQualifier
	{
		None,
		KindUnknown,
		KindMutable,
		KindStatic,
		KindAuto,
		KindRegister,
		KindVolatile,
		KindConst,
		KindExtern
	}
}
