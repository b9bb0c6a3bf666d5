using System.Web;
using DevExpress.ZenmeRix.MetaData;
using DevExpress.CodeRush.Common;

namespace DevExpress.CodeRush.StructuralParser {
  /// <summary>
  /// Where new namespace references are placed: at the top of the file or at the start of the
  /// namespace.
  /// </summary>
  public enum NamespaceReferencesLocation {
    FileStart,
    NamespaceStart,
    /// <summary>At file scope, before the namespace: the same place as FileStart.</summary>
    FileBeforeNamespace = FileStart,
    /// <summary>Inside the namespace, after its opening: the same place as NamespaceStart.</summary>
    FileAfterNamespace = NamespaceStart,
    /// <summary>At the top of the file: the same place as FileStart (103's name).</summary>
    FileTop = FileStart,
    /// <summary>At the start of the namespace: the same place as NamespaceStart (103's name).</summary>
    FirstInNamespace = NamespaceStart,
    /// <summary>In the first namespace: the same place as NamespaceStart (the sorting of namespace references' name).</summary>
    Namespace = NamespaceStart,
    /// <summary>At file scope: the same place as FileStart (the sorting of namespace references' name).</summary>
    File = FileStart,
  }
}
