namespace DevExpress.CodeRush.StructuralParser
{
	public static partial class SourceModelUtils
	{
		/// <summary>
		/// The type a value must be cast to where it replaces a reference to the variable declared
		/// with declarationType and initialized with it: the declared type, when the value's own
		/// type is another (an anonymous method or lambda has none of its own); null when the value
		/// already has the declared type, the declaration's type is implicit ("var"), or a type
		/// can't be resolved.
		/// </summary>
		public static TypeReferenceExpression GetTypeCastTypeReferenceExpressionIfNeeded(TypeReferenceExpression declarationType, Expression value, Expression reference)
		{
			if (declarationType == null || value == null || reference == null)
				return null;
			if (declarationType.Name == "var" || TypeInferenceHelper.IsImplicitTypeReference(declarationType))
				return null;
			if (value is AnonymousMethodExpression)
				return declarationType.Clone() as TypeReferenceExpression;
			ITypeElement declared = TypeInferenceHelper.GetDeclaration(declarationType);
			ITypeElement actual = TypeInferenceHelper.ResolveExpressionType(value);
			if (declared == null || actual == null || declared.FullName == actual.FullName)
				return null;
			return declarationType.Clone() as TypeReferenceExpression;
		}
	}
}
