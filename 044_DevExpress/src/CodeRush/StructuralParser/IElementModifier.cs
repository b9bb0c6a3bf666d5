namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>Changes an element's place and name in its tree.</summary>
	public interface IElementModifier
	{
		void SetParent(IElement parent);
		void SetName(string name);
		void InsertChild(int index, IElement child);
		void ReplaceChild(IElement oldNode, IElement newNode);
		void SetFakeNode(bool isFakeNode);
	}
}
