using DevExpress.CodeRush.Decompiler.DataModel;
using DevExpress.CodeRush.Metadata;
using DevExpress.CodeRush.Metadata.Resolving;
using System.IO;
using System.Reflection.Metadata;

namespace DevExpress.CodeRush.Decompiler.Loader {
	public class CustomAssemblyInfo : AssemblyInfo {
		public CustomAssemblyInfo(string assembly, string version, string culture, string publicKeyToken)
			: base(assembly, version, culture, publicKeyToken) {
		}
		public CustomAssemblyInfo(IAssemblyItem assembly)
			: base(assembly) {
		}
		public CustomAssemblyInfo(AssemblyReference reference, MetadataReader reader)
			: base(reference, reader) {
		}
		public CustomAssemblyInfo(PEStream stream, IAssemblyInfo info)
			: base(stream, info) {
		}
		public CustomAssemblyInfo(PEStream stream)
			: base(stream) {
		}

		protected override IAssemblyItem CreateAssemblyItem() {
			return DevExpress.CodeRush.Decompiler.DataModel.AssemblyItem.FromStream(Resolver, Stream);
		}
	}
}
