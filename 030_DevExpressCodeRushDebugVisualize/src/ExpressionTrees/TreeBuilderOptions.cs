/*
 * Chooses between building a full expression tree and building only its top node.
 */
namespace DevExpress.CodeRush.DebugVisualizer.ExpressionTrees
{
	enum TreeBuilderOptions
	{
		FullTree,
		TopNodeOnly,
	}
}
