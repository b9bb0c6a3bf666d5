/*
 * Holds one batch of new tests that share a destination (project, provider, file and type),
 * together with the first and last test members it was built with. Most properties read through to
 * the destination or to the first test in the batch. A TestBuilderContext is built once in the
 * constructor from the first test's tested-type project. An empty test sequence makes the
 * constructor throw, so every fixture carries at least one test.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Testing;
using DevExpress.CodeRush.StructuralParser;

#endregion

namespace CR_DebuggerVisualizer
{
	internal class TestFixture
	{
		readonly TestDestination _Destination;
		readonly Member _FirstTestMember;
		readonly Member _LastTestMember;
		readonly IEnumerable<TestToGenerate> _NewTests;
		readonly TestBuilderContext _Context;

		public TestFixture(TestDestination destination, IEnumerable<TestToGenerate> newTests,
			Member firstTestMember, Member lastTestMember)
		{
			_Destination = destination;
			_NewTests = newTests;
			_FirstTestMember = firstTestMember;
			_LastTestMember = lastTestMember;
			// First() throws InvalidOperationException when newTests is empty.
			var firstTest = newTests.First();
			_Context = new TestBuilderContext(firstTest.TestedTypeProject);
		}

		public TestBuilderContext Context { get { return _Context; } }

		/// <summary>
		/// Existing can be null when the destination has not been created yet; TestGenerator checks
		/// File and Type for null to choose between editing a file and creating a new one.
		/// </summary>
		public ProjectElement Project { get { return _Destination.TestProject.Existing; } }
		public SourceFile File { get { return _Destination.TestFile.Existing; } }
		public TypeDeclaration Type { get { return _Destination.TestType.Existing; } }

		/// <summary>
		/// These names come only from the first test, even when the batch holds several.
		/// </summary>
		public string TestedMethodName { get { return _NewTests.First().MethodName; } }
		public string TestedClassName { get { return _NewTests.First().TestedTypeName; } }
		public string TestTypeName { get { return _NewTests.First().TestType.Name; } }
		public UnitTestProvider Provider { get { return _Destination.Provider; } }
		public LanguageExtensionBase Language { get { return _Destination.Language; } }
		
		public IEnumerable<TestToGenerate> NewTests { get { return _NewTests; } }
		/// <summary>
		/// Count() walks the sequence on every call.
		/// </summary>
		public int NewTestsCount { get { return _NewTests.Count(); } }
		
		public Member FirstTestMember { get { return _FirstTestMember; } }
		public Member LastTestMember { get { return _LastTestMember; } }
	}
}
