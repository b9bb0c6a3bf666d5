/*
 * Contract for view models whose operation can be cancelled.
 */
namespace DevExpress.CodeRush.References.UI.ViewModels {
    public interface ICanCancel {
        void Cancel();
    }
}
