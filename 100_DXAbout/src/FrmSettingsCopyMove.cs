/*
 * Dialog that offers to copy or move everything in the old settings folder to the new one, or to
 * leave it. MigrateSettings builds the form with both paths and shows it modally. Copy and Move
 * first count all files beneath the source to size the progress bar and disable the buttons. They
 * then walk the tree recursively, stepping the bar once per file. The buttons carry a
 * DialogResult, so the form closes once the click handler returns.
 */
using System;
using System.Windows.Forms;
using System.IO;

namespace DX_About
{
    public partial class FrmSettingsCopyMove : DevExpress.CodeRush.PlugInCore.ZenmeRixForm
    {
        private string _NewUserPath;
        private string _OldUserPath;

        public FrmSettingsCopyMove()
        {
            InitializeComponent();
        }

        public FrmSettingsCopyMove(string oldUserPath, string newUserPath)
            : this()
        {
            _OldUserPath = oldUserPath;
            _NewUserPath = newUserPath;
        }

        public static void MigrateSettings(IWin32Window owner, string settingsSourcePath, string storageFolderPath)
        {
            FrmSettingsCopyMove form = new FrmSettingsCopyMove(settingsSourcePath, storageFolderPath);
            form.ShowDialog(owner);
        }

        public enum MigrateFilesOperation
        {
            Copy,
            Move
        }

        private void DoMigrateFiles(MigrateFilesOperation operation, string sourceDir, string destDir)
        {
            // A directory whose path ends in SolutionCache is skipped with its whole subtree, and
            // nothing is created for it at the destination.
            if (sourceDir.EndsWith("SolutionCache"))
                return;

            if (!Directory.Exists(destDir))
                Directory.CreateDirectory(destDir);

            DirectoryInfo dirInfo = new DirectoryInfo(sourceDir);

            // copy or move the files
            FileInfo[] files = dirInfo.GetFiles();
            foreach (FileInfo curFile in files)
            {
                string destPath = Path.Combine(destDir, curFile.Name);
                try
                {
                    // Copy overwrites existing targets, while Move moves only files, so the source
                    // directories remain.
                    if (operation == MigrateFilesOperation.Copy)
                        curFile.CopyTo(destPath, true);
                    else if (operation == MigrateFilesOperation.Move)
                        curFile.MoveTo(destPath);
                }
                catch (Exception e)
                {
                    // After an error, the remaining files and subdirectories of this directory are
                    // skipped, and the caller goes on with its next sibling.
                    MessageBox.Show(string.Format("Error occured while migrating files:\r\n {0}", e.Message));
                    return;
                }

                pbMigrateProgress.Position++;
                // Pumps messages so the progress bar repaints during the synchronous migration.
                Application.DoEvents();
            }

            files = null;

            // do recursive migration
            DirectoryInfo[] dirs = dirInfo.GetDirectories();
            foreach (DirectoryInfo curDir in dirs)
            {
                string destPath = Path.Combine(destDir, curDir.Name);
                DoMigrateFiles(operation, curDir.FullName, destPath);
            }

            dirs = null;
            dirInfo = null;
        }

        private void MigrateFiles(MigrateFilesOperation operation, string sourceDir, string destDir)
        {
            Cursor oldCursor = Cursor.Current;
            try
            {
                Cursor.Current = Cursors.WaitCursor;

                DirectoryInfo dirInfo = new DirectoryInfo(sourceDir);
                // A missing source leaves the buttons enabled and the progress bar hidden.
                if (!dirInfo.Exists)
                    return;

                // count the number of all files in all subdirectories
                FileInfo[] files = dirInfo.GetFiles("*", System.IO.SearchOption.AllDirectories);

                dirInfo = null;

                // The maximum is the file count across all subdirectories, so 3 files at the top
                // and 2 in one subfolder give 5.
                SetupControls(files.Length);
                DoMigrateFiles(operation, sourceDir, destDir);
            }
            finally
            {
                // The cursor is restored even when migration throws.
                Cursor.Current = oldCursor;
            }
        }

        private void SetupControls(int filesCount)
        {
            pbMigrateProgress.Visible = true;
            btnCopy.Enabled = false;
            btnMove.Enabled = false;
            btnLeave.Enabled = false;

            pbMigrateProgress.Properties.Maximum = filesCount;
        }

        private void btnCopy_Click(object sender, EventArgs e)
        {
            MigrateFiles(MigrateFilesOperation.Copy, _OldUserPath, _NewUserPath);
        }

        private void btnMove_Click(object sender, EventArgs e)
        {
            MigrateFiles(MigrateFilesOperation.Move, _OldUserPath, _NewUserPath);
        }

        private void btnLeave_Click(object sender, EventArgs e)
        {
            Close();
        }

    }
}
