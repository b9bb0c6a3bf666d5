/*
 * A serializable test filter that selects tests by namespace name, fixed at construction and
 * reported as the Namespace filter type.
 */
using System;

namespace DevExpress.CodeRush.Core.Testing {
  [Serializable]
  public class NamespaceTestFilter : ITestFilter {    
    public NamespaceTestFilter(string namespaceName) {
      NamespaceName = namespaceName;
    }

    public TestFilterType FilterType {
      get { return TestFilterType.Namespace; }
    }

    public string NamespaceName { get; private set; }
  }
}
