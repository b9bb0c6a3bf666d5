/*
 * Backs a picker for choosing among candidate assemblies for an assembly info. It keeps saved
 * folders and ignored assemblies, and has commands to open a file, show, hide, approve or cancel,
 * plus selection state and ignore checks.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using DevExpress.CodeRush.Metadata.Resolving;

namespace DevExpress.CodeRush.Decompiler.ViewModel {
    public interface IAssemblySelectorViewModel : INotifyPropertyChanged{
        IList<string> SavedFolders { get; }
        IList<string> IgnoredAssemblies { get; }
        ICommand OpenFile { get; } 
        ICommand Show { get; }
        ICommand Hide { get; }
        ICommand Approve { get; }
        ICommand Cancel { get; }
        bool Visible { get; }
        bool SelectFirstAlways { get;set; }

        IAssemblyInfo Info { set; get; }
        IList<IAssemblyInfo> Candidates { get; set; }
        IAssemblyInfo SelectedInfo { get; set; }
        string SelectedPath { set; get; }
        string SelectedDisplayName { get; }

        bool IsIgnored(IAssemblyInfo info);
        bool IsIgnored();
    }
}
