/*
 * Implements the options dialog: a tree of option-page paths on the left and the selected page
 * control docked on the right. Paths from CodeRush.Options are split on backslashes into folder
 * and page nodes and filtered by the dialog's user level. Focusing a node resolves its first leaf
 * into an OptionsPage that is prepared once, cached in ViewedPages, and later committed, cancelled
 * or disposed together with the other viewed pages. A debounced search box rebuilds the tree from
 * pages whose caption or indexed text matches, using the form itself as the cancellable progress
 * object and a page text index cache kept in the temp folder. Window geometry, user level,
 * language choice and the last selected nodes are read from decoupled storage at start and
 * rewritten on closing.
 */
namespace ValbeTix
{
    using DevExpress.CodeRush.Core;
    using DevExpress.CodeRush.Diagnostics;
    using DevExpress.CodeRush.Diagnostics.General;
    using DevExpress.CodeRush.PlugInCore;
    using DevExpress.CodeRush.StructuralParser;
    using DevExpress.ZenmeRix.Controls.Utils;
    using DevExpress.ZenmeRix.Controls.XtraBars;
    using PopupMenu = DevExpress.ZenmeRix.Controls.XtraBars.PopupMenu;
    using DevExpress.ZenmeRix.Controls.XtraEditors;
    using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
    using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;
    using DevExpress.ZenmeRix.Controls.XtraTreeList;
    using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;
    using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
    using DevExpress.ZenmeRix.Threading;
    using EnvDTE;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Drawing;
    using System.IO;
    using System.Text;
    using System.Timers;
    using System.Windows.Forms;

    /// <summary>
    /// The form is also its own search progress object: the IOptionsPageTextSearchProgress members
    /// below show and hide the progress panel and hold the cancel flag that the search loops poll.
    /// </summary>
    public class IntegratedOptionsForm : XtraForm, IOptionsPageTextSearchProgress, IIntegratedOptionsDialog
    {
        /// <summary>
        /// Combo item for the language-neutral choice; SelectedLanguage maps it back to an empty
        /// language ID, and ConfigureOptionsControls puts it first in the language list.
        /// </summary>
        private const string STR_LanguageNeutral = "*Neutral*";
        private const string STR_CodeRushOptionsPage = "Options";
        /// <summary>
        /// Indexes into cbLevel's items and imgsUserLevel's images, both ordered New User,
        /// Advanced, Expert; GetIndexFromUserLevel and GetUserLevelFromIndex translate between
        /// these and UserLevel.
        /// </summary>
        private const int INT_NewUser = 0;
        private const int INT_Advanced = 1;
        private const int INT_Expert = 2;
        private const string STR_NewUser = "This is a new user options page.";
        private const string STR_Advanced = "This is an advanced options page.";
        private const string STR_Expert = "This is an expert options page.";
        /// <summary>
        /// {0} receives the page's level and {1} the list of combo settings built in
        /// GetUserLevelHintText.
        /// </summary>
        private const string STR_UserLevelHintFormat = "This page level is {0}, and will only be visible if the Level combo on the lower-left of the Options dialog is set to {1}.";
        /// <summary>
        /// Section and keys used by LoadFormPosition and StoreFormPosition for the window geometry;
        /// the two screen size keys let a saved layout be ignored once the primary screen size has
        /// changed.
        /// </summary>
        private const string SECTION_POSITION = "Position";
        private const string KEY_SCREENHEIGHT = "ScreenHeight";
        private const string KEY_SCREENWIDTH = "ScreenWidth";
        private const string KEY_WINDOWSTATE = "WindowState";
        private const string KEY_TOP = "Top";
        private const string KEY_LEFT = "Left";
        private const string KEY_WIDTH = "Width";
        private const string KEY_HEIGHT = "Height";
        private const string KEY_SPLITPOS = "SplitPos";
        /// <summary>
        /// Side, in pixels, of the level icon drawn in each cbLevel item; the item text starts the
        /// same distance to the right.
        /// </summary>
        private const int NodeTriangleSize = 10;
        /// <summary>
        /// Page currently docked in pnlOptionsPageContainer; many methods below read it without a
        /// null check once a page has been selected.
        /// </summary>
        private OptionsPage _CurrentPage;
        /// <summary>
        /// Leaf node whose page is shown; it uses select image 2 while other page nodes use 3.
        /// </summary>
        private TreeListNode _ActivePageNode;
        /// <summary>
        /// Set only by btnOK_Click, so the Closing handler skips CancelChanges after a successful
        /// apply.
        /// </summary>
        private bool _ClosingFromOkButton = false;
        /// <summary>
        /// One-shot initialization string handed to the next page that is prepared, then cleared.
        /// </summary>
        private string _InitStr;
        /// <summary>
        /// Language the quick-switch button offers; _PreviouslySelectedLanguage is non-null only
        /// while btnQuickSwitchLanguage_Click is changing the combo.
        /// </summary>
        private string _LastLanguageSelected;
        private string _PreviouslySelectedLanguage;
        private UserLevel _UserLevel;
        private string _UserLevelHint;
        /// <summary>
        /// Paths of the most recent and the previous focused node, stored under Preferences on
        /// close and used to restore the selection at start.
        /// </summary>
        private string _LastSelectedNode;
        private string _PriorSelectedNode;
        private UserLevel _PageUserLevel;
        private int _PageUserLevelIndex;
        private MessageHintBase _MessageHint;
        /// <summary>
        /// True while SetUserLevel runs, so the cbLevel change it makes does not call back into
        /// SetUserLevel.
        /// </summary>
        private bool _SettingUserLevel;
        /// <summary>
        /// Every page shown in this session, keyed by full name; apply, cancel and dispose act only
        /// on these pages.
        /// </summary>
        private Hashtable _ViewedPages;
        /// <summary>
        /// Path of a folder being collapsed while the focused node lay inside it; the next focus
        /// change under that path is ignored and the field is cleared.
        /// </summary>
        private string _SupressedPathToFocus = null;
        private bool m_RightButtonDown;
        private HistoryList _HistoryList = new HistoryList();
        /// <summary>
        /// Reentrancy guard: assigning FocusedNode inside the focus handler raises the focus event
        /// again.
        /// </summary>
        private bool _InsideFocusNodeChanged;
        private OptionsPageBackgroundSearchService _SearchService;
        private bool _CanHighlightControlsForSearch;
        private bool _IsSearchCancelled;
        private IndexedOptionsPageCache _PageTextCache;
        /// <summary>
        /// Global mouse-wheel setting captured at construction; it is switched off while the dialog
        /// is open and restored in the Closing handler.
        /// </summary>
        private bool _SmartMouseWheelProcessing;
        /// <summary>
        /// Becomes true once a language hint timer was started on visibility, so SetActivePageNode
        /// does not start another one.
        /// </summary>
        private bool _LanguageHintShownOnVisibleChanged;
        /// <summary>
        /// Whether the search box has focus; btnOK_Click reads it because Enter in the box triggers
        /// the accept button.
        /// </summary>
        private bool txtSearchFocused;

        public IntegratedOptionsForm() : this(string.Empty, string.Empty)
        {
        }

        public IntegratedOptionsForm(string initializationString) : this(string.Empty, initializationString)
        {
        }

        /// <summary>
        /// Order matters here: controls must exist before events and storage touch them,
        /// LoadOptionsForm builds the tree and selects a page before the search cache is loaded,
        /// and the search service is started last.
        /// </summary>
        public IntegratedOptionsForm(string pagePath, string initializationString)
        {
            _ClosingFromOkButton = false;
            // A non-empty initialization string is trimmed; null or empty values are kept as
            // given.
            if ((initializationString != null) && (initializationString.Length > 0))
            {
                initializationString = initializationString.Trim();
            }
            _InitStr = initializationString;
            InitializeComponent();

            _HistoryList.Cleared += new EventHandler(ehHistoryList_Cleared);
            _HistoryList.ItemSelected += new ItemSelectedEventHandler(ehHistoryList_ItemSelected);

            // Init the event nexus handlers.
            EventNexus.SetNewOptionPage += new SetNewOptionPageEventHandler(EventNexus_SetNewOptionPage);
            EventNexus.OptionsChanged += new OptionsChangedEventHandler(EventNexus_OptionsChanged);

            if (CodeRush.Options != null)
            {
                // Makes this dialog reachable through CodeRush.Options while it is open; OnClosed
                // unregisters it.
                CodeRush.Options.RegisterIntegratedOptionsDialog(this);
            }

            // The designer size becomes the lower bound for resizing.
            MinimumSize = Size;

            LoadOptionsForm(pagePath);

            _CanHighlightControlsForSearch = false;

            // Loaded from the temp folder when an earlier session saved it; otherwise
            // RequestOptionsPageTextIndex creates the cache on first use.
            LoadPageIndexCache();

            _SearchService = new OptionsPageBackgroundSearchService();
            _SearchService.Start();

            _SmartMouseWheelProcessing = MouseWheelHelper.SmartMouseWheelProcessing;
            MouseWheelHelper.SmartMouseWheelProcessing = false;
        }

        /// <summary>
        /// Created lazily, so whichever member touches it first allocates the table.
        /// </summary>
        private Hashtable ViewedPages
        {
            get
            {
                if (_ViewedPages == null)
                {
                    _ViewedPages = new Hashtable();
                }

                return _ViewedPages;
            }
        }

        /// <summary>
        /// In synchronous mode, which SearchOptionPages always sets, the action runs inline and
        /// Application.DoEvents then pumps messages, so the form repaints and a Cancel click is
        /// handled in the middle of the search. Otherwise the action is posted to the UI thread
        /// with BeginInvoke without waiting, or run directly when already on that thread.
        /// </summary>
        private void CallSearchActionOnUIThread(Action<object> action)
        {
            if (action == null)
                return;

            if (_SearchService.IsSync)
            {
                action(null);
                Application.DoEvents();
            }
            else
            {
                if (InvokeRequired)
                {
                    BeginInvoke(action, new object[] { null });
                }
                else
                {
                    action(null);
                }
            }
        }

        /// <summary>
        /// Clears the cancel flag and shows the progress panel that overlays the tree.
        /// </summary>
        void IOptionsPageTextSearchProgress.Started(int count)
        {
            _IsSearchCancelled = false;

            Action<object> action = (object state) =>
                {
                    pnlSearchProgress.Visible = true;
                };

            CallSearchActionOnUIThread(action);
        }

        /// <summary>
        /// Called after each searched node; the action is empty, but in synchronous mode the call
        /// still reaches Application.DoEvents, which keeps the window responsive during a long
        /// search.
        /// </summary>
        void IOptionsPageTextSearchProgress.Progressed()
        {
            Action<object> action = (object state) =>
            {
            };

            CallSearchActionOnUIThread(action);
        }

        void IOptionsPageTextSearchProgress.Stopped()
        {
            Action<object> action = (object state) =>
            {
                pnlSearchProgress.Visible = false;
            };

            CallSearchActionOnUIThread(action);
        }

        /// <summary>
        /// Only sets the flag; the search loops check IsCancelled between nodes and stop at their
        /// next check.
        /// </summary>
        void IOptionsPageTextSearchProgress.Cancel()
        {
            _IsSearchCancelled = true;
        }

        bool IOptionsPageTextSearchProgress.IsCancelled
        {
            get
            {
                return _IsSearchCancelled;
            }
        }

        /// <summary>
        /// Replaces the whole tree with the given paths; callers pass either every page path for a
        /// level or the filtered search results.
        /// </summary>
        private void FillOptionPages(IEnumerable<string> pages)
        {
            tlCategories.ClearNodes();
            AddPaths(pages);
        }

        /// <summary>
        /// Each path goes through AddPath; a path that is not a page at the current user level,
        /// such as the folder path of a search hit, is re-tagged as Folder so it gets folder icons
        /// and folder sort order. BeginUpdate and EndUpdate batch the redraw, and the finally
        /// unlocks the tree even if an insert throws.
        /// </summary>
        private void AddPaths(IEnumerable<string> pages)
        {
            List<string> allPagePaths = new List<string>(CodeRush.Options.CollectFullNames(_UserLevel));
            tlCategories.BeginUpdate();
            try
            {
                foreach (string path in pages)
                {
                    TreeListNode node = AddPath(path);
                    if (node == null)
                        continue;

                    if (!allPagePaths.Contains(path))
                        node.Tag = NodeType.Folder;
                }
            }
            finally
            {
                tlCategories.EndUpdate();
            }            
        }

        /// <summary>
        /// Walks the backslash-separated segments, reusing a child whose caption matches exactly
        /// and appending missing ones, so inserting the same path twice adds nothing new. For
        /// "Editor\Templates" it finds or creates root "Editor" as a Folder, appends "Templates"
        /// beneath it and returns that node tagged Page. An empty path creates nothing and returns
        /// null, which AddPaths skips.
        /// </summary>
        private TreeListNode AddPath(string aPath)
        {
            string[] sPaths = aPath.Split('\\');
            if (sPaths.Length == 0)
            {
                return null;
            }

            TreeListNode pathNode = null;
            TreeListNode parentNode = null;
            for (int i = 0; i < tlCategories.Nodes.Count; i++)
            {
                if ((string)tlCategories.Nodes[i].GetValue(0) == sPaths[0])
                {
                    pathNode = tlCategories.Nodes[i];
                    break;
                }
            }
            if (pathNode == null)
            {
                try
                {
                    if (sPaths[0].Length > 0)
                    {
                        pathNode = tlCategories.AppendNode(new object[] { sPaths[0] }, parentNode);
                        pathNode.Tag = NodeType.Folder;

                        // When the path is the dialog's own options page, the newly created root
                        // node is hidden; NodeFromPath still finds it, so SwitchToPage can reach
                        // it.
                        if (aPath == OptOptionsDialog.GetPageName())
                            pathNode.Visible = false;
                    }
                }
                catch (Exception error)
                {
                    LogBase<Log>.SendException(error);
                }
            }
            parentNode = pathNode;

            for (int i = 1; i <= sPaths.GetUpperBound(0); i++)
            {
                pathNode = null;
                for (int j = 0; j < parentNode.Nodes.Count; j++)
                {
                    if ((string)parentNode.Nodes[j].GetValue(0) == sPaths[i])
                    {
                        pathNode = parentNode.Nodes[j];
                        break;
                    }
                }
                if ((pathNode == null) && (sPaths[i].Length > 0))
                {
                    // Intermediate segments are appended as folders and the last segment as a
                    // page, with the tag passed along with the node values.
                    var nodeType = i < (sPaths.Length - 1) ? NodeType.Folder : NodeType.Page;
                    pathNode = tlCategories.AppendNode(new object[] { sPaths[i] }, parentNode, nodeType);
                }
                parentNode = pathNode;
            }

            // The node reached by the full path is marked Page even if it already existed as a
            // folder; AddPaths may turn it back into a Folder.
            if (parentNode != null)
                parentNode.Tag = NodeType.Page;

            return parentNode;
        }

        /// <summary>
        /// Case-insensitive only because every caller passes searchText already uppercased:
        /// "Templates" becomes "TEMPLATES", which contains "TEMPL" at index 0. Null or empty text
        /// never matches.
        /// </summary>
        private bool ContainsText(string text, string searchText)
        {
            if (string.IsNullOrEmpty(text))
                return false;

            return text.ToUpper().IndexOf(searchText) != -1;
        }

        /// <summary>
        /// A node matches on its caption, and a leaf node may also match on the indexed text of its
        /// page. Folders match only by caption; the pages under them are checked as separate nodes.
        /// </summary>
        private bool OptionsPageContainsSearchText(TreeListNode pageNode, string searchText)
        {
            string nodeCaption = (string)pageNode.GetValue(0);

            // Check if page title matches
            if (ContainsText(nodeCaption, searchText))
                return true;

            string pagePath = PathFromNode(pageNode);
            if (!pageNode.HasChildren)
            {
                OptionsPageTextIndex pageTextIndex = RequestOptionsPageTextIndex(pagePath);
                if (pageTextIndex == null)
                    return false;

                return pageTextIndex.ContainsText(searchText);
            }

            return false;
        }

        /// <summary>
        /// Returns null for an empty name. The cache is created on demand when none was loaded from
        /// disk, and each request builds a provider bound to the UI thread context and the
        /// currently selected language.
        /// </summary>
        private OptionsPageTextIndex RequestOptionsPageTextIndex(string pageName)
        {
            if (string.IsNullOrEmpty(pageName))
                return null;

            if (_PageTextCache == null)
                _PageTextCache = new IndexedOptionsPageCache();

            CROptionsPageProvider cachePageProvider = new CROptionsPageProvider(SynchronizationManager.UIThreadContext, SelectedLanguage);
            return _PageTextCache.RequestPageIndex(pageName, cachePageProvider);
        }

