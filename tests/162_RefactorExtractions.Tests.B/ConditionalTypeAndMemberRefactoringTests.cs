using DevExpress.CodeRush.Core;
using DevExpress.Refactor.Core;
using RefactoringTests;
using Xunit;
using Assert = Xunit.Assert;

namespace Refactor_All.Tests
{
	/// <summary>The conditional, type, member and string refactorings, through their providers as the core asks them, on C# open in the editor.</summary>
	public class ConditionalTypeAndMemberRefactoringTests
	{
		static bool _Created;
		/// <summary>
		/// Starts the core as the other tests of the project do (once for all), then creates this
		/// class's plug-ins once: the code style (the conversions of types follow its choice of
		/// built-in names) and the refactorings under test.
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
				TernaryAndInitializerRefactoringTests.CoreTextCommands();
				StringRefactoringTests.CreateCodeStyle();
				AnonymousMethodParametersAndUnusedMemberTests.LinkedIdentifiersEngine();
				new Refactor_ConvertTypes.ConvertTypesPlugIn();
				new Refactor_Conditionals.BlockDelimitersHelperPlugIn();
				new Refactor_Conditionals.ReverseConditionalPlugIn();
				new Refactor_BooleanToEnum.BooleanToEnumPlugIn();
				new Refactor_EncapsulateMember.EncapsulateMemberPlugIn();
				new Refactor_ExtraConditionals.BreakApartConditionalPlugIn();
				new Refactor_UseStringFormat.UseStringFormat();
				new Refactor_Strings.UseStringCompare();
				new Refactor_Strings.InlineFormatItemPlugIn();
				new Refactor_WidenScope.WidenScopePlugIn();
				new Refactor_Formatting.CollapseAccessorsPlugIn();
				new Refactor_AnonymousTypes.MakeExplicitPlugIn();
				new Refactor_Visibilities.UpdateObsoleteReferencePlugIn();
				System.Activator.CreateInstance(typeof(Refactor_Extractions.IntroduceLocalPlugIn).Assembly.GetType("Refactor_Extractions.ExtractMethodPlugIn"), true);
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
		public void ConvertToBuiltInType_IsOfferedOnASystemTypeName_AndWritesItsKeyword()
		{
			RefactoringProvider provider = Provider("Convert to Built-in Type");
			// The file is in no project, so no assembly declares the system types: the file declares the one it names.
			EditorDocument document = Editor.Open("ConvertTypes.cs",
				"class C\n{\n  System.Int32 F(C a)\n  {\n    return 1;\n  }\n}\nnamespace System { struct Int32 { } }");
			document.SetCaret(3, 18);
			Assert.Equal(RefactoringAvailability.NotAvailable, AvailabilityAtCaret(provider));

			document.SetCaret(3, 12);
			Assert.Equal(RefactoringAvailability.Available, AvailabilityAtCaret(provider));
			provider.Execute();

			// The keyword written through a text expansion (its caret command, 106, leaves the caret before it).
			Assert.Equal("class C { int F(C a) { return 1; } } namespace System { struct Int32 { } }", Flat(document));
		}

		[Fact]
		public void AddBlockDelimiters_IsOfferedAtTheStartOfAnIfsSingleStatement_AndWrapsItInBraces()
		{
			RefactoringProvider provider = Provider("Add Block Delimiters");
			EditorDocument document = Editor.Open("Delimiters.cs",
				"class C\n{\n  void F(bool a)\n  {\n    if (a)\n      G();\n  }\n  void G() { }\n}");
			document.SetCaret(6, 8);
			Assert.Equal(RefactoringAvailability.NotAvailable, AvailabilityAtCaret(provider));

			document.SetCaret(6, 7);
			Assert.Equal(RefactoringAvailability.Available, AvailabilityAtCaret(provider));
			provider.Execute();

			Assert.Equal("class C { void F(bool a) { if (a) { G(); } } void G() { } }", Flat(document));
		}

		[Fact]
		public void AddBlockDelimiters_InALambdasBlock_WrapsTheIfsStatementNotTheLambda()
		{
			RefactoringProvider provider = Provider("Add Block Delimiters");
			EditorDocument document = Editor.Open("LambdaBlock.cs",
				"class C\n{\n  void F(bool a)\n  {\n    System.Func<int> f = () =>\n    {\n      if (a)\n        return 1;\n      return 2;\n    };\n  }\n}");
			document.SetCaret(8, 9);
			Assert.Equal(RefactoringAvailability.Available, AvailabilityAtCaret(provider));
			provider.Execute();

			Assert.Equal("class C { void F(bool a) { System.Func<int> f = () => { if (a) { return 1; } return 2; }; } }", Flat(document));
		}

