/*
 * Declares a callback that answers, through its ref bool, whether an EnvDTE project is supported.
 */
namespace DevExpress.CodeRush.Core {
	#region CheckProjectEventHandler Event Arguments
	public delegate void CheckProjectEventHandler(EnvDTE.Project project, ref bool isSupported);
	#endregion
}
