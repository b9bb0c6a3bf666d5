/*
 * MEF-exported startup component that creates a SmartTagMenu and an IntelliRushView once, after
 * the first workspace change, without keeping them. Start subscribes to WorkspaceChanged. The
 * first event unsubscribes and then runs the creation at background dispatcher priority when a WPF
 * application exists, or directly otherwise. Stop removes the subscription if it is still in
 * place, and any exception is logged.
 */
using DevExpress.CodeAnalysis.Workspaces;
using DevExpress.CodeRush.Intellisense.UI;
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Platform.Diagnostics;
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Threading;

namespace DevExpress.CodeRush.Intellisense.SmartTag.UI {
  [Export(typeof(IStartable))]
  public class WpfUIBamlPreLoader : IStartable {

    [Import]
    public IWorkspaceServices WorkspaceServices { get; set; }

    public int Order { get { return 1000; } }

    public void Start() {

      if(WorkspaceServices!=null)
      WorkspaceServices.WorkspaceChanged += ehWorkspaceChanged;
    }

    void ehWorkspaceChanged(object sender, Microsoft.CodeAnalysis.WorkspaceChangeEventArgs e) {
      try {
        // Unsubscribed first, so later workspace changes do not repeat the load.
        if(WorkspaceServices != null)
          WorkspaceServices.WorkspaceChanged -= ehWorkspaceChanged;

        Application application = Application.Current;
        if(application == null)
          StartCore();
        else
          application.Dispatcher.BeginInvoke((Action)(() => { StartCore(); }), DispatcherPriority.Background);
      }
      catch(Exception ex) {
        Log.SendException(ex);
      }      
    }

    void StartCore() {
      try {
        PreLoadBamls();
      }
      catch(Exception ex) {
        Log.SendException(ex);
      }
    }

    void PreLoadBamls() {
      // The instances are created and not kept.
      new SmartTagMenu();
      new IntelliRushView();
    }

    public void Stop() {
      if(WorkspaceServices != null)
        WorkspaceServices.WorkspaceChanged -= ehWorkspaceChanged;
    }
  }
}
