// Stand-in for DevExpress.Mvvm's IOpenFileDialog service and its default implementation (the maker's MVVM suite): the
// package installer's dialog registers one for its panels; no caller asks it for anything yet.
namespace DevExpress.Mvvm {
    public interface IOpenFileDialog {
    }

    public class DefaultOpenFileDialog : IOpenFileDialog {
    }
}
