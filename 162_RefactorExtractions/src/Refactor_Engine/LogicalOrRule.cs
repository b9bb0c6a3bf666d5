/*
 * Folds two boolean literals with || through the shared base.
 */
namespace Refactor_Engine
{
	public class LogicalOrRule : LogicalOperationRuleBase
	{
		protected override bool Evaluate(bool left, bool right)
		{
			return left || right;
		}
	}
}
