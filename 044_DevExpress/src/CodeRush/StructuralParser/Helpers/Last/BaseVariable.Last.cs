using System.Collections;

namespace DevExpress.CodeRush.StructuralParser
{
	public partial class BaseVariable
	{
		/// <summary>The references to the variable that the parser services find, or null when no services are registered.</summary>
		public ArrayList References
		{
			get
			{
				IStructuralParserServices services = StructuralParserServicesHolder.StructuralParserServices;
				if (services == null)
					return null;
				return services.FindAllReferencesForBaseVariable(this);
			}
		}

		/// <summary>The full name of the variable's type as the source tree resolver finds it, else the type as written.</summary>
		public string FullTypeName
		{
			get
			{
				IStructuralParserServices services = StructuralParserServicesHolder.StructuralParserServices;
				ISourceTreeResolver resolver = services == null ? null : services.SourceTreeResolver;
				if (MemberTypeReference != null && resolver != null)
				{
					ITypeElement type = resolver.ResolveType(MemberTypeReference) as ITypeElement;
					if (type != null)
						return type.FullName;
				}
				return MemberType;
			}
		}
	}
}
