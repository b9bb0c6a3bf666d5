using System;
using DevExpress.CodeRush.Core;
using RefactoringTests;
using Xunit;
using Assert = Xunit.Assert;

namespace FeatureAdvisorTests
{
	/// <summary>The code providers of the assembly, as the core asks them, on C# open in the editor.</summary>
	public class CodeProviderTests
	{
		/// <summary>The editor and core, started once for every test of the assembly, with the C# language and the plug-ins tested.</summary>
		internal static void Start()
		{
			Editor.Start(() => new RallaTo.CSharpLanguage(), () => new Code_Deletions.RemoveRegionDirectivesPlugIn(), () => new Code_Helpers.MakeMemberPrivatePlugIn());
		}
		/// <summary>
		/// The one document the tests share, made active again when other tests opened documents of their own: a class
		/// for each provider; each test finds its lines by their text, as the others' edits move them.
		/// </summary>
		static EditorDocument _Document;
		internal static EditorDocument Document
		{
			get
			{
				Start();
				if (_Document != null)
					Editor.Activate(_Document);
				return _Document ?? (_Document = Editor.Open("Code.cs",
					"class R\n{\n  #region Fields\n  int a;\n  #endregion\n  int b;\n}\n" +
					"sealed class S\n{\n  protected int M() { return 1; }\n}"));
			}
		}
		/// <summary>The line (from 1) that holds the text.</summary>
		static int Line(string text)
		{
			string[] lines = Document.Text.Split(new[] { "\r\n" }, StringSplitOptions.None);
			return Array.FindIndex(lines, line => line.Contains(text)) + 1;
		}
		static ContentProvider Provider(string name)
		{
			Start();
			return CodeRush.CodeMod.Get(name);
		}
		static RefactoringAvailability Availability(ContentProvider provider, int line, int column)
		{
			Document.SetCaret(line, column);
			// The parse the IDE's text change events start (the editor stand-in raises none), so
			// the core's context reads the text after the other tests' edits.
			TextDocument text = CodeRush.Documents.ActiveTextDocument;
			text.ParseState = DocumentParseState.OutOfSyncDueToCommittedChanges;
			text.FullParse();
			CodeRush.SmartTags.UpdateContext();
			return provider.GetAvailability();
		}

		[Fact]
		public void RemoveRegionDirectives_IsOfferedOnARegionLine_AndDeletesBothDirectives()
		{
			ContentProvider provider = Provider("Remove Region Directives");
			EditorDocument document = Document;

			Assert.Equal(RefactoringAvailability.NotAvailable, Availability(provider, Line("int a;"), 4));
			Assert.Equal(RefactoringAvailability.Available, Availability(provider, Line("#region"), 5));
			provider.Execute();

			Assert.Contains("class R { int a; int b; } sealed class S", document.Code);
		}

		[Fact]
		public void MakeMemberPrivate_WritesPrivateForTheProtectedKeyword()
		{
			ContentProvider provider = Provider("Make Member Private");
			EditorDocument document = Document;

			Assert.Equal(RefactoringAvailability.Available, Availability(provider, Line("protected int M"), 14));
			provider.Execute();

			Assert.Contains("sealed class S { private int M() { return 1; } }", document.Code);
		}
	}
}