        /// <summary>
        /// Searches each node and its subtree in turn and stops at the first IsCancelled check that
        /// is true. Progressed runs after each node at every depth, which pumps messages in
        /// synchronous mode. Results are in preorder: a node comes before its matching descendants.
        /// </summary>
        private IEnumerable<TreeListNode> SearchNodesForText(string searchText, TreeListNodes nodes, IOptionsPageTextSearchProgress progress)
        {
            List<TreeListNode> foundNodes = new List<TreeListNode>();
            if (nodes == null)
                return foundNodes;

            for (int i = 0; i < nodes.Count; i++)
            {
                if (progress.IsCancelled)
                    break;

                IEnumerable<TreeListNode> found = SearchNodeForText(searchText, nodes[i], progress);
                if (found != null)
                    foundNodes.AddRange(found);

                if (progress.IsCancelled)
                    break;

                progress.Progressed();
            }

            return foundNodes;
        }

        /// <summary>
        /// Mutually recursive with SearchNodesForText: tests this node, then descends into its
        /// children unless the search was cancelled meanwhile.
        /// </summary>
        private IEnumerable<TreeListNode> SearchNodeForText(string searchText, TreeListNode parentNode, IOptionsPageTextSearchProgress progress)
        {
            List<TreeListNode> foundNodes = new List<TreeListNode>();
            if (OptionsPageContainsSearchText(parentNode, searchText))
                foundNodes.Add(parentNode);

            if (progress.IsCancelled)
                return foundNodes;

            IEnumerable<TreeListNode> childNodes = SearchNodesForText(searchText, parentNode.Nodes, progress);
            if (childNodes != null)
                foundNodes.AddRange(childNodes);

            return foundNodes;
        }

        /// <summary>
        /// Both files live in a CodeRush folder under the user's temp path; ChangeExtension on the
        /// extensionless name just appends one, giving OptionsSearchCache and
        /// OptionsSearchCache.index.
        /// </summary>
        private void GetPageIndexCacheFileSystemPaths(out string cacheFilePath, out string indexFilePath)
        {
            string tempPath = Path.GetTempPath();
            string crUserTempPath = Path.Combine(tempPath, "CodeRush");

            cacheFilePath = Path.Combine(crUserTempPath, "OptionsSearchCache");
            indexFilePath = Path.ChangeExtension(cacheFilePath, ".index");
        }

        /// <summary>
        /// Used for saving, so the folder is created first and the cache files can be written.
        /// </summary>
        private CacheFileSystem CreatePageIndexCacheFileSystem()
        {
            string cacheFilePath;
            string indexFilePath;
            this.GetPageIndexCacheFileSystemPaths(out cacheFilePath, out indexFilePath);

            string directoryPath = Path.GetDirectoryName(cacheFilePath);
            if (!Directory.Exists(directoryPath))
                Directory.CreateDirectory(directoryPath);

            CacheFileSystem cacheFileSystem = new CacheFileSystem(cacheFilePath, indexFilePath);
            return cacheFileSystem;
        }

        /// <summary>
        /// Used for loading; returns null when the cache file is absent, so the first session
        /// starts without a cache.
        /// </summary>
        private CacheFileSystem ReadPageIndexCacheFileSystem()
        {
            string cacheFilePath;
            string indexFilePath;
            this.GetPageIndexCacheFileSystemPaths(out cacheFilePath, out indexFilePath);

            if (!File.Exists(cacheFilePath))
                return null;

            CacheFileSystem cacheFileSystem = new CacheFileSystem(cacheFilePath, indexFilePath);
            return cacheFileSystem;
        }

        /// <summary>
        /// Any failure while reading is logged and the cache reset to null, so a damaged file only
        /// costs rebuilding the index. The file system is closed even when Load throws.
        /// </summary>
        private void LoadPageIndexCache()
        {
            try
            {
                CacheFileSystem cacheFileSystem = ReadPageIndexCacheFileSystem();
                if (cacheFileSystem == null)
                    return;

                try
                {
                    _PageTextCache = new IndexedOptionsPageCache();
                    _PageTextCache.Load(cacheFileSystem);
                }
                finally
                {
                    cacheFileSystem.Close();
                }
            }
            catch (Exception error)
            {
                LogBase<Log>.SendException(error);
                _PageTextCache = null;
            }
        }

        /// <summary>
        /// Called from the Closing handler. Nothing is written when neither loading nor searching
        /// created a cache, and write errors are logged so they cannot stop the close.
        /// </summary>
        private void SavePageIndexCache()
        {
            if (_PageTextCache == null)
                return;

            try
            {
                CacheFileSystem cacheFileSystem = CreatePageIndexCacheFileSystem();
                try
                {
                    _PageTextCache.Save(cacheFileSystem);
                }
                finally
                {
                    cacheFileSystem.Close();
                }
            }
            catch (Exception error)
            {
                LogBase<Log>.SendException(error);
            }
        }

        /// <summary>
        /// ilSmall holds the enabled back and forward images at 0 and 1 and the disabled ones at 2
        /// and 3.
        /// </summary>
        private void UpdateHistoryListUI()
        {
            btnBack.Enabled = _HistoryList.CanGoBack;
            btnForward.Enabled = _HistoryList.CanGoForward;

            btnBack.ImageIndex = btnBack.Enabled ? 0 : 2;
            btnForward.ImageIndex = btnForward.Enabled ? 1 : 3;
        }

        /// <summary>
        /// Reuses the cached instance for a page viewed before, so edits not yet applied survive
        /// navigating away and back; otherwise asks CodeRush.Options for the page, which may give
        /// null.
        /// </summary>
        private void RequestNewOptionsPage(string path)
        {
            if (ViewedPages.ContainsKey(path))
            {
                _CurrentPage = (OptionsPage)ViewedPages[path];
                return;
            }

            _CurrentPage = CodeRush.Options.GetPage(path);
        }

        /// <summary>
        /// On first view OnPreparePage loads the page for the selected language, and the page joins
        /// ViewedPages even if preparing threw, with the error logged. Later views call
        /// OnLanguageChange only when the language differs from the page's. AutoModify pages are
        /// flagged modified on every selection so Apply commits them, and a pending init string
        /// goes to this page once and is then cleared.
        /// </summary>
        private void PrepareOptionsPageIfNeeded()
        {
            string languageId = SelectedLanguage;
            if (!ViewedPages.ContainsKey(_CurrentPage.FullName))
            {
                try
                {
                    _CurrentPage.OnPreparePage(languageId);
                }
                catch (Exception error)
                {
                    LogBase<Log>.SendException(error);
                }
                if (!ViewedPages.ContainsKey(_CurrentPage.FullName))
                {
                    ViewedPages.Add(_CurrentPage.FullName, _CurrentPage);
                }
            }
            else if (_CurrentPage.LanguageID != languageId)
            {
                _CurrentPage.OnLanguageChange(languageId);
            }
            if (_CurrentPage.AutoModify)
            {
                _CurrentPage.Modified = true;
            }
            if ((_InitStr != null) && (_InitStr.Length > 0))
            {
                _CurrentPage.OnCustomInitialization(_InitStr);
                _InitStr = string.Empty;
            }
        }

        /// <summary>
        /// True only for a non-empty name already prepared in this session.
        /// </summary>
        public bool IsViewedPage(string fullname)
        {
            return !string.IsNullOrEmpty(fullname)
                && ViewedPages.ContainsKey(fullname);
        }

        /// <summary>
        /// Applies the same preparation rules as PrepareOptionsPageIfNeeded to any page by name
        /// without showing it: a cached page is switched to the current language when needed, a new
        /// page is fetched, prepared and cached. Returns null for an empty name or an unknown page;
        /// a page whose preparation threw is still cached and returned.
        /// </summary>
        public OptionsPage GetPreparedPage(string fullname)
        {
            if (string.IsNullOrEmpty(fullname))
                return null;

            string languageId = SelectedLanguage;
            OptionsPage page = null;

            if (ViewedPages.ContainsKey(fullname))
            {
                page = (OptionsPage)ViewedPages[fullname];
                if (page.LanguageID != languageId)
                {
                    page.OnLanguageChange(languageId);
                }
            }
            else
            {
                page = CodeRush.Options.GetPage(fullname);
                if (page == null)
                    return null;

                try
                {
                    page.OnPreparePage(languageId);
                }
                catch (Exception error)
                {
                    LogBase<Log>.SendException(error);
                }
                if (!ViewedPages.ContainsKey(page.FullName))
                {
                    ViewedPages.Add(page.FullName, page);
                }
            }

            return page;
        }

        /// <summary>
        /// Docking into the right-hand panel shows the page; SetActivePageNode detaches the
        /// previous page by clearing its Parent first.
        /// </summary>
        private void PlaceOptionsPageInPanel()
        {
            _CurrentPage.Parent = pnlOptionsPageContainer;
            _CurrentPage.Dock = DockStyle.Fill;
        }

        /// <summary>
        /// The title falls back to the registered page name when the page sets none. Language
        /// controls are enabled only for multi-language pages, and the language list is rebuilt on
        /// every page change: the neutral entry first, then every known language.
        /// </summary>
        private void ConfigureOptionsControls()
        {
            string optionsTitle = _CurrentPage.Title;
            if ((optionsTitle == null) || (optionsTitle == ""))
            {
                optionsTitle = CodeRush.Options.GetPageName(_CurrentPage.GetType());
            }
            lblOptionsTitle.Text = optionsTitle;
            btnDefaultSettings.Enabled = _CurrentPage.CanRestoreDefaults;
            bool hasMultipleLanguageSupport = _CurrentPage.HasMultipleLanguageSupport;
            lblLanguage.Enabled = hasMultipleLanguageSupport;
            cmbLanguagePicker.Enabled = hasMultipleLanguageSupport;
            btnQuickSwitchLanguage.Enabled = hasMultipleLanguageSupport;
            cmbLanguagePicker.Properties.Items.Clear();
            cmbLanguagePicker.Properties.Items.Add(STR_LanguageNeutral);
            object[] knownLanguages = CodeRush.Language.AllKnownLanguages.ToArray();
            cmbLanguagePicker.Properties.Items.AddRange(knownLanguages);
        }

        /// <summary>
        /// Order matters: the page is prepared, with its language set, before hints are applied and
        /// before it is docked, and the caption, which reads the page's LanguageID, is set last.
        /// </summary>
        private void NewPageSelected()
        {
            PrepareOptionsPageIfNeeded();
            ShowOrHideHints(ceShowHints.CheckState == CheckState.Checked);
            PlaceOptionsPageInPanel();
            ConfigureOptionsControls();
            SetDialogCaption();
        }

        /// <summary>
        /// Exceptions thrown by the page's hint handling are logged, so a failing page cannot stop
        /// navigation.
        /// </summary>
        private void ShowOrHideHints(bool aHintsEnabled)
        {
            if (_CurrentPage == null)
                return;

            try
            {
                _CurrentPage.OnShowHints(aHintsEnabled);
            }
            catch (Exception error)
            {
                LogBase<Log>.SendException(error);
            }
        }

        /// <summary>
        /// Page Editor\Templates with LanguageID CSharp gives "Options - Editor\Templates
        /// [CSharp]"; an empty LanguageID gives the " [Language Neutral]" suffix, and
        /// single-language pages get no suffix.
        /// </summary>
        private void SetDialogCaption()
        {
            string languageSubTitle = "";
            if (_CurrentPage.HasMultipleLanguageSupport)
            {
                if (_CurrentPage.LanguageID == "")
                {
                    languageSubTitle = " [Language Neutral]";
                }
                else
                {
                    languageSubTitle = " [" + _CurrentPage.LanguageID + "]";
                }
            }
            Text = "Options - " + _CurrentPage.FullName + languageSubTitle;
        }

        /// <summary>
        /// Commits every modified viewed page with the current page last: other pages are inserted
        /// at the front, so enumeration order A, current C, B gives B, A, C. flag passes by ref
        /// through each commit and is returned, and btnOK_Click keeps the dialog open when it ends
        /// false. When no commit completed, nothing is reloaded; otherwise pages still flagged
        /// Modified are collected, re-prepared first if the scheme switcher page changed, and their
        /// names passed to CodeRush.Options.Reload.
        /// </summary>
        private bool ApplyChanges()
        {
            bool flag = true;
            int num = 0;
            List<OptionsPage> modifiedPages = new List<OptionsPage>();
            bool isThemesSwitcherModified = false;
            foreach (OptionsPage page in ViewedPages.Values)
            {
                if (page.Modified)
                {
                    if (page == _CurrentPage)
                        modifiedPages.Add(page);
                    else
                        modifiedPages.Insert(0, page);

                    if (page.IsSchemeSwitcherPage)
                        isThemesSwitcherModified = true;
                }
            }

            foreach (OptionsPage page in modifiedPages)
            {
                if (page.Modified)
                {
                    try
                    {
                        page.OnCommitChanges(ref flag);
                        num++;
                    }
                    catch (Exception error)
                    {
                        LogBase<Log>.SendException(error);
                    }
                }
            }

            // num counts commits that returned without throwing.
            if (num == 0)
            {
                return flag;
            }

            var currentLanguageId = SelectedLanguage;

            ArrayList modifiedPagePaths = new ArrayList();
            foreach (OptionsPage page in ViewedPages.Values)
            {
                if (page.Modified)
                {
                    // Refresh all modified pages after any page modification, especially schemes switcher page (merge colors)
                    if (isThemesSwitcherModified)
                    {
                        page.OnPreparePage(currentLanguageId);
                    }
                    modifiedPagePaths.Add(page.FullName);
                }
            }
            var paths = new string[modifiedPagePaths.Count];
            modifiedPagePaths.CopyTo(paths);
            CodeRush.Options.Reload(paths);

            return flag;
        }

        /// <summary>
        /// Only modified viewed pages are rolled back; each page's errors are logged so the
        /// remaining pages are still cancelled.
        /// </summary>
        private void CancelChanges()
        {
            foreach (OptionsPage page in ViewedPages.Values)
            {
                if (page.Modified)
                {
                    try
                    {
                        page.OnCancelChanges();
                    }
                    catch (Exception error)
                    {
                        LogBase<Log>.SendException(error);
                    }
                }
            }
        }

