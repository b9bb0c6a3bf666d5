using System.Collections.Generic;
using EnvDTE;

namespace DevExpress.CodeRush.VisualStudio.Utils {
	public static class DteSolutionExt {
		/// <summary>The solution's projects, those in solution folders too.</summary>
		public static IEnumerable<Project> GetProjects(this Solution solution) {
			return EnvDTEUtils.GetProjects(solution);
		}
	}
}
