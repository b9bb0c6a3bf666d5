using System;
using System.Collections.Generic;
using System.Text;

namespace DevExpress.CodeRush.Core
{
	/// <summary>
	/// Splits an identifier into its parts (words, numbers, runs of separators). A character joins the
	/// current part when one of the added rules accepts it, else when the strategy's own rule does;
	/// otherwise it starts a new part.
	/// </summary>
	public abstract class AppendStrategyBase
	{
		readonly List<Func<AppendContext, bool>> _Rules = new List<Func<AppendContext, bool>>();

		public void AddRule(Func<AppendContext, bool> rule)
		{
			if (rule != null)
				_Rules.Add(rule);
		}

		/// <summary>
		/// The strategy's own rule, asked when no added rule accepts the character. It may move the
		/// end of the current part into the next one (returning that end as <paramref name="carried"/>).
		/// </summary>
		protected abstract bool CanAppend(AppendContext context, out string carried);

		public string[] GetParts(string text)
		{
			List<string> parts = new List<string>();
			if (string.IsNullOrEmpty(text))
				return parts.ToArray();

			StringBuilder current = new StringBuilder();
			foreach (char c in text)
			{
				AppendContext context = new AppendContext(current.ToString(), c);
				string carried = null;
				if (current.Length == 0 || _Rules.Exists(rule => rule(context)) || CanAppend(context, out carried))
				{
					current.Append(c);
					continue;
				}
				if (!string.IsNullOrEmpty(carried))
					current.Length -= carried.Length;
				if (current.Length > 0)
					parts.Add(current.ToString());
				current.Length = 0;
				current.Append(carried).Append(c);
			}
			if (current.Length > 0)
				parts.Add(current.ToString());
			return parts.ToArray();
		}
	}
}
