/*
 * Takes the same four strings as the begin handler, plus whether the project's build succeeded.
 */
namespace DevExpress.CodeRush.Core {
	#region BuildProjectDoneHandler
	public delegate void BuildProjectDoneHandler(string project, string projectConfiguration, string platform, string solutionConfiguration, bool succeeded);
	#endregion
}
