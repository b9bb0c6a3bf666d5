using System.Linq;
using DevExpress.CodeAnalysis;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.Text;

namespace DevExpress.CodeRush.TestRunner.Data {
	/// <summary>
	/// A test found in the source: its name, the file and assembly (project) that hold it, where it was found, its state and
	/// the result of its last run.
	/// </summary>
	public abstract class TestInfo {
		protected TestInfo(string assemblyName, string filePath, string name, TextSpan span) {
			AssemblyName = assemblyName;
			FilePath = filePath;
			Name = name;
			Span = span;
			Result = new TestInfoResult();
		}

		public string AssemblyName { get; }
		public string FilePath { get; }
		public string Name { get; }
		/// <summary>The span of the test's declaration when it was found.</summary>
		public TextSpan Span { get; internal set; }
		public TestInfoState State { get; set; }
		public TestInfoResult Result { get; set; }
		/// <summary>Identifies the test within its assembly: a test found again keeps its state.</summary>
		public abstract string Key { get; }

		/// <summary>The test's symbol in the document (the declared symbol of its type or member), or null.</summary>
		public abstract ISymbol FindSymbol(Document document);

		/// <summary>Where the test is declared in the workspace's current text: its symbol's span in its file, else where it was found.</summary>
		public TextSpan GetSpan(Workspace workspace) {
			Document document = workspace?.CurrentSolution.GetDocument(FilePath);
			ISymbol symbol = document == null ? null : FindSymbol(document);
			Location location = symbol?.Locations.FirstOrDefault(l => l.IsInSource && l.SourceTree.FilePath == FilePath);
			return location != null ? location.SourceSpan : Span;
		}
	}
}
