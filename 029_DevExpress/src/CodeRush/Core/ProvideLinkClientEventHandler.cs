/*
 * Parameterless callback that returns an ILinkClient when it is invoked.
 */
using DevExpress.CodeRush.Core;

namespace DevExpress.CodeRush.Core {
  public delegate ILinkClient ProvideLinkClientEventHandler();
}
