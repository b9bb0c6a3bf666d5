using System;
using System.Collections;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>A C++ new with placement arguments (new (buffer) T(args)): PlacementArguments are what follows new.</summary>
	[Serializable]
	public class ParametrizedObjectCreationExpression : ObjectCreationExpression
	{
		readonly ExpressionCollection _PlacementArguments = new ExpressionCollection();

		public ParametrizedObjectCreationExpression(TypeReferenceExpression type, ExpressionCollection arguments, ExpressionCollection placementArguments)
			: base(type, arguments)
		{
			if (placementArguments != null)
				_PlacementArguments.AddRange(placementArguments);
		}

		public ExpressionCollection PlacementArguments { get { return _PlacementArguments; } }
	}
}
