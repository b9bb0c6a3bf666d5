using System.Collections.Generic;
using DevExpress.CodeRush.StructuralParser;

namespace Refactor_Engine
{
	/// <summary>
	/// The rules of a simplifier, in the order they run (BaseKnownRules adds them so): each
	/// enabled rule gets the expression the rule before it returned.
	/// </summary>
	public class SimplificationRuleCollection : List<SimplificationRule>
	{
		public Expression Apply(Expression expression)
		{
			Expression result = expression;
			foreach (SimplificationRule rule in this)
				if (rule.Enabled && result != null)
					result = rule.Apply(result);
			return result;
		}

		public Expression ApplyRecursively(Expression expression)
		{
			Expression result = expression;
			foreach (SimplificationRule rule in this)
				if (rule.Enabled && result != null)
					result = rule.ApplyRecursively(result);
			return result;
		}
	}
}
