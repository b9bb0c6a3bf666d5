namespace DevExpress.CodeRush.StructuralParser
{
	public static partial class SourceModelUtils
	{
		/// <summary>The class the type derives from (its primary ancestor, not an interface), or null.</summary>
		public static ITypeElement GetAncestorType(ITypeElement type)
		{
			return type == null ? null : type.GetBaseType();
		}
		/// <summary>
		/// Whether the method is an action of a controller of a project on disk that has no view: no page
		/// Views/&lt;Controller&gt;/&lt;Action&gt; nor Views/Shared/&lt;Action&gt; (see GetMvcActionViewFilename).
		/// </summary>
		public static bool ViewForMvcActionIsMissing(IMethodElement method)
		{
			return IsAction(method) && GetProjectFolder(method) != null && GetMvcActionViewFilename(method).Length == 0;
		}
		/// <summary>
		/// The constructors of the type's base class that the type could declare and does not: each instance constructor
		/// with parameters that is not private and has no constructor of the type with the same parameter types
		/// (with stopAtFirst, only the first such).
		/// </summary>
		public static IElementCollection GetMissingConstructors(ITypeElement type, bool stopAtFirst)
		{
			IElementCollection result = new IElementCollection();
			ITypeElement ancestor = GetAncestorType(type);
			if (ancestor == null)
				return result;
			IElementCollection own = GetConstructors(type, true);
			foreach (IMethodElement constructor in GetConstructors(ancestor, true))
			{
				if (constructor.Visibility == MemberVisibility.Private || IsDefaultConstructor(constructor) || HasConstructorLike(own, constructor))
					continue;
				result.Add(constructor);
				if (stopAtFirst)
					break;
			}
			return result;
		}
		static bool HasConstructorLike(IElementCollection constructors, IMethodElement constructor)
		{
			foreach (IMethodElement own in constructors)
			{
				if (own.Parameters.Count != constructor.Parameters.Count)
					continue;
				int i = 0;
				while (i < own.Parameters.Count && GetParameterTypeName(own.Parameters[i] as IParameterElement) == GetParameterTypeName(constructor.Parameters[i] as IParameterElement))
					i++;
				if (i == own.Parameters.Count)
					return true;
			}
			return false;
		}
	}
}
