/*
 * Holds one fixed combination of test project, unit test provider, test file and test type, with
 * value equality over all four parts so equal combinations match in hash-based collections. Exists
 * reports whether the project, file and type all wrap elements that are already present.
 */
using System;
using System.Collections.Generic;

using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Core.Testing;
using DevExpress.CodeRush.StructuralParser;

namespace CR_DebuggerVisualizer
{
	class TestDestination : IEquatable<TestDestination>
	{
		private readonly TestProject _TestProject;
		private readonly UnitTestProvider _Provider;
		private readonly TestFile _TestFile;
		private readonly TestType _TestType;

		public TestDestination(TestProject testProject, UnitTestProvider provider, TestFile testFile, TestType testType)
		{
			_TestProject = testProject;
			_Provider = provider;
			_TestFile = testFile;
			_TestType = testType;
		}
		/// <summary>
		/// A non-TestDestination argument becomes null through the cast, so this returns false.
		/// </summary>
		public override bool Equals(object obj)
		{
			return Equals(obj as TestDestination);
		}
		public bool Equals(TestDestination obj)
		{
			//Check whether the compared object is null.
			if (Object.ReferenceEquals(obj, null))
			{
				return false;
			}
			// The default comparers accept null, so two destinations with the same null parts
			// count as equal.
			if (!EqualityComparer<TestProject>.Default.Equals(_TestProject, obj._TestProject)) return false;
			if (!EqualityComparer<UnitTestProvider>.Default.Equals(_Provider, obj._Provider)) return false;
			if (!EqualityComparer<TestFile>.Default.Equals(_TestFile, obj._TestFile)) return false;
			if (!EqualityComparer<TestType>.Default.Equals(_TestType, obj._TestType)) return false;
			return true;
		}
		public override int GetHashCode()
		{
			// XOR of the same four fields that Equals compares, so equal destinations get equal
			// hashes; a null field adds 0.
			return 0
				^ EqualityComparer<TestProject>.Default.GetHashCode(_TestProject)
				^ EqualityComparer<UnitTestProvider>.Default.GetHashCode(_Provider)
				^ EqualityComparer<TestFile>.Default.GetHashCode(_TestFile)
				^ EqualityComparer<TestType>.Default.GetHashCode(_TestType)
				;
		}
		public TestProject TestProject { get { return _TestProject; } }
		/// <summary>
		/// Unlike Exists, this does not check for a null project and throws in that case.
		/// </summary>
		public LanguageExtensionBase Language { get { return _TestProject.Language; } }
		public UnitTestProvider Provider { get { return _Provider; } }
		public TestFile TestFile { get { return _TestFile; } }
		public TestType TestType { get { return _TestType; } }
		/// <summary>
		/// Provider is not checked; the result is true only when project, file and type are all set
		/// and each has an existing element.
		/// </summary>
		public bool Exists()
		{
			return TestProject != null && TestProject.Existing != null
				&& TestFile != null && TestFile.Existing != null
				&& TestType != null && TestType.Existing != null
				;
		}
	}
}
