/*
 * Resolves assemblies by full or partial name through ScopeManager and returns the Assembly of the
 * scope found, or null when none is found. The two-argument overloads pass ScopeOptions.None. The
 * IAssemblyReferenceInfo overloads build a ResolvingContext from the reference and pass the
 * reference's FullName.
 */
using DevExpress.ZenmeRix.AssemblyResolver;
namespace DevExpress.ZenmeRix.MetaData.Internal
{
	internal class DefaultAssemblyResolver : IAssemblyResolver
	{
		public IAssemblyInfo Resolve(string fullName, IResolvingContext context)
		{
			return this.Resolve(fullName, context, ScopeOptions.None);
		}
		public IAssemblyInfo Resolve(string fullName, IResolvingContext context, ScopeOptions options)
		{
			// A null scope becomes a null result rather than an exception, so callers must check
			// for null.
			IMetaDataScope metaDataScope = ScopeManager.FromName(fullName, context, options);
			if (metaDataScope == null)
			{
				return null;
			}
			return metaDataScope.Assembly;
		}
		public IAssemblyInfo ResolvePartial(string partialName, IResolvingContext context)
		{
			return this.ResolvePartial(partialName, context, ScopeOptions.None);
		}
		public IAssemblyInfo ResolvePartial(string partialName, IResolvingContext context, ScopeOptions options)
		{
			IMetaDataScope metaDataScope = ScopeManager.FromPartialName(partialName, context, options);
			if (metaDataScope == null)
			{
				return null;
			}
			return metaDataScope.Assembly;
		}
		public IAssemblyInfo Resolve(IAssemblyReferenceInfo reference, ScopeOptions options)
		{
			ResolvingContext context = new ResolvingContext(reference);
			IMetaDataScope metaDataScope = ScopeManager.FromName(reference.FullName, context, options);
			if (metaDataScope == null)
			{
				return null;
			}
			return metaDataScope.Assembly;
		}
		public IAssemblyInfo ResolvePartial(IAssemblyReferenceInfo reference, ScopeOptions options)
		{
			ResolvingContext context = new ResolvingContext(reference);
			// Partial resolution is also given reference.FullName here, not a separate partial
			// name.
			IMetaDataScope metaDataScope = ScopeManager.FromPartialName(reference.FullName, context, options);
			if (metaDataScope == null)
			{
				return null;
			}
			return metaDataScope.Assembly;
		}
	}
}