        /// <summary>
        /// Drops the last path segment: "Editor\Templates" gives "Editor", while "Editor", null and
        /// empty all give an empty string.
        /// </summary>
        private string GetFolderPath(string nodePath)
        {
            if ((nodePath == null) || (nodePath == string.Empty))
            {
                return string.Empty;
            }
            int length = nodePath.LastIndexOf(@"\");
            if (length >= 0)
            {
                return nodePath.Substring(0, length);
            }

            return string.Empty;
        }

        /// <summary>
        /// Walks up the path until an existing node is found, then activates that node's first
        /// leaf. "Editor\Gone" missing from the tree falls back to "Editor" and shows the first
        /// page below it; when no ancestor exists, the first root's first leaf is used.
        /// </summary>
        private void SelectNearestPage(string nodePath)
        {
            if ((nodePath == null) || (nodePath == string.Empty))
            {
                SetFirstActivePageNode();
            }
            string path = nodePath;
            TreeListNode node = NodeFromPath(nodePath);
            while ((node == null) && (path != string.Empty))
            {
                path = GetFolderPath(path);
                node = NodeFromPath(path);
            }
            if (node == null)
            {
                SetFirstActivePageNode();
                return;
            }
            node = GetFirstLeafNode(node);
            if (node != null)
            {
                SetActivePageNode(node);
                return;
            }
            SetFirstActivePageNode();
        }

        private void SetUserLevel(UserLevel level)
        {
            SetUserLevel(level, true);
        }

        /// <summary>
        /// Rebuilds the tree for the new level and clears the history, whose nodes belonged to the
        /// old tree. The flag keeps the combo change made by RefreshLevelCombo from re-entering
        /// through cbLevel_SelectedIndexChanged. With selectPage the node nearest the current page
        /// is reselected, and a search in progress in the box is rerun against the new tree.
        /// </summary>
        private void SetUserLevel(UserLevel level, bool selectPage)
        {
            _SettingUserLevel = true;
            try
            {
                _UserLevel = level;
                RefreshLevelPopupMenu(level);
                RefreshLevelCombo(level);
                _HistoryList.Clear();
                FillCategories(level);
                if (selectPage)
                {
                    SelectNearestPage();
                }

                if (!string.IsNullOrEmpty(txtSearch.Text))
                    SearchOptionPages();
            }
            finally
            {
                _SettingUserLevel = false;
            }
        }

        /// <summary>
        /// Uses the current page's registered full name, or an empty path when no page is shown
        /// yet.
        /// </summary>
        private void SelectNearestPage()
        {
            string currentPagePath = string.Empty;
            if (_CurrentPage != null)
            {
                currentPagePath = CodeRush.Options.GetFullName(_CurrentPage);
            }
            SelectNearestPage(currentPagePath);
        }

        /// <summary>
        /// Copies numbered navigation steps to the clipboard: opening the options, the folder path
        /// taken from the page category and indented, selecting the page, then one numbered step
        /// per tech-support line the page supplies, and for pages above New User the level hint.
        /// Passing true keeps the text on the clipboard after the application exits.
        /// </summary>
        private void CopyPathForTechSupport()
        {
            if (_CurrentPage == null)
                return;

            int stepNum = 1;

            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("Follow these steps to get to the {0} options page:\r\n\r\n", _CurrentPage.PageName);

            sb.AppendFormat("{0}. From the DevExpress menu, select \"CodeRush\\Options...\".\r\n", stepNum++);
            sb.AppendFormat("{0}. In the tree view on the left, navigate to this folder:\r\n\r\n", stepNum++);

            sb.Append("    " + _CurrentPage.Category + "\r\n\r\n");

            sb.AppendFormat("{0}. Select the \"{1}\" options page.\r\n", stepNum++, _CurrentPage.PageName);

            var techSupportComments = _CurrentPage.OnGetTechSupportText();
            for (int i = 0; i < techSupportComments.Count; ++i)
                sb.AppendFormat("{0}. {1}\r\n", stepNum++, techSupportComments[i]);

            var pageLevel = CodeRush.Options.GetLevel(_CurrentPage.GetType());
            if (pageLevel != UserLevel.NewUser)
            {
                string levelHint = GetUserLevelHintText(pageLevel);
                if ((levelHint != null) && (levelHint != string.Empty))
                    sb.Append(levelHint);
            }

            Clipboard.SetDataObject(sb.ToString(), true);
        }

        /// <summary>
        /// Keeps the popup menu's check items in step with the level; the three share GroupIndex 1.
        /// </summary>
        private void RefreshLevelPopupMenu(UserLevel level)
        {
            btnNewUser.Down = (level == UserLevel.NewUser);
            btnAdvanced.Down = (level == UserLevel.Advanced);
            btnExpert.Down = (level == UserLevel.Expert);
        }

        private int ConvertWidthDpi(int value)
        {
            Graphics gr = base.CreateGraphics();
            return (int)(((float)value / gr.DpiX) * 96);
        }

        private int ConvertHeightDpi(int value)
        {
            Graphics gr = base.CreateGraphics();
            return (int)(((float)value / gr.DpiY) * 96);
        }

        private void StoreSelectedNode(DecoupledStorage storage)
        {
            storage.WriteString("Preferences", "LastSelectedNode", _LastSelectedNode);
            storage.WriteString("Preferences", "PriorSelectedNode", _PriorSelectedNode);
        }

        /// <summary>
        /// Missing storage or missing keys leave both paths empty.
        /// </summary>
        private void LoadLastNodes(DecoupledStorage storage)
        {
            _LastSelectedNode = string.Empty;
            _PriorSelectedNode = string.Empty;
            if (storage != null)
            {
                _LastSelectedNode = storage.ReadString("Preferences", "LastSelectedNode", string.Empty);
                _PriorSelectedNode = storage.ReadString("Preferences", "PriorSelectedNode", string.Empty);
            }
        }

        /// <summary>
        /// Picks the node to focus at start by precedence: the page the caller asked for, then the
        /// last selected node, then the prior one, else whatever the tree already has focused.
        /// </summary>
        private string GetFocusedNode(string currentPage)
        {
            string nodeAtStartup = PathFromNode(tlCategories.FocusedNode);
            string focusedNode = nodeAtStartup;
            if ((currentPage != null) && (currentPage.Length > 0))
            {
                focusedNode = currentPage;
            }
            else if ((_LastSelectedNode != null) && (_LastSelectedNode.Length > 0))
            {
                focusedNode = _LastSelectedNode;
            }
            else if ((_PriorSelectedNode != null) && (_PriorSelectedNode.Length > 0))
            {
                focusedNode = _PriorSelectedNode;
            }

            return focusedNode;
        }

        /// <summary>
        /// MakeNodeVisible brings the node into view; empty paths and paths not in the tree are
        /// ignored.
        /// </summary>
        private void ExpandNode(string pagePath)
        {
            if ((pagePath != null) && (pagePath.Length > 0))
            {
                TreeListNode node = NodeFromPath(pagePath);
                if (node != null)
                {
                    tlCategories.MakeNodeVisible(node);
                }
            }
        }

        private void ExpandLastNodes()
        {
            ExpandNode(_LastSelectedNode);
            ExpandNode(_PriorSelectedNode);
        }

        /// <summary>
        /// The saved paths must be loaded before GetFocusedNode, which falls back to them.
        /// </summary>
        private void ManageExpandedNodes(DecoupledStorage storage, string currentPage)
        {
            // Expand last several selected items.
            LoadLastNodes(storage);
            ExpandLastNodes();

            // Get focused node based on prior settings and what's active in VS.
            string focusedNode = GetFocusedNode(currentPage);

            // If no history, expand everything.
            if ((focusedNode != null) && (focusedNode.Length > 0))
            {
                SelectNearestPage(focusedNode);
            }
            else
            {
                tlCategories.ExpandAll();
            }
        }

        /// <summary>
        /// Geometry is restored only when the primary screen still has the size saved with it;
        /// otherwise the designer layout stays.
        /// </summary>
        private void LoadFormPosition(DecoupledStorage storage)
        {
            int screenHeight = storage.ReadInt32(SECTION_POSITION, KEY_SCREENHEIGHT);
            int screenWidth = storage.ReadInt32(SECTION_POSITION, KEY_SCREENWIDTH);
            if ((screenHeight != Screen.PrimaryScreen.Bounds.Height) ||
                (screenWidth != Screen.PrimaryScreen.Bounds.Width))
            {
                return;
            }

            // The splitter defaults to 215 when no position was saved.
            int splitPos = storage.ReadInt32(SECTION_POSITION, KEY_SPLITPOS, 215);

            this.SuspendLayout();
            try
            {
                // With autoscaling off, the saved client size is applied without being rescaled.
                this.AutoScaleMode = AutoScaleMode.None;
                int top = storage.ReadInt32(SECTION_POSITION, KEY_TOP, this.Top);
                int left = storage.ReadInt32(SECTION_POSITION, KEY_LEFT, this.Left);

                // ensure the form is visible
                foreach (Screen screen in Screen.AllScreens)
                {
                    if (screen.Bounds.Contains(left, top))
                    {
                        this.Top = top;
                        this.Left = left;
                        break;
                    }
                }

                int h = storage.ReadInt32(SECTION_POSITION, KEY_HEIGHT, this.ClientSize.Height);
                int w = storage.ReadInt32(SECTION_POSITION, KEY_WIDTH, this.ClientSize.Width);
                this.ClientSize = new Size(w, h);

                this.WindowState = (FormWindowState)storage.ReadInt32(SECTION_POSITION, KEY_WINDOWSTATE, (Int32)FormWindowState.Normal);
                splitContainerControl1.SplitterPosition = splitPos;
            }
            finally
            {
                this.ResumeLayout();
            }
        }

        /// <summary>
        /// In the else branch, a maximized window whose RestoreBounds are 1024 by 768 with a frame
        /// of 16 by 39 stores width 1008 and height 729, the same client size a normal window of
        /// that size would report.
        /// </summary>
        private void StoreFormPosition(DecoupledStorage storage)
        {
            storage.WriteInt32(SECTION_POSITION, KEY_SCREENHEIGHT, Screen.PrimaryScreen.Bounds.Height);
            storage.WriteInt32(SECTION_POSITION, KEY_SCREENWIDTH, Screen.PrimaryScreen.Bounds.Width);
            storage.WriteInt32(SECTION_POSITION, KEY_SPLITPOS, splitContainerControl1.SplitterPosition);

            storage.WriteInt32(SECTION_POSITION, KEY_WINDOWSTATE, (int)WindowState);
            // While maximized or minimized the current bounds are not the normal ones, so
            // RestoreBounds is stored instead. Both cases store the client size, so the frame is
            // taken off the outer restore size here.
            if (WindowState == FormWindowState.Normal)
            {
                storage.WriteInt32(SECTION_POSITION, KEY_TOP, Top);
                storage.WriteInt32(SECTION_POSITION, KEY_LEFT, Left);
                storage.WriteInt32(SECTION_POSITION, KEY_WIDTH, ClientSize.Width);
                storage.WriteInt32(SECTION_POSITION, KEY_HEIGHT, ClientSize.Height);
            }
            else
            {
                storage.WriteInt32(SECTION_POSITION, KEY_TOP, RestoreBounds.Top);
                storage.WriteInt32(SECTION_POSITION, KEY_LEFT, RestoreBounds.Left);
                Size frameSize = SizeFromClientSize(Size.Empty);
                storage.WriteInt32(SECTION_POSITION, KEY_WIDTH, RestoreBounds.Width - frameSize.Width);
                storage.WriteInt32(SECTION_POSITION, KEY_HEIGHT, RestoreBounds.Height - frameSize.Height);
            }
        }

        /// <summary>
        /// Accepts forward slashes as separators: "Editor/Templates" becomes "Editor\Templates";
        /// null or empty gives an empty string.
        /// </summary>
        private string PreparePagePath(string path)
        {
            if ((path == null) || (path.Length == 0))
            {
                return string.Empty;
            }
            path = path.Replace("/", "\\");
            return path;
        }

        /// <summary>
        /// Follows first children downward; since the tree is sorted, this is the first child in
        /// CompareNodeValues order at each level. A leaf returns itself and null returns null.
        /// </summary>
        private TreeListNode GetFirstLeafNode(TreeListNode aNode)
        {
            TreeListNode node1 = aNode;
            while ((node1 != null) && node1.HasChildren)
            {
                node1 = node1.Nodes.FirstNode;
            }
            return node1;
        }

        /// <summary>
        /// Reads the shown page's registered level for the icon panel and tooltip; a level outside
        /// the three known ones maps to index 0.
        /// </summary>
        private void UpdateUserLevelUI()
        {
            if (_CurrentPage == null)
            {
                return;
            }

            this._PageUserLevel = CodeRush.Options.GetLevel(this._CurrentPage.GetType());
            this._PageUserLevelIndex = this.GetIndexFromUserLevel(this._PageUserLevel);

            this.RefreshUserLevelIcon();
        }

        /// <summary>
        /// The panel is repainted even without a page; the tooltip hint text changes only when a
        /// page is shown.
        /// </summary>
        private void RefreshUserLevelIcon()
        {
            pnlUserLevel.Refresh();
            if (_CurrentPage == null)
            {
                return;
            }
            _UserLevelHint = GetUserLevelIconHint(_PageUserLevel);
        }

        private void RefreshLevelCombo(UserLevel level)
        {
            int index = GetIndexFromUserLevel(level);
            // The combo isn't laid out alphabetically it should go new users, advanced then expert.
            cbLevel.SelectedIndex = index;
        }

        /// <summary>
        /// Levels outside the three cases fall back to the new-user text, the same fallback the
        /// index conversions below use.
        /// </summary>
        private string GetUserLevelIconHint(UserLevel level)
        {
            switch (level)
            {
                case UserLevel.NewUser:
                    return STR_NewUser;
                case UserLevel.Advanced:
                    return STR_Advanced;
                case UserLevel.Expert:
                    return STR_Expert;
            }

            return STR_NewUser;
        }

        private int GetIndexFromUserLevel(UserLevel level)
        {
            switch (level)
            {
                case UserLevel.NewUser:
                    return INT_NewUser;
                case UserLevel.Advanced:
                    return INT_Advanced;
                case UserLevel.Expert:
                    return INT_Expert;
            }

            return INT_NewUser;
        }

        private UserLevel GetUserLevelFromIndex(int index)
        {
            switch (index)
            {
                case INT_NewUser:
                    return UserLevel.NewUser;
                case INT_Advanced:
                    return UserLevel.Advanced;
                case INT_Expert:
                    return UserLevel.Expert;
            }
            return UserLevel.NewUser;
        }

        /// <summary>
        /// Places the hint above the control: its top edge sits its own height plus 10 pixels above
        /// the control's top-left corner, so a 60-pixel hint over a control at screen point (100,
        /// 700) appears at (100, 630). The hint is kept in _MessageHint so deactivation can close
        /// it.
        /// </summary>
        private void ShowBigHint(BigHint hint, Control control, string text)
        {
            if ((hint == null) || (control == null))
                return;

            hint.Text = text;

            Point showAt = control.PointToScreen(new Point(0, 0));
            _MessageHint = hint.RequestHint();
            if (_MessageHint != null)
            {
                int height = _MessageHint.Height + 10;
                showAt.Offset(0, -height);
                _MessageHint.Location = showAt;
                _MessageHint.Show();
            }
        }

        /// <summary>
        /// Builds the list of combo settings the hint names: for Advanced both Advanced and Expert,
        /// joined with " or ", for Expert only Expert, and for New User an empty list.
        /// </summary>
        private string GetUserLevelHintText(UserLevel level)
        {
            string pageLevelStr = level.ToString();

            StringCollection lowerLevelsStr = new StringCollection();
            switch (level)
            {
                case UserLevel.NewUser:
                    break;
                case UserLevel.Advanced:
                    lowerLevelsStr.Add(UserLevel.Advanced.ToString());
                    lowerLevelsStr.Add(UserLevel.Expert.ToString());
                    break;
                case UserLevel.Expert:
                    lowerLevelsStr.Add(UserLevel.Expert.ToString());
                    break;
                default:
                    break;
            }
            string lowerLevelPhrase = CodeRush.StrUtil.SeparateValues(lowerLevelsStr, " or ");

            return string.Format(STR_UserLevelHintFormat, pageLevelStr, lowerLevelPhrase);
        }

        private void ShowUserLevelHint(UserLevel pageLevel)
        {
            ShowBigHint(bhUserLevel, cbLevel, GetUserLevelHintText(pageLevel));
        }

        /// <summary>
        /// Shown only for a visible dialog whose current page is registered and sits above the
        /// selected level, such as a page FocusNodeByPath added outside the level's tree.
        /// </summary>
        private void ShowUserLevelHintIfNeeded()
        {
            if (!Visible)
                return;

            if (_CurrentPage == null)
                return;

            Type pageType = _CurrentPage.GetType();
            if (!CodeRush.Options.IsRegistered(pageType))
                return;

            UserLevel pageLevel = CodeRush.Options.GetLevel(pageType);
            if (pageLevel <= UserLevel)
                return;

            ShowUserLevelHint(pageLevel);
        }

        /// <summary>
        /// Defers the hint through the 500 ms timer, whose tick stops the timer and rechecks these
        /// conditions.
        /// </summary>
        private void InitiateUserLevelBigHintIfNeeded()
        {
            if (!Visible)
                return;

            if (_CurrentPage == null)
                return;

            tmrUserLevelHint.Start();
        }

        /// <summary>
        /// Tells the user the page edits the selected language while the active file is in another,
        /// and points to the language combo.
        /// </summary>
        private string GetLanguageHintText()
        {
            string activeLanguage = CodeRush.Language.Active;
            string optionsLanguage = this.SelectedLanguage;
            StringBuilder text = new StringBuilder("");
            text.AppendFormat("This page affects options for {0} files. ", (object)optionsLanguage);
            text.AppendFormat("However the active file is a {0} document. ", (object)activeLanguage);
            text.AppendFormat("If you want to change options for {0} documents, ", (object)activeLanguage);
            text.Append("you may select that language from the combobox below.");
            return text.ToString();
        }

        /// <summary>
        /// Shown only when a concrete language is selected.
        /// </summary>
        private void ShowLanguageHint()
        {
            string selectedLanguage = this.SelectedLanguage;
            if (selectedLanguage == null || selectedLanguage == string.Empty || selectedLanguage == IntegratedOptionsForm.STR_LanguageNeutral)
                return;
            this.ShowBigHint(this.bhLanguageInfo, (Control)this.cmbLanguagePicker, this.GetLanguageHintText());
        }

        /// <summary>
        /// Only a hint that is still alive and visible is closed; otherwise the reference is kept
        /// as is.
        /// </summary>
        private void CloseMessageHint()
        {
            if (_MessageHint == null)
                return;
            if (_MessageHint.IsDisposed)
                return;
            if (!_MessageHint.Visible)
                return;
            _MessageHint.Close();
            _MessageHint = null;
        }

        /// <summary>
        /// Closes any language hint already up, then starts the 500 ms timer only for a visible
        /// multi-language page whose selected language differs from the active editor language,
        /// setting the quick-switch button to that active language. Returns whether the timer was
        /// started.
        /// </summary>
        private bool InitiateLanguageHintIfNeeded()
        {
            if (!this.Visible)
                return false;
            if (this.bhLanguageInfo.ActiveHint != null)
                this.bhLanguageInfo.ActiveHint.Close();
            if (this._CurrentPage == null)
                return false;
            if (!this._CurrentPage.HasMultipleLanguageSupport)
                return false;
            string active = CodeRush.Language.Active;
            if (!(active != string.Empty) || !(active != this.SelectedLanguage))
                return false;
            this.btnQuickSwitchLanguage.Text = active;
            this.tmrLanguageHint.Start();
            return true;
        }

        private bool IsThemesSwitcherOptionsPage(string name)
        {
            return !String.IsNullOrEmpty(name) && name == OptThemesSwitcher.GetPageName();
        } 

        /// <summary>
        /// Preorder flattening used to count nodes for Started; it returns as soon as a
        /// cancellation is seen.
        /// </summary>
        private void CollectNodes(List<TreeListNode> list, TreeListNodes nodes, IOptionsPageTextSearchProgress progress)
        {
            if (nodes == null)
                return;

            foreach (TreeListNode node in nodes)
            {
                if (progress.IsCancelled)
                    return;

                list.Add(node);
                CollectNodes(list, node.Nodes, progress);

                if (progress.IsCancelled)
                    return;
            }
        }
        
        /// <summary>
        /// Runs after the one-second debounce. The full tree is rebuilt first so each search starts
        /// from all pages at the current level, and an empty box only restores the selection. In
        /// synchronous mode the search runs on this thread while DoEvents still lets Cancel be
        /// clicked. Each hit contributes its own path and every descendant path, so a matching
        /// folder keeps its whole subtree, and the tree is rebuilt from those paths with AddPath
        /// recreating their ancestors.
        /// </summary>
        private void SearchOptionPages()
        {
            _HistoryList.Clear();

            FillCategories();

            string searchText = txtSearch.Text;
            if (string.IsNullOrEmpty(searchText))
            {
                SelectNearestPage();
                return;
            }

            _SearchService.IsSync = true;

            _IsSearchCancelled = false;
            IOptionsPageTextSearchProgress searchProgress = this;

            IEnumerable<TreeListNode> foundNodes = new TreeListNode[0];
            // Uppercased once here because ContainsText uppercases only the text being searched.
            searchText = searchText.ToUpper();
            Action<IOptionsPageTextSearchProgress> searchAction = (IOptionsPageTextSearchProgress progress) =>
                {
                    List<TreeListNode> nodes = new List<TreeListNode>();
                    CollectNodes(nodes, tlCategories.Nodes, progress);
                    if (progress.IsCancelled)
                        return;
                    
                    progress.Started(nodes.Count);
                    try
                    {
                        foundNodes = SearchNodesForText(searchText, tlCategories.Nodes, progress);

                        if (progress.IsCancelled)
                            return;

                        List<string> pages = new List<string>();
                        foreach (TreeListNode node in foundNodes)
                        {
                            if (progress.IsCancelled)
                                return;

                            string path = PathFromNode(node);
                            pages.Add(path);

                            AddChildPages(pages, node);

                            progress.Progressed();
                        }

                        if (progress.IsCancelled)
                            return;

                        Action<int> action = (int state) =>
                            {
                                if (progress.IsCancelled)
                                    return;

                                FillOptionPages(pages);
                                SelectNearestPage();
                                tlCategories.ExpandAll();
                            };

                        // Tree changes must run on the control's thread; when the search already
                        // runs there, the action runs inline.
                        if (tlCategories.InvokeRequired)
                            tlCategories.BeginInvoke(action, 0);
                        else
                            action(0);
                    }
                    finally
                    {
                        // Stopped hides the progress panel even when the search returned early
                        // after a cancel.
                        progress.Stopped();
                    }
                };
            _SearchService.RunSearch(searchAction, searchProgress);
        }

        /// <summary>
        /// Adds the path of every descendant, depth first, so the pages under a matching folder
        /// stay visible after filtering.
        /// </summary>
        private void AddChildPages(List<string> pages, TreeListNode node)
        {
            if (pages == null || node == null || node.Nodes == null || node.Nodes.Count == 0)
                return;

            for (int i = 0; i < node.Nodes.Count; i++)
            {
                TreeListNode child = node.Nodes[i];
                string path = PathFromNode(child);
                pages.Add(path);

                AddChildPages(pages, child);
            }
        }

        /// <summary>
        /// Does nothing while _CanHighlightControlsForSearch is false. Otherwise it clears earlier
        /// highlights and, for a registered active page, marks each control on the page whose text
        /// contains the search text.
        /// </summary>
        private void HighlightSearchControls()
        {
            if (!_CanHighlightControlsForSearch)
                return;

            controlHighlighter1.ClearHighlightControls();
            Invalidate();

            var searchText = txtSearch.Text;
            if (string.IsNullOrEmpty(searchText))
                return;
            if (_ActivePageNode == null)
                return;
            string path = PathFromNode(_ActivePageNode);
            if (!CodeRush.Options.IsRegistered(path))
                return;

            searchText = searchText.ToUpper();
            var page = _CurrentPage;
            var controls = FindControlsToHighlight(page.Controls, searchText);
            if (controls == null)
                return;
            HighlightControls(controls);
        }

        /// <summary>
        /// Depth first over the control tree: a matching parent comes before its matching children.
        /// </summary>
        private IEnumerable<Control> FindControlsToHighlight(IEnumerable controls, string searchText)
        {
            List<Control> foundControls = new List<Control>();
            foreach (Control control in controls)
            {
                if (ContainsText(control.Text, searchText))
                {
                    foundControls.Add(control);
                }
                var children = FindControlsToHighlight(control.Controls, searchText);
                if (children != null)
                    foundControls.AddRange(children);
            }
            return foundControls;
        }

        private void HighlightControls(IEnumerable<Control> controls)
        {
            if (controls == null)
                return;

            controlHighlighter1.SetHighlightControls(controls);
            Invalidate();
        }

        /// <summary>
        /// The inner handler is called directly so the same handling runs even if assigning
        /// FocusedNode raises no event, as when the node already has focus.
        /// </summary>
        private void SwitchToPage(string pagePath)
        {
            TreeListNode node = NodeFromPath(pagePath);
            TreeListNode prevNode = tlCategories.FocusedNode;
            tlCategories.FocusedNode = node;
            tlCategories_FocusedNodeChanged(node, prevNode);
        }

        #region Protected methods of IIntegratedOptionsDialog
        /// <summary>
        /// Viewed pages belong to this form and are disposed with it, whether or not they are still
        /// docked.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (OptionsPage page in ViewedPages.Values)
                {
                    page.Dispose();
                }
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// The saved position is applied only after the form is shown, and the main-window poll
        /// starts here.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            using (DecoupledStorage storage = CreateOptionsStorage())
            {
                LoadFormPosition(storage);
            }

            tmrMainWindowCheck.Start();
        }

