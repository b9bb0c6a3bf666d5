using System;
using System.Collections;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>A list of lite elements that the binary cache writes and reads back as this class (CollectionType.LiteAttributeElementCollection).</summary>
	[Serializable]
	public class LiteAttributeElementCollection : NodeList, IAttributeElementCollection, ISerializableCollection
	{
		public LiteAttributeElementCollection()
		{
		}
		public LiteAttributeElementCollection(int capacity)
		{
			Capacity = capacity;
		}
		IAttributeElement IAttributeElementCollection.this[int index] { get { return this[index] as IAttributeElement; } }
		int IAttributeElementCollection.IndexOf(IAttributeElement element) { return IndexOf(element); }
		public CollectionType CollectionType { get { return CollectionType.LiteAttributeElementCollection; } }
	}

	/// <summary>A list of lite elements that the binary cache writes and reads back as this class (CollectionType.LiteExpressionCollection).</summary>
	[Serializable]
	public class LiteExpressionCollection : NodeList, IExpressionCollection, ISerializableCollection
	{
		public LiteExpressionCollection()
		{
		}
		public LiteExpressionCollection(int capacity)
		{
			Capacity = capacity;
		}
		IExpression IExpressionCollection.this[int index] { get { return this[index] as IExpression; } }
		int IExpressionCollection.IndexOf(IExpression element) { return IndexOf(element); }
		public CollectionType CollectionType { get { return CollectionType.LiteExpressionCollection; } }
	}

	/// <summary>A list of lite elements that the binary cache writes and reads back as this class (CollectionType.LiteMemberElementCollection).</summary>
	[Serializable]
	public class LiteMemberElementCollection : NodeList, IMemberElementCollection, ISerializableCollection
	{
		public LiteMemberElementCollection()
		{
		}
		public LiteMemberElementCollection(int capacity)
		{
			Capacity = capacity;
		}
		IMemberElement IMemberElementCollection.this[int index] { get { return this[index] as IMemberElement; } }
		int IMemberElementCollection.IndexOf(IMemberElement element) { return IndexOf(element); }
		public CollectionType CollectionType { get { return CollectionType.LiteMemberElementCollection; } }
	}

	/// <summary>A list of lite elements that the binary cache writes and reads back as this class (CollectionType.LiteNamespaceElementCollection).</summary>
	[Serializable]
	public class LiteNamespaceElementCollection : NodeList, INamespaceElementCollection, ISerializableCollection
	{
		public LiteNamespaceElementCollection()
		{
		}
		public LiteNamespaceElementCollection(int capacity)
		{
			Capacity = capacity;
		}
		INamespaceElement INamespaceElementCollection.this[int index] { get { return this[index] as INamespaceElement; } }
		int INamespaceElementCollection.IndexOf(INamespaceElement element) { return IndexOf(element); }
		public CollectionType CollectionType { get { return CollectionType.LiteNamespaceElementCollection; } }
	}

	/// <summary>A list of lite elements that the binary cache writes and reads back as this class (CollectionType.LiteParameterElementCollection).</summary>
	[Serializable]
	public class LiteParameterElementCollection : NodeList, IParameterElementCollection, ISerializableCollection
	{
		public LiteParameterElementCollection()
		{
		}
		public LiteParameterElementCollection(int capacity)
		{
			Capacity = capacity;
		}
		IParameterElement IParameterElementCollection.this[int index] { get { return this[index] as IParameterElement; } }
		int IParameterElementCollection.IndexOf(IParameterElement element) { return IndexOf(element); }
		public CollectionType CollectionType { get { return CollectionType.LiteParameterElementCollection; } }
	}

	/// <summary>A list of lite elements that the binary cache writes and reads back as this class (CollectionType.LiteTypeElementCollection).</summary>
	[Serializable]
	public class LiteTypeElementCollection : NodeList, ITypeElementCollection, ISerializableCollection
	{
		public LiteTypeElementCollection()
		{
		}
		public LiteTypeElementCollection(int capacity)
		{
			Capacity = capacity;
		}
		ITypeElement ITypeElementCollection.this[int index] { get { return this[index] as ITypeElement; } }
		int ITypeElementCollection.IndexOf(ITypeElement element) { return IndexOf(element); }
		public CollectionType CollectionType { get { return CollectionType.LiteTypeElementCollection; } }
	}

	/// <summary>A list of lite elements that the binary cache writes and reads back as this class (CollectionType.LiteTypeParameterCollection).</summary>
	[Serializable]
	public class LiteTypeParameterCollection : NodeList, ITypeParameterCollection, ISerializableCollection
	{
		public LiteTypeParameterCollection()
		{
		}
		public LiteTypeParameterCollection(int capacity)
		{
			Capacity = capacity;
		}
		ITypeParameter ITypeParameterCollection.this[int index] { get { return this[index] as ITypeParameter; } }
		int ITypeParameterCollection.IndexOf(ITypeParameter element) { return IndexOf(element); }
		ITypeParameter ITypeParameterCollection.Find(string name)
		{
			foreach (object item in this)
			{
				ITypeParameter parameter = item as ITypeParameter;
				if (parameter != null && parameter.Name == name)
					return parameter;
			}
			return null;
		}
		public CollectionType CollectionType { get { return CollectionType.LiteTypeParameterCollection; } }
	}

	/// <summary>A list of lite elements that the binary cache writes and reads back as this class (CollectionType.LiteTypeParameterConstraintCollection).</summary>
	[Serializable]
	public class LiteTypeParameterConstraintCollection : NodeList, ITypeParameterConstraintCollection, ISerializableCollection
	{
		public LiteTypeParameterConstraintCollection()
		{
		}
		public LiteTypeParameterConstraintCollection(int capacity)
		{
			Capacity = capacity;
		}
		ITypeParameterConstraint ITypeParameterConstraintCollection.this[int index] { get { return this[index] as ITypeParameterConstraint; } }
		int ITypeParameterConstraintCollection.IndexOf(ITypeParameterConstraint element) { return IndexOf(element); }
		public CollectionType CollectionType { get { return CollectionType.LiteTypeParameterConstraintCollection; } }
	}

	/// <summary>A list of lite elements that the binary cache writes and reads back as this class (CollectionType.LiteTypeReferenceExpressionCollection).</summary>
	[Serializable]
	public class LiteTypeReferenceExpressionCollection : NodeList, ITypeReferenceExpressionCollection, ISerializableCollection
	{
		public LiteTypeReferenceExpressionCollection()
		{
		}
		public LiteTypeReferenceExpressionCollection(int capacity)
		{
			Capacity = capacity;
		}
		ITypeReferenceExpression ITypeReferenceExpressionCollection.this[int index] { get { return this[index] as ITypeReferenceExpression; } }
		int ITypeReferenceExpressionCollection.IndexOf(ITypeReferenceExpression element) { return IndexOf(element); }
		public CollectionType CollectionType { get { return CollectionType.LiteTypeReferenceExpressionCollection; } }
	}

	/// <summary>A list of lite elements that the binary cache writes and reads back as this class (CollectionType.LiteProjectElementCollection).</summary>
	[Serializable]
	public class LiteProjectElementCollection : NodeList, IProjectElementCollection, ISerializableCollection
	{
		public LiteProjectElementCollection()
		{
		}
		public LiteProjectElementCollection(int capacity)
		{
			Capacity = capacity;
		}
		IProjectElement IProjectElementCollection.this[int index] { get { return this[index] as IProjectElement; } }
		public CollectionType CollectionType { get { return CollectionType.LiteProjectElementCollection; } }
	}

	/// <summary>A list of lite elements that the binary cache writes and reads back as this class (CollectionType.LiteJoinExpressionCollection).</summary>
	[Serializable]
	public class LiteJoinExpressionCollection : NodeList, ISerializableCollection
	{
		public LiteJoinExpressionCollection()
		{
		}
		public LiteJoinExpressionCollection(int capacity)
		{
			Capacity = capacity;
		}
		public CollectionType CollectionType { get { return CollectionType.LiteJoinExpressionCollection; } }
	}

	/// <summary>A list of lite elements that the binary cache writes and reads back as this class (CollectionType.LiteQueryIdentCollection).</summary>
	[Serializable]
	public class LiteQueryIdentCollection : NodeList, ISerializableCollection
	{
		public LiteQueryIdentCollection()
		{
		}
		public LiteQueryIdentCollection(int capacity)
		{
			Capacity = capacity;
		}
		public CollectionType CollectionType { get { return CollectionType.LiteQueryIdentCollection; } }
	}
}
