using CR_SelectionInversion;
using DevExpress.CodeRush.Core;
using RefactoringTests;
using Xunit;
using Assert = Xunit.Assert;

namespace FeatureAdvisorTests
{
	/// <summary>Selection inversion: the rules stored on its options page, applied by its code provider to the selected lines.</summary>
	public class SelectionInversionTests
	{
		static SelectionInversionPlugIn _PlugIn;
		static bool _CodeStyleStarted;

		/// <summary>The code style engine (103) registers once: the tests that need it start it here.</summary>
		internal static void StartCodeStyle()
		{
			if (_CodeStyleStarted)
				return;
			_CodeStyleStarted = true;
			new DorbeVia.CodeStylePlugIn();
		}

		/// <summary>Stores one rule (swap the sides of an assignment) for the active language and starts the plug-in, which loads it.</summary>
		static void StartPlugIn()
		{
			if (_PlugIn != null)
				return;
			SelectionInversion rule = new SelectionInversion();
			rule.Name = "Swap assignment";
			rule.MatchWith = @"(\w+)=(\w+);";
			rule.ReplaceWith = "$2=$1;";
			SelectionInversionCollection rules = new SelectionInversionCollection();
			rules.Add(rule);
			using (DecoupledStorage storage = OptSelectionInversion.Storage)
			{
				storage.LanguageID = CodeRush.Language.Active;
				rules.Save(storage);
			}
			// the code style engine says whether inverted lines are formatted
			StartCodeStyle();
			_PlugIn = new SelectionInversionPlugIn();
			_PlugIn.InitializePlugIn();
		}

		[Fact]
		public void InvertSelection_AppliesTheStoredRuleToEachSelectedLine()
		{
			CodeProviderTests.Start();
			InversionAndCreationProviderTests.StartExpansionEngine();
			EditorDocument document = Editor.Open("InvertSelection.cs", "class I\n{\nvoid M()\n{\na=b;\nc=d;\n}\n}");
			StartPlugIn();
			ContentProvider provider = CodeRush.CodeMod.Get("Invert Selection") ?? CodeRush.Refactoring.Get("Invert Selection") as ContentProvider;
			Assert.NotNull(provider);
			document.Select(5, 1, 6, 5);
			TextDocument text = CodeRush.Documents.ActiveTextDocument;
			text.ParseState = DocumentParseState.OutOfSyncDueToCommittedChanges;
			text.FullParse();
			CodeRush.SmartTags.UpdateContext();
			Assert.Equal(RefactoringAvailability.Available, provider.GetAvailability());
			provider.Execute();
			Assert.Contains("b=a;", document.Text);
			Assert.Contains("d=c;", document.Text);
			Assert.DoesNotContain("a=b;", document.Text);
		}

		[Fact]
		public void DelphiToCS_TranslatesTheSelectedStatements()
		{
			CodeProviderTests.Start();
			InversionAndCreationProviderTests.StartExpansionEngine();
			EditorDocument document = Editor.Open("DelphiToCS.cs", "if x = 1 then\nbegin\n  y := 'a';\nend;\n");
			document.Select(1, 1, 4, 5);
			// the IDE's undo context: none open, so the translation opens its own
			CoreTests.Core.Host.Answers["get_UndoContext"] = new IdeObject(typeof(EnvDTE.UndoContext)).GetTransparentProxy();
			new DelphiToCSHandler().HandleDelphiToCS();
			// (the editor stand-in leaves its caret in front of each inserted piece, so the pieces are checked, not their order)
			Assert.Contains("if (", document.Text);
			Assert.Contains("x == 1", document.Text);
			Assert.Contains("y = \"a\";", document.Text);
			Assert.Contains("{", document.Text);
			Assert.DoesNotContain("begin", document.Text);
			Assert.DoesNotContain(":=", document.Text);
			Assert.DoesNotContain("then", document.Text);
		}

		[Fact]
		public void DelphiToCS_PassesALoneVarParameterByRef()
		{
			CodeProviderTests.Start();
			InversionAndCreationProviderTests.StartExpansionEngine();
			EditorDocument document = Editor.Open("DelphiToCSParam.cs", "procedure Reset(var count: Integer);\n");
			document.Select(1, 1, 1, 37);
			CoreTests.Core.Host.Answers["get_UndoContext"] = new IdeObject(typeof(EnvDTE.UndoContext)).GetTransparentProxy();
			new DelphiToCSHandler().HandleDelphiToCS();
			Assert.Contains("ref int count", document.Text);
		}
	
		static bool _ScopeHelperStarted;

		[Fact]
		public void ScopeCycleUp_WidensThePrivateMemberAtTheCaret()
		{
			CodeProviderTests.Start();
			if (!_ScopeHelperStarted)
			{
				_ScopeHelperStarted = true;
				new CR_ScopeHelper.ScopeHelperPlugIn();
			}
			EditorDocument document = Editor.Open("ScopeHelper.cs", "class S\n{\n  private void M()\n  {\n  }\n}");
			document.SetCaret(3, 17);
			TextDocument text = CodeRush.Documents.ActiveTextDocument;
			text.ParseState = DocumentParseState.OutOfSyncDueToCommittedChanges;
			text.FullParse();
			CodeRush.SmartTags.UpdateContext();
			CodeRush.Actions.Get("ScopeCycleUp").DoExecute();
			// one step wider (044 MemberVisibility runs from Private to Public)
			Assert.Contains("protected void M()", document.Text);
			Assert.DoesNotContain("private", document.Text);
		}
	}
}
