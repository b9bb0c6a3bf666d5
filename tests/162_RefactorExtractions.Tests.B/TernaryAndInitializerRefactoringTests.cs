using DevExpress.CodeRush.Core;
using DevExpress.Refactor.Core;
using RefactoringTests;
using Xunit;
using Assert = Xunit.Assert;

namespace Refactor_All.Tests
{
	/// <summary>Expand Ternary Expression, Compress to Null Coalescing Operation, Collapse Conditional and Convert to Initializer, through their providers as the core asks them, on code open in the editor.</summary>
	public class TernaryAndInitializerRefactoringTests
	{
		static bool _Created, _TextCommandsCreated, _ContentEngineCreated;
		/// <summary>The content engine (104), created once for the test classes that ask it, whichever runs first (a second one may not register).</summary>
		internal static void ContentEngine()
		{
			if (_ContentEngineCreated)
				return;
			_ContentEngineCreated = true;
			new FensaRia.ContentEnginePlugIn();
		}
		/// <summary>The core's text commands («Caret», «BlockAnchor»), created once for the test classes that need them, whichever runs first.</summary>
		internal static void CoreTextCommands()
		{
			if (_TextCommandsCreated)
				return;
			_TextCommandsCreated = true;
			new MivoVo.CoreTextCommandsPlugIn();
		}
		/// <summary>
		/// Starts the core as the other tests of the project do (once for all), then creates this
		/// class's plug-ins once: Visual Basic and the refactorings under test.
		/// </summary>
		static RefactoringProvider Provider(string name)
		{
			Editor.Start(() => new RallaTo.CSharpLanguage(), () => new DX_SourceTreeResolver.SourceTreeResolverPlugIn(),
				() => new Refactor_Temps.InlineTemp.InlineTempPlugIn(), () => new Refactor_Statements.LockToTryFinallyPlugIn(),
				() => new Refactor_Loops.ForEachToForPlugIn(), () => new Refactor_IntroduceConstant.IntroduceConstantPlugIn(),
				() => new ElmeLix.LinkedIdentifiersPlugIn(), () => new VeldeTro.TextExpansionEnginePlugin());
			DevExpress.CodeRush.StructuralParser.ParserServices.RegisterVSSettingsService(new DevExpress.ZenmeRix.StandAlone.TestVSSettingsService(DevExpress.ZenmeRix.Common.VisualStudioVersion.VS2010));
			if (!_Created)
			{
				_Created = true;
				new RalsaBex.VBLanguagePlugIn();
				CoreTextCommands();
				new Refactor_Statements.ConditionalToIfPlugIn();
				new Refactor_VBSpecific.CollapseExpandConditionalPlugIn();
				new Refactor_Initializers.ConvertToInitializerPlugIn();
				new Refactor_NullCoalescingOperation.CompressToNullCoalescingOperationPlugIn();
				// the content engine, whose check Convert to Initializer asks
				ContentEngine();
			}
			return (RefactoringProvider)CodeRush.Refactoring.Get(name);
		}
		static RefactoringAvailability AvailabilityAtCaret(RefactoringProvider provider)
		{
			CodeRush.SmartTags.UpdateContext();
			return provider.GetAvailability();
		}
		static string Flat(EditorDocument document)
		{
			return System.Text.RegularExpressions.Regex.Replace(document.Text, @"\s+", " ");
		}

		[Fact]
		public void ExpandTernaryExpression_IsOfferedOnAReturnOfAConditional_AndReturnsFromAnIfAndItsElse()
		{
			RefactoringProvider provider = Provider("Expand Ternary Expression");
			EditorDocument document = Editor.Open("Ternary.cs",
				"class C\n{\n  int F(bool a)\n  {\n    return a ? 1 : 2;\n  }\n}");
			// From the return up to the end of the condition, not in the branches.
			document.SetCaret(5, 20);
			Assert.Equal(RefactoringAvailability.NotAvailable, AvailabilityAtCaret(provider));

			document.SetCaret(5, 5);
			Assert.Equal(RefactoringAvailability.Available, AvailabilityAtCaret(provider));
			provider.Execute();

			// Compared without the layout, which the IDE's formatter sets.
			Assert.Equal("classC{intF(boola){if(a)return1;elsereturn2;}}", System.Text.RegularExpressions.Regex.Replace(document.Text, @"\s+", ""));
		}

		[Fact]
		public void CompressToNullCoalescingOperation_WithNullOnTheLeftOfEquals_KeepsTheFallbackBranch()
		{
			RefactoringProvider provider = Provider("Compress to Null Coalescing Operation");
			EditorDocument document = Editor.Open("NullCoalescing.cs",
				"class P\n{\n}\nclass C\n{\n  P F(P p)\n  {\n    return null == p ? new P() : p;\n  }\n}");
			document.SetCaret(8, 14);
			Assert.Equal(RefactoringAvailability.Available, AvailabilityAtCaret(provider));
			provider.Execute();

			Assert.Equal("class P { } class C { P F(P p) { return p ?? new P(); } }", Flat(document).Trim());
		}

		[Fact]
		public void CollapseConditional_IsOfferedOnAnIfOfOneStatement_AndWritesItOnOneLine()
		{
			RefactoringProvider collapse = Provider("Collapse Conditional");
			EditorDocument document = Editor.Open("Collapse.vb",
				"Module M\n  Sub F(a As Boolean)\n    If a Then\n      G()\n    End If\n  End Sub\n  Sub G()\n  End Sub\nEnd Module", "Basic");
			// On the If keyword, not in its body.
			document.SetCaret(4, 8);
			Assert.Equal(RefactoringAvailability.NotAvailable, AvailabilityAtCaret(collapse));

			document.SetCaret(3, 6);
			Assert.Equal(RefactoringAvailability.Available, AvailabilityAtCaret(collapse));
			collapse.Execute();

			Assert.Equal("Module M Sub F(a As Boolean) If a Then G() End Sub Sub G() End Sub End Module", Flat(document));
		}

		[Fact]
		public void ConvertToInitializer_IsOfferedOnADeclarationFollowedByAssignments_AndMovesThemIntoAnInitializer()
		{
			RefactoringProvider provider = Provider("Convert to Initializer");
			EditorDocument document = Editor.Open("ToInitializer.cs",
				"class P\n{\n  public int A;\n  public int B;\n}\nclass C\n{\n  void F()\n  {\n    P p = new P();\n    p.A = 1;\n    p.B = 2;\n  }\n}");
			// On the declaration (a statement of the lite model since 044's Variable is one), not on an assignment to a member of the new object.
			document.SetCaret(11, 6);
			Assert.Equal(RefactoringAvailability.NotAvailable, AvailabilityAtCaret(provider));

			document.SetCaret(10, 7);
			Assert.Equal(RefactoringAvailability.Available, AvailabilityAtCaret(provider));
			provider.Execute();

			Assert.Equal("classP{publicintA;publicintB;}classC{voidF(){Pp=newP(){A=1,B=2};}}", System.Text.RegularExpressions.Regex.Replace(document.Text, @"\s+", ""));
		}
	}
}
