/*
 * Sender-style handler for reference searches, taking SearchEventArgs.
 */
using DevExpress.CodeRush.Core;

namespace DevExpress.CodeRush.Core {
  public delegate void SearchReferencesEventHandler(object sender, SearchEventArgs ea);
}
