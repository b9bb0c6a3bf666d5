using System.Collections.Generic;
using System.Reflection;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.StructuralParser;
using FeatureAdvisor;
using RefactoringTests;
using Xunit;
using Assert = Xunit.Assert;

namespace FeatureAdvisorTests
{
	/// <summary>
	/// The feature advisor: an edit, parsed before and after in the editor stand-in, compared by the advisor's own
	/// comparer (as its comparing task does) and handed to its rules, which raise the core's FeatureAdvising event.
	/// </summary>
	public class FeatureAdvisorTests
	{
		/// <summary>The "Type" dynamic list the type shortcut rule reads: sb for System.Text.StringBuilder.</summary>
		static void StoreTypeList()
		{
			DynamicList types = new DynamicList();
			types.DisplayName = "Types";
			types.TemplateVariable = "Type";
			types.HoldsTypes = true;
			types.Add("sb", "System.Text.StringBuilder");
			DynamicListCollection lists = new DynamicListCollection();
			lists.Add(types);
			using (DecoupledStorage storage = CodeRush.Options.GetStorage("Core", "Dynamic Lists"))
				lists.Save(storage);
		}

		static SourceFile Parse(EditorDocument document)
		{
			TextDocument text = CodeRush.Documents.ActiveTextDocument;
			text.ParseState = DocumentParseState.OutOfSyncDueToCommittedChanges;
			text.FullParse();
			return text.FileNode as SourceFile;
		}

		static int _Edits;

		/// <summary>The names of the advice the advisor's rules raise for the edit from oldCode to newCode, the caret at line (from 1) in both.</summary>
		static List<string> Advise(string oldCode, string newCode, int line)
		{
			CodeProviderTests.Start();
			// the type shortcut rule resolves the new element's type through the program's resolver (133)
			if (!ParserServices.HasSourceTreeResolver)
				new DX_SourceTreeResolver.SourceTreeResolverPlugIn().InitializePlugIn();
			StoreTypeList();
			_Edits++;
			SourceFile oldFile = Parse(Editor.Open("AdviceBefore" + _Edits + ".cs", oldCode)).Clone() as SourceFile;
			SourceFile newFile = Parse(Editor.Open("Advice" + _Edits + ".cs", newCode));
			List<SourcePoint> carets = new List<SourcePoint> { new SourcePoint(line, 1), new SourcePoint(line, 1) };
			IEnumerable<ComparingContext> contexts;
			CodeDifferenceCollection differences = new ImprovedSourceTreeComparer(null, null, false).FindCodeDifferences(oldFile, newFile, carets, out contexts);

			List<string> advised = new List<string>();
			FeatureAdvisingEventHandler handler = ea => advised.Add(ea.Name);
			EventNexus.FeatureAdvising += handler;
			try
			{
				global::FeatureAdvisor.FeatureAdvisor.Instance.ApplyAdvisingRules(differences, contexts);
			}
			finally
			{
				EventNexus.FeatureAdvising -= handler;
			}
			return advised;
		}

		[Fact]
		public void TypeShortcutRule_AdvisesTheShortcutOfANewFieldsType_AndNoneForATypeWithoutOne()
		{
			// a field of a type the "Type" list holds: the variable prefix and its mnemonic
			Assert.Contains("vsb", Advise("class A\n{\n  int count;\n\n}", "class A\n{\n  int count;\n  System.Text.StringBuilder text;\n}", 4));
			// a field of a type no list holds: no type shortcut
			Assert.Empty(Advise("class B\n{\n  int count;\n\n}", "class B\n{\n  int count;\n  Widget text;\n}", 4).FindAll(name => name.StartsWith("v")));
		}

		[Fact]
		public void RenamingRule_AdvisesRenamingOnAMethodRenamedInPlace_AndNotOnAChangedBody()
		{
			Assert.Contains("Renaming", Advise("class R\n{\n  void Start()\n  {\n  }\n}", "class R\n{\n  void Begin()\n  {\n  }\n}", 3));
			Assert.DoesNotContain("Renaming", Advise("class S\n{\n  void Start()\n  {\n  }\n}", "class S\n{\n  void Start()\n  {\n    Run();\n  }\n}", 4));
		}

		[Fact]
		public void CreatingTypesRule_AdvisesTheConstructorTemplateForANewConstructor()
		{
			Assert.Contains("cc", Advise("class C\n{\n  int x;\n\n}", "class C\n{\n  int x;\n  C()\n  {\n  }\n}", 4));
		}

		[Fact]
		public void FindUserCodeRange_FindsCodeOnALaterLineAfterAPartialMatch()
		{
			CodeProviderTests.Start();
			Editor.Open("FindUserCode.cs", "class F\r\n{\r\n  int aab;\r\n}");
			Assert.Equal(new SourceRange(3, 8, 3, 11), AdvisingHelper.FindUserCodeRange(new SourceRange(1, 1, 4, 2), "ab;", null));
		}

		[Fact]
		public void AdviceCodeBinder_UnbindsTheAdviceOfAReloadedDocument()
		{
			CodeProviderTests.Start();
			Editor.Open("Reloaded.cs", "class R\n{\n  int count;\n}");
			TextDocument text = CodeRush.Documents.ActiveTextDocument;
			FeatureAdvice advice = new FeatureAdvice("Reloaded", FeatureAdviceType.Template);
			advice.FileName = text.FileNode.Name;
			advice.BindingHash = new long[] { 1 };
			AdviceCodeBinder binder = AdviceCodeBinder.Instance;
			binder.ehHistoryUpdate(new HistoryUpdateEventArgs { New = new[] { advice } });
			Assert.True(binder.IsBinded(advice));

			typeof(EventNexus).GetMethod("OnTextDocumentReloaded", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, new object[] { text });

			Assert.False(binder.IsBinded(advice));
		}
	}
}
