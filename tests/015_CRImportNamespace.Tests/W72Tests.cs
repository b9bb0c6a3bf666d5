using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using ObreRio.Searchers;
using RefactoringTests;
using Xunit;
using Assert = Xunit.Assert;

namespace ImportNamespaceTests {
	/// <summary>106's property and type searchers, as the core asks them, on C# of a project open in the editor.</summary>
	public partial class ImportNamespaceTests {
		/// <summary>Opens the code as a file of the IDE's C# project and puts the caret at line, column.</summary>
		static EditorDocument OpenInProject(string name, string code) {
			EnvDTE.Project project = OpenSolution(new List<string>());
			EditorDocument document = Editor.Open(name, code);
			InterfaceDouble item = new InterfaceDouble(typeof(EnvDTE.ProjectItem));
			item.Answers["get_ContainingProject"] = project;
			document.Document.On("get_ProjectItem", args => item.GetTransparentProxy());
			EventNexus.OnDocumentActivated(CodeRush.Documents.ActiveTextDocument);
			return document;
		}

		/// <summary>The ranges the searcher finds from the caret, as "line,column-line,column"; null where it is not offered.</summary>
		static string[] SearchAt(string providerName, EditorDocument document, int line, int column) {
			Editor.Activate(document);
			document.SetCaret(line, column);
			CodeRush.SmartTags.UpdateContext();
			SearchProvider provider = (SearchProvider)CodeRush.Searchers.Get(providerName);
			if (!provider.Available())
				return null;
			return provider.SearchReferenceRanges().Cast<FileSourceRange>().Select(r => r.Range)
				.Select(r => string.Format("{0},{1}-{2},{3}", r.Start.Line, r.Start.Offset, r.End.Line, r.End.Offset)).OrderBy(s => s).ToArray();
		}

		[Fact]
		public void PropertySearcher_FromAUseOfAProperty_FindsItsDeclarationUsesAndTheNotifiedName() {
			StartEditor();
			using (PropertySearcherPlugIn plugIn = new PropertySearcherPlugIn()) {
				plugIn.InitializePlugIn();
				try {
					EditorDocument document = OpenInProject("Property.cs", "class C\n{\n  int count;\n  public int Count { get { return count; } set { count = value; OnPropertyChanged(\"Count\"); } }\n  void OnPropertyChanged(string name) { }\n  int Twice() { return Count + Count; }\n}");
					// Not offered on a field.
					Assert.Null(SearchAt("Property References Searcher", document, 3, 8));
					// The declaration, the string its setter notifies with, and the two uses.
					Assert.Equal(new[] { "4,14-4,19", "4,84-4,89", "6,24-6,29", "6,32-6,37" }, SearchAt("Property References Searcher", document, 6, 25));
				}
				finally {
					plugIn.FinalizePlugIn();
				}
			}
		}

		[Fact]
		public void TypeSearcher_FromADeclarationOfAType_FindsItsUses() {
			StartEditor();
			using (TypeSearcherPlugIn plugIn = new TypeSearcherPlugIn()) {
				plugIn.InitializePlugIn();
				try {
					EditorDocument document = OpenInProject("Type.cs", "class Point\n{\n}\nclass Line\n{\n  Point a;\n  Point Start() { return new Point(); }\n}");
					string[] found = SearchAt("Type References Searcher", document, 1, 8);
					Assert.Equal(new[] { "1,7-1,12", "6,3-6,8", "7,3-7,8", "7,30-7,35" }, found);
				}
				finally {
					plugIn.FinalizePlugIn();
				}
			}
		}
	}
}
