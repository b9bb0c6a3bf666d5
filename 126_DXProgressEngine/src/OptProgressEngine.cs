/*
 * An options page under "Hinting" named "Progress Visualization" that edits the engine's Enabled
 * flag. PreparePage and HandleOptionsChanged both reload a fresh ProgressEngineOptions from
 * storage and set the check box from it. Toggling the box updates only that in-memory copy.
 * CommitChanges copies the box into the options and saves them to the same storage the engine
 * reads.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.ZenmeRix.Controls.XtraEditors;

namespace DX_ProgressEngine
{
    //------------------------------------------------------------------------------
    [UserLevel(UserLevel.NewUser)]
    public partial class OptProgressEngine : OptionsPage
    {
        /// <summary>
        /// Null until the first Reload. The RestoreDefaults and CommitChanges handlers use it
        /// without a null check, so PreparePage must have run first.
        /// </summary>
        ProgressEngineOptions _Options;

        //---------------------------------------------------------------------------
        protected override void Initialize()
        {
            base.Initialize();
        }

        //---------------------------------------------------------------------------
        public static string GetCategory()
        {
            return "Hinting";
        }

        //---------------------------------------------------------------------------
        public static string GetPageName()
        {
            return "Progress Visualization";
        }

        //---------------------------------------------------------------------------
        void Reload()
        {
            // Each reload discards unsaved edits and reads the stored values again.
            _Options = new ProgressEngineOptions();
            UpDateControls(_Options);
        }

        //---------------------------------------------------------------------------
        protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea)
        {
            Reload();
        }

        //---------------------------------------------------------------------------
        void UpDateControls(ProgressEngineOptions options)
        {
            if (options == null)
            {
                return;
            }
            chkEditEnabled.Checked = options.Enabled;
        }

        //---------------------------------------------------------------------------
        void UpDateOptions(ProgressEngineOptions options)
        {
            if (options == null)
            {
                return;
            }
            options.Enabled = chkEditEnabled.Checked;
        }

        //---------------------------------------------------------------------------
        #region Storage
        public static DecoupledStorage Storage
        {
            get
            {
                // Both this page and ProgressEngineOptions open storage through this property,
                // keyed by category and page name, so they read and write the same place.
                return CodeRush.Options.GetStorage(GetCategory(), GetPageName());
            }
        }
        #endregion

        //---------------------------------------------------------------------------
        #region Category & PageName
        public override string Category { get { return GetCategory(); } }
        public override string PageName { get { return GetPageName(); } }
        #endregion

        //---------------------------------------------------------------------------
        #region FullPath
        public static string FullPath
        {
            get
            {
                // Gives "Hinting\Progress Visualization", the path the Options command uses to
                // open this page.
                return GetCategory() + @"\" + GetPageName();
            }
        }
        #endregion

        //---------------------------------------------------------------------------
        #region Show
        public static void Show()
        {
            CodeRush.Command.Execute("Options", FullPath);
        }
        #endregion

        //---------------------------------------------------------------------------
        private void chkEditEnabled_CheckedChanged(object sender, EventArgs e)
        {
            // Only the in-memory options change; UpDateOptions ignores the call while _Options is
            // still null.
            UpDateOptions(_Options);
        }

        //---------------------------------------------------------------------------
        private void OptProgressEngine_RestoreDefaults(object sender, OptionsPageEventArgs ea)
        {
            // Resets the in-memory options to their defaults; nothing is written until CommitChanges.
            _Options.ResetToDefault();
            UpDateControls(_Options);
        }

        //---------------------------------------------------------------------------
        private void OptProgressEngine_CommitChanges(object sender, CommitChangesEventArgs ea)
        {
            // The check box is copied into the options once more before saving, so the saved value
            // matches what is shown.
            UpDateOptions(_Options);
            _Options.Save();
        }

        //---------------------------------------------------------------------------
        private void OptProgressEngine_PreparePage(object sender, OptionsPageStorageEventArgs ea)
        {
            Reload();
        }
    }
}
