using System;
using System.ComponentModel.Composition;
using DevExpress.CodeAnalysis.Workspaces.Formatting;
using DevExpress.CodeRush.Platform.Diagnostics;

namespace DevExpress.CodeRush.VisualStudio.Services {
	/// <summary>
	/// A language's tab settings as the IDE's text editor options hold them (the "TextEditor" page of the language:
	/// IndentSize, TabSize, InsertTabs); null where the IDE has no page for the language.
	/// </summary>
	[Export(typeof(IFormattingOptionsService))]
	class VSFormattingOptionsService : IFormattingOptionsService {
		[Import]
		public IVsServices VsServices { get; set; }

		static string GetPageName(string language) {
			switch (language) {
				case "C#":
					return "CSharp";
				case "Visual Basic":
					return "Basic";
			}
			return language;
		}

		public ILanguageTabSettings GetLanguageTabSettings(string language) {
			var dte = VsServices?.DTE;
			if (dte == null || string.IsNullOrEmpty(language))
				return null;
			try {
				EnvDTE.Properties properties = dte.get_Properties("TextEditor", GetPageName(language));
				if (properties == null)
					return null;
				return new LanguageTabSettings(Convert.ToInt32(properties.Item("IndentSize").Value), Convert.ToInt32(properties.Item("TabSize").Value),
					Convert.ToBoolean(properties.Item("InsertTabs").Value));
			}
			catch (Exception ex) {
				Log.SendException(ex);
				return null;
			}
		}

		class LanguageTabSettings : ILanguageTabSettings {
			readonly int tabSize;
			readonly bool insertTabs;

			public LanguageTabSettings(int indentationSize, int tabSize, bool insertTabs) {
				IndentationSize = indentationSize;
				this.tabSize = tabSize;
				this.insertTabs = insertTabs;
			}

			public int IndentationSize { get; }

			/// <summary>With tabs, as many tabs as whole tab stops fit before the column, then spaces; else spaces only.</summary>
			public string GetIndentationString(int column) {
				if (column <= 0)
					return string.Empty;
				if (!insertTabs || tabSize <= 0)
					return new string(' ', column);
				return new string('\t', column / tabSize) + new string(' ', column % tabSize);
			}
		}
	}
}
