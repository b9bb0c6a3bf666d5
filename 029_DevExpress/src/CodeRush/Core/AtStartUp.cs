/*
 * Lists start-up behaviours; Unknown is -1, so ShowStartPage is zero and is the value of an unset
 * field.
 */
namespace DevExpress.CodeRush.Core {
	#region AtStartUp Enumeration
	public enum AtStartUp {
		Unknown = -1,
		ShowStartPage,
		LoadLastSolution,
		ShowOpenProjectDialog,
		ShowNewProjectDialog,
		EmptyEnvironment,
		OpenHomePage
	}
	#endregion
}
