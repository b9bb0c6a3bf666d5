using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>The class constraint (where T : class).</summary>
	public interface IClassTypeParameterConstraint : ITypeParameterConstraint
	{
	}
	/// <summary>The constructor constraint (where T : new()).</summary>
	public interface INewTypeParameterConstraint : ITypeParameterConstraint
	{
	}
	/// <summary>The value type constraint (where T : struct).</summary>
	public interface IStructTypeParameterConstraint : ITypeParameterConstraint
	{
	}
	/// <summary>A constraint naming a type (where T : IComparable).</summary>
	public interface INamedTypeParameterConstraint : ITypeParameterConstraint
	{
		ITypeReferenceExpression TypeReference { get; }
	}

	/// <summary>A list of type parameter constraints (a plain list; TypeParameter.Constraints hands out one).</summary>
	[Serializable]
	public class TypeParameterConstraintCollection : DeclarationElementCollection
	{
		public new TypeParameterConstraint this[int index]
		{
			get { return (TypeParameterConstraint)base[index]; }
			set { base[index] = value; }
		}
	}

	[Serializable]
	public class ClassTypeParameterConstraint : TypeParameterConstraint, IClassTypeParameterConstraint
	{
		public ClassTypeParameterConstraint()
		{
		}
		public ClassTypeParameterConstraint(string name, SourceRange range)
			: base(name, range)
		{
		}
	}

	/// <summary>C++/CLI's value class constraint (where T : value class).</summary>
	[Serializable]
	public class ValueClassTypeParameterConstraint : TypeParameterConstraint
	{
		public ValueClassTypeParameterConstraint()
		{
		}
		public ValueClassTypeParameterConstraint(string name, SourceRange range)
			: base(name, range)
		{
		}
	}

	/// <summary>C++/CLI's value struct constraint (where T : value struct).</summary>
	[Serializable]
	public class ValueStructTypeParameterConstraint : TypeParameterConstraint
	{
		public ValueStructTypeParameterConstraint()
		{
		}
		public ValueStructTypeParameterConstraint(string name, SourceRange range)
			: base(name, range)
		{
		}
	}

	[Serializable]
	public class NewTypeParameterConstraint : TypeParameterConstraint, INewTypeParameterConstraint
	{
		public NewTypeParameterConstraint()
		{
		}
		public NewTypeParameterConstraint(string name, SourceRange range)
			: base(name, range)
		{
		}
	}

	[Serializable]
	public class StructTypeParameterConstraint : TypeParameterConstraint, IStructTypeParameterConstraint
	{
		public StructTypeParameterConstraint()
		{
		}
		public StructTypeParameterConstraint(string name, SourceRange range)
			: base(name, range)
		{
		}
	}

	/// <summary>A constraint naming a type: the type reference is a detail node, and the constraint is named after it.</summary>
	[Serializable]
	public class NamedTypeParameterConstraint : TypeParameterConstraint, INamedTypeParameterConstraint
	{
		TypeReferenceExpression _TypeReference;

		public NamedTypeParameterConstraint()
		{
		}
		public NamedTypeParameterConstraint(TypeReferenceExpression typeReference)
		{
			TypeReference = typeReference;
		}

		public TypeReferenceExpression TypeReference
		{
			get { return _TypeReference; }
			set
			{
				if (_TypeReference != null)
					RemoveDetailNode(_TypeReference);
				_TypeReference = value;
				Name = value == null ? string.Empty : value.Name;
				if (value != null)
				{
					AddDetailNode(value);
					SetRange(value.Range);
				}
			}
		}

		ITypeReferenceExpression INamedTypeParameterConstraint.TypeReference { get { return _TypeReference; } }

		protected override void CloneDataFrom(BaseElement source, ElementCloneOptions options)
		{
			base.CloneDataFrom(source, options);
			NamedTypeParameterConstraint constraint = source as NamedTypeParameterConstraint;
			if (constraint != null)
				_TypeReference = GetClonedNode(constraint, constraint._TypeReference) as TypeReferenceExpression;
		}
		protected override void ReplaceOwnedReference(LanguageElement oldElement, LanguageElement newElement)
		{
			base.ReplaceOwnedReference(oldElement, newElement);
			if (oldElement == _TypeReference)
				_TypeReference = newElement as TypeReferenceExpression;
		}
	}
}
