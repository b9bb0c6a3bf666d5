using DevExpress.CodeRush.Decompiler.ViewModel;
using System;

namespace DevExpress.CodeRush.Decompiler.Options {
    /// <summary>
    /// Options are loaded with Restore and persisted with Save; listeners are notified through
    /// TriggerOptionsChanged.
    /// </summary>
    public interface IOptionProvider {
        IDecompilerOptions Options { get; set; }
        event EventHandler OptionsChanged;
        event EventHandler<RequestOptionServiceEventArgs> RequestOptionService;
        void TriggerRequestOptionService(RequestOptionServiceEventArgs e);

        void TriggerOptionsChanged();
        void Restore();
        void Save();

    }
}
