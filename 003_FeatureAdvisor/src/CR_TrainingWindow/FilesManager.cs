using System;
using System.IO;
using DevExpress.CodeRush.Core;

namespace CR_TrainingWindow
{
    /// <summary>
    /// Single shared instance (see Manager). It owns the temp folder and every report page written
    /// into it, and it drives the browsers that show them.
    /// </summary>
    internal class FilesManager
    {
        private static FilesManager _FilesManger;
        #region fields
        private TemplateReport   _TemplateReport;
        private DefaultReport    _DefaultReport;
        private PreviewTemplateReport _PreviewReport;
        private StylesReport     _StylesReport;
        private string _FolderPath;
        private CRWindowBrowser schemeBrowser;
        #endregion

        private System.Threading.Thread _TemplateThread;
        /// <summary>
        /// Construction already creates the folder and writes the styles page, so CssName is set
        /// once Manager is first read.
        /// </summary>
        private FilesManager()
        {
            InitManagerIfNeeded();
        }

        #region iniciate
        /// <summary>
        /// A new random folder under the temp path is created only when no path is set or the
        /// folder no longer exists, for example after RemoveAll. Otherwise the existing folder is
        /// reused.
        /// </summary>
        private void InitManagerIfNeeded()
        {
            ProfilingHelper.Enter();
            ProfilingHelper.LogConditions(_FolderPath);
            if (!string.IsNullOrEmpty(_FolderPath) && Directory.Exists(_FolderPath))
                return;

            // The folder must exist before the styles page is written into it.
            this.SetFolderPath();
            this.CreateStylesReport();
            ProfilingHelper.Exit();
        }

        private void CreateStylesReport()
        {
            ProfilingHelper.Enter();
            if (this._StylesReport == null)
                this._StylesReport = new StylesReport(this);

            // Settings are read again on every call, so the styles page follows the current
            // options.
            Settings.ReadSettings();
            this._StylesReport.CreatePage();
            ProfilingHelper.Exit();
        }
        private void NavigateToSchemePreviewReport(FileReport report)
        {
            this.NavigateToPreviewReportCore(schemeBrowser, report);
        }

        /// <summary>
        /// Does nothing when the browser or the report is missing, or when the page file was not
        /// written.
        /// </summary>
        private void NavigateToPreviewReportCore(CRWindowBrowser browser, FileReport report)
        {
            if (browser == null || report == null)
                return;

            var name = report.FilePath;
            if (string.IsNullOrEmpty(report.FilePath) || !File.Exists(name))
                return;

            ProfilingHelper.Enter();
            string currentFile = null;
            if (browser.Url != null)
                currentFile = browser.Url.LocalPath;

            // The local path of the shown page must equal FilePath exactly. On a match the page is
            // reloaded with Refresh; otherwise the browser navigates to the file.
            if (currentFile != null && Object.Equals(currentFile, report.FilePath))
                browser.Refresh();
            else
                browser.Navigate(report.FilePath);
            ProfilingHelper.Exit();
        }
        private void NavigateToReport(CRWindowBrowser browser, FileReport report)
        {
            if (report == null)
                return;

            var name = report.FilePath;
            if (string.IsNullOrEmpty(report.FilePath) || !File.Exists(name))
                return;

            ProfilingHelper.Enter();
            string currentFile = null;
            if (browser.Url != null)
                currentFile = browser.Url.LocalPath;

            if (currentFile != null && Object.Equals(currentFile, report.FilePath))
                browser.Refresh();
            else
                browser.Navigate(report.FilePath);
            ProfilingHelper.Exit();
        }

        void SetFolderPath()
        {
            ProfilingHelper.Enter();
            _FolderPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetRandomFileName());
            System.IO.Directory.CreateDirectory(_FolderPath);
            ProfilingHelper.Exit();
        }
        #endregion

        public void ResetStylePage()
        {
            ProfilingHelper.Enter();
            if (this._StylesReport == null)
                CreateStylesReport();
            else
                this._StylesReport.CreatePage();
            ProfilingHelper.Exit();
        }

        /// <summary>
        /// Navigates again to the file the browser already shows, so the page is read from disk
        /// again. Does nothing when no page is loaded.
        /// </summary>
        public void RefreshBrowser(CRWindowBrowser browser)
        {
            if (browser == null || browser.Url == null)
                return;

            var path = browser.Url.LocalPath;
            if (string.IsNullOrEmpty(path))
                return;

            ProfilingHelper.Enter();
            browser.Navigate(path);
            ProfilingHelper.Exit();
        }
        public void ActivateSchemePreviewBrowser(CRWindowBrowser schemeBrowser)
        {
            ProfilingHelper.Enter();
            this.schemeBrowser = schemeBrowser;
            ProfilingHelper.Exit();
        }