		[Fact]
		public void ReverseConditional_IsOfferedOnAnIfWithAnElse_AndSwapsItsBranchesUnderTheNegatedCondition()
		{
			RefactoringProvider provider = Provider("Reverse Conditional");
			EditorDocument document = Editor.Open("Reverse.cs",
				"class C\n{\n  void F(bool a)\n  {\n    if (a)\n      G(1);\n    else\n      G(2);\n  }\n  void G(int b) { }\n}");
			document.SetCaret(6, 8);
			Assert.Equal(RefactoringAvailability.NotAvailable, AvailabilityAtCaret(provider));

			document.SetCaret(5, 5);
			Assert.Equal(RefactoringAvailability.Available, AvailabilityAtCaret(provider));
			provider.Execute();

			Assert.Equal("class C { void F(bool a) { if (!a) G(2); else G(1); } void G(int b) { } }", Flat(document));
		}

		[Fact]
		public void BooleanToEnum_IsOfferedOnABoolParameter_AndDeclaresAnEnumForIt()
		{
			RefactoringProvider provider = Provider("Boolean to Enum");
			EditorDocument document = Editor.Open("BoolEnum.cs",
				"class C\n{\n  int F(bool a)\n  {\n    if (a)\n      return 1;\n    return 2;\n  }\n  int G()\n  {\n    return F(true);\n  }\n}");
			document.SetCaret(7, 6);
			Assert.Equal(RefactoringAvailability.NotAvailable, AvailabilityAtCaret(provider));

			document.SetCaret(3, 9);
			Assert.Equal(RefactoringAvailability.Available, AvailabilityAtCaret(provider));
			provider.Execute();

			// The parameter typed with a new internal enum of two members, the test of the flag
			// compared with one of them; the enum's name and members are fields the user types, linked
			// where they stand (the multi-link command of 116 writes their names). The calls are looked up
			// in the solution, and the editor's file is in none: F(true) stays.
			Assert.Equal("class C { int F(FParam a) { if (a == FParam.Success) return 1; return 2; } int G() { return F(true); } } internal enum FParam { Success, Failure }", Flat(document));
		}

		[Fact]
		public void EncapsulateProperty_IsOfferedOnAFieldOfAType_AndAddsAPropertyReadingAndWritingThrough()
		{
			RefactoringProvider provider = Provider("Encapsulate Property");
			EditorDocument document = Editor.Open("Encapsulate.cs",
				"class D\n{\n  public E P { get; set; }\n}\nclass E { }\nclass C\n{\n  D d;\n}");
			// The IDE activates the document's window: the linked identifiers take its storage.
			EventNexus.OnDocumentActivated(CodeRush.Documents.ActiveTextDocument);
			document.SetCaret(3, 5);
			Assert.Equal(RefactoringAvailability.NotAvailable, AvailabilityAtCaret(provider));

			document.SetCaret(8, 5);
			Assert.Equal(RefactoringAvailability.Available, AvailabilityAtCaret(provider));
			// The submenu offers the type's public properties; the user picks P.
			provider.SetSelectedSubMenuItem(provider.GetSubMenuItem("P"));
			provider.Execute();
			// Applying it starts the target picker where the user picks the new member's place;
			// Enter accepts the place it starts at.
			CodeRush.Refactoring.ActivePicker.Accept();

			// A property of P's type before the field, reading and writing P through it, named after
			// P and the field (a selected link, 116).
			Assert.Equal("class D { public E P { get; set; } } class E { } class C { public E PD { get { return d.P; } set { d.P = value; } } D d; }", Flat(document));
		}

		[Fact]
		public void EncapsulateProperty_IsOfferedOnAFieldOfAnAbstractTypeWithAnAbstractProperty()
		{
			RefactoringProvider provider = Provider("Encapsulate Property");
			Editor.Open("EncapsulateAbstract.cs", "abstract class D\n{\n  public abstract int P { get; }\n}\nclass C\n{\n  D d;\n}").SetCaret(7, 5);
			Assert.Equal(RefactoringAvailability.Available, AvailabilityAtCaret(provider));
		}

		[Fact]
		public void ExtractMethod_AppliedAtThePickersFirstTarget_MovesTheStatementsIntoAMethod()
		{
			RefactoringProvider provider = Provider("Extract Method");
			EditorDocument document = Editor.Open("Extract.cs",
				"class C\n{\n  void G(int a)\n  {\n    int y = a * 2;\n    System.Console.WriteLine(y);\n  }\n}");
			document.Select(5, 5, 6, 33);
			Assert.Equal(RefactoringAvailability.Available, AvailabilityAtCaret(provider));
			provider.Execute();
			// Applying it starts the target picker, where the user picks the place of the new
			// method; Enter accepts the place it starts at.
			CodeRush.Refactoring.ActivePicker.Accept();

			// The statements leave G; the new method holding them goes to the picked place (the jump to the
			// insertion point, 106), and the call passing a is written (its name a link field).
			string code = Flat(document);
			Assert.StartsWith("class C { private static void GExtracted(int a) { int y = a * 2; System.Console.WriteLine(y); } void G(int a) {", code);
			Assert.Contains("GExtracted(a);", code);
		}

