namespace DevExpress.CodeAnalysis.Naming {
	/// <summary>Names of members turned into names of variables that hold their values.</summary>
	public static class NamingSuggestionHelper {
		static readonly string[] standardPrefixes = { "get_", "Get", "m_", "_" };
		/// <summary>A name that makes no variable name: empty, or a prefix alone (Get, get_).</summary>
		public static bool ShouldBeRejected(string name) {
			if (string.IsNullOrEmpty(name))
				return true;
			foreach (string prefix in standardPrefixes)
				if (name == prefix)
					return true;
			return name.StartsWith("op_") || name == ".ctor" || name == ".cctor";
		}
		/// <summary>The name without its accessor or field prefix (GetName, get_Name, m_name, _name: Name, name).</summary>
		public static string ClearFromStandardPrefix(string name) {
			foreach (string prefix in standardPrefixes) {
				if (name.Length > prefix.Length && name.StartsWith(prefix)) {
					string rest = name.Substring(prefix.Length);
					// "Get" is a prefix only before a capital letter (GetName, not Getter).
					if (prefix == "Get" && !char.IsUpper(rest[0]))
						continue;
					return rest;
				}
			}
			return name;
		}
		/// <summary>An interface's name without its I (IList: List); other names as they are.</summary>
		public static string WithoutInterfacePrefix(string name) {
			if (name != null && name.Length > 1 && name[0] == 'I' && char.IsUpper(name[1]))
				return name.Substring(1);
			return name;
		}
	}
}
