namespace DevExpress.CodeRush.StructuralParser
{
	public abstract partial class BaseVariable
	{
		/// <summary>True when bounds are written after the name (Dim a(10) As Integer, C++ int a[10]).</summary>
		public bool HasArrayNameModifiers { get { return ArrayNameModifiers.Count > 0; } }
	}
}
