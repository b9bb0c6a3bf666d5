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
		/// The constructors of the member's type where an initialization of the member goes: the static
		/// constructor for a static member, else the instance ones that don't pass on to another constructor of
		/// the type (this(...)), which initializes it already. With firstOnly, the first one found alone (whether
		/// there is any).
		/// </summary>
		public static LanguageElementCollection GetConstructorsForInitialization(LanguageElement member, bool isStatic, bool firstOnly)
		{
			LanguageElementCollection result = new LanguageElementCollection();
			TypeDeclaration type = member == null ? null : member.GetParentTypeDeclaration();
			if (type == null)
				return result;
			for (int i = 0; i < type.NodeCount; i++)
			{
				Method constructor = type.Nodes[i] as Method;
				if (constructor == null || !constructor.IsConstructor || constructor.IsStatic != isStatic)
					continue;
				ConstructorInitializer initializer = constructor.NodeCount > 0 ? constructor.Nodes[0] as ConstructorInitializer : null;
				if (initializer == null)
					initializer = constructor.DetailNodeCount > 0 ? FindInitializer(constructor) : null;
				if (initializer != null && initializer.Target == InitializerTarget.This)
					continue;
				result.Add(constructor);
				if (firstOnly)
					break;
			}
			return result;
		}
		static ConstructorInitializer FindInitializer(Method constructor)
		{
			for (int i = 0; i < constructor.DetailNodeCount; i++)
			{
				ConstructorInitializer initializer = constructor.DetailNodes[i] as ConstructorInitializer;
				if (initializer != null)
					return initializer;
			}
			return null;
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