        /// <summary>
        /// Removes the EventNexus handlers so the closed form stops receiving those events; removal
        /// matches delegates by target and method, so new delegate instances remove the ones added
        /// in the constructor.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed(e);

            EventNexus.SetNewOptionPage -= new SetNewOptionPageEventHandler(EventNexus_SetNewOptionPage);
            EventNexus.OptionsChanged -= new OptionsChangedEventHandler(EventNexus_OptionsChanged);

            if (CodeRush.Options != null)
            {
                CodeRush.Options.UnRegisterIntegratedOptionsDialog();
            }

            EventNexus.OnCloseOptions(EventArgs.Empty);
        }

        protected override void OnActivated(EventArgs e)
        {
            base.OnActivated(e);

            EventNexus.OnActivateOptions(EventArgs.Empty);
        }

        protected override void OnDeactivate(EventArgs e)
        {
            base.OnDeactivate(e);

            EventNexus.OnDeactivateOptions(EventArgs.Empty);
        }

        protected void FillCategories()
        {
            FillCategories(this._UserLevel);
        }

        /// <summary>
        /// Replaces the tree with every page path registered at the given level.
        /// </summary>
        protected void FillCategories(UserLevel level)
        {
            string[] paths = CodeRush.Options.CollectFullNames(level);
            this.FillOptionPages(paths);
        }

        /// <summary>
        /// Adds newly registered pages without rebuilding the tree. Paths equal to a root node's
        /// path are blanked, except the dialog's own page, and AddPath returns null for the empty
        /// strings so AddPaths skips them; other paths reuse existing nodes and only append missing
        /// segments.
        /// </summary>
        protected void InsertNodes(UserLevel level)
        {
            string[] allPagePaths = CodeRush.Options.CollectFullNames(level);
            string optionsDialogPagePath = OptOptionsDialog.GetPageName();

            for (int i = 0; i < allPagePaths.Length; ++i)
                for (int j = 0; j < tlCategories.Nodes.Count; ++j)
                    if ((PathFromNode(tlCategories.Nodes[j]) == allPagePaths[i]) && (allPagePaths[i] != optionsDialogPagePath))
                        allPagePaths[i] = string.Empty;

            this.AddPaths(allPagePaths);
        }

        /// <summary>
        /// Runs from the constructor. The stored level is raised to a requested page's level so
        /// that page is in the tree: saved New User with an Expert page requested gives Expert. The
        /// level is set without selecting a page because ManageExpandedNodes selects one
        /// afterwards, and the history starts with the resulting active node.
        /// </summary>
        protected void LoadOptionsForm(string pagePath)
        {
            pagePath = PreparePagePath(pagePath);
            using (DecoupledStorage storage = CreateOptionsStorage())
            {
                UserLevel persistedLevel = (UserLevel)storage.ReadEnum("Preferences", "UserLevel", typeof(UserLevel), UserLevel.NewUser);
                if (!string.IsNullOrEmpty(pagePath))
                {
                    OptionsPage page = CodeRush.Options.GetPage(pagePath);
                    if (page != null)
                    {
                        UserLevel pageLevel = CodeRush.Options.GetLevel(page.GetType());
                        if (pageLevel > persistedLevel)
                        {
                            persistedLevel = pageLevel;
                        }
                    }
                }
                SetUserLevel(persistedLevel, false);
                cmbLanguagePicker.Text = storage.ReadString("Preferences", "LastLanguage", "CSharp");
                _LastLanguageSelected = storage.ReadString("Preferences", "LastNonNeutralLanguageSelected", "Basic");
                // The quick-switch target must differ from the current language: when the two
                // match, it becomes Basic if it was CSharp and CSharp otherwise.
                if (cmbLanguagePicker.Text == _LastLanguageSelected)
                {
                    _LastLanguageSelected = _LastLanguageSelected == "CSharp" ? "Basic" : "CSharp";
                }
                btnQuickSwitchLanguage.Text = _LastLanguageSelected;
                if (storage.ReadBoolean("Preferences", "ShowHints", false))
                {
                    ceShowHints.CheckState = CheckState.Checked;
                }
                else
                {
                    ceShowHints.CheckState = CheckState.Unchecked;
                }
                ManageExpandedNodes(storage, pagePath);
                _HistoryList.Clear();
                _HistoryList.Add(_ActivePageNode);
            }
        }

        /// <summary>
        /// A path missing from the tree is added when the current level's integer value is below 2,
        /// so the caller can still reach a page the current level's tree leaves out.
        /// </summary>
        protected void FocusNodeByPath(string aPath)
        {
            TreeListNode node = NodeFromPath(aPath);
            if ((node == null) && ((int)UserLevel < 2))
            {
                node = AddPath(aPath);
            }
            if (node != null)
            {
                tlCategories.FocusedNode = node;
                _ActivePageNode = node;
            }
        }

        protected bool IsActivePageNode(TreeListNode aNode)
        {
            return (aNode == _ActivePageNode);
        }

        /// <summary>
        /// Read-only form of AddPath's walk: returns null at the first segment that has no child
        /// with an exactly matching, case-sensitive caption.
        /// </summary>
        protected TreeListNode NodeFromPath(string aPath)
        {
            string[] sPaths = aPath.Split('\\');
            if (sPaths.Length == 0)
            {
                return null;
            }
            TreeListNode pathNode = null;
            TreeListNode parentNode = null;
            for (int i = 0; i < tlCategories.Nodes.Count; i++)
            {
                if ((string)tlCategories.Nodes[i].GetValue(0) == sPaths[0])
                {
                    pathNode = tlCategories.Nodes[i];
                    break;
                }
            }
            if (pathNode == null)
            {
                return null;
            }
            parentNode = pathNode;

            for (int i = 1; i <= sPaths.GetUpperBound(0); i++)
            {
                pathNode = null;
                for (int j = 0; j < parentNode.Nodes.Count; j++)
                {
                    if ((string)parentNode.Nodes[j].GetValue(0) == sPaths[i])
                    {
                        pathNode = parentNode.Nodes[j];
                        break;
                    }
                }
                if (pathNode == null)
                {
                    return null;
                }
                parentNode = pathNode;
            }

            return parentNode;
        }

        /// <summary>
        /// Joins captions from the root down: node Templates under Editor gives "Editor\Templates",
        /// the form NodeFromPath reads back.
        /// </summary>
        protected string PathFromNode(TreeListNode aNode)
        {
            if (aNode == null)
                return "";

            string sPath = "";
            sPath = (string)aNode.GetValue(0);
            aNode = aNode.ParentNode;

            while (aNode != null)
            {
                sPath = (string)aNode.GetValue(0) + "\\" + sPath;
                aNode = aNode.ParentNode;
            }

            return sPath;
        }

        /// <summary>
        /// Folders resolve to their first leaf, and reselecting the active page does nothing. Paths
        /// CodeRush.Options does not register are not shown. The old page has hints switched off
        /// and is detached before the new one is requested and then prepared and docked by
        /// NewPageSelected; image index 2 marks the active node and 3 the other pages.
        /// </summary>
        protected void SetActivePageNode(TreeListNode aNode)
        {
            TreeListNode pageNode = GetFirstLeafNode(aNode);
            if (pageNode != _ActivePageNode)
            {
                if (_ActivePageNode != null)
                {
                    _ActivePageNode.SelectImageIndex = 3;
                }

                string path = PathFromNode(pageNode);
                if (!CodeRush.Options.IsRegistered(path))
                {
                    return;
                }

                if (_CurrentPage != null)
                {
                    _CurrentPage.OnShowHints(false);
                    _CurrentPage.Parent = null;
                }

                _ActivePageNode = pageNode;
                _ActivePageNode.SelectImageIndex = 2;
                RequestNewOptionsPage(path);
                if (_CurrentPage != null)
                {
                    NewPageSelected();
                }

                tlCategories.FocusedNode = _ActivePageNode;
                if (!this._LanguageHintShownOnVisibleChanged)
                    this._LanguageHintShownOnVisibleChanged = this.InitiateLanguageHintIfNeeded();
            }
        }

        /// <summary>
        /// With an empty tree nothing is selected; otherwise the first root's first leaf is shown.
        /// </summary>
        protected void SetFirstActivePageNode()
        {
            if (tlCategories.Nodes.Count == 0)
            {
                return;
            }
            SetActivePageNode(tlCategories.Nodes[0]);
        }
        #endregion

        #region Properties

        /// <summary>
        /// The neutral combo entry and null both map to an empty language ID, which pages and the
        /// caption treat as neutral.
        /// </summary>
        private string SelectedLanguage
        {
            get
            {
                string languageId = cmbLanguagePicker.Text;
                if ((languageId == null) || (languageId == STR_LanguageNeutral))
                    languageId = string.Empty;
                return languageId;
            }
        }

        /// <summary>
        /// Each call opens the storage named OptionsDialog; callers dispose it with using.
        /// </summary>
        public static DecoupledStorage CreateOptionsStorage()
        {
            return CodeRush.Options.GetStorage("OptionsDialog");
        }

        public OptionsPage GetPreparedPage(Type pageType)
        {
            if (pageType == null)
                return null;

            return GetPreparedPage(CodeRush.Options.GetFullName(pageType));
        }

