namespace DevExpress.CodeRush.Platform.Text {
	public static class StringExt {
		/// <summary>The text with its first letter lowered ("Name" gives "name", "_Value" gives "_value").</summary>
		public static string ToCamelCase(this string text) {
			if(string.IsNullOrWhiteSpace(text))
				return text;
			for(int i = 0; i < text.Length; i++)
				if(char.IsLetter(text[i]))
					return text.Substring(0, i) + char.ToLowerInvariant(text[i]) + text.Substring(i + 1);
			return text;
		}
	}
}
