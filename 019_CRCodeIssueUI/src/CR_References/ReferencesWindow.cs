/*
 * Holds the state and entry points of a Visual Studio tool window plug-in whose status strings
 * report references found across files. Its controls are a tree list, a code preview, bars, timers
 * and menus. The Guid attribute on the class supplies the identifier that the static ShowWindow
 * and HideWindow methods pass to CodeRush.ToolWindows, and Instance asks that same service for the
 * live control. The constructor builds the controls before giving the tree its image list.
 * InitializePlugIn then subscribes to the theme-change event, and FinalizePlugIn undoes that
 * subscription and clears reference state before the base teardown runs.
 */
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.PlugInCore;
using EnvDTE;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Collections;

namespace CR_References
{
	[
		Guid("aab4c3ca-6698-4109-9584-8adba4defa06"),
		DevExpress.CodeRush.Core.Title("References")
	]
	public partial class ReferencesWindow : ToolWindowPlugIn
	{
        /// <summary>
        /// Non-generic Hashtable, so keys and values are stored as object and every read needs a
        /// cast; indexing with an absent key returns null rather than throwing.
        /// </summary>
        private Hashtable _SlowElements = new Hashtable();
        /// <summary>
        /// Starts at -1, below any valid zero-based list index.
        /// </summary>
        private int _ParentIconIndex = -1;
        private Rectangle _SelectionRect = Rectangle.Empty;
        /// <summary>
        /// Each color below is built from three components, which FromArgb treats as red, green and
        /// blue with alpha fixed at 255, so all of them are fully opaque.
        /// </summary>
        private Color _RowHighlightColor = Color.FromArgb(161, 161, 255);
        private Color _HighlightColor = Color.FromArgb(254, 255, 169);
        private Color _ExpandCollapseButtonLineColor = Color.FromArgb(167, 198, 245);
        private Color _ExpandCollapsePlusMinusLineColor = Color.FromArgb(104, 152, 224);
        /// <summary>
        /// Summary and source-file colors hold the same value, 159, 189, 235, and type and status
        /// colors both hold 95, 145, 221; they are separate fields, so changing one leaves its twin
        /// as it was.
        /// </summary>
        private Color _SummaryColor = Color.FromArgb(159, 189, 235);
        private Color _ProjectNodeColor = Color.FromArgb(168, 195, 236);
        private Color _SourceFileColor = Color.FromArgb(159, 189, 235);
        private Color _NamespaceNodeColor = Color.FromArgb(127, 167, 228);
        private Color _TypeColor = Color.FromArgb(95, 145, 221);
        private Color _CautionColor = Color.FromArgb(222, 96, 96);
        private Color _StatusColor = Color.FromArgb(95, 145, 221);
        private Color _DottedLineColor = Color.FromArgb(162, 196, 248);
        private Color _MemberColor = Color.FromArgb(57, 119, 213);
        private Color _IndicatorColor = Color.FromArgb(131, 131, 253);
        private Color _LineColor = Color.FromArgb(205, 221, 245);
        private Color _SeparatorLineColor = Color.FromArgb(221, 232, 249);
        /// <summary>
        /// The only color here given as a named system color rather than as an explicit component
        /// triple.
        /// </summary>
        private Color _PositionColor = Color.DarkGray;
        private double _LastSplitterPercentage = 0.25;
        private GroupingOption _GroupingOption = GroupingOption.ByLocation;
        private Hashtable _FileListHelpers = new Hashtable();
        private bool _ShowClasses = true;
        private bool _ShowMembers = true;
        private bool _ShowNamespaceNodes = true;
        /// <summary>
        /// Starts at 1, the same value as DBL_MinLineHeightScale, so the initial line-height scale
        /// sits at the lower bound.
        /// </summary>
        private double _LineHeightScale = 1d;
        /// <summary>
        /// Custom numeric format with up to three optional decimals and trailing zeros dropped: 2.4
        /// formats as "2.4", 1.23456 as "1.235" and 3.0 as "3".
        /// </summary>
        private const string STR_TimeFormat                                     = "0.###";
        /// <summary>
        /// Composite format that joins two shortcut texts, e.g. Ctrl+R and F12 give "Ctrl+R or
        /// F12".
        /// </summary>
        private const string STR_Key1OrKey2                                     = "{0} or {1}";
        private const string STR_LiveSyncHint                                   = "Toggles between live sync (always showing active references) and command-driven mode.";
        private const string STR_PressToToggleCommandModeAndLiveSync            = "{0} to toggle states.";
        private const string STR_RefreshesTheReferencesInTheView                = "Refresh";
        private const string STR_PressToShowReferencesForTheActiveIdentifier    = "{0} to show references for the active identifier.";
        /// <summary>
        /// The escaped quotes put the command name in double quotes, so a {0} of ShowReferences
        /// yields (No shortcut yet for the "ShowReferences" command).
        /// </summary>
        private const string STR_NoKeyBinding                                   = "(No shortcut yet for the \"{0}\" command)";
        private const string STR_NoReferences                                   = "(no references)";
        private const string STR_Searching                                      = "searching...";
        private const string STR_PressToShowReferences                          = "(Press {0} to show references)";
        private const string STR_CommandModeReady                              = "Command-mode ready.";
        private const string STR_BackgroundParseIsInProgress                    = "ZenmeRix background parse is in progress...";
        /// <summary>
        /// Three templates split by count: one reference in one file, many in one file, and many in
        /// many files. Arguments go in the order count, files, seconds, e.g. 12, 3 and "0.5" give
        /// "12 references found in 3 files in 0.5 seconds.".
        /// </summary>
        private const string STR_OneReferenceFoundInOneFileInSeconds            = "1 reference found in 1 file in {0} seconds.";
        private const string STR_ReferencesFoundInOneFileInSeconds              = "{0} references found in 1 file in {1} seconds.";
        private const string STR_ReferencesFoundInFilesInSeconds                = "{0} references found in {1} files in {2} seconds.";
        /// <summary>
        /// Each click-here prompt has a second form with an extra leading {0} for a key. In those
        /// forms the element or namespace name moves to {1}, so the key has to be passed first.
        /// </summary>
        private const string STR_ClickHereToSeeReferencesForSlowElement         = "Click here to see references for {0}.";
        private const string STR_ClickHereOrPressToSeeReferencesForSlowElement  = "Click here or press {0} to see references for {1}.";
        private const string STR_ClickHereToSeeReferencesForTheNamespace        = "Click here to see references for the {0} namespace.";
        private const string STR_ClickHereOrPressToSeeReferencesForTheNamespace = "Click here or press {0} to see references for the {1} namespace.";
        private const string STR_LastSearchTimeInSeconds                        = "(Last search time was {0} seconds)";
        /// <summary>
        /// The leading space separates this sentence when it follows another one, e.g.
        /// "Command-mode ready." then " Loaded in 0.2 seconds.".
        /// </summary>
        private const string STR_LoadedInSeconds                                = " Loaded in {0} seconds.";
        /// <summary>
        /// Takes a name and a count, e.g. Foo and 3 give "References - Foo: 3 found".
        /// </summary>
        private const string STR_ReferencesFound                                = "References - {0}: {1} found";
        private const string STR_GroupByLocation                                = "Group by Location";
        private const string STR_GroupByUsage                                   = "Group by Usage";
        private const string STR_ToolWindowsCategory                            = "Tool Windows";
        private const string STR_ReferencesOptionsPage                          = "References";
        private const string STR_LayoutKey                                      = "Layout";
        private const string STR_SplitterPos                                    = "SplitterPos";
        private const string STR_FontKey                                        = "Font";
        private const string STR_ShowKey                                        = "Show";
        private const string STR_Size                                           = "Size";
        private const string STR_Name                                           = "Name";
        private const string STR_CategoryName                                   = "CategoryName";
        private const string STR_Projects                                       = "Projects";
        private const string STR_Files                                          = "Files";
        private const string STR_Classes                                        = "Classes";
        private const string STR_Members                                        = "Members";
        private const string STR_Namespaces                                     = "Namespaces";
        private const string STR_OrientationKey                                 = "Orientation";
        private const string STR_Landscape                                      = "Landscape";
        private const string STR_ColorsKey                                      = "Colors";
        private const string STR_Highlight                                      = "Highlight";
        private const string STR_Summary                                        = "Summary";
        private const string STR_Member                                         = "Member";
        private const string STR_Line                                           = "Line";
        private const string STR_SeparatorLine                                  = "SeparatorLine";
        private const string STR_Type                                           = "Type";
        private const string STR_Namespace                                      = "Namespace";
        private const string STR_Caution                                        = "Caution";
        private const string STR_Status                                         = "Status";
        private const string STR_Scale                                          = "Scale";
        private const string STR_ExpandCollapseButton                           = "ExpandCollapseButton";
        private const string STR_File                                           = "File";
        private const string STR_Project                                        = "Project";
        private const string STR_Indicator                                      = "Indicator";
        private const string STR_RowHighlight                                   = "Row Highlight";
        private const string STR_LiveSyncKey                                    = "LiveSync";
        private const string STR_Active                                         = "Active";
        private const string STR_ReferencesOnly                                 = "ReferencesOnly";
        private const string STR_Portrait                                       = "Portrait";
        private const string STR_ExpandCollapsePlusMinusLine                    = "ExpandCollapsePlusMinusLine";
        private const string STR_Behavior                                       = "Behavior";
        private const string STR_IgnorePrimitives                               = "IgnorePrimitives";
        private const string STR_SortKey                                        = "Sort";
        private const string STR_Alphabetical                                   = "Alphabetical";
        private const string STR_ByRefCount                                     = "ByRefCount";
        private const string STR_VisualizeReferenceSearch                       = "VisualizeReferenceSearch";
        private const string STR_Processing                                     = "Processing";
        private const string STR_LineHeightScale                                = "Line Height Scale";
        private const string STR_ShowLines                                      = "Show Lines";
        private const string STR_DistinguishTypesAndConstructors		 	    = "DistinguishTypesAndConstructors"; 
        private const int    INT_SummarySpacing                                 = 10;
        private const int    INT_IconSpace                                      = 2;
        /// <summary>
        /// The five node-kind scales all hold .9 and the summary scale holds .8, so summary text is
        /// the only one set smaller than the rest.
        /// </summary>
        private const float  FLOAT_ProjectScale                                 = .9f;
        private const float  FLOAT_SourceFileScale                              = .9f;
        private const float  FLOAT_NamespaceScale                               = .9f;
        private const float  FLOAT_TypeScale                                    = .9f;
        private const float  FLOAT_MemberScale                                  = .9f;
        private const float  FLOAT_SummaryScale                                 = .8f;
        /// <summary>
        /// Both bounds are float constants, so the lower bound keeps the fraction .1 and the upper
        /// bound 101 converts to 101f exactly.
        /// </summary>
        private const float  INT_MaxFontScale                                   = 101;
        private const float  INT_MinFontScale                                   = .1f;
        private const float  FLOAT_ParentIconOpacity                            = .5f;
        private const float  FLOAT_PositionFontScale                            = .8f;
        /// <summary>
        /// These double constants take float literals; 1.0f and 4.0f are exactly representable, so
        /// they widen to exactly 1.0 and 4.0. Compounding the 1.1 factor from 1.0 gives about 3.80
        /// after fourteen steps and about 4.18 after fifteen, which is past the upper bound.
        /// </summary>
        private const double DBL_MinLineHeightScale                             = 1.0f;
        private const double DBL_MaxLineHeightScale                             = 4.0f;
        private const double DBL_LineHeightScaleFactor                          = 1.1;
        /// <summary>
        /// Read as System.Windows.Forms.Timer intervals, which are in milliseconds, these are 3
        /// seconds and 0.4 seconds.
        /// </summary>
        private const int    INT_TimerUpdateLong                                = 3000;
        private const int    INT_TimerUpdateShort                               = 400;
        private const int    INT_IconSide                                       = 16;
        private const int    INT_GreenLightGo                                   = 371;
        private const int    INT_RedLightStop                                   = 372;
        private const string STR_ShowReferencesAction                           = "ShowReferences";
        private const double DBL_SlowSearchTime                                 = 2.4;
        private const bool   DEFAULT_VisualizeReferenceSearch                   = true;
        private const bool   DEFAULT_DistinguishTypesAndConstructors			= false;
        private const bool   DEFAULT_ShowLines                                  = true;
        private SourcePoint _LastTextStart;
        /// <summary>
        /// Like the Font fields below, ImageAttributes wraps a GDI+ object and implements
        /// IDisposable.
        /// </summary>
        private System.Drawing.Imaging.ImageAttributes _TransparentImageAttributes;
        private string _LastPreviewCode  = null;
        private string _LastLanguageID = null;
        private TreeListNode _LastNodePreviewed = null;
        private bool _ClickToSeeReferences = false;
        /// <summary>
        /// These two flags are static, so every ReferencesWindow instance in the process reads and
        /// writes the same values rather than holding its own.
        /// </summary>
        private static bool _ShowingReferencesByCommand = false;
        private static bool _Visible = false;
        private bool _JustSelectedReferenceInEditor = false;
        private bool _IgnorePrimitiveTypesInLiveSyncMode = false;
		private bool _CodeWasChangedSinceLastLookup = false;
        private bool _WindowOptionsChanged = false;
		private bool _LiveSyncActive;
        private bool _LoadingSettings = false;
        /// <summary>
        /// Zero until assigned. System.Drawing.Font rejects an em size of zero or less with
        /// ArgumentException, so the initial 0 cannot be used directly as a font size.
        /// </summary>
        private float _FontSize = 0;
        private float _FontScale = 0;
        private string _FontFamilyName;
        private string _CategoryFontFamilyName;
        /// <summary>
        /// Each Font holds a GDI+ handle and implements IDisposable; replacing one of these fields
        /// with a new Font does not release the old one by itself.
        /// </summary>
        private System.Drawing.Font _EditorFont;
        private System.Drawing.Font _PositionFont;
        private System.Drawing.Font _EditorBoldFont;
        private System.Drawing.Font _TypeFont;
        private System.Drawing.Font _SummaryFont;
        private System.Drawing.Font _SourceFileFont;
        private System.Drawing.Font _NamespaceFont;
        private System.Drawing.Font _ProjectFont;
        private System.Drawing.Font _MemberFont;
        private int _ReferenceLineHeight;
        private int _NamespaceLineHeight;
        private int _TypeLineHeight;
        private int _SourceFileHeight;
        private int _ProjectNodeHeight;
        private int _MemberHeight;
        private int _SpaceWidth;
        private IElement _LastDeclaration;
        private ZenmeRixEvents events;
        private IElementCollection _References;
        private bool _SearchOnIdle;
        private bool _WaitingForSolutionOpen;
        private bool _WaitingForBackgroundParse;
        private bool _ShowProjectNodes;
        private bool _ShowFiles;
        private int _StartNormalHighlight;
        private int _StopNormalHighlight;
        private ReferencesInfo _ReferencesInfo = null;
        private SortOption _SortOption;
        private TreeList tlReferences;
        private TreeListColumn trLsReferences;
        private DevExpress.CodeRush.UserControls.CodeView codeView1;
        private System.Windows.Forms.Timer tmrUpdateView;
        private System.Windows.Forms.Timer tmrUpdateCodeView;
        private System.Windows.Forms.Timer tmrUpdateSplitter;
        private DevExpress.ZenmeRix.Controls.Utils.ToolTipController tipController;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarManager bars;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl barDockControlTop;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl barDockControlBottom;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl barDockControlLeft;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl barDockControlRight;
        private DevExpress.ZenmeRix.Controls.XtraBars.Bar bar3;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarStaticItem stcStatus;
        private DevExpress.ZenmeRix.Controls.XtraBars.Bar barStandard;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnShowProjectNodes;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnShowClasses;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnShowFiles;
		private DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemComboBox repositoryItemComboBox1;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem barButtonItem1;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarEditItem CmbSortBy;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnShowMembers;
		private DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl pnlReferences;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnLandscape;
        private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnPortrait;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnLiveSyncToggle;
		private System.Windows.Forms.Timer tmrCalculateColumnWidth;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnShowNamespaces;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnFontIncrease;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnFontDecrease;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnRefresh;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem barButtonItem2;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnReferencesOnly;
		private System.Windows.Forms.ContextMenu mnuTreeList;
		private System.Windows.Forms.MenuItem itmCollapseAll;
		private System.Windows.Forms.MenuItem itmExpandAll;
		private System.Windows.Forms.MenuItem itmCollapseChildren;
		private System.Windows.Forms.MenuItem itmLayout;
		private System.Windows.Forms.MenuItem itmPortrait;
		private System.Windows.Forms.MenuItem itmLandscape;
		private System.Windows.Forms.MenuItem itmReferencesOnly;
		private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblMainStatus;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnSortByReference;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnSortAlphabetically;
		private DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl pnlCodePreview;
		private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblParentName;
		private DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl pnlParentInfo;
		private DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl pnlIcon;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnSnapshot;
		private DevExpress.ZenmeRix.Controls.XtraTab.XtraTabPage xtraTabPage1;
		private DevExpress.ZenmeRix.Controls.XtraTab.XtraTabPage xtraTabPage2;
		private DevExpress.ZenmeRix.Controls.XtraTab.XtraTabControl tbsSnapshots;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnVisualize;
		private System.Windows.Forms.MenuItem menuItem2;
		private System.Windows.Forms.MenuItem itmReferenceColor;
		private DevExpress.ZenmeRix.Controls.XtraEditors.SplitterControl splitter1;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem barButtonItem3;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem barButtonItem4;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnShowLines;
		private IContainer components;
		private DevExpress.ZenmeRix.Controls.XtraBars.BarButtonItem btnDistinguishTypesAndConstructors;
		private bool _HighlightEmphasisRange;
		private CascadeMemberSearcher _CascadeSearcher;

