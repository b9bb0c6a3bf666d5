// Stand-in for DevExpress.Xpf.Controls.Wizard and DevExpress.Xpf.Core.ISupportWizardFinishCommand of the maker's WPF suite
// (not served by any registry): a selector over its pages that moves to the next or previous page,
// raising Next, Back, Cancel and Finish first; a handler may cancel the step, and Finish calls
// OnFinish of a page that supports it.
using System.ComponentModel;
using System.Windows.Controls.Primitives;

namespace DevExpress.Xpf.Core {
    public interface ISupportWizardFinishCommand {
        void OnFinish(CancelEventArgs e);
    }
}
namespace DevExpress.Xpf.Controls {
    using DevExpress.Xpf.Core;
    public class Wizard : Selector {
        public event CancelEventHandler Next;
        public event CancelEventHandler Back;
        public event CancelEventHandler Cancel;
        public event CancelEventHandler Finish;

        static bool Raise(CancelEventHandler handler, object sender) {
            var e = new CancelEventArgs();
            handler?.Invoke(sender, e);
            return !e.Cancel;
        }
        public void GoNext() {
            if(SelectedIndex < Items.Count - 1 && Raise(Next, this))
                SelectedIndex++;
        }
        public void GoBack() {
            if(SelectedIndex > 0 && Raise(Back, this))
                SelectedIndex--;
        }
        public bool CancelWizard() {
            return Raise(Cancel, this);
        }
        public bool FinishWizard() {
            var e = new CancelEventArgs();
            Finish?.Invoke(this, e);
            if(!e.Cancel)
                (SelectedItem as ISupportWizardFinishCommand)?.OnFinish(e);
            return !e.Cancel;
        }
    }
}
