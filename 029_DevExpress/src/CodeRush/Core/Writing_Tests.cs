/*
 * Defines a method attribute that carries a test name plus optional manifest, test-file and
 * temp-directory paths, an exception type with the usual three constructors, and a typed list of
 * TestInfo objects that can be searched by name or by reference.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.IO;

namespace DevExpress.CodeRush.Core
{
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class TestAttribute : Attribute
	{
		public string Name;
		public string TestFile;
		public string ManifestPath;
		public string TempPath;

		public TestAttribute()
		{
			// The parameterless form sets Name to an empty string instead of null, but leaves all
			// three path fields null.
			Name = string.Empty;
		}

		public TestAttribute(string name)
		{
			Name = name;
		}

		public TestAttribute(string name, string manifestPath, string testFile)
		{
			Name = name;
			ManifestPath = manifestPath;
			TestFile = testFile;
			// This three-argument form fills TempPath with the current user's temporary folder.
			TempPath = Path.GetTempPath();
		}

		public TestAttribute(string name, string manifestPath, string testFile, string tempPath)
		{
			Name = name;
			ManifestPath = manifestPath;
			TestFile = testFile;
			TempPath = tempPath;
		}
	}

	public class TestException : Exception
	{
		public TestException()
		{
		}

		public TestException(string aMessage) : base(aMessage)
		{
		}

		public TestException(string aMessage, Exception aInnerException) : base(aMessage, aInnerException)
		{
		}
	}

	[EditorBrowsable(EditorBrowsableState.Never)]
	public class TestInfoCollection : CollectionBase
	{
		public TestInfoCollection()
		{
		}

		public int Add(TestInfo aTestInfo)
		{
			return List.Add(aTestInfo);
		}

		public int IndexOf(TestInfo aTestInfo)
		{
			for (int index = 0; index < List.Count; index++)
			{
				// Compares by reference, so a distinct but equal TestInfo gives -1.
				if (ReferenceEquals(this[index], aTestInfo))
					return index;
			}
			return -1;
		}

		public void Insert(int index, TestInfo aTestInfo)
		{
			List.Insert(index, aTestInfo);
		}

		public void Remove(TestInfo aTestInfo)
		{
			List.Remove(aTestInfo);
		}

		public TestInfo Find(string testName)
		{
			foreach (TestInfo testInfo in this)
			{
				// Returns the first entry with this name, so later entries with the same name are
				// never found; gives null when nothing matches.
				if (testInfo.Name == testName)
					return testInfo;
			}
			return null;
		}

		public TestInfo Find(TestInfo info)
		{
			foreach (TestInfo testInfo in this)
			{
				if (ReferenceEquals(testInfo, info))
					return testInfo;
			}
			return null;
		}

		public bool Contains(TestInfo aTestInfo)
		{
			return Find(aTestInfo) != null;
		}

		public bool Contains(string name)
		{
			return Find(name) != null;
		}

		public TestInfo this[int index]
		{
			get { return (TestInfo)List[index]; }
			set { List[index] = value; }
		}
	}
}
