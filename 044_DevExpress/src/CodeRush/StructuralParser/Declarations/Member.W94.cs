namespace DevExpress.CodeRush.StructuralParser
{
	public partial class Member
	{
		/// <summary>
		/// The characteristics that take a lookup, computed only where they are asked: an extension method, a private
		/// member, a method that implements an interface member without naming it (no explicit qualifier, no Implements).
		/// </summary>
		MethodCharacteristics GetAskedCharacteristics(MethodCharacteristics asked)
		{
			MethodCharacteristics result = MethodCharacteristics.None;
			Method method = this as Method;
			if ((asked & MethodCharacteristics.Private) != 0 && Visibility == MemberVisibility.Private)
				result |= MethodCharacteristics.Private;
			if (method == null)
				return result;
			if ((asked & MethodCharacteristics.IsExtension) != 0 && method.IsExtensionMethod())
				result |= MethodCharacteristics.IsExtension;
			if ((asked & MethodCharacteristics.ImplicitImplementation) != 0 && method.NameQualifier == null
				&& (method.ImplementsExpressions == null || method.ImplementsExpressions.Count == 0)
				&& ParserServices.HasSourceTreeResolver && SourceModelUtils.IsInterfaceImplementedMember(method))
				result |= MethodCharacteristics.ImplicitImplementation;
			return result;
		}
	}
}
