/*
 * Handler for events carrying SolutionConfigurationChangedEventArgs.
 */
using DevExpress.CodeRush.Core;

namespace DevExpress.CodeRush.Core {
	public delegate void SolutionConfigurationChangedEventHandler(SolutionConfigurationChangedEventArgs ea);
}
