namespace DevExpress.CodeRush.StructuralParser
{
	public partial interface IElement
	{
		/// <summary>The declaration this element refers to, as the source model service finds it; null without one.</summary>
		IElement GetDeclaration();
		/// <summary>The same; <paramref name="restore"/> asks for a full language element where the declaration is a lite one.</summary>
		IElement GetDeclaration(bool restore);
		/// <summary>The references to this declaration (to the declaration of this reference) in the active solution.</summary>
		IElementCollection FindAllReferences();
		/// <summary>The same, within <paramref name="scope"/>.</summary>
		IElementCollection FindAllReferences(IElement scope);
	}
}
