using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeAnalysis.Tests {
	/// <summary>A solution of its own around a piece of code (the formatting options page parses its rule samples in one).</summary>
	public static class TestSolutionHelper {
		/// <summary>A new workspace's solution with one project of the language holding one document of the code.</summary>
		public static Solution GetSolutionWithDocument(string language, string code) {
			var project = new AdhocWorkspace().AddProject("Preview", language);
			string extension = language == LanguageNames.VisualBasic ? ".vb" : ".cs";
			return project.AddDocument("Preview" + extension, SourceText.From(code)).Project.Solution;
		}
	}
}
