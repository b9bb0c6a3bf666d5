/*
 * Lets the user suppress or re-enable a code issue for one of the scopes that enclose the caret,
 * through a smart-tag popup menu. When the popup opens, the code collects the issues at the caret
 * and turns each into a menu item with one sub-item per enclosing scope node. One lazily created
 * static suppression engine holds the suppressions. It is shared with the menu items through the
 * Suppression property. Solution events load the suppressions when a solution opens and save them
 * before it closes, at shutdown and when the plug-in is finalized. The popup colors are registered
 * once with light defaults and then re-supplied for each color scheme.
 */
namespace CR_CodeIssueUI
{
    using System.Collections.Generic;
    using System.Linq;

    using DevExpress.CodeRush.Core;
    using DevExpress.CodeRush.PlugInCore;
    using DevExpress.CodeRush.StructuralParser;

    public partial class IssueSuppressionPlugIn : StandardPlugIn
    {
        /// <summary>
        /// Both names are passed to the engine's constructor when it is first created.
        /// </summary>
        const string StrCodeAnalysis = "Code Analysis";
        const string StrCodeIssueSuppression = "CodeIssue Suppression";
        /// <summary>
        /// Static so that the menu items can reach the engine through the static properties without
        /// a plug-in instance; it is created on first access to SuppressionEngine.
        /// </summary>
        static ProviderSuppressionEngine _Engine;

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();



            // Each handler subscribed here is removed again in FinalizePlugIn.
            EventNexus.SolutionOpened += ehSolutionOpened;
            EventNexus.BeforeSolutionClosing += ehBeforeSolutionClosing;
            EventNexus.BeginShutdown += ehBeginShutdown;
            EventNexus.OptionsChanged += ehOptionsChanged;
            EventNexus.ZenmeRixLoaded += ehZenmeRixLoaded;

            // Covers the case where a solution is already open when the plug-in starts, since
            // SolutionOpened will not fire for it.
            LoadSuppressions();
            BuildColorSettingGroup();
        }

        public override void FinalizePlugIn()
        {
            // The save must come before _Engine is cleared; with the engine already null,
            // SuppressionEngine would build a new, empty one and save that instead.
            SaveSuppressions();
            // Any later access to SuppressionEngine creates a fresh engine with no suppressions
            // loaded.
            _Engine = null;

            EventNexus.ZenmeRixLoaded -= ehZenmeRixLoaded;
            EventNexus.SolutionOpened -= ehSolutionOpened;
            EventNexus.BeforeSolutionClosing -= ehBeforeSolutionClosing;
            EventNexus.BeginShutdown -= ehBeginShutdown;
            EventNexus.OptionsChanged -= ehOptionsChanged;
            
            base.FinalizePlugIn();
        }

        void BuildColorSettingGroup()
        {
            // The group is named "ZenmeRix Smart Tag Menu.Suppress Issue", and the setting names
            // below must match the names used in CollectDefaults.
            var csg = new ColorSettingGroup(string.Format("{0}.{1}",
                "ZenmeRix Smart Tag Menu", "Suppress Issue"));

            SmartTagPopupMenuColors.ColorSet lightColorSet = SuppressionMenuColors.GetLightColorSet();
            SmartTagPopupMenuColors.AddSetting(csg, "Background", lightColorSet._MenuBackgroundColor);
            SmartTagPopupMenuColors.AddSetting(csg, "Text", lightColorSet._MenuTextColor);
            SmartTagPopupMenuColors.AddSetting(csg, "Selected Text", lightColorSet._MenuSelectedTextColor);
            SmartTagPopupMenuColors.AddSetting(csg, "Selected Border", lightColorSet._MenuSelectedBorderColor);
            SmartTagPopupMenuColors.AddSetting(csg, "Selected Background", lightColorSet._MenuSelectedBackgroundColor);
            SmartTagPopupMenuColors.AddSetting(csg, "Border Left Outer", lightColorSet._MenuBorderLeftOuterColor);
            SmartTagPopupMenuColors.AddSetting(csg, "Border Left Inner", lightColorSet._MenuBorderLeftInnerColor);
            SmartTagPopupMenuColors.AddSetting(csg, "Border Right Outer", lightColorSet._MenuBorderRightOuterColor);
            SmartTagPopupMenuColors.AddSetting(csg, "Border Right Inner", lightColorSet._MenuBorderRightInnerColor);
            SmartTagPopupMenuColors.AddSetting(csg, "Border Top", lightColorSet._MenuBorderTopColor);
            SmartTagPopupMenuColors.AddSetting(csg, "Border Bottom", lightColorSet._MenuBorderBottomColor);
            SmartTagPopupMenuColors.AddSetting(csg, "Title Text", lightColorSet._TitleTextColor);
            SmartTagPopupMenuColors.AddSetting(csg, "Title Active Text", lightColorSet._TitleActiveTextColor);
            SmartTagPopupMenuColors.AddSetting(csg, "Title Background", lightColorSet._TitleBackgroundColor);
            SmartTagPopupMenuColors.AddSetting(csg, "Title Active Background", lightColorSet._TitleActiveBackgroundColor);
            // The light set gives the initial values; CollectDefaults replaces them per scheme
            // when defaults are collected.
            csg.RegisterExtension();

            csg.CollectDefaults += CollectDefaults;
        }

