using System.Collections.Generic;

namespace DevExpress.CodeRush.StructuralParser
{
	/// <summary>
	/// Pools of strings, so that the many equal names read from caches and assemblies share one
	/// instance. Intern uses one pool for the process (emptied by Clear when the solution closes);
	/// each instance is a pool of its own for one assembly reader (InternString, ClearStrings).
	/// </summary>
	public class GlobalStringStorage
	{
		static readonly GlobalStringStorage _Global = new GlobalStringStorage();
		readonly Dictionary<string, string> _Strings = new Dictionary<string, string>();

		/// <summary>The pooled instance equal to <paramref name="value"/>; null stays null.</summary>
		public string InternString(string value)
		{
			if (value == null)
				return null;
			lock (_Strings)
			{
				string pooled;
				if (_Strings.TryGetValue(value, out pooled))
					return pooled;
				_Strings.Add(value, value);
				return value;
			}
		}
		public void ClearStrings()
		{
			lock (_Strings)
				_Strings.Clear();
		}

		public static string Intern(string value)
		{
			return _Global.InternString(value);
		}
		public static void Clear()
		{
			_Global.ClearStrings();
		}
	}
}
