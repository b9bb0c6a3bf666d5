/*
 * A callback that takes one ProjectParsedEventArgs argument for project parse events.
 */
namespace DevExpress.CodeRush.Core{
	public delegate void ProjectParsedEventHandler(ProjectParsedEventArgs ea);
}