		[Fact]
		public void SplitConditional_IsOfferedOnAnIfJoiningTwoConditions_AndNestsOneIfInTheOther()
		{
			RefactoringProvider provider = Provider("Split Conditional");
			EditorDocument document = Editor.Open("Split.cs",
				"class C\n{\n  void F(bool a, bool b)\n  {\n    if (a && b)\n      G();\n  }\n  void G() { }\n}");
			document.SetCaret(6, 8);
			Assert.Equal(RefactoringAvailability.NotAvailable, AvailabilityAtCaret(provider));

			document.SetCaret(5, 5);
			Assert.Equal(RefactoringAvailability.Available, AvailabilityAtCaret(provider));
			provider.Execute();

			Assert.Equal("class C { void F(bool a, bool b) { if (a) if (b) G(); } void G() { } }", Flat(document).Replace("«Caret»", ""));
		}

		[Fact]
		public void SplitConditional_OnAnOrWhoseTermIsAnAndChain_WritesTheChainOnce()
		{
			RefactoringProvider provider = Provider("Split Conditional");
			EditorDocument document = Editor.Open("SplitOr.cs",
				"class C\n{\n  int F(bool a, bool b, bool c, bool d)\n  {\n    if (a || b && c && d)\n      return 1;\n    return 2;\n  }\n}");
			document.SetCaret(5, 5);
			Assert.Equal(RefactoringAvailability.Available, AvailabilityAtCaret(provider));
			provider.Execute();

			Assert.Equal("class C { int F(bool a, bool b, bool c, bool d) { if (a) return 1; if (b && c && d) return 1; return 2; } }", Flat(document).Replace("«Caret»", ""));
		}

		[Fact]
		public void ReverseConditional_WithTheExpressionSimplifierRegistered_WritesTheNegatedConditionSimplified()
		{
			RefactoringProvider provider = Provider("Reverse Conditional");
			// The engine's simplifier plug-in registers its simplifier with the parser services, which the
			// refactorings' Simplify calls go through; it is taken back after the test.
			Refactor_Engine.ExpressionSimplifierPlugIn simplifier = new Refactor_Engine.ExpressionSimplifierPlugIn();
			simplifier.InitializePlugIn();
			try
			{
				EditorDocument document = Editor.Open("ReverseSimplified.cs",
					"class C\n{\n  void F(int a, int b)\n  {\n    if (a > b || a == b)\n      G(1);\n    else\n      G(2);\n  }\n  void G(int c) { }\n}");
				document.SetCaret(5, 5);
				Assert.Equal(RefactoringAvailability.Available, AvailabilityAtCaret(provider));
				provider.Execute();

				Assert.Equal("class C { void F(int a, int b) { if (a < b) G(2); else G(1); } void G(int c) { } }", Flat(document));
			}
			finally
			{
				simplifier.FinalizePlugIn();
			}
		}

		[Fact]
		public void ExpressionSimplifier_MinimalFormOfACyclicCover_CoversEveryTermOfTheFunction()
		{
			// Each term is covered by two prime implicants and none by one alone.
			Refactor_Engine.ImplicativeMatrix matrix = new Refactor_Engine.ImplicativeMatrix(
				Refactor_Engine.BitGroupCollection.FromString("00* v 0*0 v *01 v *10 v 1*1 v 11*"),
				Refactor_Engine.BitGroupCollection.FromString("000 v 001 v 010 v 101 v 110 v 111"));

			Assert.Equal("00* v 1*1 v *10", matrix.FindMinimalFormImlicanrs().ToString());
		}

		[Fact]
		public void UseStringFormat_IsOfferedOnAConcatenationWithAVariable_AndWritesTheFormatCall()
		{
			RefactoringProvider provider = Provider("Use String.Format");
			EditorDocument document = Editor.Open("Format.cs",
				"class C\n{\n  string F(string s)\n  {\n    string a = \"x\" + \"y\";\n    return \"a\" + s + \"b\";\n  }\n}\nnamespace System { class String { } }");
			document.SetCaret(5, 17);
			Assert.Equal(RefactoringAvailability.NotAvailable, AvailabilityAtCaret(provider));

			document.SetCaret(6, 16);
			Assert.Equal(RefactoringAvailability.Available, AvailabilityAtCaret(provider));
			provider.Execute();

			Assert.Equal("class C { string F(string s) { string a = \"x\" + \"y\"; return string.Format(\"a{0}b\", s); } } namespace System { class String { } }", Flat(document));
		}

