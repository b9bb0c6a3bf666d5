/*
 * Output pane operations keyed by pane name, including entries tied to a file and line.
 */
namespace DevExpress.CodeRush.VisualStudio.Services
{
    public interface IOutputEngine
    {
        void Clear(string paneName);
        void Activate(string paneName, bool focus);
        void WriteLine(string paneName, string text);
        void WriteFileItem(string paneName, string text, string filename, int line, string description);
    }
}
