/*
 * Suppression-change handler given the sender and the ISuppressionScope involved.
 */
using EnvDTE80;
using EnvDTE;
using DevExpress.CodeRush.StructuralParser;

namespace DevExpress.CodeRush.Core {
	public delegate void SuppressChangedHandler(object sender, ISuppressionScope scope);
}
