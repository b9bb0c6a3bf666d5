/*
 * Sender-style handler for preview reference searches, taking SearchForPreviewEventArgs.
 */
using DevExpress.CodeRush.Core;

namespace DevExpress.CodeRush.Core {
  public delegate void SearchPreviewReferencesEventHandler(object sender, SearchForPreviewEventArgs ea);
}
