/*
 * A serializable filter selecting one test method by full name, given directly or computed from a
 * parsed member by TestMethod.GetFullName.
 */
using System;

namespace DevExpress.CodeRush.Core.Testing {
  [Serializable]
  public class MethodTestFilter : ITestFilter {    
    public MethodTestFilter(string methodFullName) {
      FullName = methodFullName;
    }
    public MethodTestFilter(StructuralParser.IMemberElement method) {
      FullName = TestMethod.GetFullName(method);
    }

    public TestFilterType FilterType {
      get { return TestFilterType.Method; }
    }

    public string FullName { get; private set; }    
  }
}
