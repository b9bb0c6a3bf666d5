/*
 * Parameterless delegate used for page history update notifications.
 */
namespace DevExpress.CodeRush.Decompiler.ViewModel {
    public delegate void PageHistoryUpdateEventHandler();
}
