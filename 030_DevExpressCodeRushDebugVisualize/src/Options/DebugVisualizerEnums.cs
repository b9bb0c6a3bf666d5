/*
 * Options for when the node map appears and how expression values are shown.
 */
namespace DevExpress.CodeRush.DebugVisualizer.Options
{
	public enum ShowNodeMap
	{
		Always,
		OnlyForWrappedExpressions,
		Never
	}

	public enum ShowExpressionValues
	{
		OnDemand,
		OnlyWhenThereIsPlace,
		UseLineTransformation
	}
}
