namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>A property's accessor holds its parameters as a method does (Visual Basic's Set(ByVal value As Integer)).</summary>
	public abstract partial class PropertyAccessor : IHasParameters
	{
		LanguageElementCollection IHasParameters.Parameters { get { return Parameters; } }
		/// <summary>The number of parameters written on the accessor.</summary>
		public int ParameterCount { get { return ParameterList.CountOf(this); } }
		/// <summary>The parentheses of the accessor's parameter list, as the Visual Basic parser records them; empty where none is written.</summary>
		public SourceRange ParensRange { get; set; }
	}
}
