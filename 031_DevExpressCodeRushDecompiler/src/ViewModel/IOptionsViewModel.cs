using System.ComponentModel;
using DevExpress.CodeRush.Decompiler.Options;

namespace DevExpress.CodeRush.Decompiler.ViewModel {
    /// <summary>
    /// The window's options: the decompiler's view model hands its view builders these (it is their option provider
    /// through it), loaded from the host's option storage, or DecompilerOptions' defaults where the host gives none.
    /// </summary>
    public interface IOptionsViewModel : IOptionProvider, INotifyPropertyChanged {
    }
}
