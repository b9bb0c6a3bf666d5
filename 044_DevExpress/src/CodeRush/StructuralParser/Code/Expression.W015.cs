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
}