        /// <summary>
        /// Runs when the tool window control is created, before the plug-in lifecycle methods.
        /// </summary>
        public ReferencesWindow()
		{
			// tlReferences has no initializer in this file and starts as null. InitializeComponent
			// is the only call made before the next line, so that line depends on it having
			// assigned the tree list; if it has not, the next line throws NullReferenceException.
			InitializeComponent();
            // Points the tree's state images at the shared source-model image list, so a node's
            // state image index selects an icon from that list.
            tlReferences.StateImageList = CodeRush.Resources.SourceModelImages;
		}

        /// <summary>
        /// Subscribes to theme changes before letting the base class finish its own initialization.
        /// </summary>
        public override void InitializePlugIn()
        {
            // When VSSettings is null the subscription is skipped, and no theme-change
            // notifications reach this window.
            if (CodeRush.VSSettings != null)
            {
                CodeRush.VSSettings.VSThemeChanged += new EventHandler(ehVSThemeChanged);
            }
            base.InitializePlugIn();
        }

        /// <summary>
        /// Tears down in the reverse order of InitializePlugIn: the event subscription first, then
        /// the reference fields, then the base class.
        /// </summary>
        public override void FinalizePlugIn()
        {
            if (CodeRush.VSSettings != null)
            {
                // Removing a freshly created delegate works because delegate equality compares the
                // target object and the method, not the delegate instance. Without this removal,
                // VSSettings would keep a reference to this window through its event list.
                CodeRush.VSSettings.VSThemeChanged -= new EventHandler(ehVSThemeChanged);
            }
            // Runs before base.FinalizePlugIn, so the base teardown happens after the reference
            // fields have been cleared.
            ClearReferenceFields();
            base.FinalizePlugIn();
        }

        #region Plug-in Access Methods
        /// <summary>
        /// Static, so callers can open the window without holding an instance.
        /// </summary>
        public static EnvDTE.Window ShowWindow()
		{
            // typeof(ReferencesWindow).GUID returns the value from the Guid attribute on the
            // class, so this call and HideWindow both address the window registered under that
            // identifier.
            return CodeRush.ToolWindows.Show(typeof(ReferencesWindow).GUID);
		}

		/// <summary>
		/// Uses the same GUID as ShowWindow, so the two calls act on the same tool window.
		/// </summary>
		public static EnvDTE.Window HideWindow()
		{
            return CodeRush.ToolWindows.Hide(typeof(ReferencesWindow).GUID);
		}

		/// <summary>
		/// Queries CodeRush.ToolWindows on every read rather than caching the control in a field.
		/// </summary>
		public static ReferencesWindow Instance
		{
			get
			{ 
                // The explicit cast passes a null result through as null but throws
                // InvalidCastException if the service returns a control of another type.
                return (ReferencesWindow)CodeRush.ToolWindows.GetPlugInControl(typeof(ReferencesWindow));
			}
		}
		#endregion
	}
}
