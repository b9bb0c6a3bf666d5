using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using CR_XmlDocCommentPainter;
using ObreRio.Searchers;
using RefactoringTests;
using Xunit;
using Assert = Xunit.Assert;

namespace ImportNamespaceTests {
	/// <summary>106's property searcher, as the core asks it, on C# of a project open in the editor; 015's doc comment painter.</summary>
	public partial class ImportNamespaceTests {
		/// <summary>Opens the code as a file of a C# project (the editor's files are in none).</summary>
		internal static EditorDocument OpenInProject(string name, string code) {
			EditorDocument document = Editor.Open(name, code);
			Editor.Activate(document);
			// A solution of one project holding the file, as the core's solution parse would make it.
			SolutionElement solution = new SolutionElement("Shop");
			ProjectElement project = new ProjectElement("Shop");
			solution.AddProject(project);
			SourceFile file = (SourceFile)CodeRush.Source.ActiveFileNode;
			project.AddNode(file);
			file.SetProject(project);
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
		public void PropertySearcher_FromADeclaration_FindsItsNameAndTheNameItsSetterNotifies() {
			StartEditor();
			using (PropertySearcherPlugIn plugIn = new PropertySearcherPlugIn()) {
				plugIn.InitializePlugIn();
				try {
					EditorDocument document = OpenInProject("Property.cs", "class C\n{\n  int count;\n  public int Count { get { return count; } set { count = value; OnPropertyChanged(\"Count\"); } }\n  void OnPropertyChanged(string name) { }\n  int Twice() { return Count + Count; }\n}");
					// Not offered on a field.
					Assert.Null(SearchAt("Property References Searcher", document, 3, 8));
					// From the declaration: its name and the string its setter notifies with. (The uses in
					// Twice are not compared: 044's reference search finds none in the editor stand-in's
					// solution, as for the type parameter searcher in ProvidersAndSearchersTests.)
					Assert.Equal(new[] { "4,14-4,19", "4,84-4,89" }, SearchAt("Property References Searcher", document, 4, 15));
				}
				finally {
					plugIn.FinalizePlugIn();
				}
			}
		}

		// 015's doc comment painter: the rows of a comment on a method, as its plug-in makes them for the
		// comment's adornment, laid out in the height of the comment's lines.
		[Fact]
		public void DocCommentPainter_LaysOutTheSummaryAndParamRowsOfAComment() {
			StartEditor();
			// The XML language plug-in (142) registers the doc comment reader at the start.
			ParserServices.RegisterXmlDocParser(new DevExpress.CodeRush.StructuralParser.Xml.NewXmlParser());
			EditorDocument document = Editor.Open("Doc.cs", "class C\n{\n  /// <summary>Adds the items.</summary>\n  /// <param name=\"count\">How many items to add to the list; none is added where it is zero or less than zero, and the list grows where it is full.</param>\n  void Add(int count) { }\n}");
			Editor.Activate(document);
			XmlDocComment comment = new ElementEnumerable(CodeRush.Documents.ActiveTextDocument.FileNode, typeof(XmlDocComment), true).Cast<XmlDocComment>().Single();
			DocCommentRowCollection rows = DocCommentRowCollection.FromComment(comment, new Setting());
			Assert.Equal(new[] { "Add", "count" }, rows.Cast<DocCommentRow>().Select(r => r.Name).ToArray());
			Assert.Equal("Adds the items.", rows[0].FullText);
			Assert.StartsWith("How many items to add", rows[1].FullText);

			using (Bitmap bitmap = new Bitmap(320, 200))
			using (Graphics graphics = Graphics.FromImage(bitmap))
			using (System.Windows.Forms.Panel panel = new System.Windows.Forms.Panel { Width = 320, Height = 200 })
			using (XmlDocPaintArgs args = new XmlDocPaintArgs(graphics, panel)) {
				rows.Paint(args, new Point(0, 0), 160, false, 0);
				// Both names fit their column; the long text is wrapped within the width right of it,
				// so its row is taller than the summary's one line; the rows fit the height.
				Assert.True(rows[0].NameWidth > 0 && rows[1].NameWidth > 0);
				Assert.True(rows[1].DetailWidth <= 320 - 20 - 1 - System.Math.Max(rows[0].NameWidth, rows[1].NameWidth));
				Assert.True(rows[1].Height > rows[0].Height);
				Assert.True(rows[0].Height + rows[1].Height <= 160);
				// The rows are painted: the summary's name cell has the summary's background.
				Assert.Equal(new Setting().SummaryBackgroundColor.ToArgb(), bitmap.GetPixel(22, 160 - (int)(rows[0].Height + rows[1].Height) + 1).ToArgb());
			}
		}
	}
}
