using System;
using System.Collections.Generic;
using System.IO;

namespace DevExpress.CodeRush.Platform {
	/// <summary>The languages the engine knows by name, and the language a file's extension names.</summary>
	public static class KnownLanguageNames {
		public const string CSharp = "C#";
		public const string VisualBasic = "Visual Basic";
		public const string Xaml = "XAML";
		public const string Html = "HTML";
		public const string Xml = "XML";
		public const string JavaScript = "JavaScript";
		public const string Css = "CSS";

		public static IEnumerable<string> All {
			get { return new[] { CSharp, VisualBasic, Xaml, Html, Xml, JavaScript, Css }; }
		}

		/// <summary>The language of a file name, path or extension (".cs"), or null when its extension names none.</summary>
		public static string GetLanguageFromFileNameOrExtension(this string fileNameOrExtension) {
			if (String.IsNullOrEmpty(fileNameOrExtension))
				return null;
			switch (Path.GetExtension(fileNameOrExtension).ToLowerInvariant()) {
				case ".cs": return CSharp;
				case ".vb": return VisualBasic;
				case ".xaml": return Xaml;
				case ".htm":
				case ".html":
				case ".aspx":
				case ".ascx":
				case ".master":
				case ".cshtml":
				case ".vbhtml": return Html;
				case ".xml":
				case ".config": return Xml;
				case ".js": return JavaScript;
				case ".css": return Css;
				default: return null;
			}
		}
	}
}
