/*
 * Parameterless callback that returns an ITypeLinkClient when it is invoked.
 */
using DevExpress.CodeRush.Core;

namespace DevExpress.CodeRush.Core {
  public delegate ITypeLinkClient ProvideTypeLinkClientEventHandler();
}
