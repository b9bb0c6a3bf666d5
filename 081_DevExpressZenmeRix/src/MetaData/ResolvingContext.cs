/*
 * Builds the context used to resolve an assembly's references from that assembly's own metadata.
 * It records the folder the assembly was loaded from and the target framework its
 * TargetFrameworkAttribute declares. It falls back to a null folder and an empty framework
 * description when either is unavailable.
 */
using DevExpress.ZenmeRix.AssemblyResolver;
using System.IO;
using System.Linq;

namespace DevExpress.ZenmeRix.MetaData {
	public struct ResolvingContext : IResolvingContext {
		const string STR_TargetFramework = "System.Runtime.Versioning.TargetFrameworkAttribute";
		TargetFrameworkDescription targetFramework;
		string initialFolder;
		
		public ResolvingContext(IAssemblyReferenceInfo reference) : this(reference.Assembly) { }
		public ResolvingContext(IAssemblyInfo assembly) {
			IMetaDataScopeItem item = assembly as IMetaDataScopeItem;
			string location = item != null ? item.Scope.Location : null;
			initialFolder = string.IsNullOrEmpty(location) ? null : Path.GetDirectoryName(location);
			
			// The framework is parsed from the attribute's first constructor argument, read as a
			// string; assemblies without the attribute get TargetFrameworkDescription.Empty.
			ICustomAttributeInfo tfAttribute = assembly.IsDefined(STR_TargetFramework, false) ?
				assembly.GetCustomAttributes(false).FirstOrDefault(info => info.Name == STR_TargetFramework) : null;
			targetFramework = tfAttribute != null ? 
				TargetFrameworkDescription.Parse((string)tfAttribute.Arguments.First().Value) : 
				TargetFrameworkDescription.Empty;
		}

		public TargetFrameworkDescription TargetFramework { get { return targetFramework; } }
		public string InitialFolder { get { return initialFolder; } set { initialFolder = value; } }
	}
}