        public bool CreatePreviewReport(CRWindowBrowser browser, ReportArgs args)
        {
            return this.CreatePreviewReportCore(browser, args);
        }
        public bool CreateSchemePreviewReport(ReportArgs args)
        {
            return CreatePreviewReportCore(schemeBrowser, args);
        }
        /// <summary>
        /// The styles page is rebuilt first. Then the previous preview file is deleted before a new
        /// one is written, so at most one preview file is kept.
        /// </summary>
        public bool CreatePreviewReportCore(CRWindowBrowser browser, ReportArgs args)
        {
            if (args == null)
                return false;

            ProfilingHelper.Enter();
            InitManagerIfNeeded();
            ResetStylePage();

            if (this._PreviewReport != null)
                this._PreviewReport.RemoveFile();

            this._PreviewReport = new PreviewTemplateReport(this, args);
            bool created = this._PreviewReport.CreatePage();
            if (created)
                NavigateToPreviewReportCore(browser, this._PreviewReport);
            ProfilingHelper.Exit();

            return created;
        }

        /// <summary>
        /// The default page is built once and reused. If CreateDeafultPage fails, the field stays
        /// null and the next call tries again.
        /// </summary>
        public void CreateDefaultReport(CRWindowBrowser browser)
        {
            ProfilingHelper.Enter();
            InitManagerIfNeeded();
            if (this._DefaultReport == null)
            {
                this._DefaultReport = new DefaultReport(this);
                if (!this._DefaultReport.CreateDeafultPage())
                    _DefaultReport = null;
            }

            if (_DefaultReport != null)
                this.NavigateToReport(browser, _DefaultReport);
            ProfilingHelper.Exit();
        }

        public void NavigateToReport(CRWindowBrowser browser)
        {
            if (this._TemplateReport == null)
                return;
            ProfilingHelper.Enter();
            this.NavigateToReport(browser, this._TemplateReport);
            ProfilingHelper.Exit();
        }

        /// <summary>
        /// The page is generated on a new background thread, which receives args through Start.
        /// InProcessing reports whether that thread is still running.
        /// </summary>
        public void CreateTemplatesReport(GroupsByLanguage groupsByLanguage, bool wasOnlyLoading)
        {
            InitManagerIfNeeded();
            ProfilingHelper.Enter();

            ReportArgs args = ReportArgs.GetInitializedReport(groupsByLanguage, wasOnlyLoading);
            // When only loading was requested and the data is still loading, no page is built and
            // the current template file is kept.
            if (wasOnlyLoading && args.IsLoading)
                return;

            // The first call creates the report. Later calls reuse it and delete its old file
            // first.
            if (this._TemplateReport != null)
                this._TemplateReport.RemoveFile();
            else
                this._TemplateReport = new TemplateReport(this);

            // The mnemonic lists are rebuilt on this thread, before the worker starts.
            MnemonicService.SetMnemonicsIfNeeded();

            this._TemplateThread = new System.Threading.Thread(this._TemplateReport.CreateTemplatePage);
            this._TemplateThread.Start(args);
            
            ProfilingHelper.Exit();
        }

        /// <summary>
        /// Deletes the whole temp folder recursively. When the path is null, Directory.Exists
        /// returns false and nothing is deleted.
        /// </summary>
        public void RemoveFiles()
        {
            if (Directory.Exists(_FolderPath))
                Directory.Delete(_FolderPath, true);
        }
        public void ResetReport()
        {
            if (_TemplateReport != null)
                _TemplateReport.RemoveFile();

            _TemplateReport   = null;
        }
        /// <summary>
        /// Drops the preview, default and styles reports, deletes the folder and clears the path.
        /// The next InitManagerIfNeeded then creates a new folder. The template report is left to
        /// ResetReport.
        /// </summary>
        public void RemoveAll()
        {
            _PreviewReport   = null;
            _DefaultReport   = null;
            _StylesReport    = null;

            schemeBrowser    = null;
            _TemplateThread  = null;
 
            RemoveFiles();
            _FolderPath    = null;
        }

        public bool WaitStatus
        {
            get
            {
                if (_TemplateReport == null)
                    return false;
                return _TemplateReport.WaitStatus;
            }
        }
        public bool IsLoading
        {
            get
            {
                if (_TemplateReport == null)
                    return false;

                return _TemplateReport.IsLoading;
            }
        }

        /// <summary>
        /// Only drops the reference and does not stop a running worker. InProcessing reports false
        /// afterwards.
        /// </summary>
        public void ResetTemplateProcessing()
        {
            this._TemplateThread = null;
        }
        public bool InProcessing
        {
            get
            {
                if (this._TemplateThread != null && this._TemplateThread.IsAlive)
                    return true;

                return false;
            }
        }

        /// <summary>
        /// Null until the styles report exists.
        /// </summary>
        public string CssName
        {
            get 
            {
                if (_StylesReport == null)
                    return null;
                return _StylesReport.Name;
            }
        }
        public string FolderPath
        {
            get
            {
                return this._FolderPath;
            }
        }
        #region singletone
        /// <summary>
        /// Created on first read. RemoveManager drops it, so the next read builds a new manager
        /// with a new folder.
        /// </summary>
        internal static FilesManager Manager
        {
            get
            {
                if (_FilesManger == null)
                    _FilesManger = new FilesManager();
                return _FilesManger;
            }
        }
        internal static void RemoveManager()
        {
            _FilesManger = null;
        }
        #endregion

    }
}
