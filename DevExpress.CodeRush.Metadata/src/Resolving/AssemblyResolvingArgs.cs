namespace DevExpress.CodeRush.Metadata.Resolving {
	/// <summary>What to resolve and where to look first; AllowCandidatesResolving lets the resolver ask (CantResolve) when it finds nothing.</summary>
	public partial class AssemblyResolvingArgs {
		public AssemblyResolvingArgs(string initialDirectory, IAssemblyInfo info) {
			InitialDirectory = initialDirectory;
			Info = info;
		}
		public string InitialDirectory { get; }
		public IAssemblyInfo Info { get; }
		public bool AllowCandidatesResolving { get; set; }
	}
}
