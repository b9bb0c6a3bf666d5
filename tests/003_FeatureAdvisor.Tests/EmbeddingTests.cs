using System;
using CR_Embedding;
using CR_SmartConstructor;
using DevExpress.CodeRush.Core;
using RefactoringTests;
using Xunit;
using Assert = Xunit.Assert;

namespace FeatureAdvisorTests
{
	/// <summary>Embeddings, the smart constructor and the region helper, each through its own plug-in in the editor stand-in.</summary>
	public class EmbeddingTests
	{
		static EmbeddingsPlugIn _Embeddings;

		/// <summary>Stores one C# embedding (lines above and below the selection) and starts the plug-in, which reads it.</summary>
		static void StartEmbeddings()
		{
			if (_Embeddings != null)
				return;
			EmbeddingCollection embeddings = new EmbeddingCollection();
			Embedding region = new Embedding("Guard");
			region.Style = EmbeddingStyle.TopBottom;
			region.Top = new[] { "if (ready)", "{" };
			region.Bottom = new[] { "}" };
			region.FormatStyle = FormatStyle.None;
			embeddings.Add(region);
			using (DecoupledStorage storage = OptEmbedding.Storage)
			{
				storage.LanguageID = "CSharp";
				embeddings.SaveToStorage(storage);
			}
			InversionAndCreationProviderTests.StartExpansionEngine();
			_Embeddings = new EmbeddingsPlugIn();
			_Embeddings.InitializePlugIn();
		}

		[Fact]
		public void Embed_WrapsTheSelectedLinesInTheStoredEmbedding()
		{
			CodeProviderTests.Start();
			StartEmbeddings();
			EditorDocument document = Editor.Open("Embed.cs", "class E\n{\nvoid M()\n{\na();\nb();\n}\n}");
			document.Select(5, 1, 6, 5);
			bool handled = false;
			CodeRush.Actions.Get("Embed").DoExecute("Guard", ref handled);
			Assert.Contains("if (ready) { a(); b(); }", document.Code);
		}
		static SmartConstructorPlugIn _SmartConstructor;

		[Fact]
		public void SmartConstructor_TakesAParameterForEachFieldAndAssignsIt()
		{
			CodeProviderTests.Start();
			InversionAndCreationProviderTests.StartExpansionEngine();
			if (_SmartConstructor == null)
			{
				// the constructor takes the fields of the base types too, found through the resolver
				if (!DevExpress.CodeRush.StructuralParser.ParserServices.HasSourceTreeResolver)
					new DX_SourceTreeResolver.SourceTreeResolverPlugIn().InitializePlugIn();
				// the code style plug-in names the parameters after the fields
				SelectionInversionTests.StartCodeStyle();
				// the fields are taken without asking (the page's "never select")
				SmartConstructorOptions options = SmartConstructorOptions.GetDefaults();
				options.AlwaysSelect = false;
				options.NeverSelect = true;
				using (DecoupledStorage storage = OptSmartConstructor.Storage)
					options.Save(storage);
				_SmartConstructor = new SmartConstructorPlugIn();
				_SmartConstructor.InitializePlugIn();
			}
			EditorDocument document = Editor.Open("SmartConstructor.cs", "class Point\n{\nint x;\nstring name;\n\n}");
			document.SetCaret(5, 1);
			TextDocument text = CodeRush.Documents.ActiveTextDocument;
			text.ParseState = DocumentParseState.OutOfSyncDueToCommittedChanges;
			text.FullParse();

			CodeRush.TextExpansions.Insert("\u00abSmartConstructor\u00bb");

			// (the parameter names are «Link» fields of the expansion engine, whose link command no plug-in of this
			// stand-in registers: the types and the assignments are checked)
			Assert.Matches(@"public Point\(int \S+, string \S+\) \{ this\.x = \S+; this\.name = \S+; \}", document.Code);
		}

		[Fact]
		public void RegionAutoCreate_WrapsTheActiveMethodInARegionNamedAfterIt()
		{
			CodeProviderTests.Start();
			InversionAndCreationProviderTests.StartExpansionEngine();
			new CR_RegionHelper.RegionHelperPlugIn();
			EditorDocument document = Editor.Open("RegionHelper.cs", "class R\n{\nvoid Run()\n{\n}\n}");
			document.SetCaret(4, 1);
			TextDocument text = CodeRush.Documents.ActiveTextDocument;
			text.ParseState = DocumentParseState.OutOfSyncDueToCommittedChanges;
			text.FullParse();

			// the IDE's undo context, which the region's undo step opens
			CoreTests.Core.Host.Answers["get_UndoContext"] = new IdeObject(typeof(EnvDTE.UndoContext)).GetTransparentProxy();
			CodeRush.Actions.Get("RegionAutoCreate").DoExecute();

			Assert.Matches(@"class R \{ #region Run void Run\(\) \{ \} #endregion \}", document.Code);
		}
	}
}
