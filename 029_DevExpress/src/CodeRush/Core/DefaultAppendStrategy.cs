namespace DevExpress.CodeRush.Core
{
	/// <summary>
	/// Splits at the camel-case humps: a lower-case letter joins a word, an upper-case letter starts
	/// one, except in a run of capitals (an acronym), whose last capital starts the next word when a
	/// lower-case letter follows ("IOStream" gives "IO" and "Stream"). Anything but a letter, and a
	/// letter after a part that holds no letters, starts a new part.
	/// </summary>
	public class DefaultAppendStrategy : AppendStrategyBase
	{
		protected override bool CanAppend(AppendContext context, out string carried)
		{
			carried = null;
			string part = context.CurrentPart;
			char c = context.CharToAppend;
			if (!char.IsLetter(c) || !char.IsLetter(part[0]))
				return false;
			bool partIsCapitals = IsAllUpper(part);
			if (char.IsUpper(c))
				return partIsCapitals;
			if (partIsCapitals && part.Length > 1)
			{
				carried = part.Substring(part.Length - 1);
				return false;
			}
			return true;
		}

		static bool IsAllUpper(string text)
		{
			foreach (char c in text)
				if (!char.IsUpper(c))
					return false;
			return true;
		}
	}
}
