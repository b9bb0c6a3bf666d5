/*
 * Builds a CodeRush plug-in that queues unit tests from the active method while debugging and
 * writes them into test fixtures once the debugger returns to design mode. InitializePlugIn
 * creates the shared TestGenerator and gives it ProcessStep, which places one fixture's tests.
 * ProcessStep either picks an insertion point from the options or starts the target picker, and
 * the picker's select and cancel handlers then place or skip those tests.
 */
using System;
using System.Linq;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;

namespace CR_DebuggerVisualizer.GenerateTests
{
	public partial class CreateTestsPlugIn : StandardPlugIn
	{
		TestGenerator _TestGenerator;
		#region InitializePlugIn/FinalizePlugIn

		public override void InitializePlugIn()
		{
			base.InitializePlugIn();
			_TestGenerator = new TestGenerator(ProcessStep);
			_TestGenerator.TestsGenerated += TestGenerator_TestsGenerated;
			LoadUserInterfaceTexts();
		}
		public override void FinalizePlugIn()
		{
			// Unsubscribes before dropping the reference, so the generator keeps no handler
			// pointing back into this plug-in.
			_TestGenerator.TestsGenerated -= TestGenerator_TestsGenerated;
			_TestGenerator = null;
			base.FinalizePlugIn();
		}
		void TestGenerator_TestsGenerated(object sender, TestsGeneratedEventArgs e)
		{

		}
		#endregion
		private void LoadUserInterfaceTexts()
		{
			ahQueuedTest.Text = "New test using argument values";
			hintCreateTests.ChangeBehaviorDescription("Refactor Target Move Up",   DevExpress.ZenmeRix.Localization.Loc.GetString(178, "Move the target picker <b>up</b>."));
			hintCreateTests.ChangeBehaviorDescription("Refactor Target Move Down", DevExpress.ZenmeRix.Localization.Loc.GetString(179, "Move the target picker <b>down</b>."));
			hintCreateTests.Key = DevExpress.ZenmeRix.Localization.Loc.GetString(188, "Key");
			hintCreateTests.Behavior = DevExpress.ZenmeRix.Localization.Loc.GetString(189, "Behavior");
			hintCreateTests.UndefinedText = DevExpress.ZenmeRix.Localization.Loc.GetString(191, "{undefined}");
			hintCreateTests.OrText = DevExpress.ZenmeRix.Localization.Loc.GetString(192, " or ");
		}
		private void actCreateTests_CheckAvailability(CheckActionAvailabilityEventArgs ea)
		{
			ea.Available = _TestGenerator.CanGenerateTestMethod();
		}
		private void actCreateTests_Execute(ExecuteEventArgs ea)
		{
			UnitTestBuilderWindow.ShowWindow();
			if (UnitTestBuilderWindow.Instance == null)
				return;
			UnitTestBuilderWindow.Instance.BindTests(_TestGenerator.TestsToGenerate);
			// The window is bound to the generator's list before the new test is queued; if no
			// window instance exists, nothing is queued.
			_TestGenerator.QueueTestToGenerate();
			Method method = CodeRush.Source.ActiveMethod;
			if (method != null)
				ahQueuedTest.PointToLineAndDisplayColumn(method.ParensRange.End.Line, method.ParensRange.End.Offset - 1);
		}
		private void CreateTestsPlugIn_DebuggerEnterDesignMode(DebuggerEnterModeEventArgs ea)
		{
			// The window is shown only when some queued test is still ungenerated, but
			// GenerateTests runs in either case.
			if (_TestGenerator.TestsToGenerate.Any(t=>!t.IsGenerated))
				UnitTestBuilderWindow.ShowWindow();
			_TestGenerator.GenerateTests();
		}
		private void ProcessStep(TestFixture fixture)
		{
			TextView textView = (CodeRush.File.Activate(fixture.File.Name) as TextDocument).ActiveView;
			if (_Options.MethodPosition == MemberPosition.UsePicker)
				StartTargetPicker(fixture, textView);
			else
			{
				Member member;
				SourcePoint insertionPoint;
				// FirstTestMethod inserts at the start of the first test member. Any other
				// non-picker value inserts after the last one. Without test members, both fall
				// back to the type's code block start.
				if (_Options.MethodPosition == MemberPosition.FirstTestMethod)
				{
					member = fixture.FirstTestMember;
					insertionPoint = SourcePoint.Empty;
					if (member == null)
						CodeRush.Language.GetCodeBlockStart(fixture.Type, ref insertionPoint);
					else
						insertionPoint = member.Range.Start;
					_TestGenerator.GenerateTests(fixture, insertionPoint);
				}
				else
				{
					member = fixture.LastTestMember;
					insertionPoint = SourcePoint.Empty;
					if (member == null)
						CodeRush.Language.GetCodeBlockStart(fixture.Type, ref insertionPoint);
					else
						insertionPoint = new SourcePoint(member.EndLine + 1, 1);
					_TestGenerator.GenerateTests(fixture, insertionPoint);
				}
			}
		}
		private void StartTargetPicker(TestFixture fixture, TextView textView)
		{
			if (textView == null)
				return;
			Member pickedTestMember = fixture.LastTestMember;
			// A fixture with no test members has no target to pick, so its tests go straight to
			// the code block start.
			if (pickedTestMember == null)
			{
				SourcePoint insertionPoint = SourcePoint.Empty;
				CodeRush.Language.GetCodeBlockStart(fixture.Type, ref insertionPoint);
				_TestGenerator.GenerateTests(fixture, insertionPoint);
				return;
			}
			hintCreateTests.ChangeBehaviorDescription("Refactor Accept", Messages.PlaceNewTests(fixture.TestedClassName, fixture.NewTestsCount));
			hintCreateTests.ChangeBehaviorDescription("Refactor Cancel", Messages.SkipTests(fixture.TestedClassName));
			tpCreateTests.Start(textView, pickedTestMember, InsertCode.UsePicker, fixture);
		}
		private void tpCreateTests_TargetSelected(object sender, TargetSelectedEventArgs ea)
		{
			// State holds the fixture passed to Start, so the picked location applies to that
			// fixture.
			TestFixture fixture = (TestFixture)ea.State;
			_TestGenerator.GenerateTests(fixture, ea.Location.InsertionPoint);
		}
		private void tpCreateTests_Canceled(object sender, EventArgs e)
		{
			_TestGenerator.SkipTests();
		}
	}
}
