namespace DevExpress.CodeRush.StructuralParser
{
	public static partial class SourceModelUtils
	{
		/// <summary>Whether the element's name (as a signature writes it) is the name given, with or without case as its language compares names.</summary>
		public static bool NamesMatch(IElement element, string name)
		{
			return LiteModelUtils.NamesMatch(element, name);
		}
	}
}

namespace DevExpress.CodeRush.StructuralParser
{
	public static partial class SourceModelUtils
	{
		/// <summary>
		/// The initializer an implicitly typed declaration takes so that its type stays the declared one: the
		/// expression cast to the declared type where both types are known and differ (object o = "s" gives
		/// (object)"s"); null where the expression keeps its type or a type is not known.
		/// </summary>
		public static Expression MakeImplicitGetCorrectExpression(Expression expression, TypeReferenceExpression type)
		{
			if (expression == null || type == null)
				return null;
			ISourceTreeResolver resolver = ParserServices.SourceTreeResolver;
			IElement declared = type.Resolve(resolver);
			IElement actual = expression.Resolve(resolver);
			if (declared == null || actual == null || declared.FullName == actual.FullName)
				return null;
			Expression target = expression.Clone() as Expression;
			if (target is BinaryOperatorExpression || target is ConditionalExpression)
				target = new ParenthesizedExpression(target);
			return new TypeCastExpression(type.Clone() as TypeReferenceExpression, target);
		}
	}
}