        /// <summary>
        /// Setting accepts forward-slash paths and focuses that page's node, adding it when
        /// FocusNodeByPath allows.
        /// </summary>
        public string FullName
        {
            get
            {
                if (_CurrentPage != null)
                    return CodeRush.Options.GetFullName(_CurrentPage);
                return string.Empty;
            }
            set
            {
                FocusNodeByPath(PreparePagePath(value));
            }
        }

        /// <summary>
        /// Kept for the next page PrepareOptionsPageIfNeeded prepares.
        /// </summary>
        public string InitStr
        {
            set
            {
                _InitStr = value;
            }
        }

        /// <summary>
        /// Setting goes through SetUserLevel, which rebuilds the tree and reselects a page.
        /// </summary>
        public UserLevel UserLevel
        {
            get
            {
                return _UserLevel;
            }
            set
            {
                SetUserLevel(value);
            }
        }

        #endregion

        #region EventHandler Implementation
        private void ceShowHints_ValueChanged(object sender, EventArgs e)
        {
            ShowOrHideHints(ceShowHints.CheckState == CheckState.Checked);
        }

        private void tlCategories_CustomDrawNodeCell(object aSender, CustomDrawNodeCellEventArgs e)
        {
        }

        private void tlCategories_AfterFocusNode(object sender, NodeEventArgs e)
        {
            UpdateUserLevelUI();
        }

        /// <summary>
        /// Handles the tree's own focus event; a null new node stands for the active page node. A
        /// change landing under a folder recorded by BeforeCollapse is ignored, so collapsing the
        /// folder that holds the current page does not switch pages, and the finally clears the
        /// record so only that one change is dropped. Exceptions are logged.
        /// </summary>
        private void tlCategories_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
        {
            try
            {
                TreeListNode node = (e.Node != null) ? (TreeListNode)e.Node : _ActivePageNode;

                if (string.IsNullOrEmpty(_SupressedPathToFocus))
                {
                    tlCategories_FocusedNodeChanged(node, e.OldNode);
                    return;
                }

                string nodePath = PathFromNode(node);
                // If focused node is a child of suppressed folder
                if (nodePath.StartsWith(_SupressedPathToFocus))
                {
                    return;
                }

                tlCategories_FocusedNodeChanged(node, e.OldNode);
            }
            catch (Exception error)
            {
                LogBase<Log>.SendException(error);
            }
            finally
            {
                _SupressedPathToFocus = null;
            }
        }

        /// <summary>
        /// Guarded against reentry because the FocusedNode assignment below raises the focus event
        /// again. The node is added to history only when its first leaf is not already shown; this
        /// method does not swap the page itself, which SetActivePageNode does and the history
        /// list's ItemSelected handler calls. The old and new paths are kept for storage on close.
        /// </summary>
        private void tlCategories_FocusedNodeChanged(TreeListNode node, TreeListNode oldNode)
        {
            if (node == null || _InsideFocusNodeChanged)
                return;

            _InsideFocusNodeChanged = true;
            try
            {
                TreeListNode firstLeafNode = GetFirstLeafNode(node);
                if (_ActivePageNode != firstLeafNode)
                {
                    _HistoryList.Add(node);
                    tlCategories.FocusedNode = node;
                }

                _PriorSelectedNode = PathFromNode(oldNode);
                _LastSelectedNode = PathFromNode(node);

                HighlightSearchControls();
            }
            catch (Exception error)
            {
                LogBase<Log>.SendException(error);
            }
            finally
            {
                _InsideFocusNodeChanged = false;
            }
        }

        /// <summary>
        /// Folders, found by children or a Folder tag, use image 1 when expanded and 0 when
        /// collapsed; the active page uses 2 and other pages 3.
        /// </summary>
        private void tlCategories_GetSelectImage(object sender, GetSelectImageEventArgs e)
        {
            if (e.Node.HasChildren ||
                ((e.Node.Tag is NodeType) &&
                ((NodeType)e.Node.Tag) == NodeType.Folder))
            {
                if (e.Node.Expanded)
                {
                    e.NodeImageIndex = 1;
                    return;
                }
                e.NodeImageIndex = 0;
                return;
            }
            if (IsActivePageNode(e.Node))
            {
                e.NodeImageIndex = 2;
                return;
            }
            e.NodeImageIndex = 3;
        }

        private void tlCategories_CustomDrawNodeButton(object aSender, CustomDrawNodeButtonEventArgs ea)
        {
        }

        /// <summary>
        /// Remembers a right press so MouseUp opens the menu only for a right click that started in
        /// the tree.
        /// </summary>
        private void tlCategories_MouseDown(object sender, MouseEventArgs e)
        {
            m_RightButtonDown = e.Button == MouseButtons.Right;
        }

        /// <summary>
        /// Only a release over a cell focuses that node and opens the context menu at the cursor.
        /// </summary>
        private void tlCategories_MouseUp(object sender, MouseEventArgs e)
        {
            if (!m_RightButtonDown)
                return;

            TreeListHitInfo hitInfo = tlCategories.CalcHitInfo(new Point(e.X, e.Y));
            if (hitInfo.HitInfoType == HitInfoType.Cell)
            {
                tlCategories.FocusedNode = hitInfo.Node;
                pmOptionsPage.ShowPopup(tlCategories.PointToScreen(new Point(e.X, e.Y)));
            }
            m_RightButtonDown = false;
        }

        /// <summary>
        /// Records the folder being collapsed when the focused node is that folder or lies below
        /// it, judged by path prefix, so FocusedNodeChanged ignores the focus change that follows.
        /// </summary>
        private void tlCategories_BeforeCollapse(object sender, BeforeCollapseEventArgs e)
        {
            TreeListNode focusedNode = tlCategories.FocusedNode;
            TreeListNode expandedNode = e.Node;

            if (focusedNode == null || expandedNode == null)
                return;

            string focusedNodePath = PathFromNode(focusedNode);
            string expandedNodePath = PathFromNode(expandedNode);

            // If focused node is a child of collapsed folder.
            if (focusedNodePath.StartsWith(expandedNodePath))
            {
                _SupressedPathToFocus = expandedNodePath;
            }
        }

        /// <summary>
        /// Expanding cancels any pending suppression.
        /// </summary>
        private void tlCategories_AfterExpand(object sender, NodeEventArgs e)
        {
            _SupressedPathToFocus = null;
        }

        /// <summary>
        /// Untagged nodes and nodes of the same type sort by caption with string.Compare. For mixed
        /// types, folders come before pages below the root, while at the root pages come first:
        /// under Editor a folder Code sorts before a page Alpha, but at the root a page sorts
        /// before any folder.
        /// </summary>
        private void tlCategories_CompareNodeValues(object sender, CompareNodeValuesEventArgs e)
        {
            string text1 = e.NodeValue1 as string;
            string text2 = e.NodeValue2 as string;

            bool isRootUIOption = e.Node1 != null && e.Node1.ParentNode == null && 
                e.Node2 != null && e.Node2.ParentNode == null;

            if (e.Node1.Tag == null || e.Node2.Tag == null)
            {
                e.Result = string.Compare(text1, text2);
                return;
            }

            var nodeType1 = (NodeType)e.Node1.Tag;
            var nodeType2 = (NodeType)e.Node2.Tag;

            // First, sort by node type
            if (nodeType1 == nodeType2)
            {
                e.Result = string.Compare(text1, text2);
                return;
            }
            if (nodeType1 == NodeType.Folder
                && nodeType2 != NodeType.Folder)
            {
                e.Result = !isRootUIOption
                    ? -1
                    : 1;
                return;
            }
            e.Result = !isRootUIOption
                ? 1
                : -1;
        }

        /// <summary>
        /// Restarting the timer debounces typing: the search runs once, 1000 ms after the last
        /// change.
        /// </summary>
        private void txtSearch_TextChanged(object sender, EventArgs e)
        {
            tmrSearch.Stop();
            tmrSearch.Start();
        }

        /// <summary>
        /// Stops the search and saves the search cache, detaches the page and stops timers and
        /// hints before writing settings. storage.Clear runs first, so only the values written here
        /// remain. Changes are rolled back unless the OK button started the close, and the
        /// mouse-wheel setting is restored. Errors are logged and never cancel the close.
        /// </summary>
        private void IntegratedOptionsForm_Closing(object sender, CancelEventArgs e)
        {
            try
            {
                _SearchService.CancelSearch();
                _SearchService.Stop();

                SavePageIndexCache();

                ShowOrHideHints(false);

                if (_CurrentPage != null)
                    _CurrentPage.Parent = null;

                tmrClearSplitter.Stop();
                tmrUserLevelHint.Stop();
                tmrLanguageHint.Stop();
                tmrSearch.Stop();

                var hint = bhUserLevel.ActiveHint;
                if (hint != null)
                {
                    if (!hint.IsDisposed)
                        hint.Close();
                }

                hint = bhLanguageInfo.ActiveHint;
                if (hint != null)
                {
                    if (!hint.IsDisposed)
                        hint.Close();
                }

                using (DecoupledStorage storage = CreateOptionsStorage())
                {
                    storage.Clear();
                    StoreFormPosition(storage);
                    storage.WriteBoolean("Preferences", "ShowHints", ceShowHints.CheckState == CheckState.Checked);
                    storage.WriteString("Preferences", "LastLanguage", cmbLanguagePicker.Text);
                    storage.WriteString("Preferences", "LastNonNeutralLanguageSelected", _LastLanguageSelected);
                    storage.WriteEnum("Preferences", "UserLevel", UserLevel);
                    StoreSelectedNode(storage);
                }

                if (!_ClosingFromOkButton)
                {
                    CancelChanges();
                }

                MouseWheelHelper.SmartMouseWheelProcessing = _SmartMouseWheelProcessing;
            }
            catch (Exception error)
            {
                LogBase<Log>.SendException(error);
            }
        }

        /// <summary>
        /// On each visibility change the active node is refocused and both hints are reconsidered;
        /// the language-hint flag records whether its timer started.
        /// </summary>
        private void IntegratedOptionsForm_VisibleChanged(object sender, EventArgs e)
        {
            if (_ActivePageNode != null)
            {
                tlCategories.FocusedNode = _ActivePageNode;
            }
            InitiateUserLevelBigHintIfNeeded();
            _LanguageHintShownOnVisibleChanged = this.InitiateLanguageHintIfNeeded();
        }

        private void IntegratedOptionsForm_Deactivate(object sender, EventArgs e)
        {
            CloseMessageHint();
        }

        private void IntegratedOptionsForm_Activated(object sender, EventArgs e)
        {
        }

        private void ehHistoryList_Cleared(object sender, EventArgs e)
        {
            UpdateHistoryListUI();
        }

        /// <summary>
        /// Moving through history activates the stored node's page and refreshes the level icon and
        /// the back and forward buttons.
        /// </summary>
        private void ehHistoryList_ItemSelected(object aSender, ItemSelectedEventArgs e)
        {
            SetActivePageNode((TreeListNode)e.Item);
            UpdateUserLevelUI();
            UpdateHistoryListUI();
        }

