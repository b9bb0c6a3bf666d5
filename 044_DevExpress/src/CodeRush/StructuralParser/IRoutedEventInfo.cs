/*
 * Extends IDependencyInfo with one read-write EventName string property.
 */
using System.CodeDom.Compiler;
using DevExpress.ZenmeRix.MetaData;

namespace DevExpress.CodeRush.StructuralParser {
  public interface IRoutedEventInfo : IDependencyInfo {
    string EventName { get; set; }
  }
}
