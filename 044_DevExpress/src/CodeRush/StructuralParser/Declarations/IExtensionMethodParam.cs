namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>The first parameter of an extension method (this string s), parsed or loaded.</summary>
	public interface IExtensionMethodParam : IParameterElement
	{
	}
}
