using System;
using System.IO;
using System.Linq;
using System.Threading;
using CR_TrainingWindow;
using DevExpress.CodeRush.Core;
using RefactoringTests;
using Xunit;
using Assert = Xunit.Assert;

namespace FeatureAdvisorTests
{
	/// <summary>The training window's model (CR_TrainingWindow) in the editor stand-in of 095's tests, with the template engine.</summary>
	public class TrainingWindowTests
	{
		/// <summary>What the window reads at the caret, as its idle handler asks it until the engine's templates are loaded.</summary>
		static ReportArgs ReportAt(EditorDocument document, int line, int column)
		{
			document.SetCaret(line, column);
			TextDocument text = CodeRush.Documents.ActiveTextDocument;
			text.ParseState = DocumentParseState.OutOfSyncDueToCommittedChanges;
			text.FullParse();
			CodeRush.SmartTags.UpdateContext();
			ReportArgs args = ReportArgs.GetInitializedReport(new GroupsByLanguage(), false);
			for (int i = 0; i < 200 && args.IsLoading; i++)
			{
				Thread.Sleep(25);
				args = ReportArgs.GetInitializedReport(new GroupsByLanguage(), true);
			}
			return args;
		}

		static string[] Providers(ReportArgs args, string caption)
		{
			return args.ProviderInfoList.First(info => info.Caption == caption).Items.Select(item => item.Name).ToArray();
		}

		[Fact]
		public void TrainingWindowModel_ListsTheTemplatesAndProvidersThatApplyAtTheCaret()
		{
			TemplateTests.StartTemplateEngine();
			CodeRush.Templates.AddCategory("Training Window Templates", null, "CSharp");
			Template template = CodeRush.Templates.AddTemplate("qtwx", "Training Window Templates", "CSharp");
			TemplateData item = new TemplateData();
			item.Expansion = "System.Console.WriteLine();";
			template.Items.Add(item);
			CodeRush.Templates.FilterTemplates(string.Empty);
			CodeRush.Templates.FilterTemplates("CSharp");
			// The engine reads the stored templates for the ones that start with each typed part, and keeps them until the
			// window's close drops them.
			CodeRush.Templates.Save();
			CodeRush.Templates.ResetPartialTemplates();
			EditorDocument document = Editor.Open("Training.cs", "class T\n{\n  #region Members\n  void M()\n  {\n    qtw\n  }\n  #endregion\n}");

			ReportArgs inMethod = ReportAt(document, 6, 8);
			Assert.False(inMethod.IsLoading);
			Assert.True(inMethod.HasOfferTemplates);
			Assert.Contains("qtwx", inMethod.Templates.Select(t => t.Name));
			Assert.DoesNotContain("Remove Region Directives", Providers(inMethod, "Code!"));

			ReportArgs onRegion = ReportAt(document, 3, 5);
			Assert.Contains("Remove Region Directives", Providers(onRegion, "Code!"));

			// The page the window shows lists both.
			FilesManager.Manager.ResetStylePage();
			TemplateReport report = new TemplateReport(FilesManager.Manager);
			report.CreateTemplatePage(inMethod);
			Assert.Contains("StartTemplateName\">qtw</div><div class=\" TailTemplateName\">x</div>", File.ReadAllText(report.FilePath));
			report.RemoveFile();
			// The provider blocks are shown when their box on the options page is checked (off by default).
			Settings.ShowCodeBlock = true;
			report.CreateTemplatePage(onRegion);
			Assert.Contains("Remove Region Directives", File.ReadAllText(report.FilePath));
		}

		[Fact]
		public void TypedTextInTheCaseOfACaseSensitiveTemplate_ListsItsContinuation()
		{
			Template template = new Template("Abcd");
			template.CaseSensitiveName = true;

			var continuations = TemplatesViewInfo.GetContinuations(new[] { template }.ToList(), "Ab", null);

			Assert.NotNull(continuations);
			Assert.Equal("Abcd", Assert.Single(continuations).GetName());
		}

		/// <summary>Completions of the typed text where one extends another ("ns", "nsb") give their shared prefix, in either order.</summary>
		[Fact]
		public void MaxNames_OfCompletionsWhereOneExtendsAnother_AreTheirSharedPrefix()
		{
			foreach (string[] mnemonics in new[] { new[] { "s", "sb" }, new[] { "sb", "s" } })
			{
				MnemonicContainerCollection types = new MnemonicContainerCollection("Type");
				foreach (string mnemonic in mnemonics)
					types.AddMnemonic(mnemonic, "T" + mnemonic);
				TemplateBits bits = new TemplateBits { new TemplateBit("n", false), new TemplateBit(types, false) };

				Assert.Equal(new[] { "ns" }, MaxNameBuilder.GetMaxNames("n", bits));
			}
		}
	}
}
