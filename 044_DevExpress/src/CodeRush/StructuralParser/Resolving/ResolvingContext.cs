/*
 * Describes the resolving context of a project: the target framework, parsed from the project's
 * TargetFrameworkMoniker property, and an initial folder. The AssemblyReference and
 * IProjectElement constructors both chain down to the EnvDTE.Project constructor. InitialFolder is
 * always null for contexts built here.
 */
using EnvDTE;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.AssemblyResolver;
namespace DevExpress.CodeRush.StructuralParser.Resolving {
	public struct ResolvingContext : IResolvingContext {
		private const string STR_TargetFrameworkMoniker = "TargetFrameworkMoniker";
		private const string STR_OutputPath = "OutputPath";
		string initialFolder;
		TargetFrameworkDescription targetFramework;
		public ResolvingContext(AssemblyReference reference) : this(reference == null ? null : reference.Project) {
		}
		/// <summary>
		/// The project is looked up by the element's Name; a null element passes a null project on.
		/// </summary>
		public ResolvingContext(IProjectElement projectElement) : this(projectElement == null ? null : ParserServices.SolutionService.FindEnvDTEProject(projectElement.Name)) {
		}
		public ResolvingContext(EnvDTE.Project project) {
			// Any exception, including the one raised by reading Properties on a null project,
			// leaves TargetFramework as TargetFrameworkDescription.Empty. A missing property gives
			// the same result.
			try {
				EnvDTE.Property targetFrameworkMoniker = EnvDTEUtils.GetProperty(project.Properties, STR_TargetFrameworkMoniker);
				targetFramework = targetFrameworkMoniker != null ? TargetFrameworkDescription.Parse((string)targetFrameworkMoniker.Value) : TargetFrameworkDescription.Empty;
			} catch {
				targetFramework = TargetFrameworkDescription.Empty;
			}
			initialFolder = null;
		}
		public TargetFrameworkDescription TargetFramework { get { return targetFramework; } }
		public string InitialFolder { get { return initialFolder; } }
	}
}
