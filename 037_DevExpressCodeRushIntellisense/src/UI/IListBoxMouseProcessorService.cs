/*
 * Preprocesses mouse wheel input, taken either from event args or from a raw delta that returns a
 * bool. It also sets a user-selection flag.
 */
using System.Windows.Input;

namespace DevExpress.CodeRush.Intellisense.UI {
    public interface IListBoxMouseProcessorService {

        void PreprocessMouseWheel(MouseWheelEventArgs e);
        bool PreprocessMouseWheel(int delta);
        void SetUserSelectionInvoked(bool value);
    }
}
