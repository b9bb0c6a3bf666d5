using System;
using DevExpress.CodeRush.StructuralParser.CodeAnalysis.Duplication.Normalization;

namespace DevExpress.CodeRush.StructuralParser
{
	public abstract partial class Expression
	{
		/// <summary>
		/// Whether the expression's value is of the type of the full name given: the type the
		/// resolver finds for it, else the type its declaration is written with, else the type the code
		/// itself tells (a literal's, a cast's).
		/// </summary>
		public bool Is(string fullTypeName)
		{
			if (string.IsNullOrEmpty(fullTypeName))
				return false;
			ITypeElement type = Resolve(ParserServices.SourceTreeResolver) as ITypeElement;
			if (type != null)
				return type.Is(fullTypeName);
			// Where the type is not found (its assembly not read), the type its declaration is written with.
			IHasType declaration = GetDeclaration() as IHasType;
			if (declaration != null)
				return declaration.Type != null && declaration.Type.Is(fullTypeName);
			return ExpressionTypeName == fullTypeName;
		}

		/// <summary>
		/// The first element of the dotted expression this one heads: its qualifier's qualifier and so
		/// on down to the innermost (a in a.b.c); itself when it has no qualifier.
		/// </summary>
		public Expression GetStartElement()
		{
			Expression result = this;
			IHasQualifier qualified = result as IHasQualifier;
			while (qualified != null && qualified.Qualifier != null)
			{
				result = qualified.Qualifier;
				qualified = result as IHasQualifier;
			}
			return result;
		}
		/// <summary>
		/// The whole dotted expression this one qualifies: the outermost expression whose qualifier
		/// chain reaches it (a.b.c for a); itself when it qualifies nothing.
		/// </summary>
		public Expression GetEndElement()
		{
			Expression result = this;
			for (Expression parent = result.Parent as Expression; parent != null; parent = parent.Parent as Expression)
			{
				if (!IsInQualifierChain(parent as IHasQualifier, this))
					break;
				result = parent;
			}
			return result;
		}
		static bool IsInQualifierChain(IHasQualifier qualified, Expression target)
		{
			while (qualified != null && qualified.Qualifier != null)
			{
				if (qualified.Qualifier == target)
					return true;
				qualified = qualified.Qualifier as IHasQualifier;
			}
			return false;
		}

		[NonSerialized]
		bool? _TestValue;

		/// <summary>Gives the expression a value of its own for an evaluation (the expression simplifier's truth table).</summary>
		public void SetTestValue(bool value)
		{
			_TestValue = value;
		}
		public void ClearTestValue()
		{
			_TestValue = null;
		}
		/// <summary>
		/// The boolean value of the expression: its test value where one is set, else that of its
		/// parts (parentheses, a logical negation, a logical operation) or a true or false literal;
		/// false for anything else.
		/// </summary>
		public bool EvaluateAsBool()
		{
			if (_TestValue.HasValue)
				return _TestValue.Value;
			ParenthesizedExpression parenthesized = this as ParenthesizedExpression;
			if (parenthesized != null)
				return parenthesized.Expression != null && parenthesized.Expression.EvaluateAsBool();
			LogicalInversion inversion = this as LogicalInversion;
			if (inversion != null)
				return inversion.Expression != null && !inversion.Expression.EvaluateAsBool();
			LogicalOperation operation = this as LogicalOperation;
			if (operation != null && operation.LeftSide != null && operation.RightSide != null)
			{
				LogicalOperator op = operation.LogicalOperator;
				if (op == LogicalOperator.None)
					op = LogicalOperation.GetLogicalOperatorType(operation.BinaryOperator);
				bool left = operation.LeftSide.EvaluateAsBool();
				bool right = operation.RightSide.EvaluateAsBool();
				switch (op)
				{
					case LogicalOperator.And:
					case LogicalOperator.ShortCircuitAnd:
						return left && right;
					case LogicalOperator.Or:
					case LogicalOperator.ShortCircuitOr:
						return left || right;
					case LogicalOperator.ExclusiveOr:
						return left ^ right;
				}
				return false;
			}
			return TestValueAsBool ?? false;
		}
		/// <summary>
		/// The expression's parts now belong to the expression that replaced it: it lets go of its
		/// node lists, leaving the parts where they stand now.
		/// </summary>
		public void OwnedReferencesTransfered()
		{
			if (NodeCount > 0)
				Nodes.Clear();
			if (DetailNodeCount > 0)
				DetailNodes.Clear();
		}
	}

	public partial class CastTargetExpression
	{
		/// <summary>A cast to the type named, written with the conversion function given (CInt), over the range given.</summary>
		public CastTargetExpression(string typeName, string castKeyword, SourceRange range, Expression target)
			: this(new TypeReferenceExpression(typeName), target)
		{
			CastKeyword = castKeyword;
			SetRange(range);
		}
	}

	public partial class RelationalOperation
	{
		/// <summary>The opposite comparison (&lt; gives &gt;=); None where there is none.</summary>
		public static RelationalOperator InvertRelationalOperator(RelationalOperator op)
		{
			return NormalizationUtils.GetOppositeOperator(op);
		}
	}
}
