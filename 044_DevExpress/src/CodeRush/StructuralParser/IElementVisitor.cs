namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// Receives the children of an element from IElement.Accept, one Visit call per child in
	/// order. A visitor that wants the whole subtree calls Accept on each child it is given.
	/// </summary>
	public interface IElementVisitor
	{
		void Visit(IElement element);
	}
}
