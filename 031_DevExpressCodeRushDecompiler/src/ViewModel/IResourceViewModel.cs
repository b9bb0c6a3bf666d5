/*
 * View model for the resource pane, holding the shown data object and type flags for it.
 */
using System.ComponentModel;
using DevExpress.CodeRush.Decompiler.DataModel.Resources;

namespace DevExpress.CodeRush.Decompiler.ViewModel {

    public interface IResourceViewModel : INotifyPropertyChanged {
        bool Active { get; set; }
        object Data { get; set; }
        bool IsImage { get; }
        bool IsResourceDictionary { get; }
    }
}
