using System.Collections.Generic;
using DevExpress.CodeRush.Decompiler.DataModel;
using DevExpress.CodeRush.Decompiler.Loader;
using DevExpress.CodeRush.Decompiler.Options;
using DevExpress.CodeRush.Metadata.Resolving;
using DevExpress.CodeRush.Wpf;
using DevExpress.CodeRush.Wpf.TreeView.DataModel;
using DevExpress.CodeRush.Wpf.TreeView.Navigation;
using System.ComponentModel;
using System.Windows.Input;

namespace DevExpress.CodeRush.Decompiler.ViewModel {
    public interface IDecompilerViewModel : IOptionProvider, INotifyPropertyChanged {

        // Commands
        ICommand NavigateBack { get; }
        ICommand NavigateForward { get; }
        ICommand OpenAssemblies { get; }
        ICommand Refresh { get; }
        ICommand Search { get; }
        ICommand ChangeCurrentViewBuilder { get;  }
        ICommand Unload { get; }
        ICommand LoadProjectReferences { get; }
        ICommand LoadSolutionReferences { get; }

        /// <summary>
        /// Analysis and recent-assembly commands sit alongside those of the child view models that
        /// carry the same names.
        /// </summary>
        ICommand Analyze { get; }
        ICommand RestoreLastLoadedAssemblies { get; }
        ICommand SaveLastLoadedAssemblies { get; }
        AssemblyLoader AssemblyLoader { get; }
        /// <summary>
        /// The current builder can be set directly, and GetViewBuilder finds a builder by its name.
        /// </summary>
        IViewBuilder CurrentViewBuilder { get;  set;  }
        IEnumerable<IViewBuilder> ViewBuilders { get; }
        IViewBuilder GetViewBuilder(string name);

        /// <summary>
        /// Child view models, one for each pane, that the window binds to.
        /// </summary>
        IAssemblySelectorViewModel AssemblySelectorViewModel { get; }
        IAssemblyTreeViewModel AssemblyTreeViewModel { get; }
        INavigationViewModel NavigationViewModel { get; }
        ICodeViewModel CodeViewModel { get; }
        IResourceViewModel ResourceViewModel { get; }
        ISymbolSearchModel SymbolSearchModel { get; }
        IAnalyzeViewModel AnalyzeViewModel { get; } 
        IOptionsViewModel OptionsViewModel { get; }
        IRecentFilesViewModel RecentFilesViewModel { get; }
        IThemesSwitchingViewModel ThemesSwitchingViewModel { get; }
        bool SymbolSearchActive { get; set; }
        bool AnalyzeVisible { get; set; }
        
        IAssemblyResolver Resolver { get; }
        PageHistoryManager ActiveHistoryManager { get; }

        bool WorkInIDE { get; }

        /// <summary>
        /// Request events let the host supply context and services that the view model does not
        /// own.
        /// </summary>
        event System.EventHandler<RequestActiveContextEventArgs> RequestActiveContext;
        event System.EventHandler<ViewModel.RequestSyntaxViewOptionServicesEventArgs> RequestSyntaxOptionServices;
        event System.EventHandler<INavigationCommandArgs> NavigationRequested;
        event System.EventHandler<ViewModel.RequestWorkspaceServiceEventArgs> RequestWorkspaceService;
        event System.EventHandler<ViewModel.RequestXmlDocumentationServiceEventArgs> RequestXmlDocumentationService;
        event System.EventHandler Activated;

        /// <summary>
        /// Opens the given assembly paths, then navigates to the first of them.
        /// </summary>
        void OpenAssembliesAndNavigateToFirst(IEnumerable<string> paths); 
        /// <summary>
        /// Navigation takes an initial directory, a target assembly and a metadata path, all as
        /// strings.
        /// </summary>
        void NavigateToMetadata(string initialDirectory, string targetAssembly, string metadataPath);
        /// <summary>
        /// Blocking wait until the code view has been updated; Cleanup is a separate teardown call.
        /// </summary>
        void WaitForCodeViewUpdated();
        void Cleanup();
    }
}
