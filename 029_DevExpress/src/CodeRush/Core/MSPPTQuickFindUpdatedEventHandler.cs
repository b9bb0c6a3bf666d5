/*
 * A parameterless callback, so handlers get no data about the quick-find update.
 */
namespace DevExpress.CodeRush.Core {
  public delegate void MSPPTQuickFindUpdatedEventHandler();
}