        /// <summary>
        /// Sets the quick-switch button to the language being left. With combo CSharp and button
        /// Basic, clicking the button sets _PreviouslySelectedLanguage to CSharp and selects Basic,
        /// so this handler shows CSharp on the button and stores Basic as the last language; a
        /// plain combo pick shows the old value of _LastLanguageSelected. The current page then
        /// switches language, and multi-language pages update the caption and the hint.
        /// </summary>
        private void cmbLanguagePicker_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (_PreviouslySelectedLanguage != null)
            {
                this._LastLanguageSelected = this._PreviouslySelectedLanguage;
            }
            btnQuickSwitchLanguage.Text = _LastLanguageSelected;
            this._LastLanguageSelected = cmbLanguagePicker.Text;
            toolTips.SetToolTip(btnQuickSwitchLanguage, string.Format("Switch to the {0} language settings.", btnQuickSwitchLanguage.Text));
            if (_CurrentPage != null)
            {
                _CurrentPage.OnLanguageChange(SelectedLanguage);
                if (_CurrentPage.HasMultipleLanguageSupport)
                {
                    SetDialogCaption();

                    InitiateLanguageHintIfNeeded();
                }
            }
        }

        private void cmbLanguagePicker_ButtonPressed(object sender, ButtonPressedEventArgs e)
        {
            CloseMessageHint();
        }

        private void btnBack_Click(object sender, EventArgs e)
        {
            if (_HistoryList.CanGoBack)
            {
                _HistoryList.GoBack();
                if (_ActivePageNode != null)
                {
                    tlCategories.FocusedNode = _ActivePageNode;
                }
            }
        }

        private void btnForward_Click(object sender, EventArgs e)
        {
            if (_HistoryList.CanGoForward)
            {
                _HistoryList.GoForward();
                if (_ActivePageNode != null)
                {
                    tlCategories.FocusedNode = _ActivePageNode;
                }
            }
        }

        private void btnApply_Click(object sender, EventArgs e)
        {
            ApplyChanges();
        }

        /// <summary>
        /// A failed apply keeps the dialog open. Because btnOK is the AcceptButton, Enter in the
        /// search box also lands here; the changes are then applied but the dialog stays open.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs ea)
        {
            if (ApplyChanges())
            {
                if (txtSearchFocused)
                    return;

                _ClosingFromOkButton = true;
                Close();
            }
        }

        /// <summary>
        /// Rolls back modified pages before closing; the Closing handler then runs with
        /// _ClosingFromOkButton still false.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            CancelChanges();
            Close();
        }

        /// <summary>
        /// Restores the current page's defaults only after Yes; errors from the page are logged.
        /// </summary>
        private void btnDefaultSettings_Click(object sender, EventArgs ea)
        {
            DialogResult dialogResult = MessageBox.Show("Restore default settings for this page?", "Confirm", MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button1);
            if (dialogResult == DialogResult.Yes)
            {
                try
                {
                    _CurrentPage.OnRestoreDefaults();
                }
                catch (Exception error)
                {
                    LogBase<Log>.SendException(error);
                }
            }
        }

        private void btnCopyPathfortechsupport_ItemClick(object sender, ItemClickEventArgs e)
        {
            CopyPathForTechSupport();
        }

        private void btnBegginer_ItemClick(object sender, ItemClickEventArgs e)
        {
            UserLevel = UserLevel.NewUser;
        }

        private void btnAdvanced_ItemClick(object sender, ItemClickEventArgs e)
        {
            UserLevel = UserLevel.Advanced;
        }

        private void btnExpert_ItemClick(object sender, ItemClickEventArgs e)
        {
            UserLevel = UserLevel.Expert;
        }

        private void btnFullExpand_ItemClick(object sender, ItemClickEventArgs e)
        {
            tlCategories.ExpandAll();
        }

        private void btnFullCollapse_ItemClick(object sender, ItemClickEventArgs e)
        {
            tlCategories.CollapseAll();
        }

        /// <summary>
        /// Shift-click jumps to the dialog's own options page, a plain click to Core\Settings.
        /// </summary>
        private void btnOptions_Click(object sender, EventArgs e)
        {
            if ((ModifierKeys & Keys.Shift) == Keys.Shift)
            {
                SwitchToPage(OptOptionsDialog.GetPageName());
            }
            else
            {
                SwitchToPage("Core\\Settings");
            }
        }

        /// <summary>
        /// Selects the combo item equal to the button text; _PreviouslySelectedLanguage is set only
        /// around that selection so cmbLanguagePicker_SelectedIndexChanged can tell a quick switch
        /// from a plain pick.
        /// </summary>
        private void btnQuickSwitchLanguage_Click(object sender, EventArgs e)
        {
            string targetLanguage = btnQuickSwitchLanguage.Text;
            foreach (object item in cmbLanguagePicker.Properties.Items)
            {
                string itemString = item as string;
                if (itemString != null)
                    if (itemString == targetLanguage)
                    {
                        _PreviouslySelectedLanguage = cmbLanguagePicker.Text;
                        cmbLanguagePicker.SelectedItem = item;
                        _PreviouslySelectedLanguage = null;
                        break;
                    }
            }
        }

        /// <summary>
        /// Draws the level image chosen by UpdateUserLevelUI scaled to the panel.
        /// </summary>
        private void pnlUserLevel_Paint(object sender, PaintEventArgs e)
        {
            imgsUserLevel.Draw(e.Graphics, 0, 0, pnlUserLevel.Width, pnlUserLevel.Height, this._PageUserLevelIndex);
        }

        /// <summary>
        /// The tooltip shows the same level image with the hint text set by RefreshUserLevelIcon.
        /// </summary>
        private void toolTips_BeforeShow(object sender, ToolTipControllerShowEventArgs e)
        {
            e.AutoHide = true;
            e.ImageList = imgsUserLevel;
            e.ImageIndex = _PageUserLevelIndex;
            e.ToolTip = this._UserLevelHint;
        }

        /// <summary>
        /// Owner-draws each level item with its icon, using the item index as the image index. The
        /// 10-pixel icon is centred vertically, so a 20-pixel-high item places it 5 pixels down,
        /// and the text starts 10 pixels right and 1 pixel down. The brushes made per item are
        /// disposed in finally.
        /// </summary>
        private void cbLevel_DrawItem(object sender, ListBoxDrawItemEventArgs e)
        {
            SolidBrush bgBrush, textBrush;
            if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
            {
                bgBrush = new SolidBrush(SystemColors.Highlight);
                textBrush = new SolidBrush(SystemColors.HighlightText);
            }
            else
            {
                bgBrush = new SolidBrush(cbLevel.BackColor);
                textBrush = new SolidBrush(cbLevel.ForeColor);
            }

            try
            {
                int imageTop = e.Bounds.Y + (int)((e.Bounds.Height - NodeTriangleSize) / 2);
                e.Graphics.FillRectangle(bgBrush, e.Bounds);
                Rectangle imageRect = new Rectangle(e.Bounds.X, imageTop, NodeTriangleSize, NodeTriangleSize);
                e.Graphics.DrawImage(imgsUserLevel.Images[e.Index], imageRect);
                Rectangle textRect = new Rectangle(e.Bounds.X + NodeTriangleSize, e.Bounds.Y + 1, e.Bounds.Width - NodeTriangleSize, e.Bounds.Height);
                e.Graphics.DrawString((string)e.Item, cbLevel.Font, textBrush, textRect);
                e.Handled = true;
            }
            finally
            {
                textBrush.Dispose();
                bgBrush.Dispose();
            }
        }

        /// <summary>
        /// Ignores changes made by SetUserLevel itself; user changes go through the UserLevel
        /// setter.
        /// </summary>
        private void cbLevel_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!_SettingUserLevel)
                UserLevel = this.GetUserLevelFromIndex(this.cbLevel.SelectedIndex);
        }

        /// <summary>
        /// One-shot: the timer is stopped before the hint is shown, and the language timer below
        /// works the same way.
        /// </summary>
        private void tmrUserLevelHint_Tick(object sender, EventArgs e)
        {
            tmrUserLevelHint.Stop();
            ShowUserLevelHintIfNeeded();
        }

        private void tmrLanguageHint_Tick(object sender, EventArgs e)
        {
            tmrLanguageHint.Stop();
            ShowLanguageHint();
        }

        /// <summary>
        /// Polls every 300 ms so the dialog hides while the host's main window is minimized and
        /// shows again once it is not. Errors reading the window are logged and the next tick tries
        /// again.
        /// </summary>
        private void tmrMainWindowCheck_Tick(object sender, System.EventArgs e)
        {
            try
            {
                Window mainWindow = CodeRush.ApplicationObject.MainWindow;
                if (mainWindow == null)
                    return;
                
                if (mainWindow.WindowState == vsWindowState.vsWindowStateMinimize)
                {
                    if (Visible)
                    {
                        Hide();
                    }
                    return;
                }

                if (!Visible)
                {
                    Show();
                }
            }
            catch (Exception error)
            {
                LogBase<Log>.SendException(error);
            }
        }

        /// <summary>
        /// tmrSearch is synchronized with this form, so the search starts on the UI thread;
        /// stopping it keeps the timer from firing again.
        /// </summary>
        private void tmrSearch_Elapsed(object sender, ElapsedEventArgs e)
        {
            tmrSearch.Stop();
            SearchOptionPages();
        }

        /// <summary>
        /// Focuses a page requested through EventNexus; an empty path is ignored, and the previous
        /// node comes from the last selected path.
        /// </summary>
        private void EventNexus_SetNewOptionPage(SetNewOptionPageEventArgs ea)
        {
            if (ea.NewOptionPagePath == string.Empty)
            {
                return;
            }
            TreeListNode node = NodeFromPath(ea.NewOptionPagePath);
            TreeListNode prevNode = NodeFromPath(this._LastSelectedNode);
            tlCategories_FocusedNodeChanged(node, prevNode);
        }

        /// <summary>
        /// Registered options changed, so paths missing from the tree at the current level are
        /// added.
        /// </summary>
        private void EventNexus_OptionsChanged(OptionsChangedEventArgs ea)
        {
            this.InsertNodes(this._UserLevel);
        }

        /// <summary>
        /// Copies a one-line summary such as "CodeRush Options: Editor\Templates (Level: Expert)"
        /// followed by each tech-support line ending in ". "; the level part is left out for New
        /// User pages.
        /// </summary>
        private void btnCopyPathForTwitter_ItemClick(object sender, ItemClickEventArgs e)
        {
            if (_CurrentPage == null)
                return;

            StringBuilder sb = new StringBuilder();
            sb.Append("CodeRush Options: " + _CurrentPage.Category + "\\" + _CurrentPage.PageName);
            UserLevel pageLevel = CodeRush.Options.GetLevel(_CurrentPage.GetType());
            if (pageLevel != UserLevel.NewUser)
                sb.AppendFormat(" (Level: {0})", pageLevel);

            StringCollection techSupportComments = _CurrentPage.OnGetTechSupportText();
            for (int i = 0; i < techSupportComments.Count; ++i)
                sb.Append(techSupportComments[i] + ". ");

            Clipboard.SetDataObject(sb.ToString(), true);
        }

        private void btnShortcuts_Click(object sender, EventArgs e)
        {
            SwitchToPage(@"IDE\Shortcuts");
        }

        private void btnTemplates_Click(object sender, EventArgs e)
        {
            SwitchToPage(@"Editor\Templates");
        }

        private void btnDynamicLists_Click(object sender, EventArgs e)
        {
            SwitchToPage(@"Core\Dynamic Lists");
        }

        /// <summary>
        /// Flags the running search as cancelled; in synchronous mode this click is handled during
        /// the DoEvents call in CallSearchActionOnUIThread.
        /// </summary>
        private void btnCancelSearch_Click(object sender, EventArgs e)
        {
            IOptionsPageTextSearchProgress progress = this;
            if (progress != null)
                progress.Cancel();
        }

        private void txtSearch_Enter(object sender, EventArgs e)
        {
            txtSearchFocused = true;
        }

        private void txtSearch_Leave(object sender, EventArgs e)
        {
            txtSearchFocused = false;
        }

        /// <summary>
        /// Ctrl+Backspace deletes the word before the caret together with the spaces after it. For
        /// "foo bar  " with the caret at 9, trailing spaces move the start back to 7, the previous
        /// space is at 3, so 5 characters from index 4 are removed, leaving "foo ". With no earlier
        /// space everything before the caret is removed.
        /// </summary>
        private void txtSearch_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Back && e.Control)
            {
                e.SuppressKeyPress = true;
                int startPos = txtSearch.SelectionStart;
                for (; startPos > 0 && txtSearch.Text.Substring(startPos - 1, 1) == " "; --startPos) ;
                int prevSpacePos = -1;
                if (startPos != 0)
                    prevSpacePos = txtSearch.Text.LastIndexOf(' ', startPos - 1);
                txtSearch.Select(prevSpacePos + 1, txtSearch.SelectionStart - prevSpacePos - 1);
                txtSearch.SelectedText = "";
            }
        }
        #endregion

        #region Component Designer generated code

        private System.ComponentModel.IContainer components;
        private ImageList ilTree;
        private ImageList ilSmall;
        private ImageList imgsTriangles;
        private ImageList imgsUserLevel;
        private System.Timers.Timer tmrClearSplitter;
        private System.Windows.Forms.Timer tmrMainWindowCheck;
        private System.Windows.Forms.Timer tmrUserLevelHint;
        private System.Windows.Forms.Timer tmrLanguageHint;
        private TreeList tlCategories;
        private TreeListColumn tlcCategory;
        private TreeListColumn treeListColumn1;
        private TextEdit txtSearch;
        private LabelControl lblSearch;
        private PanelControl pnlOptionsPageContainer;
        private LabelControl lblOptionsTitle;
        private SimpleButton btnDefaultSettings;
        private SimpleButton btnOK;
        private SimpleButton btnCancel;
        private CheckEdit ceShowHints;
        private SimpleButton btnBack;
        private SimpleButton btnForward;
        private SimpleButton btnApply;
        private ComboBoxEdit cmbLanguagePicker;
        private LabelControl lblLanguage;
        private LabelControl label1;
        private ComboBoxEdit cmbStorageSource;
        private PanelControl pnlUserLevel;
        private LabelControl lblLevel;
        private ComboBoxEdit cbLevel;
        private SimpleButton btnOptions;
        private SimpleButton btnQuickSwitchLanguage;
        private SplitContainerControl splitContainerControl1;
        private PopupMenu pmOptionsPage;
        private BarManager barManager;
        private BarDockControl barDockControlTop;
        private BarDockControl barDockControlBottom;
        private BarDockControl barDockControlLeft;
        private BarDockControl barDockControlRight;
        private BarButtonItem btnCopyPathfortechsupport;
        private BarSubItem subUserLevel;
        private BarButtonItem btnAdvanced;
        private BarButtonItem btnExpert;
        private BarButtonItem btnFullExpand;
        private BarButtonItem btnFullCollapse;
        private BarButtonItem btnNewUser;
        private ToolTipController toolTips;
        private BigHint bhUserLevel;
        private BigHint bhLanguageInfo;
        private System.Timers.Timer tmrSearch;
        private ControlHighlighter controlHighlighter1;
        private PanelControl pnlSearchProgress;
        private LabelControl labelControl1;
        private BarButtonItem btnCopyPathForTwitter;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnShortcuts;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnTemplates;
        private SimpleButton btnDynamicLists;
        private SimpleButton btnCancelSearch;

        /// <summary>
        /// Besides layout, this wires the handlers above: tmrSearch ticks after 1000 ms and is
        /// synchronized with the form, the two hint timers use 500 ms and the main-window poll 300
        /// ms, cbLevel's items follow the INT_ index order, and btnOK and btnCancel are the accept
        /// and cancel buttons.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(IntegratedOptionsForm));
            this.ilTree = new System.Windows.Forms.ImageList(this.components);
            this.txtSearch = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
            this.lblSearch = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.tlCategories = new DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList();
            this.treeListColumn1 = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
            this.barManager = new DevExpress.ZenmeRix.Controls.XtraBars.BarManager(this.components);
            this.barDockControlTop = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
            this.barDockControlBottom = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
            this.barDockControlLeft = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
            this.barDockControlRight = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
            this.btnCopyPathfortechsupport = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.subUserLevel = new DevExpress.ZenmeRix.Controls.XtraBars.BarSubItem();
            this.btnNewUser = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnAdvanced = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnExpert = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnFullExpand = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnFullCollapse = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.btnCopyPathForTwitter = new DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem();
            this.pmOptionsPage = new DevExpress.ZenmeRix.Controls.XtraBars.PopupMenu(this.components);
            this.tlcCategory = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
            this.pnlOptionsPageContainer = new DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl();
            this.lblOptionsTitle = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.btnDefaultSettings = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            this.btnCancel = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            this.btnOK = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            this.ceShowHints = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.ilSmall = new System.Windows.Forms.ImageList(this.components);
            this.btnBack = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            this.btnForward = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            this.btnApply = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            this.cmbLanguagePicker = new DevExpress.ZenmeRix.Controls.XtraEditors.ComboBoxEdit();
            this.lblLanguage = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.label1 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.cmbStorageSource = new DevExpress.ZenmeRix.Controls.XtraEditors.ComboBoxEdit();
            this.imgsTriangles = new System.Windows.Forms.ImageList(this.components);
            this.tmrClearSplitter = new System.Timers.Timer();
            this.imgsUserLevel = new System.Windows.Forms.ImageList(this.components);
            this.pnlUserLevel = new DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl();
            this.toolTips = new DevExpress.ZenmeRix.Controls.Utils.ToolTipController(this.components);
            this.splitContainerControl1 = new DevExpress.ZenmeRix.Controls.XtraEditors.SplitContainerControl();
            this.pnlSearchProgress = new DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl();
            this.btnCancelSearch = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            this.labelControl1 = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.controlHighlighter1 = new ValbeTix.ControlHighlighter();
            this.lblLevel = new DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl();
            this.cbLevel = new DevExpress.ZenmeRix.Controls.XtraEditors.ComboBoxEdit();
            this.tmrUserLevelHint = new System.Windows.Forms.Timer(this.components);
            this.bhUserLevel = new DevExpress.CodeRush.PlugInCore.BigHint(this.components);
            this.bhLanguageInfo = new DevExpress.CodeRush.PlugInCore.BigHint(this.components);
            this.tmrLanguageHint = new System.Windows.Forms.Timer(this.components);
            this.btnOptions = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            this.tmrMainWindowCheck = new System.Windows.Forms.Timer(this.components);
            this.btnQuickSwitchLanguage = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            this.tmrSearch = new System.Timers.Timer();
            this.btnTemplates = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            this.btnShortcuts = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            this.btnDynamicLists = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            ((System.ComponentModel.ISupportInitialize)(this.txtSearch.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tlCategories)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pmOptionsPage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlOptionsPageContainer)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ceShowHints.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbLanguagePicker.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbStorageSource.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tmrClearSplitter)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlUserLevel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1)).BeginInit();
            this.splitContainerControl1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pnlSearchProgress)).BeginInit();
            this.pnlSearchProgress.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbLevel.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bhUserLevel)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bhLanguageInfo)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.tmrSearch)).BeginInit();
            this.SuspendLayout();
            // 
            // ilTree
            // 
            this.ilTree.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilTree.ImageStream")));
            this.ilTree.TransparentColor = System.Drawing.Color.Lime;
            this.ilTree.Images.SetKeyName(0, "");
            this.ilTree.Images.SetKeyName(1, "");
            this.ilTree.Images.SetKeyName(2, "");
            this.ilTree.Images.SetKeyName(3, "");
            // 
            // txtSearch
            // 
            this.txtSearch.Location = new System.Drawing.Point(56, 5);
            this.txtSearch.Name = "txtSearch";
            this.txtSearch.Properties.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.HotFlat;
            this.txtSearch.Size = new System.Drawing.Size(156, 22);
            this.txtSearch.TabIndex = 1;
            this.txtSearch.TextChanged += new System.EventHandler(this.txtSearch_TextChanged);
            ((System.Windows.Forms.Control)(this.txtSearch)).Enter += new System.EventHandler(this.txtSearch_Enter);
            ((System.Windows.Forms.Control)(this.txtSearch)).Leave += new System.EventHandler(this.txtSearch_Leave);
            this.txtSearch.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtSearch_KeyDown);
            // 
            // lblSearch
            // 
            this.lblSearch.Location = new System.Drawing.Point(5, 9);
            this.lblSearch.Name = "lblSearch";
            this.lblSearch.Size = new System.Drawing.Size(37, 13);
            this.lblSearch.TabIndex = 0;
            this.lblSearch.Text = "&Search:";
            // 
            // tlCategories
            // 
            this.tlCategories.Columns.AddRange(new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn[] {
            this.treeListColumn1});
            this.tlCategories.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tlCategories.Location = new System.Drawing.Point(0, 0);
            this.tlCategories.MenuManager = this.barManager;
            this.tlCategories.Name = "tlCategories";
            this.tlCategories.OptionsBehavior.Editable = false;
            this.tlCategories.OptionsBehavior.ShowToolTips = false;
            this.tlCategories.OptionsBehavior.SmartMouseHover = false;
            this.tlCategories.OptionsSelection.EnableAppearanceFocusedCell = false;
            this.tlCategories.OptionsSelection.UseIndicatorForSelection = true;
            this.tlCategories.OptionsView.ShowColumns = false;
            this.tlCategories.OptionsView.ShowHorzLines = false;
            this.tlCategories.OptionsView.ShowIndicator = false;
            this.tlCategories.OptionsView.ShowVertLines = false;
            this.tlCategories.SelectImageList = this.ilTree;
            this.tlCategories.Size = new System.Drawing.Size(209, 648);
            this.tlCategories.TabIndex = 2;
            this.tlCategories.GetSelectImage += new DevExpress.ZenmeRix.Controls.XtraTreeList.GetSelectImageEventHandler(this.tlCategories_GetSelectImage);
            this.tlCategories.BeforeCollapse += new DevExpress.ZenmeRix.Controls.XtraTreeList.BeforeCollapseEventHandler(this.tlCategories_BeforeCollapse);
            this.tlCategories.AfterExpand += new DevExpress.ZenmeRix.Controls.XtraTreeList.NodeEventHandler(this.tlCategories_AfterExpand);
            this.tlCategories.AfterFocusNode += new DevExpress.ZenmeRix.Controls.XtraTreeList.NodeEventHandler(this.tlCategories_AfterFocusNode);
            this.tlCategories.FocusedNodeChanged += new DevExpress.ZenmeRix.Controls.XtraTreeList.FocusedNodeChangedEventHandler(this.tlCategories_FocusedNodeChanged);
            this.tlCategories.CompareNodeValues += new DevExpress.ZenmeRix.Controls.XtraTreeList.CompareNodeValuesEventHandler(this.tlCategories_CompareNodeValues);
            this.tlCategories.CustomDrawNodeCell += new DevExpress.ZenmeRix.Controls.XtraTreeList.CustomDrawNodeCellEventHandler(this.tlCategories_CustomDrawNodeCell);
            this.tlCategories.CustomDrawNodeButton += new DevExpress.ZenmeRix.Controls.XtraTreeList.CustomDrawNodeButtonEventHandler(this.tlCategories_CustomDrawNodeButton);
            this.tlCategories.MouseDown += new System.Windows.Forms.MouseEventHandler(this.tlCategories_MouseDown);
            this.tlCategories.MouseUp += new System.Windows.Forms.MouseEventHandler(this.tlCategories_MouseUp);
            // 
            // treeListColumn1
            // 
            this.treeListColumn1.Caption = "treeListColumn1";
            this.treeListColumn1.FieldName = "treeListColumn1";
            this.treeListColumn1.MinWidth = 33;
            this.treeListColumn1.Name = "treeListColumn1";
            this.treeListColumn1.SortOrder = System.Windows.Forms.SortOrder.Ascending;
            this.treeListColumn1.Visible = true;
            this.treeListColumn1.VisibleIndex = 0;
            this.treeListColumn1.Width = 91;
            // 
            // barManager
            // 
            this.barManager.Categories.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.BarManagerCategory[] {
            new DevExpress.ZenmeRix.Controls.XtraBars.BarManagerCategory("pmOptionsPage", new System.Guid("2787738c-2d15-4bd5-8654-b44843f87f9a"))});
            this.barManager.DockControls.Add(this.barDockControlTop);
            this.barManager.DockControls.Add(this.barDockControlBottom);
            this.barManager.DockControls.Add(this.barDockControlLeft);
            this.barManager.DockControls.Add(this.barDockControlRight);
            this.barManager.Form = this;
            this.barManager.Items.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.BarItem[] {
            this.btnCopyPathfortechsupport,
            this.subUserLevel,
            this.btnNewUser,
            this.btnAdvanced,
            this.btnExpert,
            this.btnFullExpand,
            this.btnFullCollapse,
            this.btnCopyPathForTwitter});
            this.barManager.MaxItemId = 8;
            // 
            // barDockControlTop
            // 
            this.barDockControlTop.CausesValidation = false;
            this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
            this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
            this.barDockControlTop.Size = new System.Drawing.Size(1008, 0);
            // 
            // barDockControlBottom
            // 
            this.barDockControlBottom.CausesValidation = false;
            this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.barDockControlBottom.Location = new System.Drawing.Point(0, 729);
            this.barDockControlBottom.Size = new System.Drawing.Size(1008, 0);
            // 
            // barDockControlLeft
            // 
            this.barDockControlLeft.CausesValidation = false;
            this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.barDockControlLeft.Location = new System.Drawing.Point(0, 0);
            this.barDockControlLeft.Size = new System.Drawing.Size(0, 729);
            // 
            // barDockControlRight
            // 
            this.barDockControlRight.CausesValidation = false;
            this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
            this.barDockControlRight.Location = new System.Drawing.Point(1008, 0);
            this.barDockControlRight.Size = new System.Drawing.Size(0, 729);
            // 
            // btnCopyPathfortechsupport
            // 
            this.btnCopyPathfortechsupport.Caption = "Copy Path (for tech support)";
            this.btnCopyPathfortechsupport.CategoryGuid = new System.Guid("2787738c-2d15-4bd5-8654-b44843f87f9a");
            this.btnCopyPathfortechsupport.Id = 0;
            this.btnCopyPathfortechsupport.Name = "btnCopyPathfortechsupport";
            this.btnCopyPathfortechsupport.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnCopyPathfortechsupport_ItemClick);
            // 
            // subUserLevel
            // 
            this.subUserLevel.Caption = "User Level";
            this.subUserLevel.CategoryGuid = new System.Guid("2787738c-2d15-4bd5-8654-b44843f87f9a");
            this.subUserLevel.Id = 1;
            this.subUserLevel.LinksPersistInfo.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo[] {
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnNewUser),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnAdvanced),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnExpert)});
            this.subUserLevel.Name = "subUserLevel";
            // 
            // btnNewUser
            // 
            this.btnNewUser.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
            this.btnNewUser.Caption = "NewUser";
            this.btnNewUser.CategoryGuid = new System.Guid("2787738c-2d15-4bd5-8654-b44843f87f9a");
            this.btnNewUser.Down = true;
            this.btnNewUser.GroupIndex = 1;
            this.btnNewUser.Id = 2;
            this.btnNewUser.Name = "btnNewUser";
            this.btnNewUser.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnBegginer_ItemClick);
            // 
            // btnAdvanced
            // 
            this.btnAdvanced.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
            this.btnAdvanced.Caption = "Advanced";
            this.btnAdvanced.CategoryGuid = new System.Guid("2787738c-2d15-4bd5-8654-b44843f87f9a");
            this.btnAdvanced.GroupIndex = 1;
            this.btnAdvanced.Id = 3;
            this.btnAdvanced.Name = "btnAdvanced";
            this.btnAdvanced.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnAdvanced_ItemClick);
            // 
            // btnExpert
            // 
            this.btnExpert.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarButtonStyle.Check;
            this.btnExpert.Caption = "Expert";
            this.btnExpert.CategoryGuid = new System.Guid("2787738c-2d15-4bd5-8654-b44843f87f9a");
            this.btnExpert.GroupIndex = 1;
            this.btnExpert.Id = 4;
            this.btnExpert.Name = "btnExpert";
            this.btnExpert.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnExpert_ItemClick);
            // 
            // btnFullExpand
            // 
            this.btnFullExpand.Caption = "Full Expand";
            this.btnFullExpand.Id = 5;
            this.btnFullExpand.Name = "btnFullExpand";
            this.btnFullExpand.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnFullExpand_ItemClick);
            // 
            // btnFullCollapse
            // 
            this.btnFullCollapse.Caption = "Full Collapse";
            this.btnFullCollapse.Id = 6;
            this.btnFullCollapse.Name = "btnFullCollapse";
            this.btnFullCollapse.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnFullCollapse_ItemClick);
            // 
            // btnCopyPathForTwitter
            // 
            this.btnCopyPathForTwitter.Caption = "Copy Path (for Twitter)";
            this.btnCopyPathForTwitter.CategoryGuid = new System.Guid("2787738c-2d15-4bd5-8654-b44843f87f9a");
            this.btnCopyPathForTwitter.Id = 7;
            this.btnCopyPathForTwitter.Name = "btnCopyPathForTwitter";
            this.btnCopyPathForTwitter.ItemClick += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnCopyPathForTwitter_ItemClick);
            // 
            // pmOptionsPage
            // 
            this.pmOptionsPage.LinksPersistInfo.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo[] {
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnFullExpand),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnFullCollapse),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnCopyPathfortechsupport, true),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnCopyPathForTwitter),
            new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.subUserLevel, true)});
            this.pmOptionsPage.Manager = this.barManager;
            this.pmOptionsPage.Name = "pmOptionsPage";
            // 
            // tlcCategory
            // 
            this.tlcCategory.Caption = "Category";
            this.tlcCategory.FieldName = "Category";
            this.tlcCategory.Name = "tlcCategory";
            this.tlcCategory.OptionsColumn.AllowMove = false;
            this.tlcCategory.OptionsColumn.AllowMoveToCustomizationForm = false;
            this.tlcCategory.OptionsColumn.AllowSize = false;
            this.tlcCategory.OptionsColumn.AllowSort = false;
            this.tlcCategory.OptionsColumn.ShowInCustomizationForm = false;
            this.tlcCategory.Visible = true;
            this.tlcCategory.VisibleIndex = 0;
            this.tlcCategory.Width = 91;
            // 
            // pnlOptionsPageContainer
            // 
            this.pnlOptionsPageContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlOptionsPageContainer.Location = new System.Drawing.Point(0, 0);
            this.pnlOptionsPageContainer.Name = "pnlOptionsPageContainer";
            this.pnlOptionsPageContainer.Size = new System.Drawing.Size(759, 648);
            this.pnlOptionsPageContainer.TabIndex = 4;
            // 
            // lblOptionsTitle
            // 
            this.lblOptionsTitle.Appearance.Font = new System.Drawing.Font("Arial Black", 15.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.lblOptionsTitle.Appearance.ForeColor = System.Drawing.SystemColors.GrayText;
            this.lblOptionsTitle.Location = new System.Drawing.Point(232, -1);
            this.lblOptionsTitle.Name = "lblOptionsTitle";
            this.lblOptionsTitle.Size = new System.Drawing.Size(148, 30);
            this.lblOptionsTitle.TabIndex = 3;
            this.lblOptionsTitle.Text = "Options Title";
            this.lblOptionsTitle.UseMnemonic = false;
            // 
            // btnDefaultSettings
            // 
            this.btnDefaultSettings.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnDefaultSettings.Enabled = false;
            this.btnDefaultSettings.Location = new System.Drawing.Point(668, 697);
            this.btnDefaultSettings.Name = "btnDefaultSettings";
            this.btnDefaultSettings.Size = new System.Drawing.Size(110, 25);
            this.btnDefaultSettings.TabIndex = 13;
            this.btnDefaultSettings.Text = "&Default Settings...";
            this.btnDefaultSettings.Click += new System.EventHandler(this.btnDefaultSettings_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(858, 697);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(68, 25);
            this.btnCancel.TabIndex = 15;
            this.btnCancel.Text = "&Cancel";
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.Location = new System.Drawing.Point(784, 697);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(68, 25);
            this.btnOK.TabIndex = 14;
            this.btnOK.Text = "&OK";
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // ceShowHints
            // 
            this.ceShowHints.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.ceShowHints.Location = new System.Drawing.Point(62, 642);
            this.ceShowHints.Name = "ceShowHints";
            this.ceShowHints.Properties.Appearance.ForeColor = System.Drawing.SystemColors.WindowText;
            this.ceShowHints.Properties.Appearance.Options.UseForeColor = true;
            this.ceShowHints.Properties.Caption = " Show Hints";
            this.ceShowHints.Size = new System.Drawing.Size(95, 18);
            this.ceShowHints.TabIndex = 5;
            this.ceShowHints.Visible = false;
            this.ceShowHints.CheckStateChanged += new System.EventHandler(this.ceShowHints_ValueChanged);
            // 
            // ilSmall
            // 
            this.ilSmall.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilSmall.ImageStream")));
            this.ilSmall.TransparentColor = System.Drawing.Color.Magenta;
            this.ilSmall.Images.SetKeyName(0, "");
            this.ilSmall.Images.SetKeyName(1, "");
            this.ilSmall.Images.SetKeyName(2, "");
            this.ilSmall.Images.SetKeyName(3, "");
            // 
            // btnBack
            // 
            this.btnBack.AllowFocus = false;
            this.btnBack.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnBack.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.btnBack.Appearance.Options.UseBackColor = true;
            this.btnBack.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.HotFlat;
            this.btnBack.ImageIndex = 0;
            this.btnBack.ImageList = this.ilSmall;
            this.btnBack.ImageLocation = DevExpress.ZenmeRix.Controls.XtraEditors.ImageLocation.MiddleCenter;
            this.btnBack.Location = new System.Drawing.Point(947, 2);
            this.btnBack.Name = "btnBack";
            this.btnBack.Size = new System.Drawing.Size(28, 28);
            this.btnBack.TabIndex = 19;
            this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
            // 
            // btnForward
            // 
            this.btnForward.AllowFocus = false;
            this.btnForward.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnForward.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.btnForward.Appearance.Options.UseBackColor = true;
            this.btnForward.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.HotFlat;
            this.btnForward.ImageIndex = 1;
            this.btnForward.ImageList = this.ilSmall;
            this.btnForward.ImageLocation = DevExpress.ZenmeRix.Controls.XtraEditors.ImageLocation.MiddleCenter;
            this.btnForward.Location = new System.Drawing.Point(975, 2);
            this.btnForward.Name = "btnForward";
            this.btnForward.Size = new System.Drawing.Size(28, 28);
            this.btnForward.TabIndex = 20;
            this.btnForward.Click += new System.EventHandler(this.btnForward_Click);
            // 
            // btnApply
            // 
            this.btnApply.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnApply.Location = new System.Drawing.Point(932, 697);
            this.btnApply.Name = "btnApply";
            this.btnApply.Size = new System.Drawing.Size(71, 25);
            this.btnApply.TabIndex = 16;
            this.btnApply.Text = "&Apply";
            this.btnApply.Click += new System.EventHandler(this.btnApply_Click);
            // 
            // cmbLanguagePicker
            // 
            this.cmbLanguagePicker.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmbLanguagePicker.Location = new System.Drawing.Point(199, 700);
            this.cmbLanguagePicker.Name = "cmbLanguagePicker";
            this.cmbLanguagePicker.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cmbLanguagePicker.Properties.DropDownRows = 15;
            this.cmbLanguagePicker.Properties.TextEditStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cmbLanguagePicker.Size = new System.Drawing.Size(97, 20);
            this.cmbLanguagePicker.TabIndex = 9;
            this.cmbLanguagePicker.SelectedIndexChanged += new System.EventHandler(this.cmbLanguagePicker_SelectedIndexChanged);
            this.cmbLanguagePicker.ButtonPressed += new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPressedEventHandler(this.cmbLanguagePicker_ButtonPressed);
            // 
            // lblLanguage
            // 
            this.lblLanguage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblLanguage.Location = new System.Drawing.Point(141, 703);
            this.lblLanguage.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.lblLanguage.Name = "lblLanguage";
            this.lblLanguage.Size = new System.Drawing.Size(51, 13);
            this.lblLanguage.TabIndex = 8;
            this.lblLanguage.Text = "L&anguage:";
            // 
            // label1
            // 
            this.label1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.label1.Location = new System.Drawing.Point(386, 703);
            this.label1.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(37, 13);
            this.label1.TabIndex = 11;
            this.label1.Text = "S&ource:";
            this.label1.Visible = false;
            // 
            // cmbStorageSource
            // 
            this.cmbStorageSource.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cmbStorageSource.EditValue = "Local";
            this.cmbStorageSource.Location = new System.Drawing.Point(433, 700);
            this.cmbStorageSource.Name = "cmbStorageSource";
            this.cmbStorageSource.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cmbStorageSource.Properties.Items.AddRange(new object[] {
            "Local",
            "Team Read-only",
            "Team Read/Write"});
            this.cmbStorageSource.Properties.TextEditStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cmbStorageSource.Size = new System.Drawing.Size(39, 20);
            this.cmbStorageSource.TabIndex = 12;
            this.cmbStorageSource.Visible = false;
            // 
            // imgsTriangles
            // 
            this.imgsTriangles.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgsTriangles.ImageStream")));
            this.imgsTriangles.TransparentColor = System.Drawing.Color.Lime;
            this.imgsTriangles.Images.SetKeyName(0, "");
            this.imgsTriangles.Images.SetKeyName(1, "");
            // 
            // tmrClearSplitter
            // 
            this.tmrClearSplitter.SynchronizingObject = this;
            // 
            // imgsUserLevel
            // 
            this.imgsUserLevel.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imgsUserLevel.ImageStream")));
            this.imgsUserLevel.TransparentColor = System.Drawing.Color.Lime;
            this.imgsUserLevel.Images.SetKeyName(0, "");
            this.imgsUserLevel.Images.SetKeyName(1, "");
            this.imgsUserLevel.Images.SetKeyName(2, "");
            // 
            // pnlUserLevel
            // 
            this.pnlUserLevel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlUserLevel.BorderStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.NoBorder;
            this.pnlUserLevel.Location = new System.Drawing.Point(797, 9);
            this.pnlUserLevel.Name = "pnlUserLevel";
            this.pnlUserLevel.Size = new System.Drawing.Size(16, 16);
            this.pnlUserLevel.TabIndex = 17;
            this.toolTips.SetToolTip(this.pnlUserLevel, "Test");
            this.pnlUserLevel.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlUserLevel_Paint);
            // 
            // toolTips
            // 
            this.toolTips.ImageList = this.imgsUserLevel;
            this.toolTips.BeforeShow += new DevExpress.ZenmeRix.Controls.Utils.ToolTipControllerBeforeShowEventHandler(this.toolTips_BeforeShow);
            // 
            // splitContainerControl1
            // 
            this.splitContainerControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.splitContainerControl1.Location = new System.Drawing.Point(12, 35);
            this.splitContainerControl1.Name = "splitContainerControl1";
            // 
            // splitContainerControl1.Panel1
            // 
            this.splitContainerControl1.Panel1.Controls.Add(this.pnlSearchProgress);
            this.splitContainerControl1.Panel1.Controls.Add(this.tlCategories);
            this.splitContainerControl1.Panel1.MinSize = 100;
            this.splitContainerControl1.Panel1.Text = "Panel1";
            // 
            // splitContainerControl1.Panel2
            // 
            this.splitContainerControl1.Panel2.Controls.Add(this.pnlOptionsPageContainer);
            this.splitContainerControl1.Panel2.MinSize = 200;
            this.splitContainerControl1.Panel2.Text = "Panel2";
            this.splitContainerControl1.Size = new System.Drawing.Size(984, 656);
            this.splitContainerControl1.SplitterPosition = 213;
            this.splitContainerControl1.TabIndex = 21;
            this.splitContainerControl1.Text = "splitContainerControl1";
            // 
            // pnlSearchProgress
            // 
            this.pnlSearchProgress.Appearance.BackColor = System.Drawing.SystemColors.Window;
            this.pnlSearchProgress.Appearance.Options.UseBackColor = true;
            this.pnlSearchProgress.Controls.Add(this.btnCancelSearch);
            this.pnlSearchProgress.Controls.Add(this.labelControl1);
            this.pnlSearchProgress.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlSearchProgress.Location = new System.Drawing.Point(0, 0);
            this.pnlSearchProgress.Name = "pnlSearchProgress";
            this.pnlSearchProgress.Size = new System.Drawing.Size(209, 648);
            this.pnlSearchProgress.TabIndex = 0;
            this.pnlSearchProgress.Visible = false;
            // 
            // btnCancelSearch
            // 
            this.btnCancelSearch.Location = new System.Drawing.Point(71, 1);
            this.btnCancelSearch.Name = "btnCancelSearch";
            this.btnCancelSearch.Size = new System.Drawing.Size(68, 25);
            this.btnCancelSearch.TabIndex = 16;
            this.btnCancelSearch.Text = "Cancel";
            this.btnCancelSearch.Click += new System.EventHandler(this.btnCancelSearch_Click);
            // 
            // labelControl1
            // 
            this.labelControl1.Location = new System.Drawing.Point(6, 6);
            this.labelControl1.Name = "labelControl1";
            this.labelControl1.Size = new System.Drawing.Size(59, 13);
            this.labelControl1.TabIndex = 2;
            this.labelControl1.Text = "Searching...";
            // 
            // controlHighlighter1
            // 
            this.controlHighlighter1.BackColor = System.Drawing.Color.Transparent;
            this.controlHighlighter1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.controlHighlighter1.Location = new System.Drawing.Point(0, 0);
            this.controlHighlighter1.Name = "controlHighlighter1";
            this.controlHighlighter1.Size = new System.Drawing.Size(1008, 729);
            this.controlHighlighter1.TabIndex = 22;
            this.controlHighlighter1.Text = "controlHighlighter1";
            // 
            // lblLevel
            // 
            this.lblLevel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.lblLevel.Location = new System.Drawing.Point(4, 703);
            this.lblLevel.Margin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.lblLevel.Name = "lblLevel";
            this.lblLevel.Size = new System.Drawing.Size(29, 13);
            this.lblLevel.TabIndex = 6;
            this.lblLevel.Text = "&Level:";
            // 
            // cbLevel
            // 
            this.cbLevel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cbLevel.EditValue = "New User";
            this.cbLevel.Location = new System.Drawing.Point(39, 700);
            this.cbLevel.Name = "cbLevel";
            this.cbLevel.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
            new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
            this.cbLevel.Properties.DropDownRows = 15;
            this.cbLevel.Properties.Items.AddRange(new object[] {
            "New User",
            "Advanced",
            "Expert"});
            this.cbLevel.Properties.TextEditStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
            this.cbLevel.Size = new System.Drawing.Size(92, 20);
            this.cbLevel.TabIndex = 7;
            this.cbLevel.SelectedIndexChanged += new System.EventHandler(this.cbLevel_SelectedIndexChanged);
            this.cbLevel.DrawItem += new DevExpress.ZenmeRix.Controls.XtraEditors.ListBoxDrawItemEventHandler(this.cbLevel_DrawItem);
            // 
            // tmrUserLevelHint
            // 
            this.tmrUserLevelHint.Interval = 500;
            this.tmrUserLevelHint.Tick += new System.EventHandler(this.tmrUserLevelHint_Tick);
            // 
            // bhUserLevel
            // 
            this.bhUserLevel.Color = System.Drawing.Color.DarkGray;
            this.bhUserLevel.Feature = "CodeRush Options";
            this.bhUserLevel.IsSingleton = true;
            this.bhUserLevel.OptionsPath = null;
            this.bhUserLevel.ResetDisplayCountOnStartup = false;
            this.bhUserLevel.Text = null;
            this.bhUserLevel.Title = "Information";
            this.bhUserLevel.UserGuidePage = null;
            // 
            // bhLanguageInfo
            // 
            this.bhLanguageInfo.Color = System.Drawing.Color.DarkGray;
            this.bhLanguageInfo.DisableOnDismiss = false;
            this.bhLanguageInfo.Feature = "CodeRush Options";
            this.bhLanguageInfo.IsSingleton = true;
            this.bhLanguageInfo.OptionsPath = null;
            this.bhLanguageInfo.ResetDisplayCountOnStartup = false;
            this.bhLanguageInfo.Text = null;
            this.bhLanguageInfo.Title = "Information";
            this.bhLanguageInfo.UserGuidePage = null;
            // 
            // tmrLanguageHint
            // 
            this.tmrLanguageHint.Interval = 500;
            this.tmrLanguageHint.Tick += new System.EventHandler(this.tmrLanguageHint_Tick);
            // 
            // btnOptions
            // 
            this.btnOptions.AllowFocus = false;
            this.btnOptions.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOptions.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.btnOptions.Appearance.Options.UseBackColor = true;
            this.btnOptions.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.HotFlat;
            this.btnOptions.Image = ((System.Drawing.Image)(resources.GetObject("btnOptions.Image")));
            this.btnOptions.ImageLocation = DevExpress.ZenmeRix.Controls.XtraEditors.ImageLocation.MiddleCenter;
            this.btnOptions.Location = new System.Drawing.Point(819, 2);
            this.btnOptions.Name = "btnOptions";
            this.btnOptions.Size = new System.Drawing.Size(28, 28);
            this.btnOptions.TabIndex = 18;
            this.btnOptions.ToolTip = "Options Settings (Shift+click for Dialog options)";
            this.btnOptions.Click += new System.EventHandler(this.btnOptions_Click);
            // 
            // tmrMainWindowCheck
            // 
            this.tmrMainWindowCheck.Interval = 300;
            this.tmrMainWindowCheck.Tick += new System.EventHandler(this.tmrMainWindowCheck_Tick);
            // 
            // btnQuickSwitchLanguage
            // 
            this.btnQuickSwitchLanguage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnQuickSwitchLanguage.Location = new System.Drawing.Point(302, 697);
            this.btnQuickSwitchLanguage.Name = "btnQuickSwitchLanguage";
            this.btnQuickSwitchLanguage.Size = new System.Drawing.Size(71, 25);
            this.btnQuickSwitchLanguage.TabIndex = 10;
            this.btnQuickSwitchLanguage.Text = "*Neutral*";
            this.btnQuickSwitchLanguage.Click += new System.EventHandler(this.btnQuickSwitchLanguage_Click);
            // 
            // tmrSearch
            // 
            this.tmrSearch.Interval = 1000;
            this.tmrSearch.SynchronizingObject = this;
            this.tmrSearch.Elapsed += new System.Timers.ElapsedEventHandler(this.tmrSearch_Elapsed);
            // 
            // btnTemplates
            // 
            this.btnTemplates.AllowFocus = false;
            this.btnTemplates.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnTemplates.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.btnTemplates.Appearance.Options.UseBackColor = true;
            this.btnTemplates.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.HotFlat;
            this.btnTemplates.Image = ((System.Drawing.Image)(resources.GetObject("btnTemplates.Image")));
            this.btnTemplates.ImageLocation = DevExpress.ZenmeRix.Controls.XtraEditors.ImageLocation.MiddleCenter;
            this.btnTemplates.Location = new System.Drawing.Point(881, 2);
            this.btnTemplates.Name = "btnTemplates";
            this.btnTemplates.Size = new System.Drawing.Size(28, 28);
            this.btnTemplates.TabIndex = 27;
            this.btnTemplates.ToolTip = "Templates";
            this.btnTemplates.Click += new System.EventHandler(this.btnTemplates_Click);
            // 
            // btnShortcuts
            // 
            this.btnShortcuts.AllowFocus = false;
            this.btnShortcuts.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnShortcuts.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.btnShortcuts.Appearance.Options.UseBackColor = true;
            this.btnShortcuts.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.HotFlat;
            this.btnShortcuts.Image = ((System.Drawing.Image)(resources.GetObject("btnShortcuts.Image")));
            this.btnShortcuts.ImageLocation = DevExpress.ZenmeRix.Controls.XtraEditors.ImageLocation.MiddleCenter;
            this.btnShortcuts.Location = new System.Drawing.Point(850, 2);
            this.btnShortcuts.Name = "btnShortcuts";
            this.btnShortcuts.Size = new System.Drawing.Size(28, 28);
            this.btnShortcuts.TabIndex = 28;
            this.btnShortcuts.ToolTip = "Shortcuts";
            this.btnShortcuts.Click += new System.EventHandler(this.btnShortcuts_Click);
            // 
            // btnDynamicLists
            // 
            this.btnDynamicLists.AllowFocus = false;
            this.btnDynamicLists.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnDynamicLists.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.btnDynamicLists.Appearance.Options.UseBackColor = true;
            this.btnDynamicLists.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.HotFlat;
            this.btnDynamicLists.Image = ((System.Drawing.Image)(resources.GetObject("btnDynamicLists.Image")));
            this.btnDynamicLists.ImageLocation = DevExpress.ZenmeRix.Controls.XtraEditors.ImageLocation.MiddleCenter;
            this.btnDynamicLists.Location = new System.Drawing.Point(912, 2);
            this.btnDynamicLists.Name = "btnDynamicLists";
            this.btnDynamicLists.Size = new System.Drawing.Size(28, 28);
            this.btnDynamicLists.TabIndex = 33;
            this.btnDynamicLists.ToolTip = "Dynamic Lists";
            this.btnDynamicLists.Click += new System.EventHandler(this.btnDynamicLists_Click);
            // 
            // IntegratedOptionsForm
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(1008, 729);
            this.Controls.Add(this.btnDynamicLists);
            this.Controls.Add(this.btnShortcuts);
            this.Controls.Add(this.btnTemplates);
            this.Controls.Add(this.controlHighlighter1);
            this.Controls.Add(this.splitContainerControl1);
            this.Controls.Add(this.btnQuickSwitchLanguage);
            this.Controls.Add(this.btnOptions);
            this.Controls.Add(this.lblSearch);
            this.Controls.Add(this.lblLevel);
            this.Controls.Add(this.lblLanguage);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.lblOptionsTitle);
            this.Controls.Add(this.cmbStorageSource);
            this.Controls.Add(this.cmbLanguagePicker);
            this.Controls.Add(this.cbLevel);
            this.Controls.Add(this.pnlUserLevel);
            this.Controls.Add(this.btnForward);
            this.Controls.Add(this.btnBack);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnDefaultSettings);
            this.Controls.Add(this.txtSearch);
            this.Controls.Add(this.btnApply);
            this.Controls.Add(this.ceShowHints);
            this.Controls.Add(this.barDockControlLeft);
            this.Controls.Add(this.barDockControlRight);
            this.Controls.Add(this.barDockControlBottom);
            this.Controls.Add(this.barDockControlTop);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MinimizeBox = false;
            this.Name = "IntegratedOptionsForm";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = STR_CodeRushOptionsPage;
            this.Activated += new System.EventHandler(this.IntegratedOptionsForm_Activated);
            this.Closing += new System.ComponentModel.CancelEventHandler(this.IntegratedOptionsForm_Closing);
            this.Deactivate += new System.EventHandler(this.IntegratedOptionsForm_Deactivate);
            this.VisibleChanged += new System.EventHandler(this.IntegratedOptionsForm_VisibleChanged);
            ((System.ComponentModel.ISupportInitialize)(this.txtSearch.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tlCategories)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pmOptionsPage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlOptionsPageContainer)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ceShowHints.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbLanguagePicker.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.cmbStorageSource.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tmrClearSplitter)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pnlUserLevel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainerControl1)).EndInit();
            this.splitContainerControl1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pnlSearchProgress)).EndInit();
            this.pnlSearchProgress.ResumeLayout(false);
            this.pnlSearchProgress.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cbLevel.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bhUserLevel)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bhLanguageInfo)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.tmrSearch)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        #region OptionsPageBackgroundSearchService
        /// <summary>
        /// Keeps at most one search active: RunSearch cancels the previous one before starting.
        /// With IsSync the task runs on the calling thread; otherwise it is queued on the base
        /// service.
        /// </summary>
        class OptionsPageBackgroundSearchService : BackgroundTaskService
        {
            private OptionsPageBackgroundSearchTask _ActiveSearchTask;

            public void RunSearch(Action<IOptionsPageTextSearchProgress> searchAction, IOptionsPageTextSearchProgress state)
            {
                CancelSearch();

                OptionsPageBackgroundSearchTask searchTask = new OptionsPageBackgroundSearchTask(searchAction, state);
                _ActiveSearchTask = searchTask;

                if (IsSync)
                    searchTask.Run();
                else
                    EnqueueTask(searchTask);
            }

            /// <summary>
            /// Cancelling signals the task's progress and, only when not synchronous, waits on the
            /// task's sync object, which Execute runs in its finally. In synchronous mode the
            /// search runs on the calling thread, so nothing is waited for.
            /// </summary>
            public void CancelSearch()
            {
                OptionsPageBackgroundSearchTask searchTask = _ActiveSearchTask;
                if (searchTask != null)
                {
                    searchTask.CancelSearch(IsSync);
                    _ActiveSearchTask = null;
                }
            }

            public bool IsSync
            {
                get;
                set;
            }
        }
        #endregion

        #region OptionsPageBackgroundSearchTask
        /// <summary>
        /// Wraps one search action together with the progress object it reports to.
        /// </summary>
        class OptionsPageBackgroundSearchTask : BackgroundTaskBase
        {
            private Action<IOptionsPageTextSearchProgress> _SearchAction;
            private IOptionsPageTextSearchProgress _Progress;
            private ThreadSyncTaskObject _SyncTask;

            public OptionsPageBackgroundSearchTask(Action<IOptionsPageTextSearchProgress> searchAction, IOptionsPageTextSearchProgress progress)
            {
                _SearchAction = searchAction;
                _Progress = progress;
                _SyncTask = new ThreadSyncTaskObject();
            }

            /// <summary>
            /// The finally runs the sync object whether or not the action throws and then drops
            /// every reference, so a later CancelSearch on a finished task finds nulls and does
            /// nothing.
            /// </summary>
            protected override void Execute()
            {
                try
                {
                    if (_SearchAction != null)
                        _SearchAction(_Progress);
                }
                finally
                {
                    _SyncTask.Run();

                    _SearchAction = null;
                    _SyncTask = null;
                    _Progress = null;
                }
            }

            /// <summary>
            /// Fields are copied to locals first because Execute may clear them on another thread
            /// meanwhile.
            /// </summary>
            public void CancelSearch(bool isSync)
            {
                var progress = _Progress;
                var taskSync = _SyncTask;

                if (progress != null)
                    progress.Cancel();

                if (!isSync)
                {
                    if (taskSync != null)
                    {
                        taskSync.WaitOne();
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Stored in node tags; CompareNodeValues and GetSelectImage read it for sort order and
        /// icons.
        /// </summary>
        private enum NodeType
        {
            Folder, Page
        }
    }
}
