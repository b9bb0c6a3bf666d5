namespace DevExpress.ZenmeRix.MetaData {
	using System.Collections.Generic;

	/// <summary>
	/// Process-wide pool of the names read from metadata, so equal names share one string
	/// instance across scopes.
	/// </summary>
	public sealed class StringStorage {
		readonly Dictionary<string, string> _Strings = new Dictionary<string, string>();

		public string InternString(string value) {
			if(value == null)
				return null;
			lock(_Strings) {
				string stored;
				if(_Strings.TryGetValue(value, out stored))
					return stored;
				_Strings.Add(value, value);
				return value;
			}
		}
		public void ClearStrings() {
			lock(_Strings)
				_Strings.Clear();
		}
	}
}
