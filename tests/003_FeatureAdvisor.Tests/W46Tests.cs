using System;
using CR_Embedding;
using DevExpress.CodeRush.Core;
using RefactoringTests;
using Xunit;
using Assert = Xunit.Assert;

namespace FeatureAdvisorTests
{
	/// <summary>Embeddings, templates and the other plug-ins of issue 46, each through its own plug-in in the editor stand-in.</summary>
	public class W46Tests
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
			W003cTests.StartExpansionEngine();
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
	}
}
