using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DevExpress.CodeRush.Metadata.Resolving {
	public partial class CantResolveEventArgs {
		static readonly string[] candidateExtensions = { ".dll", ".exe", ".winmd" };
		/// <summary>
		/// The same request, its candidates joined by the files of the assembly's name in the folders the user chose
		/// before (the decompiler's assembly selector keeps them).
		/// </summary>
		public CantResolveEventArgs(CantResolveEventArgs args, IEnumerable<string> folders)
			: this(args.Info, FindCandidates(args, folders)) {
			ResolvedInfo = args.ResolvedInfo;
		}
		static IList<IAssemblyInfo> FindCandidates(CantResolveEventArgs args, IEnumerable<string> folders) {
			List<IAssemblyInfo> candidates = new List<IAssemblyInfo>(args.Candidates);
			IAssemblyResolver resolver = (args.Info as AssemblyInfo)?.Resolver;
			if (resolver == null || folders == null || string.IsNullOrEmpty(args.Info?.Name))
				return candidates;
			foreach (string folder in folders.Where(Directory.Exists))
				foreach (string extension in candidateExtensions) {
					string path = Path.Combine(folder, args.Info.Name + extension);
					if (!File.Exists(path) || candidates.Any(c => string.Equals(c.Path, path, System.StringComparison.OrdinalIgnoreCase)))
						continue;
					candidates.Add(resolver.CreateAssemblyInfo(new PEStream(path, MetadataExt.OpenStream, resolver as IMetadataOptionProvider, 1000)));
				}
			return candidates;
		}
	}
}
