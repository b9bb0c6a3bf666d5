/*
 * A serializable test filter that selects the tests of one type, named when the filter is built.
 */
using System;

namespace DevExpress.CodeRush.Core.Testing {
  [Serializable]
  public class TypeTestFilter : ITestFilter {    
    public TypeTestFilter(string typeName) {
      TypeName = typeName;
    }

    public TestFilterType FilterType {
      get { return TestFilterType.Type; }
    }

    public string TypeName { get; private set; }
  }
}
