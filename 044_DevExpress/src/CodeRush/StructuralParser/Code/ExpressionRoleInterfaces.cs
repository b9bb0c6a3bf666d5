namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>An element of the full model that passes arguments (a call, an object creation, an indexer).</summary>
	public interface IHasArguments
	{
		ExpressionCollection Arguments { get; }
		int ArgumentsCount { get; }
		void AddArgument(Expression argument);
	}

	/// <summary>An element of the full model written after a qualifier (a.B, a.B(), a[0]).</summary>
	public interface IHasQualifier
	{
		Expression Qualifier { get; set; }
		/// <summary>What the element is reached through: a call's called expression, a reference's or an indexer's qualifier.</summary>
		Expression Source { get; }
	}

	/// <summary>An element that stands for another place in the code, where it is resolved (an inferred type).</summary>
	public interface IHasResolvePoint
	{
		IElement ResolvePoint { get; }
	}

	/// <summary>A type reference that can hand a copy of itself that is resolved where it stands (for type inference).</summary>
	public interface ITypeReferenceExpressionModifier
	{
		ITypeReferenceExpression CreateResolvePoint();
	}
}

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>A type reference that stands for the type an element elsewhere has (an inferred type): the element is its resolve point.</summary>
	[System.Serializable]
	public class TypeReferenceExpressionWrapper : TypeReferenceExpression, IHasResolvePoint
	{
		IElement _ResolvePoint;

		public TypeReferenceExpressionWrapper()
		{
		}
		public TypeReferenceExpressionWrapper(IElement resolvePoint)
		{
			_ResolvePoint = resolvePoint;
		}

		/// <summary>The element whose type this reference stands for.</summary>
		public IElement ResolvePoint
		{
			get { return _ResolvePoint; }
			set { _ResolvePoint = value; }
		}
	}
}
