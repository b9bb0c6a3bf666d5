using System;
using System.IO;
using System.Linq;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.StandAlone;
using Xunit;

namespace DevExpressZenmeRix.Tests {
	// The stand-alone services are process-wide: the tests that register them run one at a time.
	[CollectionDefinition("StandAlone", DisableParallelization = true)]
	public class StandAloneCollection {
	}

	[Collection("StandAlone")]
	public class StandAloneDocumentTests : IDisposable {
		const string Code =
			"namespace Shop\r\n" +         // 1
			"{\r\n" +                      // 2
			"\tclass Cart\r\n" +           // 3
			"\t{\r\n" +                    // 4
			"\t\tint Total()\r\n" +        // 5
			"\t\t{\r\n" +                  // 6
			"\t\t\treturn 42;\r\n" +       // 7
			"\t\t}\r\n" +                  // 8
			"\t}\r\n" +                    // 9
			"}\r\n";                       // 10
		readonly string _Path = Path.Combine(Path.GetTempPath(), "Cart" + Guid.NewGuid().ToString("N") + ".cs");

		public StandAloneDocumentTests() {
			File.WriteAllText(_Path, Code);
			ParserServicesManager.Instance.Register(LanguageID.CSharp);
		}

		public void Dispose() {
			ParserServicesManager.Instance.UnRegister();
			File.Delete(_Path);
		}

		// Opened as the parser services open a file outside the IDE, and parsed by the parser of its
		// language.
		TestTextDocument Open() {
			TestTextDocument document = (TestTextDocument)ParserServices.DocumentServices.GetIDocumentImplementor(_Path);
			document.SetParser(ParserManager.Instance.CreateParser(Language.FromFile(_Path)));
			document.DoParse();
			return document;
		}

		static Method Total(TestTextDocument document) {
			Namespace shop = (Namespace)document.FileNode.Nodes[0];
			Class cart = (Class)shop.Nodes[0];
			return (Method)cart.Nodes[0];
		}

		[Fact]
		public void CSharpFile_OpensWithItsText_AndItsParsedSourceFile() {
			TestTextDocument document = Open();

			Assert.Equal(Code, document.Text);
			Assert.Equal(11, document.LineCount);
			Assert.Equal("\t\t\treturn 42;", document.GetText(7));
			Assert.IsType<SourceFile>(document.FileNode);
			Method total = Total(document);
			Assert.Equal("Total", total.Name);
			Assert.Equal(new SourceRange(5, 3, 8, 4), total.Range);
		}

		[Fact]
		public void Edit_ChangesTheText_AndMovesTheRangesAfterIt() {
			TestTextDocument document = Open();
			Method total = Total(document);

			SourceRange inserted = document.InsertText(new SourcePoint(3, 1), "\t// The cart\r\n");

			Assert.Equal(new SourceRange(3, 1, 4, 1), inserted);
			Assert.Equal("\t// The cart", document.GetText(3));
			Assert.Equal("\tclass Cart", document.GetText(4));
			Assert.Equal(new SourceRange(6, 3, 9, 4), total.Range);

			// A change within one line moves nothing on the lines after it.
			SourceRange replaced = document.SetText(new SourceRange(8, 11, 8, 13), "4200");

			Assert.Equal(new SourceRange(8, 11, 8, 15), replaced);
			Assert.Equal("\t\t\treturn 4200;", document.GetText(8));
			Assert.Equal(new SourceRange(6, 3, 9, 4), total.Range);
			Assert.Equal(Code.Replace("\tclass", "\t// The cart\r\n\tclass").Replace("42", "4200"), document.Text);
		}

		[Fact]
		public void ReplacementsOfAFile_AreAppliedInOnePass_WithTheirNewRanges() {
			// Three ranges, two of them on one line: each is replaced as if alone, and the new ranges
			// are where the new text stands once all are made.
			SourceRange[] ranges = { new SourceRange(7, 4, 7, 10), new SourceRange(7, 11, 7, 13), new SourceRange(5, 7, 5, 12) };
			SourceRange[] newRanges;

			ChangeFileHelper.ChangeFileOnDisk(_Path, ranges, "Sum", out newRanges);

			Assert.Equal(Code.Replace("Total", "Sum").Replace("return 42", "Sum Sum"), File.ReadAllText(_Path));
			Assert.Equal(new[] { new SourceRange(7, 4, 7, 7), new SourceRange(7, 8, 7, 11), new SourceRange(5, 7, 5, 10) }, newRanges);
		}

		[Fact]
		public void DeletedLines_MoveTheRangesBelowThemUp() {
			TestTextDocument document = Open();
			Method total = Total(document);

			document.DeleteText(new SourceRange(3, 1, 5, 1));

			Assert.Equal("\t\tint Total()", document.GetText(3));
			Assert.Equal(new SourceRange(3, 3, 6, 4), total.Range);
		}

		[Fact]
		public void SnippetWithoutMembers_ParsesToNoMethod() {
			Assert.Null(ParserManager.Instance.ParseMethod("", LanguageID.CSharp));
		}
	}
}
