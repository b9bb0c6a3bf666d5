/*
 * Declares a callback given a project, its configuration, its platform and the solution
 * configuration.
 */
namespace DevExpress.CodeRush.Core {
	#region BuildProjectBeginHandler
	public delegate void BuildProjectBeginHandler(string project, string projectConfiguration, string platform, string solutionConfiguration);
	#endregion
}
