/*
 * Declares a callback given a build's scope and action, both from the EnvDTE automation model.
 */
namespace DevExpress.CodeRush.Core {
	#region BuildEventHandler Event Arguments
	public delegate void BuildEventHandler(EnvDTE.vsBuildScope scope, EnvDTE.vsBuildAction action);
	#endregion
}
