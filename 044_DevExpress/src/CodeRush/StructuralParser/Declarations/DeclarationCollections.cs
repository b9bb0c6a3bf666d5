using System;
using System.Collections;

namespace DevExpress.CodeRush.StructuralParser
{
	public interface IMemberElementCollection : ICollection
	{
		IMemberElement this[int index] { get; }
		int IndexOf(IMemberElement member);
	}

	public interface ITypeElementCollection : ICollection
	{
		ITypeElement this[int index] { get; }
		int IndexOf(ITypeElement type);
	}

	public interface INamespaceElementCollection : ICollection
	{
		INamespaceElement this[int index] { get; }
		int IndexOf(INamespaceElement element);
	}

	public interface IParameterElementCollection : ICollection
	{
		IParameterElement this[int index] { get; }
		int IndexOf(IParameterElement e);
	}

	public interface IAttributeElementCollection : ICollection
	{
		IAttributeElement this[int index] { get; }
		int IndexOf(IAttributeElement attribute);
	}

	public interface ITypeParameterCollection : ICollection
	{
		ITypeParameter this[int index] { get; }
		int IndexOf(ITypeParameter t);
		/// <summary>The type parameter with this name, or null.</summary>
		ITypeParameter Find(string name);
	}

	public interface ITypeParameterConstraintCollection : ICollection
	{
		ITypeParameterConstraint this[int index] { get; }
		int IndexOf(ITypeParameterConstraint t);
	}

	/// <summary>
	/// A list of elements read through the declaration interfaces: the members of a type, the
	/// types of a namespace, the attributes of a member, the ancestors of a type.
	/// </summary>
	[Serializable]
	public class DeclarationElementCollection : LanguageElementCollection, IMemberElementCollection, ITypeElementCollection,
		INamespaceElementCollection, IAttributeElementCollection, ITypeParameterConstraintCollection, ITypeReferenceExpressionCollection
	{
		public DeclarationElementCollection()
		{
		}
		public DeclarationElementCollection(ICollection collection)
			: base(collection)
		{
		}
		LanguageElement _Holder;
		/// <summary>For a list read from an element's detail nodes: an item added to it becomes one of them.</summary>
		internal void SetHolder(LanguageElement holder)
		{
			_Holder = holder;
		}
		public override int Add(object value)
		{
			if (_Holder != null)
				_Holder.AddDetailNode(value as LanguageElement);
			return base.Add(value);
		}

		IMemberElement IMemberElementCollection.this[int index] { get { return base[index] as IMemberElement; } }
		int IMemberElementCollection.IndexOf(IMemberElement member) { return IndexOf(member); }
		ITypeElement ITypeElementCollection.this[int index] { get { return base[index] as ITypeElement; } }
		int ITypeElementCollection.IndexOf(ITypeElement type) { return IndexOf(type); }
		INamespaceElement INamespaceElementCollection.this[int index] { get { return base[index] as INamespaceElement; } }
		int INamespaceElementCollection.IndexOf(INamespaceElement element) { return IndexOf(element); }
		IAttributeElement IAttributeElementCollection.this[int index] { get { return base[index] as IAttributeElement; } }
		int IAttributeElementCollection.IndexOf(IAttributeElement attribute) { return IndexOf(attribute); }
		ITypeParameterConstraint ITypeParameterConstraintCollection.this[int index] { get { return base[index] as ITypeParameterConstraint; } }
		int ITypeParameterConstraintCollection.IndexOf(ITypeParameterConstraint t) { return IndexOf(t); }
		ITypeReferenceExpression ITypeReferenceExpressionCollection.this[int index] { get { return base[index] as ITypeReferenceExpression; } }
		int ITypeReferenceExpressionCollection.IndexOf(ITypeReferenceExpression t) { return IndexOf(t); }
	}
}
