namespace DevExpress.CodeRush.Platform.Debugger {
	public static class RuntimeValueExt {
		/// <summary>
		/// A value's text is worth showing unless it is empty or only names the value's type (the debugger's text of
		/// an object whose type writes no text of its own, such as "{Shop.Order}").
		/// </summary>
		public static bool IsMeaningful(this IRuntimeValue runtimeValue, string value) {
			if (string.IsNullOrEmpty(value))
				return false;
			return runtimeValue == null || !TypeInformation.TypeInformationExt.ValueRepresentsType(runtimeValue, value);
		}
	}
}
