namespace DevExpress.CodeRush.StructuralParser
{
	public partial class MethodPrototype
	{
		public MethodPrototype()
		{
		}
		/// <summary>A prototype returning <paramref name="type"/>: a function, or a void one when the type is empty or void.</summary>
		public MethodPrototype(string type, string name)
			: base(type, name)
		{
		}
	}
}
