using DevExpress.CodeRush.Wpf;

namespace DevExpress.CodeRush.Decompiler.Service {
    public interface IDecompilerWindowEngine {
        void Start();
        void Stop();
        void ShowDecompilerWindow();
    }
}
