using System;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>A C++ array new with placement arguments (new (buffer) T[n]).</summary>
	[Serializable]
	public class ParametrizedArrayCreateExpression : ArrayCreateExpression
	{
		readonly ExpressionCollection _PlacementArguments = new ExpressionCollection();

		public ParametrizedArrayCreateExpression(TypeReferenceExpression type, ExpressionCollection dimensions, ExpressionCollection placementArguments)
			: base(type, dimensions)
		{
			if (placementArguments != null)
				_PlacementArguments.AddRange(placementArguments);
		}

		public ExpressionCollection PlacementArguments { get { return _PlacementArguments; } }
	}
}
