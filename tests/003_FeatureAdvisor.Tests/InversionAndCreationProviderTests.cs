using DevExpress.CodeRush.Core;
using RefactoringTests;
using Xunit;
using Assert = Xunit.Assert;

namespace FeatureAdvisorTests
{
	/// <summary>The code providers of Code_Inversion and Code_Creation brought in last, as the core asks them, on C# open in the editor.</summary>
	public class InversionAndCreationProviderTests
	{
		static bool _Started, _EngineStarted;
		/// <summary>The text expansion engine (137) the providers insert through; the core takes one engine only, for all the test classes.</summary>
		internal static void StartExpansionEngine()
		{
			if (_EngineStarted)
				return;
			_EngineStarted = true;
			new VeldeTro.TextExpansionEnginePlugin();
		}
		static ContentProvider Provider(string name)
		{
			CodeProviderTests.Start();
			if (!_Started)
			{
				_Started = true;
				StartExpansionEngine();
				new Code_Inversion.ReverseForLoopPlugIn();
				new Code_Creation.CreateEventTriggerPlugIn();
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
		static ContentProvider At(string providerName, string fileName, string code, int line, int column, out EditorDocument document)
		{
			ContentProvider provider = Provider(providerName);
			document = Editor.Open(fileName, code);
			document.SetCaret(line, column);
			return provider;
		}

		[Fact]
		public void ReverseForLoop_CountsTheLoopDownFromItsLastValue()
		{
			EditorDocument document;
			ContentProvider provider = At("Reverse For Loop", "Reverse.cs", "class R\n{\n  void M(int n)\n  {\n    for (int i = 0; i < 10; i++)\n      M(i);\n  }\n}", 5, 6, out document);
			Assert.Equal(RefactoringAvailability.Available, Availability(provider));
			provider.Execute();
			Assert.Contains("for (int i = 9; i >= 0; i--)", document.Code);
		}

		[Fact]
		public void ReverseForLoop_StartsOneBelowABoundThatAddsTwoLiterals()
		{
			EditorDocument document;
			ContentProvider provider = At("Reverse For Loop", "ReverseSum.cs", "class R\n{\n  void M(int n)\n  {\n    for (int i = 0; i < 5 + 5; i++)\n      M(i);\n  }\n}", 5, 6, out document);
			Assert.Equal(RefactoringAvailability.Available, Availability(provider));
			provider.Execute();
			Assert.Contains("for (int i = 4 + 5; i >= 0; i--)", document.Code);
		}

		[Fact]
		public void CreateEventTrigger_IsOfferedOnAClassEvent_NotOnAnInterfaceEvent()
		{
			EditorDocument document;
			ContentProvider provider = At("Create Event Trigger", "Trigger.cs", "using System;\nclass T\n{\n  public event EventHandler Changed;\n}\ninterface I\n{\n  event EventHandler Changed;\n}", 4, 30, out document);
			Assert.Equal(RefactoringAvailability.Available, Availability(provider));
			document.SetCaret(8, 23);
			Assert.NotEqual(RefactoringAvailability.Available, Availability(provider));
		}
	}
}
