using System;
using System.Collections;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>A list of lite elements that the binary cache writes and reads back as this class (CollectionType.LiteCaseClauseCollection).</summary>
	[Serializable]
	public class LiteCaseClauseCollection : NodeList, ICaseClauseCollection, ISerializableCollection
	{
		public LiteCaseClauseCollection()
		{
		}
		public LiteCaseClauseCollection(int capacity)
		{
			Capacity = capacity;
		}
		ICaseClauseStatement ICaseClauseCollection.this[int index] { get { return this[index] as ICaseClauseStatement; } }
		int ICaseClauseCollection.IndexOf(ICaseClauseStatement element) { return IndexOf(element); }
		public CollectionType CollectionType { get { return CollectionType.LiteCaseClauseCollection; } }
	}

	/// <summary>A list of lite elements that the binary cache writes and reads back as this class (CollectionType.LiteCaseStatementCollection).</summary>
	[Serializable]
	public class LiteCaseStatementCollection : NodeList, ICaseStatementCollection, ISerializableCollection
	{
		public LiteCaseStatementCollection()
		{
		}
		public LiteCaseStatementCollection(int capacity)
		{
			Capacity = capacity;
		}
		ICaseStatement ICaseStatementCollection.this[int index] { get { return this[index] as ICaseStatement; } }
		int ICaseStatementCollection.IndexOf(ICaseStatement element) { return IndexOf(element); }
		public CollectionType CollectionType { get { return CollectionType.LiteCaseStatementCollection; } }
	}

	/// <summary>A list of lite elements that the binary cache writes and reads back as this class (CollectionType.LiteVariableDeclarationStatementCollection).</summary>
	[Serializable]
	public class LiteVariableDeclarationStatementCollection : NodeList, IVariableDeclarationStatementCollection, ISerializableCollection
	{
		public LiteVariableDeclarationStatementCollection()
		{
		}
		public LiteVariableDeclarationStatementCollection(int capacity)
		{
			Capacity = capacity;
		}
		IVariableDeclarationStatement IVariableDeclarationStatementCollection.this[int index] { get { return this[index] as IVariableDeclarationStatement; } }
		int IVariableDeclarationStatementCollection.IndexOf(IVariableDeclarationStatement element) { return IndexOf(element); }
		public CollectionType CollectionType { get { return CollectionType.LiteVariableDeclarationStatementCollection; } }
	}

	// The shared empty lists of the statements' collections.
	static partial class EmptyLiteElements
	{
		public static readonly ICaseClauseCollection EmptyICaseClauseCollection = new LiteCaseClauseCollection();
		public static readonly ICaseStatementCollection EmptyICaseStatementCollection = new LiteCaseStatementCollection();
		public static readonly IVariableDeclarationStatementCollection EmptyIVariableDeclarationStatementCollection = new LiteVariableDeclarationStatementCollection();
	}
}