        void CollectDefaults(object sender, CollectDefaultColorSettingsEventArgs ea)
        {
            if (ea == null)
                return;

            // A dark scheme gets the dark color set; every other scheme name falls back to the
            // light set.
            SmartTagPopupMenuColors.ColorSet colorSet = ColorSchemeNames.IsDarkScheme(ea.SchemeName) ?
                SuppressionMenuColors.GetDarkColorSet() : SuppressionMenuColors.GetLightColorSet();

            ea.SetDefaultColor("Background", colorSet._MenuBackgroundColor); 
            ea.SetDefaultColor("Text", colorSet._MenuTextColor);
            ea.SetDefaultColor("Selected Text", colorSet._MenuSelectedTextColor);
            ea.SetDefaultColor("Selected Border", colorSet._MenuSelectedBorderColor);
            ea.SetDefaultColor("Selected Background", colorSet._MenuSelectedBackgroundColor);
            ea.SetDefaultColor("Border Left Outer", colorSet._MenuBorderLeftOuterColor);
            ea.SetDefaultColor("Border Left Inner", colorSet._MenuBorderLeftInnerColor);
            ea.SetDefaultColor("Border Right Outer", colorSet._MenuBorderRightOuterColor);
            ea.SetDefaultColor("Border Right Inner", colorSet._MenuBorderRightInnerColor);
            ea.SetDefaultColor("Border Top", colorSet._MenuBorderTopColor);
            ea.SetDefaultColor("Border Bottom", colorSet._MenuBorderBottomColor);
            ea.SetDefaultColor("Title Text", colorSet._TitleTextColor);
            ea.SetDefaultColor("Title Active Text", colorSet._TitleActiveTextColor);
            ea.SetDefaultColor("Title Background", colorSet._TitleBackgroundColor);
            ea.SetDefaultColor("Title Active Background", colorSet._TitleActiveBackgroundColor);
        }

        /// <summary>
        /// Issues for which no item is built are skipped, so the array can be shorter than the
        /// issue sequence, and it is empty when there are no issues.
        /// </summary>
        static ISmartTagItem[] GetSuppressionItems(IElement node, IEnumerable<CodeIssue> issues)
        {
            var result = new List<ISmartTagItem>();
            foreach (CodeIssue issue in issues)
            {
                var item = GetIssueSuppressionItem(node, issue);
                if (item != null)
                {
                    result.Add(item);
                }
            }
            return result.ToArray();
        }

        static SuppressionItem GetIssueSuppressionItem(IElement node, CodeIssue issue)
        {
            if (issue == null)
                return null;

            // Setting Issue runs OnIssueChange, which fills the item's name, caption and hint from
            // the issue's provider.
            var result = new IssueSuppressionItem { Issue = issue };
            AddSubItems(result, node, issue);
            return result;
        }

        static void AddSubItems(IssueSuppressionItem item, IElement node, CodeIssue issue)
        {
            // Finds the chain of scopes that enclose the node; each one becomes a separate
            // suppression choice.
            ScopeLocation location = ScopeLocation.GetElementLocation(node);
            AddLocationNodesAsSubItems(item, location, issue);
        }

