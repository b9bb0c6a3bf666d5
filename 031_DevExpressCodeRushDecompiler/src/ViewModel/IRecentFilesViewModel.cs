/*
 * Exposes the last loaded assembly paths and the last viewed page, with commands to save and
 * restore the loaded set.
 */
using DevExpress.CodeRush.Decompiler.DataModel;
using DevExpress.CodeRush.Wpf.TreeView.DataModel;
using System.Collections.Generic;
using System.Windows.Input;

namespace DevExpress.CodeRush.Decompiler.ViewModel {
    public interface IRecentFilesViewModel {
        IEnumerable<string> LastLoadedAssemblies { get; }
        PageHistoryItem LastViewed { get; }

        ICommand RestoreLastLoadedAssemblies { get; }
        ICommand SaveLastLoadedAssemblies { get; }
    }
}
