using System;
using System.ComponentModel.Composition;
using System.Windows;
using DevExpress.CodeRush.Foundation.Intellisense;
using DevExpress.CodeRush.Foundation.Intellisense.SmartTag;
using DevExpress.CodeRush.Platform.Diagnostics;

namespace DevExpress.CodeRush.Intellisense.SmartTag {
    /// <summary>Where the smart-tag window goes: centred, or beside a rectangle on the screen (device pixels).</summary>
    public class PlacementOptions {
        public PlacementMode PlacementMode { get; set; } = PlacementMode.Center;
        public Rect TargetRect { get; set; } = Rect.Empty;
    }

    /// <summary>
    /// Shows the active smart-tag session's presenter in a smart-tag window over the main window, placed by
    /// GetPlacementOptions; the window is modal, so DialogActive is true until it closes.
    /// </summary>
    public abstract class MainWindowSmartTagPlacer : IMainWindowSmartTagPlacer {
        [Import(AllowDefault = true)]
        public ISmartTagSessionManager SessionManager { get; set; }
        [Import(AllowDefault = true)]
        public IKeyHandler KeyHandler { get; set; }

        protected ISmartTagSession Session => SessionManager?.ActiveSession;
        public bool DialogActive { get; private set; }

        protected virtual PlacementOptions GetPlacementOptions() {
            return new PlacementOptions();
        }
        protected virtual Window GetParentWindow() {
            return Application.Current?.MainWindow;
        }
        public void ShowPopup() {
            var session = Session;
            if (session == null || session.IsDismissed || session.Presenter == null || DialogActive)
                return;
            SmartTagWindow window = null;
            EventHandler dismissed = (s, e) => window?.Close();
            try {
                window = new SmartTagWindow(GetParentWindow(), GetPlacementOptions(), KeyHandler);
                UIElement presenter = session.Presenter.GetSurfaceElement(window);
                if (presenter == null)
                    return;
                session.Dismissed += dismissed;
                DialogActive = true;
                window.Show(presenter);
            }
            catch (Exception ex) {
                Log.SendException(ex);
            }
            finally {
                DialogActive = false;
                session.Dismissed -= dismissed;
                // The window closed by the user ends the session.
                if (!session.IsDismissed && !session.Dismissing)
                    session.Dismiss();
            }
        }
    }
}