        static void AddLocationNodesAsSubItems(IssueSuppressionItem item, ScopeLocation location, CodeIssue issue)
        {
            if (item == null || location == null || issue == null)
                return;

            // Each sub-item is given its location before its issue. Setting Issue triggers the
            // caption calculation, which reads ScopeLocation. In the reverse order the caption
            // would be empty.
            foreach (var node in location.GetNodes())
            {
                var subLoc = location.GetLocationPart(node);
                var subItem = new ScopeSuppressionItem();
                subItem.ScopeLocation = subLoc;
                subItem.Issue = issue;

                ScopeImageIndex imageIndex = node.GetScopeImageIndex();
                // The scope image enum value is used directly as an index into the shared 16x16
                // image list; "as" leaves Image null when that entry is not a Bitmap.
                var image = SharedImages.Images16x16.Images[(int)imageIndex];
                subItem.Image = image as System.Drawing.Bitmap;
                subItem.ImageBackColor = System.Drawing.Color.Lime;

                // Replaces the generic "Suppress issue in file." hint that the
                // ScopeSuppressionItem constructor sets.
                subItem.HintText = GetHintText(node);
                item.AddItem(subItem);
            }
        }

        static string GetHintText(ScopeNode scopeNode)
        {
            if (scopeNode == null)
                return string.Empty;

            return scopeNode.GetScopeHintText();
        }

        IEnumerable<CodeIssue> GetActiveIssue(TextView textView)
        {
            if (textView == null)
                return null;

            SourcePoint sourcePoint = textView.Caret.SourcePoint;
            // Returns every issue at the caret position, which can be several; callers treat null
            // as nothing to show.
            return CodeRush.Issues.GetIssuesAtPoint(sourcePoint);
        }

        void LoadSuppressions()
        {
            SolutionElement solution = CodeRush.Source.ActiveSolution;
            // A solution without a file path is skipped and nothing is loaded.
            if (!string.IsNullOrEmpty(solution.FilePath))
            {
                SuppressionEngine.LoadSuppressions(solution);
            }

        }

        void SaveSuppressions()
        {
            SolutionElement solution = CodeRush.Source.ActiveSolution;
            SuppressionEngine.SaveSuppressions(solution);
        }

        /// <summary>
        /// Lazily creates the single engine. Every caller, the menu items included, works on this
        /// same instance until FinalizePlugIn clears it.
        /// </summary>
        internal static ProviderSuppressionEngine SuppressionEngine
        {
            get
            {
                if (_Engine == null)
                {
                    _Engine = new ProviderSuppressionEngine(StrCodeAnalysis, StrCodeIssueSuppression);
                }
                return _Engine;
            }
        }

        public static SuppressionItem GetSuppresionItem(CodeIssue issue)
        {
            if (CodeRush.TextViews.Active == null)
                return null;

            // Locates the element at the start of the issue's range and builds the same item tree
            // the popup menu would show there; null when no text view is active or no element is
            // found.
            IElement node = CodeRush.Source.GetNodeAt(issue.Range.Start);
            if (node == null)
                return null;

            return GetIssueSuppressionItem(node, issue);
        }

        /// <summary>
        /// Exposes the engine only through its interface; the ScopeSuppressionItem sub-items toggle
        /// and query suppressions through it.
        /// </summary>
        public static IProviderSuppressionEngine Suppression
        {
            get { return SuppressionEngine; }
        }

        void ehZenmeRixLoaded(ZenmeRixLoadedEventArgs ea)
        {
            // Reloads once ZenmeRix has finished loading, in case the load at plug-in start came
            // too early to see the active solution.
            LoadSuppressions();
        }

        void ehSolutionOpened()
        {
            LoadSuppressions();
        }

        void ehBeforeSolutionClosing()
        {
            // Saving happens before the clear, so the closing solution's suppressions are written
            // out and not carried into the next solution.
            SaveSuppressions();
            SuppressionEngine.ClearSuppressions();
        }

        void ehBeginShutdown()
        {
            SaveSuppressions();
        }

        void ehOptionsChanged(OptionsChangedEventArgs ea)
        {
            // Reloads the shared options only when the changed pages include the suppression
            // options page.
            if (ea.OptionsPages.Contains(typeof(OptIssueSuppression)))
            {
                IssueSuppressionsOptions.Instance.Load(OptIssueSuppression.Storage);
            }
        }

