namespace DevExpress.CodeRush.StructuralParser
{
	// The declaration queries of IElement, answered by the same source model and refactoring
	// services as for the lite elements. Goes together with IElement.Declaration.cs.
	public abstract partial class LanguageElement
	{
		public virtual IElement GetDeclaration()
		{
			return LiteModelUtils.GetDeclaration(this);
		}
		public virtual IElement GetDeclaration(bool restore)
		{
			return LiteModelUtils.GetDeclaration(this, restore);
		}
		public IElementCollection FindAllReferences()
		{
			return LiteModelUtils.FindAllReferences(this);
		}
		public IElementCollection FindAllReferences(IElement scope)
		{
			return LiteModelUtils.FindAllReferences(scope, this);
		}
	}
}
