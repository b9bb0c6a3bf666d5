using System;
using System.IO;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.StandAlone;
using SolnoLia;
using Xunit;

namespace SolnoLiaTests {
	public class IncrementalParserTests : IDisposable {
		const string Code =
			"class Cart\r\n" +             // 1
			"{\r\n" +                      // 2
			"\tint Total()\r\n" +          // 3
			"\t{\r\n" +                    // 4
			"\t\treturn 42;\r\n" +         // 5
			"\t}\r\n" +                    // 6
			"\tint Count()\r\n" +          // 7
			"\t{\r\n" +                    // 8
			"\t\treturn 1;\r\n" +          // 9
			"\t}\r\n" +                    // 10
			"}\r\n";                       // 11
		readonly string _Path = Path.Combine(Path.GetTempPath(), "Cart" + Guid.NewGuid().ToString("N") + ".cs");

		public IncrementalParserTests() {
			File.WriteAllText(_Path, Code);
			ParserServicesManager.Instance.Register(LanguageID.CSharp);
		}

		public void Dispose() {
			ParserServicesManager.Instance.UnRegister();
			File.Delete(_Path);
		}

		[Fact]
		public void AnEditInAMethodBody_ReparsesThatBodyOnly() {
			TestTextDocument document = (TestTextDocument)ParserServices.DocumentServices.GetIDocumentImplementor(_Path);
			document.SetParser(ParserManager.Instance.CreateParser(Language.FromFile(_Path)));
			document.DoParse();
			Class cart = (Class)document.FileNode.Nodes[0];
			Method total = (Method)cart.Nodes[0];
			Method count = (Method)cart.Nodes[1];
			object oldReturn = total.Nodes[0];
			IncrementalParser parser = new IncrementalParser();

			// The engine hears of each text change, as the plug-in's TextChanged handler tells it.
			SourceRange deleted = new SourceRange(5, 10, 5, 12);
			document.DeleteText(deleted);
			parser.HandleDeletion(document, deleted);
			SourceRange inserted = document.InsertText(new SourcePoint(5, 10), "4200;\r\n\t\treturn 7");
			parser.HandleInsertion(document, inserted);
			parser.Parse(document);

			Assert.True(IncrementalParser.LastParsingIsIncremental);
			Assert.Same(cart, document.FileNode.Nodes[0]);
			Assert.Same(total, cart.Nodes[0]);
			Assert.Same(count, cart.Nodes[1]);
			Assert.Equal(2, total.NodeCount);
			Assert.NotSame(oldReturn, total.Nodes[0]);
			Assert.Equal(new SourceRange(6, 3, 6, 12), ((LanguageElement)total.Nodes[1]).Range);
			Assert.Equal(new SourceRange(8, 2, 11, 3), count.Range);
		}
	}
}
