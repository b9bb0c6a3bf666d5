/*
 * A test view model that exposes whatever text-box manipulation service is registered with it.
 */
using DevExpress.CodeRush.Intellisense.SmartTag.UI;
using DevExpress.Mvvm;

namespace DevExpress.CodeRush.Intellisense.SmartTag.Tests {
    public class TestSearchTextBoxControlViewModel : ViewModelBase {
        public ITextBoxManipulationService SearchTextBoxService { get { return GetService<ITextBoxManipulationService>(); } }
    }
}
