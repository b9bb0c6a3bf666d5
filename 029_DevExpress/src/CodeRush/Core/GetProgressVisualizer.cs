/*
 * Declares a parameterless factory handler that returns an IProgressVisualizer.
 */
using DevExpress.CodeRush.Common.Processing;
using DevExpress.ZenmeRix;

#pragma warning disable 1591

namespace DevExpress.CodeRush.Core {
	public delegate IProgressVisualizer GetProgressVisualizerHandler();
}
#pragma warning restore 1591
