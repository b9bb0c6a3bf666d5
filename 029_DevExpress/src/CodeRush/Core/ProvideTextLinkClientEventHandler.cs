/*
 * Parameterless callback that returns an ITextLinkClient when it is invoked.
 */
using DevExpress.CodeRush.Core;

namespace DevExpress.CodeRush.Core {
  public delegate ITextLinkClient ProvideTextLinkClientEventHandler();
}
