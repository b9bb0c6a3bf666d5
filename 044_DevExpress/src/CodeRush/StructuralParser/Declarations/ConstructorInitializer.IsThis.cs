namespace DevExpress.CodeRush.StructuralParser
{
	public partial class ConstructorInitializer
	{
		/// <summary>True for a call of another constructor of this class (: this(...)).</summary>
		public bool IsThis { get { return Target == InitializerTarget.This; } }
	}
}
