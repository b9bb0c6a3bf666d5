namespace DevExpress.CodeRush.StructuralParser
{
	public interface INamespaceElement : IElement
	{
		/// <summary>The namespaces declared directly in this one.</summary>
		INamespaceElementCollection Namespaces { get; }
		/// <summary>The types declared directly in this namespace.</summary>
		ITypeElementCollection Types { get; }
	}

	public interface IAttributeElement : IElement, IWithSource, IWithArguments, IWithArgumentsModifier
	{
		/// <summary>True when the section holding the attribute is written for a declaration (false for [assembly: ...] standing alone).</summary>
		bool HasTargetNode { get; }
		IExpressionCollection Arguments { get; }
		/// <summary>The qualifier in front of the attribute's name (System in System.Obsolete), or null.</summary>
		IExpression Qualifier { get; }
		AttributeTargetType TargetType { get; }
	}

	public interface ITypeParameter : IElement
	{
		ITypeParameterConstraintCollection Constraints { get; }
		TypeParameterDirection Direction { get; }
		/// <summary>True when the parameter stands for a type argument (ActivatedType) rather than being open.</summary>
		bool IsActivated { get; }
		ITypeReferenceExpression ActivatedType { get; }
	}

	/// <summary>One constraint on a type parameter (class, struct, new(), or a named type).</summary>
	public interface ITypeParameterConstraint : IElement
	{
	}
}
