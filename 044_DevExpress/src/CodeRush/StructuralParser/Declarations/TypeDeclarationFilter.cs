namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>Keeps the type declarations (classes, structs, interfaces, enumerations, delegates, modules).</summary>
	public class TypeDeclarationFilter : ElementFilterBase
	{
		public override bool Apply(IElement element)
		{
			return element is ITypeElement && element.IsTypeDeclaration;
		}
	}
}
