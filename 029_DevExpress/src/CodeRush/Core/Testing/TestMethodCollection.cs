/*
 * Keeps a list of TestMethod objects guarded by lock(this) and answers status, count and lookup
 * queries over it. Enumeration hands out a copy of the list taken under the lock, so most queries
 * scan a snapshot and callers may add or remove while iterating. Counts treat TestStatus values as
 * bit masks, so one query can match several statuses at once. Fixture and namespace status is
 * rolled up from member tests by priority: failures first, then Pending, Ignored,
 * PassedWithChanges and Passed. The replace methods swap in fresh TestMethod objects, carry
 * earlier results over to tests with the same full name, and return the objects they removed.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.Core.Testing
{
    [Serializable]
	public class TestMethodCollection : IEnumerable<TestMethod>
	{
		/// <summary>
		/// Orders by provider name, then project name, then full name; null entries sort after all
		/// non-null ones.
		/// </summary>
		private class TestMethodSorter : IComparer<TestMethod>
		{
			#region IComparer<TestMethod>

			public int Compare(TestMethod x, TestMethod y)
			{
				if (x == null)
				{
					// A null x against a non-null y returns 1, which places the null after y.
					if (y != null)
						return 1;
					return 0;
				}
				if (y == null) return -1;
				int res = x.ProviderName.CompareTo(y.ProviderName);
				if (res != 0) 
                    return res;
				res = x.ProjectName.CompareTo(y.ProjectName);
				if (res != 0) 
                    return res;
				return x.FullName.CompareTo(y.FullName);
			}

			#endregion
		}

		private List<TestMethod> _List;

		public TestMethodCollection()
		{
			_List = new List<TestMethod>();
		}


		/// <summary>
		/// Matches tests by exact namespace or fixture name; the first Failure or FailedWithChanges
		/// found is returned at once. Otherwise Pending outranks Ignored, which outranks
		/// PassedWithChanges, so a fixture with Passed, Ignored and PassedWithChanges tests reports
		/// Ignored. A name with no matching tests reports Passed.
		/// </summary>
		private TestStatus GetStatus(string fullName, bool isNamespace)
		{
			bool bIgnored = false;
			bool bPassedWithChanges = false;
			bool bPending = false;
			foreach (TestMethod method in this)
			{
				if (isNamespace)
				{
					if (method.NamespaceFullName != fullName)
						continue;
				}
				else
				{
					if (method.FixtureFullName != fullName)
						continue;
				}
				switch (method.Status)
				{
					case TestStatus.Failure:
					case TestStatus.FailedWithChanges:
						return method.Status;
					case TestStatus.Ignored:
						if (!bIgnored)
							bIgnored = true;
						break;
					case TestStatus.PassedWithChanges:
						if (!bPassedWithChanges)
							bPassedWithChanges = true;
						break;
					case TestStatus.Pending:
						if (!bPending)
							bPending = true;
						break;
				}
			}
			if (!bPending)
			{
				if (!bIgnored)
				{
					if (!bPassedWithChanges)
						return TestStatus.Passed;
					return TestStatus.PassedWithChanges;
				}
				return TestStatus.Ignored;
			}
			return TestStatus.Pending;
		}

		private int GetCount(TestStatus key)
		{
			return GetCount(key, false);
		}

		/// <summary>
		/// Per test, either sums its step counts for the key or counts the test once when its
		/// status shares any bit with the key; for example Passed|PassedWithChanges counts tests in
		/// either state.
		/// </summary>
		private int GetCount(TestStatus key, bool processTestSteps)
		{
			int result = 0;
			if (processTestSteps)
			{
				foreach (TestMethod tm in this)
					result += tm.GetStepsCount(key);
			}
			else
			{
				foreach (TestMethod tm in this)
				{
					if ((tm.Status & key) != 0)
						result++;
				}
			}
			return result;
		}

		public int[] GetCounts(TestStatus[] keys)
		{
			return GetCounts(keys, false);
		}

		/// <summary>
		/// Null or empty keys give null. Each key is tested on its own, so a test is counted under
		/// every key whose mask overlaps its status.
		/// </summary>
		public int[] GetCounts(TestStatus[] keys, bool processTestSteps)
		{
			if (keys == null || keys.Length == 0) return null;
			int[] result = new int[keys.Length];
			for (int i = 0; i < result.Length; i++)
				result[i] = 0;
			if (processTestSteps)
			{
				// The shared result array is handed to each test to add its own step counts.
				foreach (TestMethod tm in this)
					tm.GetStepsCounts(keys, result);
			}
			else
			{
				foreach (TestMethod tm in this)
				{
					for (int i = 0; i < keys.Length; i++)
					{
						if ((tm.Status & keys[i]) != 0)
							result[i]++;
					}
				}
			}
			return result;
		}

		public void GetCounts(out int total, out int failed, out int passed, out int ignored, bool processTestSteps)
		{
			total = 0;
			failed = 0;
			passed = 0;
			ignored = 0;
			// Four masks in fixed order: all six statuses for the total, then failed, passed and
			// ignored; Pending tests appear only in the total.
			TestStatus[] statuses = new TestStatus[] { TestStatus.Pending | TestStatus.Passed | TestStatus.PassedWithChanges | TestStatus.Ignored | TestStatus.FailedWithChanges | TestStatus.Failure, TestStatus.FailedWithChanges | TestStatus.Failure, TestStatus.Passed | TestStatus.PassedWithChanges, TestStatus.Ignored };
			int[] results;
			results = GetCounts(statuses, processTestSteps);
			if (results != null && results.Length == 4)
			{
				total = results[0];
				failed = results[1];
				passed = results[2];
				ignored = results[3];
			}
		}

		public TestMethodCollection GetTestsByFixture(string fixtureName)
		{
			TestMethodCollection result = new TestMethodCollection();
			if (string.IsNullOrEmpty(fixtureName))
				return result;
			foreach (TestMethod tm in this)
			{
				if (tm.FixtureFullName == fixtureName)
					result.Add(tm);
			}
			return result;
		}

		public TestMethodCollection GetTestsByNamespace(string namespaceName)
		{
			return GetTestsByNamespace(namespaceName, false);
		}

		public TestMethodCollection GetTestsByNamespace(string namespaceName, bool includeNested)
		{
			TestMethodCollection result = new TestMethodCollection();
			if (String.IsNullOrEmpty(namespaceName))
				return result;
			// The trailing dot makes nested matching stop at name boundaries: for "A.B", "A.B.C"
			// matches but "A.BC" does not.
			string realNamespaceName = namespaceName + ".";
			foreach (TestMethod tm in this)
			{
				if (!includeNested)
				{
					if (tm.NamespaceFullName == namespaceName)
						result.Add(tm);
				}
				else
				{
					if (tm.NamespaceFullName.Length >= namespaceName.Length)
					{
						if (tm.NamespaceFullName == namespaceName || tm.NamespaceFullName.StartsWith(realNamespaceName))
							result.Add(tm);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// A null or empty fixture name reports Pending without scanning any tests.
		/// </summary>
		public TestStatus GetFixtureStatus(string fixtureName)
		{
			if (string.IsNullOrEmpty(fixtureName))
				return TestStatus.Pending;
			return GetStatus(fixtureName, false);
		}

		public TestStatus GetNamespaceStatus(string namespaceName)
		{
			if (string.IsNullOrEmpty(namespaceName))
				return TestStatus.Pending;
			return GetStatus(namespaceName, true);
		}
        
		public void Add(TestMethod item)
		{
			lock (this)
			{
				_List.Add(item);
			}
		}

		/// <summary>
		/// The lock is held for the whole batch; Monitor locks are re-entrant, so the nested lock
		/// in Add does not block, and readers wait until every item is in.
		/// </summary>
		public void AddRange(IEnumerable<TestMethod> methods)
		{
			if (methods == null) return;
			lock (this)
			{
				foreach (TestMethod method in methods)
					Add(method);
			}
		}

		public void Remove(TestMethod item)
		{
			lock (this)
			{
				_List.Remove(item);
			}
		}

		public void Sort()
		{
			lock (this)
			{
				_List.Sort(new TestMethodSorter());
			}
		}

		/// <summary>
		/// Removes the tests whose file (isFile) or fixture equals fullName and returns them, then
		/// adds newMethods. A new test whose full name matched a removed one gets the old results
		/// and is marked changed, unless its own status is Ignored or Failure. Null newMethods or
		/// an empty name returns an empty collection and changes nothing.
		/// </summary>
		public TestMethodCollection ReplaceMethodsInFileOrFixture(string fullName, bool isFile, TestMethodCollection newMethods)
		{
			TestMethodCollection result = new TestMethodCollection();
            if (newMethods == null || string.IsNullOrEmpty(fullName)) return result;
			lock (this)
			{
				// Try to reuse tests
                try
                {
                    Dictionary<string, TestResult[]> oldResults = new Dictionary<string, TestResult[]>();
                    // Walks backwards so removing the current item does not shift the indexes
                    // still to be visited.
                    for (int i = Count - 1; i >= 0; i--)
                    {
                        TestMethod tm = this[i];
                        if (tm == null) continue;
                        string methodfullName = tm.FullName;
                        if (string.IsNullOrEmpty(methodfullName)) continue;
                        string fileOrFixture = isFile ? tm.File : tm.FixtureFullName;
                        if (fileOrFixture == fullName)
                        {
                            oldResults[methodfullName] = tm.TestResults;
                            result.Add(tm);
                            Remove(tm);
                        }
                    }
                    foreach (TestMethod tm in newMethods)
                    {
                        if (tm == null) continue;
                        string methodfullName = tm.FullName;
                        if (string.IsNullOrEmpty(methodfullName)) continue;
                        if (oldResults.ContainsKey(methodfullName))
                        {
                            if (tm.Status != TestStatus.Ignored && tm.Status != TestStatus.Failure)
                            {
                                tm.Reset();
                                tm.SetResults(oldResults[methodfullName]);
                                tm.SetChanged();
                            }
                        }
                    }
                    AddRange(newMethods);
                }
                catch (Exception)
                {
                }
			}
			return result;
		}

		/// <summary>
		/// Replaces the first test with the same full name and returns it, if any. The new method
		/// inherits its status, with Failure turned into FailedWithChanges and Passed into
		/// PassedWithChanges; with no match it starts as Pending.
		/// </summary>
		public TestMethodCollection ReplaceMethod(TestMethod method)
		{
			TestMethodCollection result = new TestMethodCollection();
			if (method == null) return result;
			lock (this)
			{
				TestStatus status = TestStatus.Pending;
				for (int i = 0; i < Count; i++)
				{
					TestMethod tm = this[i];
					if (tm.FullName == method.FullName)
					{
						status = tm.Status;
						result.Add(tm);
						Remove(tm);
						// Stopping at the first match means the loop never steps over an index
						// after the removal.
						break;
					}
				}
				method.Reset();
				switch (status)
				{
					case TestStatus.Failure:
						method.SetResult(new TestResult(TestStatus.FailedWithChanges));
						break;
					case TestStatus.Passed:
						method.SetResult(new TestResult(TestStatus.PassedWithChanges));
						break;
					default:
						method.SetResult(new TestResult(status));
						break;
				}
				Add(method);
			}
			return result;
		}

		public void Clear()
		{
			lock (this)
			{
				_List.Clear();
			}
		}

		public void ResetTests()
		{
			lock (this)
			{
				foreach (TestMethod test in this)
					test.Reset();
			}
		}

		#region IEnumerable

		/// <summary>
		/// The list is copied under the lock. The iteration runs over that copy after the lock is
		/// released.
		/// </summary>
		public IEnumerator<TestMethod> GetEnumerator()
		{
			lock (this)
			{
				return new List<TestMethod>(_List).GetEnumerator();
			}
		}

		/// <summary>
		/// The non-generic enumerator returns the same kind of snapshot as the generic one.
		/// </summary>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			lock (this)
			{
				return new List<TestMethod>(_List).GetEnumerator();
			}
		}

		#endregion

		public bool Contains(TestMethod test)
		{
			lock (this)
			{
				return _List.Contains(test);
			}
		}

		/// <summary>
		/// False when the test is null or the project name is empty, since FindByNativeTest then
		/// returns null.
		/// </summary>
		public bool Contains(NativeTestMethod test, string project)
		{
			return FindByNativeTest(test, project) != null;
		}

		public IEnumerable<string> GetFullNames()
		{
			List<string> result = new List<string>();
			foreach (TestMethod tm in this)
				result.Add(tm.FullName);
			return result;
		}

		public IEnumerable<NativeTestMethod> ToNativeTests()
		{
			List<NativeTestMethod> result = new List<NativeTestMethod>();
			foreach (TestMethod tm in this)
				result.Add(tm.ToNativeTestMethod());
			return result;
		}

		/// <summary>
		/// Returns the first test that EqualsTo reports equal for this project.
		/// </summary>
		public TestMethod FindByNativeTest(NativeTestMethod test, string project)
		{
            if (test == null || string.IsNullOrEmpty(project)) return null;
			foreach (TestMethod tm in this)
			{
				if (tm.EqualsTo(test, project)) return tm;
			}
			return null;
		}

		public TestMethod this[int index]
		{
			get
			{
				// Out-of-range indexes return null instead of throwing; the setter has no such
				// check, and List throws there.
				if (index < 0 || index > Count - 1) return null;
				lock (this)
				{
					return _List[index];
				}
			}
			set
			{
				lock (this)
				{
					_List[index] = value;
				}
			}
		}
		public TestMethod this[string methodFullName]
		{
			get
			{
				lock (this)
				{
					foreach (TestMethod test in this)
					{
						// string.Compare is culture-sensitive and case-sensitive; the first test
						// with a matching name is returned.
						if (string.Compare(test.FullName, methodFullName) == 0) return test;
					}
				}
				return null;
			}
		}

		public string[] Projects
		{
			get
			{
				// Distinct project names in order of first appearance; List.Contains makes this
				// linear per test.
				List<string> result = new List<string>();
				foreach (TestMethod tm in this)
				{
					if (!result.Contains(tm.ProjectName))
						result.Add(tm.ProjectName);
				}
				return result.ToArray();
			}
		}
		public int Count
		{
			get
			{
				lock (this)
				{
					return _List.Count;
				}
			}
		}
		public int FailedCount
		{
			get
			{
				// Both failure states are counted as failed, matching the failed mask used by
				// GetCounts.
				return GetCount(TestStatus.FailedWithChanges | TestStatus.Failure);
			}
		}
		public int PassedCount
		{
			get
			{
				return GetCount(TestStatus.Passed | TestStatus.PassedWithChanges);
			}
		}
		public int IgnoredCount
		{
			get
			{
				return GetCount(TestStatus.Ignored);
			}
		}
		public int PendingCount
		{
			get
			{
				return GetCount(TestStatus.Pending);
			}
		}
		public int FailedStepsCount
		{
			get
			{
				// Step variants sum each test's step counts rather than counting tests, so one
				// test can contribute several.
				return GetCount(TestStatus.FailedWithChanges | TestStatus.Failure, true);
			}
		}

		public int PassedStepsCount
		{
			get
			{
				return GetCount(TestStatus.Passed | TestStatus.PassedWithChanges, true);
			}
		}

		public int IgnoredStepsCount
		{
			get
			{
				return GetCount(TestStatus.Ignored, true);
			}
		}

		public int PendingStepsCount
		{
			get
			{
				return GetCount(TestStatus.Pending, true);
			}
		}

		public int TotalStepsCount
		{
			get
			{
				// The mask covers all six statuses, so this is the sum of every test's step
				// counts.
				return GetCount(TestStatus.Pending | TestStatus.Passed | TestStatus.PassedWithChanges | TestStatus.FailedWithChanges | TestStatus.Failure | TestStatus.Ignored, true);
			}
		}
	}
}
