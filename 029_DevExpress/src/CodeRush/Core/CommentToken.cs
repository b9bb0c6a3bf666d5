/*
 * Pairs a name with an EnvDTE task priority; both fields are public and can be changed.
 */
namespace DevExpress.CodeRush.Core {
	#region CommentToken
	public struct CommentToken {
		public string Name;
		public EnvDTE.vsTaskPriority Priority;
	}
	#endregion
}
