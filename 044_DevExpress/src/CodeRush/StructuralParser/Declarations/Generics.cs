using System;
using System.Collections;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// The type parameter list of a generic declaration (&lt;T, U&gt;): a detail node of the
	/// declaration whose detail nodes are the type parameters.
	/// </summary>
	[Serializable]
	public class GenericModifier : CodeElement
	{
		public GenericModifier()
		{
		}
		public GenericModifier(TypeParameterCollection typeParameters)
		{
			if (typeParameters == null)
				return;
			for (int i = 0; i < typeParameters.Count; i++)
				AddDetailNode(typeParameters[i]);
		}
		public GenericModifier(TypeParameterCollection typeParameters, SourceRange range)
			: this(typeParameters)
		{
			SetRange(range);
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.GenericModifier; } }

		/// <summary>The type parameters, in order; adding to or removing from the list changes the modifier.</summary>
		public TypeParameterCollection TypeParameters { get { return TypeParameterCollection.Of(this); } }
	}

	/// <summary>
	/// A list of type parameters. The list a GenericModifier hands out writes through to it; a
	/// list made with new is a plain list.
	/// </summary>
	[Serializable]
	public class TypeParameterCollection : LanguageElementCollection, ITypeParameterCollection
	{
		readonly LanguageElement _Owner;

		public TypeParameterCollection()
		{
		}
		TypeParameterCollection(LanguageElement owner)
		{
			_Owner = owner;
		}

		internal static TypeParameterCollection Of(LanguageElement owner)
		{
			TypeParameterCollection result = new TypeParameterCollection(owner);
			for (int i = 0; i < owner.DetailNodeCount; i++)
				if (owner.DetailNodes[i] is TypeParameter)
					result.AddItem(owner.DetailNodes[i]);
			return result;
		}
		void AddItem(object item)
		{
			base.Add(item);
		}

		public new TypeParameter this[int index]
		{
			get { return (TypeParameter)base[index]; }
			set { base[index] = value; }
		}

		public override int Add(object value)
		{
			if (_Owner != null)
				_Owner.AddDetailNode(value as LanguageElement);
			return base.Add(value);
		}
		public override void Remove(object obj)
		{
			int index = IndexOf(obj);
			if (index >= 0)
				RemoveAt(index);
		}
		public override void RemoveAt(int index)
		{
			if (_Owner != null)
				_Owner.RemoveDetailNode(base[index] as LanguageElement);
			base.RemoveAt(index);
		}
		public override void Clear()
		{
			if (_Owner != null)
				for (int i = 0; i < Count; i++)
					_Owner.RemoveDetailNode(this[i]);
			base.Clear();
		}

		/// <summary>The type parameter with this name, or null.</summary>
		public TypeParameter Find(string name)
		{
			for (int i = 0; i < Count; i++)
				if (this[i].Name == name)
					return this[i];
			return null;
		}

		ITypeParameter ITypeParameterCollection.this[int index] { get { return base[index] as ITypeParameter; } }
		int ITypeParameterCollection.IndexOf(ITypeParameter t) { return IndexOf(t); }
		ITypeParameter ITypeParameterCollection.Find(string name) { return Find(name); }
	}

	/// <summary>A type parameter (T); its constraints are detail nodes.</summary>
	[Serializable]
	public class TypeParameter : CodeElement, ITypeParameter, ITypeParameterModifier
	{
		TypeParameterDirection _Direction;
		[NonSerialized]
		ITypeReferenceExpression _ActivatedType;

		public TypeParameter()
		{
		}
		public TypeParameter(string name)
		{
			Name = name ?? string.Empty;
		}
		public TypeParameter(string name, TypeParameterDirection direction)
			: this(name)
		{
			_Direction = direction;
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.TypeParameter; } }

		public TypeParameterDirection Direction { get { return _Direction; } set { _Direction = value; } }
		/// <summary>The constraints, in order; setting them replaces those the parameter has.</summary>
		public TypeParameterConstraintCollection Constraints
		{
			get
			{
				TypeParameterConstraintCollection result = new TypeParameterConstraintCollection();
				for (int i = 0; i < DetailNodeCount; i++)
					if (DetailNodes[i] is TypeParameterConstraint)
						result.Add(DetailNodes[i]);
				return result;
			}
			set
			{
				foreach (TypeParameterConstraint constraint in Constraints)
					RemoveDetailNode(constraint);
				if (value != null)
					for (int i = 0; i < value.Count; i++)
						AddConstraint(value[i]);
			}
		}
		public void AddConstraint(TypeParameterConstraint constraint)
		{
			AddDetailNode(constraint);
		}

		/// <summary>The type argument this parameter stands for in an activated generic, or null while it is open.</summary>
		public ITypeReferenceExpression ActivatedType { get { return _ActivatedType; } }
		public bool IsActivated { get { return _ActivatedType != null; } }

		ITypeParameterConstraintCollection ITypeParameter.Constraints { get { return Constraints; } }
		void ITypeParameterModifier.SetActivatedType(ITypeReferenceExpression type) { _ActivatedType = type; }
		void ITypeParameterModifier.AddConstraint(ITypeParameterConstraint constraint)
		{
			TypeParameterConstraint element = constraint as TypeParameterConstraint;
			if (element != null)
				AddConstraint(element);
		}
		void ITypeParameterModifier.RemoveConstraint(ITypeParameterConstraint constraint)
		{
			TypeParameterConstraint element = constraint as TypeParameterConstraint;
			if (element != null && element.Parent == this)
				RemoveDetailNode(element);
		}
		void ITypeParameterModifier.SetDirection(TypeParameterDirection direction) { _Direction = direction; }
	}

	/// <summary>A constraint on a type parameter, named as written (class, struct, new(), or a type's name).</summary>
	[Serializable]
	public class TypeParameterConstraint : CodeElement, ITypeParameterConstraint
	{
		public TypeParameterConstraint()
		{
		}
		public TypeParameterConstraint(string name)
		{
			Name = name ?? string.Empty;
		}
		public TypeParameterConstraint(string name, SourceRange range)
			: this(name)
		{
			SetRange(range);
		}

		public override LanguageElementType ElementType { get { return LanguageElementType.Constraint; } }
	}
}
