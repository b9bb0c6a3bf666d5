namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>The files a lite element or a project's query stands in.</summary>
	public class LiteSourceFileCollection : NodeList, ISourceFileCollection, ISerializableCollection
	{
		public LiteSourceFileCollection()
		{
		}
		public LiteSourceFileCollection(int capacity)
		{
			Capacity = capacity;
		}

		ISourceFile ISourceFileCollection.this[int index] { get { return this[index] as ISourceFile; } }
		public CollectionType CollectionType { get { return CollectionType.LiteSourceFileCollection; } }
	}
}
