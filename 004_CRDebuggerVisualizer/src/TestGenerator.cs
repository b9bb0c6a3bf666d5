/*
 * Captures debugger argument values for the active method, queues tests built from them, and then
 * generates them fixture by fixture. CanGenerateTestMethod checks the preconditions and stores a
 * candidate, and QueueTestToGenerate fills in its destination and adds it to the list.
 * GenerateTests groups the ungenerated tests by destination and walks the resulting fixtures with
 * an enumerator. A fixture with no existing file or type is generated at once; any other fixture
 * goes to the executeStep callback, which must answer with GenerateTests(fixture, point) or
 * SkipTests to advance. When the enumerator runs out, the collected edits are applied as one
 * compound action and TestsGenerated reports the count.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Replacement;
using DevExpress.CodeRush.Core.Testing;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.TextBuffers;

#endregion

namespace CR_DebuggerVisualizer
{
	internal class TestGenerator
	{
		/// <summary>
		/// Receives only fixtures whose file and type already exist. If the callback never calls
		/// GenerateTests(fixture, point) or SkipTests, the run stalls and no changes are applied.
		/// </summary>
		readonly Action<TestFixture> _ExecuteStep;
		readonly TestGeneratorOptions _Options = new TestGeneratorOptions();
		readonly BindingList<TestToGenerate> _TestsToGenerate = new BindingList<TestToGenerate>();
		readonly FileChangeCollection _FileChanges = new FileChangeCollection();
		readonly List<NewFile> _NewFiles = new List<NewFile>();

		/// <summary>
		/// Candidate from the last successful CanGenerateTestMethod; QueueTestToGenerate consumes
		/// it.
		/// </summary>
		TestToGenerate _NewTestToGenerate;
		/// <summary>
		/// Non-null only while a generation run is in progress.
		/// </summary>
		IEnumerator<TestFixture> _StepEnumerator;

		/// <summary>
		/// Running total for the current run, reset by GenerateTests and passed to TestsGenerated.
		/// </summary>
		int _NewTestsCount;
		string _ActiveDocument;

		public TestGenerator(Action<TestFixture> executeStep)
		{
			_ExecuteStep = executeStep;
		}

		public event EventHandler<TestsGeneratedEventArgs> TestsGenerated;

		public BindingList<TestToGenerate> TestsToGenerate { get { return _TestsToGenerate; } }

		public bool CanGenerateTestMethod()
		{
			// Checks run in order and return false at the first failure; the candidate is stored
			// only when every check passes.
			if (!CodeRush.Context.Satisfied("System\\Debug Mode", false)) return false;

			var activeType = CodeRush.Source.ActiveType as TypeDeclaration;
			if (activeType == null) return false;

			var activeMethod = CodeRush.Source.ActiveMethod;
			if (activeMethod == null) return false;

			// Null means some parameter has no cached runtime value.
			var arguments = GetMethodArgumentsFromRuntime(activeMethod);
			if (arguments == null) return false;

			var testToGenerate = new TestToGenerate(activeMethod, arguments);
			// A test that the list already reports as contained is rejected, so it is not queued
			// twice.
			if (TestsToGenerate.Contains(testToGenerate)) return false;

			var testProjects = UnitTestsHelper.FindTestProjects(CodeRush.Source.ActiveProject);
			var testProjectsExists = testProjects != null && testProjects.Any();

			if (!testProjectsExists) return false;

			// Keeps only the test projects that can see both the active type and the active
			// method.
			var projects = testProjectsExists
				? testProjects.Where(p => p.IsVisibleFromImports(activeType) && p.IsVisibleFromImports(activeMethod)).Select(p => new TestProject(p)).ToList()
				: new List<TestProject>();
			if (testProjectsExists && projects.Count == 0) return false;

			testToGenerate.PossibleTestProjects = projects;
			_NewTestToGenerate = testToGenerate;
			return true;
		}

		/// <summary>
		/// Picks the first candidate project, then its first provider or else the solution's best
		/// provider. If the builder supports several tests per fixture, it reuses the best existing
		/// test type or names a new one; otherwise the type and file are always new. An early
		/// return leaves the later fields unset.
		/// </summary>
		static void BuildTestToGenerate(TestToGenerate testToGenerate)
		{
			testToGenerate.TestProject = testToGenerate.PossibleTestProjects.FirstOrDefault();
			if (testToGenerate.TestProject == null) return;
			var providers = UnitTestsHelper.GetProviders(testToGenerate.TestProject.Existing);
			testToGenerate.Provider = providers.FirstOrDefault();
			if (testToGenerate.Provider == null)
				testToGenerate.Provider = UnitTestsHelper.GetSolutionBestProvider();
			var provider = testToGenerate.Provider;
			var testBuilder = UnitTestsHelper.GetTestBuilder(provider);
			if (testBuilder == null) return;
			if (testBuilder.SupportsMultipleTestsPerFixture)
			{
				var testTypes = UnitTestsHelper.FindTestTypes(testToGenerate.TestProject.Existing, provider, testToGenerate.TestedTypeFullName);
				testToGenerate.PossibleTestTypes = testTypes.ToList();
				var testType = UnitTestsHelper.FindProjectBestTestType(testTypes) ?? new TestType(null) { Name = testBuilder.GetTestTypeName(testToGenerate.TestedTypeName, testToGenerate.MethodName) };
				testToGenerate.TestType = testType;
				var typeDeclaration = testToGenerate.TestType.Existing;
				// A TestFile wrapping null later routes the code to a NewFile instead of a
				// FileChange.
				if (typeDeclaration != null)
					testToGenerate.TestFile = new TestFile(typeDeclaration.FileNode);
				else testToGenerate.TestFile = new TestFile(null);
				testToGenerate.TestMethodName = testBuilder.GetTestMethodName(testToGenerate.TestedTypeName, testToGenerate.MethodName);
			}
			else
			{
				testToGenerate.PossibleTestTypes = new List<TestType>();
				testToGenerate.TestType = new TestType(null) { Name = testBuilder.GetTestTypeName(testToGenerate.TestedTypeName, testToGenerate.MethodName) };
				testToGenerate.TestFile = new TestFile(null);
				testToGenerate.TestMethodName = testBuilder.GetTestMethodName(testToGenerate.TestedTypeName, testToGenerate.MethodName);
			}
		}

		public void QueueTestToGenerate()
		{
			// Clearing the candidate after adding it means one CanGenerateTestMethod success
			// queues at most one test.
			if (_NewTestToGenerate == null) return;

			BuildTestToGenerate(_NewTestToGenerate);
			TestsToGenerate.Add(_NewTestToGenerate);
			_NewTestToGenerate = null;
		}

		public void GenerateTests()
		{
			if (TestsToGenerate.Count == 0) return;
			_ActiveDocument = CodeRush.Documents.ActiveFileName;
			_NewTestsCount = 0;
			// Tests already marked IsGenerated are skipped, so a later call processes only tests
			// added or skipped since.
			var groups = TestsToGenerate.Where(test => !test.IsGenerated)
				.GroupBy(test => new TestDestination(test.TestProject, test.Provider, test.TestFile, test.TestType));
			var fixtures = new List<TestFixture>();
			foreach (var group in groups)
			{
				var destination = group.Key;
				fixtures.AddRange(UnitTestsHelper.FindFixtures(destination, group));
			}
			_StepEnumerator = fixtures.GetEnumerator();
			// Starts the step chain; each step continues it by calling ExecuteNextStep again.
			ExecuteNextStep();
		}

		/// <summary>
		/// Without an existing type, a whole file is built, the test members are added into the new
		/// type, and the text goes in at 1,1. With an existing type, only each new member's code is
		/// emitted, at the supplied insertion point.
		/// </summary>
		public void GenerateTests(TestFixture fixture, SourcePoint insertionPoint)
		{
			var testType = fixture.Type;
			var sb = new StringBuilder();
			if (testType == null)
				{
					var testFileElements = GenerateTestElements(fixture, out testType);
					// If the builder produced no type, the fixture is skipped and its tests stay
					// ungenerated.
					if (testType == null)
					{
						ExecuteNextStep();
						return;
					}
					foreach (var newTest in fixture.NewTests)
						GenerateTestElements(fixture, testType, newTest);
					// Only the file elements are emitted; the members reach the text through being
					// added to testType with AddNode.
					GenerateCode(sb, testFileElements, fixture.Language);
					insertionPoint = new SourcePoint(1, 1);
				}
				else
				{
					foreach (var newTest in fixture.NewTests)
					{
						var newExpansion = GenerateTestElements(fixture, testType, newTest);
						GenerateCode(sb, newExpansion, fixture.Language);
					}
				}
			var code = sb.ToString();
			InsertNewTestFileChange(fixture, code, insertionPoint);
			// Counted for every fixture that reaches this point, even when the generated code is
			// empty.
			_NewTestsCount += fixture.NewTestsCount;
			foreach (var newTest in fixture.NewTests)
				newTest.IsGenerated = true;
			ExecuteNextStep();
		}

		/// <summary>
		/// Advances without generating; the tests stay not IsGenerated, so a later GenerateTests
		/// picks them up again.
		/// </summary>
		public void SkipTests() {
			ExecuteNextStep();
		}

		IEnumerable<LanguageElement> GenerateTestElements(TestFixture fixture, out TypeDeclaration testType)
		{
			// Assigned first so that early returns leave it null, which the caller treats as a
			// skip.
			testType = null;
			var testBuilder = UnitTestsHelper.GetTestBuilder(fixture.Provider);
			if (testBuilder == null) return Enumerable.Empty<LanguageElement>();
			return testBuilder.BuildTestFileElements(fixture, out testType) ?? Enumerable.Empty<LanguageElement>();
		}

		IEnumerable<LanguageElement> GenerateTestElements(TestFixture fixture, TypeDeclaration testType, TestToGenerate testToGenerate)
		{
			var testBuilder = UnitTestsHelper.GetTestBuilder(fixture.Provider);
			if (testBuilder == null) return Enumerable.Empty<LanguageElement>();
			var newMembers = testBuilder.BuildTestTypeElements(fixture, _Options, testType, testToGenerate) ?? Enumerable.Empty<LanguageElement>();
			foreach (var newMember in newMembers)
				testType.AddNode(newMember);
			return newMembers;
		}

		void GenerateCode(StringBuilder sb, IEnumerable<LanguageElement> testElements, LanguageExtensionBase language)
		{
			if (testElements == null) return;
			foreach (var element in testElements)
				sb.Append(CodeRush.Language.GenerateElement(element, language));
		}

		/// <summary>
		/// Returns null at the first parameter with no cached value; a method without parameters
		/// yields an empty dictionary.
		/// </summary>
		static Dictionary<string, IRuntimeValue> GetMethodArgumentsFromRuntime(Method method)
		{
			var result = new Dictionary<string, IRuntimeValue>();
			foreach (LanguageElement argument in method.Parameters)
			{
				var name = argument.Name;
				var value = DebuggerVisualizerPlugIn.Engine.GetCachedArgumentValue(name);
				if (value == null) return null;
				result.Add(name, value);
			}
			return result;
		}

		void ExecuteNextStep()
		{
			if (_StepEnumerator == null) return;
			if (_StepEnumerator.MoveNext())
			{
				var fixture = _StepEnumerator.Current;
				// Such fixtures need no insertion point and are generated directly with
				// SourcePoint.Empty. That call continues the chain itself, so a run of them nests
				// the calls.
				if (fixture.File == null || fixture.Type == null) {
					GenerateTests(fixture, SourcePoint.Empty);
					return;
				}
				_ExecuteStep(fixture);
			}
			else
			{
				_StepEnumerator.Dispose();
				// Nulling the enumerator makes later ExecuteNextStep calls no-ops until the next
				// GenerateTests.
				_StepEnumerator = null;
				ApplyFileChanges();
				CodeRush.Source.ParseIfNeeded();
				OnTestsGenerated(new TestsGeneratedEventArgs(_NewTestsCount));
			}
		}

		void InsertNewTestFileChange(TestFixture fixture, string code, SourcePoint insertionPoint)
		{
			if (fixture.File != null)
			{
				var fileChange = new FileChange(fixture.File.Name, insertionPoint, code);
				_FileChanges.Add(fileChange);
			}
			else
			{
				var newFile = new NewFile(fixture.Project, fixture.TestTypeName, code);
				_NewFiles.Add(newFile);
			}
		}

		/// <summary>
		/// New files are created and filled before edits to existing files are applied, all inside
		/// one multi-file compound action labelled with the test count. The finally block closes
		/// the action, restores VB pretty listing, activates each changed file that is not open,
		/// and clears both lists even when an exception escapes.
		/// </summary>
		void ApplyFileChanges()
		{
			if (_FileChanges.Count == 0 && _NewFiles.Count == 0) return;
			ICompoundAction action = null;
			try
			{
				// Paired with RestoreVBPrettyListing in the finally block.
				CodeRush.VSSettings.SuppressVBPrettyListing();
				var message = Messages.GeneratedTests(_NewTestsCount);
				action = CodeRush.TextBuffers.NewMultiFileCompoundAction(message);
				foreach (var newFile in _NewFiles)
				{
					var path = newFile.CreateFile();
					CodeRush.File.ChangeNewFileText(newFile.Project, _ActiveDocument, path, newFile.Code);
				}
				CodeRush.File.ApplyChanges(_FileChanges, true, true);
			}
			finally
			{
				if (action != null)
					action.Close();
				CodeRush.VSSettings.RestoreVBPrettyListing();
				foreach (FileChange fileChange in _FileChanges)
					if (!CodeRush.File.IsOpen(fileChange.File))
						CodeRush.File.Activate(fileChange.File);
				_FileChanges.Clear();
				_NewFiles.Clear();
			}
		}

		protected virtual void OnTestsGenerated(TestsGeneratedEventArgs e)
		{
			// Copying the handler to a local before the null check keeps an unsubscribe on another
			// thread from nulling it between check and call.
			var handler = TestsGenerated;
			if (handler != null)
				handler(this, e);
		}

	}

	/// <summary>
	/// Defaults: result variable "result", tested variable "sut", and new methods placed after the
	/// last test method; the builder receives these for every test.
	/// </summary>
	internal class TestGeneratorOptions
	{
		public TestGeneratorOptions()
		{
			ResultVariableName = "result";
			TestedVariableName = "sut";
			MethodPosition = MemberPosition.LastTestMethod;
		}

		public string ResultVariableName { get; set; }
		public string TestedVariableName { get; set; }
		public MemberPosition MethodPosition { get; set; }
	}
}
