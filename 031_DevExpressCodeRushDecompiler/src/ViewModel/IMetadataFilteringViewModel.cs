/*
 * Contracts for the metadata symbol search. The filter arguments carry type and member flags, a
 * sync object and a cancellation token. The view model exposes search flags, commands to toggle
 * and activate them, and an Analyze command paired with the AnalyzeSymbol event.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Input;
using DevExpress.CodeRush.Decompiler.DataModel;
using DevExpress.CodeRush.Wpf.Filtering;
using DevExpress.Mvvm;

namespace DevExpress.CodeRush.Decompiler.ViewModel {
    public interface IMetadataFilterCommandArgs : IFilterCommandArgs {
        bool SearchMembers { get; }
        bool SearchTypes { get; }
        object SyncObj { get; }
        CancellationToken Token { get; }
        /// <summary>
        /// Takes a sync object and a token and returns arguments of this same interface.
        /// </summary>
        IMetadataFilterCommandArgs With(object syncObj, CancellationToken token);
    }

    public interface IMetadataFilteringViewModel : IFilteringViewModel<IMetadataSearchSymbol>, INotifyPropertyChanged {
        bool Active { get; set; }
        bool SearchMembers { get; set; }
        bool SearchTypes { get; set; }
        ICommand CheckMembers { get; }
        ICommand CheckTypes { get; }
        ICommand Activate { get; }
        ICommand<IMetadataSearchSymbol> Analyze { get; }
        event EventHandler<IMetadataSearchSymbol> AnalyzeSymbol;
    }
}
