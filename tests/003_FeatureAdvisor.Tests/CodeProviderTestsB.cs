using DevExpress.CodeRush.Core;
using RefactoringTests;
using Xunit;
using Assert = Xunit.Assert;

namespace FeatureAdvisorTests
{
	/// <summary>The code providers of Code_Rotate and Code_Inversion, as the core asks them, on C# open in the editor.</summary>
	public class CodeProviderTestsB
	{
		static bool _Started;
		static ContentProvider Provider(string name)
		{
			CodeProviderTests.Start();
			if (!_Started)
			{
				_Started = true;
				new Code_Rotate.RotatePlugIn();
				new Code_Inversion.ConvertEqualExpressionsPlugIn();
				// Convert to Procedure writes the method through the text expansion engine, and asks the source tree
				// resolver (133) whether the method implements an interface
				InversionAndCreationProviderTests.StartExpansionEngine();
				if (!DevExpress.CodeRush.StructuralParser.ParserServices.HasSourceTreeResolver)
					new DX_SourceTreeResolver.SourceTreeResolverPlugIn().InitializePlugIn();
				new Code_Inversion.ConvertToFunctionPlugIn();
			}
			return CodeRush.CodeMod.Get(name);
		}
		static RefactoringAvailability Availability(ContentProvider provider)
		{
			TextDocument text = CodeRush.Documents.ActiveTextDocument;
			text.ParseState = DocumentParseState.OutOfSyncDueToCommittedChanges;
			text.FullParse();
			CodeRush.SmartTags.UpdateContext();
			return provider.GetAvailability();
		}
		static string Apply(string providerName, string fileName, string code, int startLine, int startColumn, int endLine, int endColumn)
		{
			ContentProvider provider = Provider(providerName);
			EditorDocument document = Editor.Open(fileName, code);
			if (startLine == endLine && startColumn == endColumn)
				document.SetCaret(startLine, startColumn);
			else
				document.Select(startLine, startColumn, endLine, endColumn);
			Assert.Equal(RefactoringAvailability.Available, Availability(provider));
			provider.Execute();
			return document.Code;
		}

		[Fact]
		public void Rotate90_SwapsTheAxisWordOfTheSelectedName()
		{
			string code = Apply("Rotate 90 Degrees", "Rotate.cs", "class P\n{\n  int left;\n  void M(int d)\n  {\n    left += d;\n  }\n}", 6, 5, 6, 15);
			Assert.Equal("class P { int left; void M(int d) { top += d; } }", code);
		}

		[Fact]
		public void Mirror_SwapsTheOppositeWordAndTheAssignmentsOperator()
		{
			string code = Apply("Mirror Code", "Mirror.cs", "class P\n{\n  int left;\n  void M(int d)\n  {\n    left += d;\n  }\n}", 6, 5, 6, 15);
			Assert.Equal("class P { int left; void M(int d) { right -= d; } }", code);
		}

		[Fact]
		public void UseEqualityOperator_WritesANegatedEqualsCallAsInequality()
		{
			string code = Apply("Use Equality Operator", "Equals.cs", "class E\n{\n  bool M(string a, string b)\n  {\n    return !a.Equals(b);\n  }\n}", 5, 12, 5, 24);
			Assert.Equal("class E { bool M(string a, string b) { return a != b; } }", code);
		}

		[Fact]
		public void ConvertToProcedure_KeepsTheCallOfAReturnedExpression()
		{
			string code = Apply("Convert to Procedure", "Procedure.cs", "class P\n{\n  int n;\n  void Run()\n  {\n    Next();\n  }\n  private int Next()\n  {\n    if (n > 9)\n      return Reset();\n    return n++;\n  }\n  int Reset() { return n = 0; }\n}", 8, 16, 8, 16);
			Assert.Contains("() { if (n > 9) { Reset(); return; } n++; } int Reset()", code);
		}

		[Fact]
		public void Rotate90_SwapsALeadingAxisLetterNotTheSameLetterInALaterWord()
		{
			string code = Apply("Rotate 90 Degrees", "RotateMax.cs", "class P\n{\n  int xMax;\n  void M(int d)\n  {\n    xMax += d;\n  }\n}", 6, 5, 6, 15);
			Assert.Equal("class P { int xMax; void M(int d) { yMax += d; } }", code);
		}
	}
}
