namespace DevExpress.CodeRush.Platform.Text {
	public static partial class StringExt {
		/// <summary>The text with its first letter lowered ("Name" gives "name", "_Value" gives "_value").</summary>
		public static string ToCamelCase(this string text) {
			if(string.IsNullOrWhiteSpace(text))
				return text;
			for(int i = 0; i < text.Length; i++)
				if(char.IsLetter(text[i]))
					return text.Substring(0, i) + char.ToLowerInvariant(text[i]) + text.Substring(i + 1);
			return text;
		}
		/// <summary>The parts of a camel-cased name, each starting at a capital ("ToString" gives "To", "String"); null for null.</summary>
		public static string[] CamelParts(string text) {
			if(text == null)
				return null;
			var parts = new System.Collections.Generic.List<string>();
			int start = 0;
			for(int i = 1; i <= text.Length; i++)
				if(i == text.Length || char.IsUpper(text[i])) {
					parts.Add(text.Substring(start, i - start));
					start = i;
				}
			return parts.ToArray();
		}
	}
}
