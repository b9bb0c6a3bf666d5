namespace DevExpress.CodeRush.Platform.Debugger.TypeInformation {
	public static class TypeInformationExt {
		/// <summary>
		/// Whether a value's text is only its type's name in braces, as the debugger writes an object whose type
		/// gives no text of its own: "{Shop.Order}" for a value of type Shop.Order (or declared as it).
		/// </summary>
		public static bool ValueRepresentsType(this IRuntimeValue runtimeValue, string value) {
			if (runtimeValue == null || string.IsNullOrEmpty(value) || value.Length < 3)
				return false;
			if (value[0] != '{' || value[value.Length - 1] != '}')
				return false;
			string typeName = value.Substring(1, value.Length - 2);
			return typeName == runtimeValue.Type || typeName == runtimeValue.DeclaredType || typeName == runtimeValue.ClrType;
		}
	}
}
