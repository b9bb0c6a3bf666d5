/*
 * Event hub for a page's quick-settings control. The owner raises OnPrepareControls,
 * OnCommitChanges and OnRestoreDefaults. Each copies its event into a local, returns when no
 * handler is attached, and logs a handler exception instead of rethrowing it. Commit and restore
 * args carry whatever SettingVisualizer holds at the time they are raised, which is null if it was
 * never set. OptionsPage keeps an instance in its QuickSettingProvider property.
 */
using System;
using System.Windows.Forms;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.CodeRush.Diagnostics.Core;

namespace DevExpress.CodeRush.Core
{
    public class QuickSettingProviderCommitChangesEventArgs : EventArgs 
    {
        private Control _Visualizer;

        public QuickSettingProviderCommitChangesEventArgs(Control visualizer)
        {
            _Visualizer = visualizer;
        }

        public Control Visualizer
        {
            get { return _Visualizer; }
        }
    }

    /// <summary>
    /// Adds nothing to the commit args, so the two events hand handlers the same Visualizer.
    /// </summary>
    public class QuickSettingProviderRestoreDefaultsEventArgs : QuickSettingProviderCommitChangesEventArgs
    {
        public QuickSettingProviderRestoreDefaultsEventArgs(Control visualizer)
            : base(visualizer)
        {
        }
    }

    public class OptionsPageQuickSettingProvider
    {
        public delegate void CommitChangesEventHandler(object sender, QuickSettingProviderCommitChangesEventArgs args); 
        public delegate void RestoreDefaultsEventHandler(object sender, QuickSettingProviderRestoreDefaultsEventArgs args);         
        public delegate void PrepareControlsEventHandler(object sender, EventArgs args);

        public event CommitChangesEventHandler CommitChanges;
        public virtual void OnCommitChanges()
        {
            // Copying the event into a local before the null check means a handler removed in
            // between can't turn the invocation into a null call.
            CommitChangesEventHandler localCommitChanges = CommitChanges;
            if (localCommitChanges == null) return;

            QuickSettingProviderCommitChangesEventArgs ea = new QuickSettingProviderCommitChangesEventArgs(SettingVisualizer);
            try
            {
                localCommitChanges(this, ea);
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
        }

        public event EventHandler PrepareControls;
        public virtual void OnPrepareControls()
        {
            EventHandler localPrepareControls = PrepareControls;
            if (localPrepareControls == null) return;

            EventArgs ea = new EventArgs();
            try
            {
                localPrepareControls(this, ea);
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
        }

        public event RestoreDefaultsEventHandler RestoreDefaults;
        public virtual void OnRestoreDefaults()
        {
            RestoreDefaultsEventHandler localRestoreDefaults = RestoreDefaults;
            if (localRestoreDefaults == null) return;

            QuickSettingProviderRestoreDefaultsEventArgs ea = new QuickSettingProviderRestoreDefaultsEventArgs(SettingVisualizer);
            try
            {
                localRestoreDefaults(this, ea);
            }
            catch (Exception ex)
            {
                Log.SendException(ex);
            }
        }

        public Control SettingVisualizer { get; set; }
        public string Category { get; set; }
        public int Index { get; set; }
    }
}