		[Fact]
		public void WidenScope_IsOfferedOnALocalsName_AndMovesItsDeclarationALevelOut()
		{
			RefactoringProvider provider = Provider("Widen Scope");
			EditorDocument document = Editor.Open("Widen.cs",
				"class C\n{\n  void F(bool a)\n  {\n    if (a)\n    {\n      int x = 1;\n      G(x);\n    }\n  }\n  void G(int b) { }\n}");
			document.SetCaret(8, 8);
			Assert.Equal(RefactoringAvailability.NotAvailable, AvailabilityAtCaret(provider));

			document.SetCaret(7, 11);
			Assert.Equal(RefactoringAvailability.Available, AvailabilityAtCaret(provider));
			provider.Execute();

			// The declaration moves a level out, before the if, on a line of its own, with its initialization (no loop re-runs it).
			Assert.Equal("class C { void F(bool a) { int x = 1; if (a) { G(x); } } void G(int b) { } }", Flat(document));
		}

		[Fact]
		public void InlineFormatItem_IsOfferedOnAnItemWhoseArgumentIsAStringLiteral_AndWritesItIntoTheFormatString()
		{
			RefactoringProvider provider = Provider("Inline Format Item");
			EditorDocument document = Editor.Open("InlineFormat.cs",
				"class C\n{\n  string F(string s)\n  {\n    return string.Format(\"a{0}b{1}\", \"x\", s);\n  }\n}");
			// In {1}, whose argument is no literal.
			document.SetCaret(5, 33);
			Assert.Equal(RefactoringAvailability.NotAvailable, AvailabilityAtCaret(provider));

			// In {0}.
			document.SetCaret(5, 29);
			Assert.Equal(RefactoringAvailability.Available, AvailabilityAtCaret(provider));
			provider.Execute();

			// "x" written where {0} stood, its argument dropped, and the later item renumbered.
			Assert.Equal("class C { string F(string s) { return string.Format(\"axb{0}\", s); } }", Flat(document));
		}

		[Fact]
		public void CollapseGetter_IsOfferedOnAGetterOverSeveralLines_AndWritesItOnOne()
		{
			RefactoringProvider provider = Provider("Collapse Getter");
			EditorDocument document = Editor.Open("Collapse.cs",
				"class C\n{\n  int _a;\n  int A\n  {\n    get\n    {\n      return _a;\n    }\n  }\n}");
			document.SetCaret(3, 7);
			Assert.Equal(RefactoringAvailability.NotAvailable, AvailabilityAtCaret(provider));

			document.SetCaret(6, 5);
			Assert.Equal(RefactoringAvailability.Available, AvailabilityAtCaret(provider));
			provider.Execute();

			Assert.Equal("class C\n{\n  int _a;\n  int A\n  {\n    get { return _a; }\n  }\n}", document.Text.Replace("\r\n", "\n"));
		}

		[Fact]
		public void UpdateObsoleteReference_WithNoNameToWrite_LeavesTheReference()
		{
			RefactoringProvider provider = Provider("Update Obsolete Reference");
			// The attribute on the getter, which the availability check reads; the new name is read from the property's own.
			string text = "using System;\nclass C\n{\n  public int Foo { [Obsolete(\"Use Bar\")] get { return 1; } }\n  public int Bar { get { return 2; } }\n  int F()\n  {\n    return Foo + 1;\n  }\n}";
			EditorDocument document = Editor.Open("Obsolete.cs", text);
			document.SetCaret(8, 13);
			Assert.Equal(RefactoringAvailability.Rename, AvailabilityAtCaret(provider));
			provider.Execute();

			Assert.Equal(text.Replace("\n", "\r\n"), document.Text);
		}

		[Fact]
		public void MakeExplicit_IsOfferedOnAnImplicitlyTypedLocal_AndWritesItsType()
		{
			RefactoringProvider provider = Provider("Make Explicit");
			// The file is in no project, so no assembly declares the system types: the file declares the one it uses.
			EditorDocument document = Editor.Open("Explicit.cs",
				"class C\n{\n  void F()\n  {\n    var a = 1;\n    G(a);\n  }\n  void G(int b) { }\n}\nnamespace System { struct Int32 { } }");
			document.SetCaret(6, 5);
			Assert.Equal(RefactoringAvailability.NotAvailable, AvailabilityAtCaret(provider));

			document.SetCaret(5, 9);
			Assert.Equal(RefactoringAvailability.Available, AvailabilityAtCaret(provider));
			provider.Execute();

			// The type resolved from the initializer, written as the code style's built-in name.
			Assert.Equal("class C { void F() { int a = 1; G(a); } void G(int b) { } } namespace System { struct Int32 { } }", Flat(document));
		}
	}
}
