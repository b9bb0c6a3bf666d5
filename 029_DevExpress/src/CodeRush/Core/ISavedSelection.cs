/*
 * A stored selection that can be disposed; Restore puts it back, and TextView names its view.
 */
using DevExpress.CodeRush.StructuralParser;
using System;
namespace DevExpress.CodeRush.Core {
  public interface ISavedSelection : IDisposable {
    void Restore();
    TextView TextView { get; }
  }
}
