/*
 * A serializable filter naming an explicit list of tests stored as native test methods; both
 * constructors create a fresh list, which the cast in AddTest relies on, and null tests are
 * ignored.
 */
using System;
using System.Collections.Generic;

namespace DevExpress.CodeRush.Core.Testing {
  [Serializable]
  public class TestsTestFilter : ITestFilter {
    public TestsTestFilter() {
      Tests = new List<NativeTestMethod>();
    }
    public TestsTestFilter(IEnumerable<NativeTestMethod> tests) {
      Tests = new List<NativeTestMethod>(tests);
    }

    /// <summary>
    /// Converts the parsed test with ToNativeTestMethod before storing it.
    /// </summary>
    public void AddTest(TestMethod test) {
      if (test == null)
        return;
      AddTest(test.ToNativeTestMethod());
    }

    public void AddTest(NativeTestMethod test) {
      if (test == null)
        return;
      ((List<NativeTestMethod>)Tests).Add(test);
    }

    public TestFilterType FilterType {
      get { return TestFilterType.Tests; }
    }

    public IEnumerable<NativeTestMethod> Tests { get; private set; }
  }
}
