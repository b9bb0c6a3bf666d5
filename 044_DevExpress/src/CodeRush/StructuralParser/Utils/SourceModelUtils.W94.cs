namespace DevExpress.CodeRush.StructuralParser
{
	public static partial class SourceModelUtils
	{
		/// <summary>The type a reference type (C++ T&amp;) refers to, where a value of it is to be returned; any other type as it is.</summary>
		public static TypeReferenceExpression ReplaceReferenceType(TypeReferenceExpression type)
		{
			if (type != null && type.IsReferenceType && type.BaseType != null)
				return type.BaseType.Clone() as TypeReferenceExpression;
			return type;
		}

		/// <summary>The name qualified by the type's name with the language's type access operator (C++ A::F); the name alone without a qualifier.</summary>
		public static string GetTypeQualifiedName(string qualifier, string name)
		{
			if (string.IsNullOrEmpty(qualifier))
				return name;
			ILanguageService language = ParserServices.HasLanguageService ? ParserServices.LanguageService : null;
			string separator = language != null && !string.IsNullOrEmpty(language.TypeAccessOperator) ? language.TypeAccessOperator : ".";
			return qualifier + separator + name;
		}
	}

	public static class ReferenceExpressionExtensions
	{
		/// <summary>Whether the reference names the interface member that an explicit implementation implements (void I.F()), and which.</summary>
		public static bool IsExplicitImplementer(this IReferenceExpression expression, out IMemberElement implementedMember)
		{
			return LiteModelUtils.IsExplicitImplementer(expression, out implementedMember);
		}
	}
}