        private void actShowIssueSuppressionOptions_Execute(ExecuteEventArgs ea)
        {
            // Hides any menu that is already open before the popup is shown again at the new caret
            // position.
            stpSuppression.HidePopupMenu();
            TextView activeView = CodeRush.TextViews.Active;
            if (activeView == null)
                return;

            SourcePoint sourcePoint = CodeRush.Caret.SourcePoint;
            // The menu is placed at the screen point of the caret shifted by OffsetPoint(1, 0),
            // not at the caret itself.
            SourcePoint afterPoint = sourcePoint.OffsetPoint(1, 0);
            var menuPoint = activeView.GetScreenPoint(afterPoint);

            stpSuppression.ShowPopupMenu(menuPoint);
        }

        private void stpSuppression_GetSmartTagItemColors(object sender, GetSmartTagItemColorsEventArgs ea)
        {
            ea.PopupMenuColors = SuppressionMenuColors.Instance;
        }

        private void stpSuppression_GetSmartTagItems(object sender, GetSmartTagItemsEventArgs ea)
        {
            TextView activeView = CodeRush.TextViews.Active;
            if (activeView == null)
                return;

            IEnumerable<CodeIssue> issues = GetActiveIssue(activeView);
            if (issues == null)
                return;

            SourcePoint sourcePoint = CodeRush.Caret.SourcePoint;
            SourcePoint afterPoint = sourcePoint.OffsetPoint(1, 0);
            var menuPoint = activeView.GetScreenPoint(afterPoint);

            // The element at the caret gives the scope chain for every issue's sub-items, so all
            // items share the same scope choices.
            var items = GetSuppressionItems(CodeRush.Source.GetNodeAt(sourcePoint), issues);
            ea.AddRange(items);
        }

        private void actShowIssueSuppressionOptions_CheckAvailability(CheckActionAvailabilityEventArgs ea)
        {
            // Starts as unavailable, so every early return below leaves the action disabled.
            ea.Available = false;
            TextView activeView = CodeRush.TextViews.Active;
            if (activeView == null)
                return;

            IEnumerable<CodeIssue> issues = GetActiveIssue(activeView);
            if (issues == null)
                return;

            // The sequence is copied into a list only so it can be counted; the action is enabled
            // only when at least one issue is at the caret.
            var issueList = new List<CodeIssue>(issues);
            ea.Available = issueList.Count > 0;
        }
    }

    /// <summary>
    /// Holds one boolean option, read from and written to the "Default" section under the key
    /// "StoreCacheNearSolutionFile", with false when the key is absent.
    /// </summary>
    class IssueSuppressionsOptions
    {
        static IssueSuppressionsOptions _Instance;
        bool _NearSolution;

        public void Load(DecoupledStorage storage)
        {
            // A null storage leaves the current value in place; on a new instance that value is
            // false.
            if (storage == null)
                return;

            _NearSolution = storage.ReadBoolean("Default", "StoreCacheNearSolutionFile", false);
        }

        public void Save(DecoupledStorage storage)
        {
            if (storage == null)
                return;

            storage.WriteBoolean("Default", "StoreCacheNearSolutionFile", _NearSolution);
        }

        public static IssueSuppressionsOptions Default
        {
            // Each access returns a new, unloaded instance, so the value is always false, apart
            // from the shared Instance.
            get { return new IssueSuppressionsOptions(); }
        }

        static IssueSuppressionsOptions Load()
        {
            IssueSuppressionsOptions result = new IssueSuppressionsOptions();
            result.Load(OptIssueSuppression.Storage);
            return result;
        }

        public bool StoreCacheNearSolutionFile
        {
            get { return _NearSolution; }
            set { _NearSolution = value; }
        }

        /// <summary>
        /// Loads from OptIssueSuppression.Storage on first access and caches the result;
        /// ehOptionsChanged later reloads this same cached object in place.
        /// </summary>
        public static IssueSuppressionsOptions Instance
        {
            get
            {
                if (_Instance != null)
                    return _Instance;

                _Instance = Load();
                return _Instance;
            }
        }
    }
}
