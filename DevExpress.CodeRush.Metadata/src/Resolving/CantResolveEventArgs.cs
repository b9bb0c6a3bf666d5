using System.Collections.Generic;

namespace DevExpress.CodeRush.Metadata.Resolving {
	/// <summary>
	/// An assembly the resolver didn't find, with the files of the same name it found instead; a
	/// handler picks one (or another) by setting ResolvedInfo.
	/// </summary>
	public partial class CantResolveEventArgs {
		public CantResolveEventArgs(IAssemblyInfo info, IList<IAssemblyInfo> candidates) {
			Info = info;
			Candidates = candidates ?? new List<IAssemblyInfo>();
		}
		public IAssemblyInfo Info { get; }
		public IList<IAssemblyInfo> Candidates { get; }
		public IAssemblyInfo ResolvedInfo { get; set; }
	}
}
