/*
 * Hosts a tool window that pairs a topic tree (tlPages) with an embedded browser that shows HTML
 * guide pages. Selecting a node, clicking a guide link or searching leads to DisplayPage.
 * DisplayPage runs the page source through %name% substitution and the tag handlers registered in
 * LoadUserGuideTagHandlers, writes the result to a temp file and navigates the browser to it. The
 * tag handlers read shared state during that rewrite, including _CurrentNode, the filter fields
 * and the last class or command name, so callers set it before rendering. Back and Forward rewrite
 * a stored copy of an earlier rendering instead. Read marks and settings live in lazily reopened
 * storages, and tree edits are saved when the window hides.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics.General;
using DevExpress.CodeRush.Extensions;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.UserControls;
using DevExpress.ZenmeRix.PlugInCore;
using System.Text;
using EnvDTE;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;
using DevExpress.CodeRush.Diagnostics;
using System.Web;

namespace BriteLio
{
	[Guid("012AFA4E-96DC-4431-8067-2760374D5741")]
	[Title("Guide")]
	[ComVisible(true)]
	public class UserGuideWindow : ToolWindowPlugIn 
	{
		/// <summary>
		/// Category passed to CodeRush.Options.GetStorage for both storages; it is paired with
		/// STR_Topics for the settings storage and with STR_PagesStatus for the read-mark storage.
		/// </summary>
		private const string STR_Category = "Tool Windows";
		private const string STR_Topics = "User Guide";
		private const string STR_PagesStatus = "User Guide Pages Status";
		private const string STR_TutorialPage = "TutorialPage";

		/// <summary>
		/// Tree paths looked up by LoadDynamicTopics; the backslash separates levels, so
		/// STR_Templates names the "Templates" child of the "Reference" topic.
		/// </summary>
		private const string STR_Reference = @"Reference";
		private const string STR_Templates = @"Reference\Templates";

		/// <summary>
		/// Page file given to the Templates node when LoadDynamicTopics has to create that node
		/// under Reference.
		/// </summary>
		private const string STR_TemplatesHTML = "Reference_Templates.htm";

		/// <summary>
		/// State image indexes chosen by SetStateImage: the Pages pair for nodes with children, the
		/// Page pair for leaves, and the Old variant once IsRead reports the topic as read.
		/// </summary>
		private const int INT_PagesImgIdx = 368;
		private const int INT_PagesImgIdxOld = 369;
		private const int INT_PageImgIdx = 192;
		private const int INT_PageImgIdxOld = 193;
		/// <summary>
		/// Pixel offsets used by PaintLogo and CorrectTitleVisibility to place the logo image and
		/// the title text that follows it.
		/// </summary>
		private const int INT_LogoTop = 1;
		private const int INT_LogoLeft = 1;
		private const int INT_LogoTitleSpace = 4;
		/// <summary>
		/// Portrait layout gives the splitter this height so the title strip can be painted on it.
		/// </summary>
		private const int INT_LogoControlHeight = 27;
		/// <summary>
		/// Splitter width in landscape layout; PaintLogo also subtracts it from the title bounds.
		/// </summary>
		private const int INT_SplitWidth = 5;

		/// <summary>
		/// Top offset and horizontal gap used when PlaceButtonsOn and LayoutButtons position the
		/// Back, Forward and Search buttons.
		/// </summary>
		private const int INT_ToolButtonsTop = 2;
		private const int INT_ToolButtonsSpace = 2;

		/// <summary>
		/// Measured pixel width of Title in _TitleFont. The Title setter refreshes it, and
		/// CorrectTitleVisibility compares it with the width available beside the buttons.
		/// </summary>
		private int _TitleWidth;
		private System.ComponentModel.IContainer components;
		private MenuItem miCopyTopicTechSupportMessage;
		/// <summary>
		/// _OldHeight and _OldWidth keep the tree panel size from before MoveSplitter collapsed it,
		/// so that Position.Normal can restore it.
		/// </summary>
		private int _OldHeight;
		private int _OldWidth;
		/// <summary>
		/// Left edge of edtSearch saved before CorrectButtonsVisibility hides the label; it is used
		/// to restore the edit box later.
		/// </summary>
		private int _OldLeft;

		/// <summary>
		/// True only while HandleFilterGroup reruns filter replacement, so that lang="default"
		/// blocks are kept on that second pass.
		/// </summary>
		private bool _AllowDefaultLang;
		private bool _DrawCodeRushLogo = true;
		private bool _AutomaticLayout;
		/// <summary>
		/// While true, tlPages_FocusedNodeChanged does not load pages; it is set during tree
		/// loading and while LoadHistory moves the focus.
		/// </summary>
		private bool _IsLoading;
		/// <summary>
		/// Dirty flag for the tree structure; SaveStaticTopics writes the tree only when it is set,
		/// then clears it.
		/// </summary>
		private bool _ChangesWereMade;

		/// <summary>
		/// Decoded path of the page last passed to DisplayPage; reloads, EditCurrentFile and the
		/// page-link menu read it.
		/// </summary>
		private string _LastFileLoaded;
		private string _LastFileNavigated = "";

		/// <summary>
		/// Values substituted for %LastClassName%, %LastSimpleClassName% and %LastCommandName% by
		/// ReplaceParamsHTML; they are set when "!C~" and "!L~" links are processed.
		/// </summary>
		private string _LastClassName;
		private string _LastSimpleClassName;
		private string _LastCommandName;
		private string _Title;
		/// <summary>
		/// Language compared by HandleFilter when _FilterOption is Selected; it is persisted under
		/// config/filterlanguage.
		/// </summary>
		private string _FilterLanguage = "";
		/// <summary>
		/// Static because the static GetKeyCommandHtml uses it as the link topic;
		/// LoadUserGuideSettings copies it from the settings.
		/// </summary>
		private static string _CustomKeyBindingTopic;
		private MenuItem miCopyTopicLink;
		private MenuItem miCopyPageLink;
		private MenuItem miAddRootTopic;
		private MenuItem miAddTopic;
		private MenuItem miEditPage;
		private MenuItem miActiveLanguage;
		private MenuItem miAllLanguages;
		private MenuItem menuItem6;
		private MenuItem miFilterBy;
		private MenuItem miSep2;
		private MenuItem miMoveTopicUp;
		private MenuItem miMoveTopicDown;
		private MenuItem miDeleteTopic;
		private MenuItem miMarkTopicRead;
		private MenuItem miMarkSubTopicsRead;
		private MenuItem miMarkSubTopicsUnread;
		private MenuItem miMarkTopicUnread;
		private DevExpress.CodeRush.Core.Action cmdBrowseBack;
		private DevExpress.CodeRush.Core.Action cmdBrowseForward;
		private FileSystemWatcher fileWatcher;

		/// <summary>
		/// Current filter mode read by HandleFilter: All keeps every block, Active compares blocks
		/// with the editor's active language, and Selected compares them with _FilterLanguage.
		/// </summary>
		private FilterOption _FilterOption;
		private Font _TitleFont;
		/// <summary>
		/// Name/value pairs parsed from the $(...)$ part of an "!L~" link; RetreivePageParameters
		/// clears them before parsing, and ReplaceParamsHTML substitutes them as %name%.
		/// </summary>
		private Hashtable _PageParameters;
		/// <summary>
		/// Node whose page is being rendered; HandleSubList, HandleNextPage and HandlePrevPage read
		/// it during tag processing, so LoadHTML sets it before DisplayPage.
		/// </summary>
		private TreeListNode _CurrentNode;
		/// <summary>
		/// Node that had the focus when the age timer last restarted; tmrAge_Tick marks it read
		/// only if the focus has not moved since then.
		/// </summary>
		private TreeListNode _BeingReadNode;
		/// <summary>
		/// Back and forward history lists. GetTutorialText clears the forward list whenever a new
		/// page is rendered.
		/// </summary>
		private UserGuideHistoryList _TutorialHistory = new UserGuideHistoryList();
		private UserGuideHistoryList _TutorialHistoryFwd = new UserGuideHistoryList();
		/// <summary>
		/// History entry for the page now shown; GetTutorialText fills its Text and FileName, and
		/// PushHistory moves it to the back list before a new entry replaces it.
		/// </summary>
		private UserGuideHistoryItem _ThisPageHistory;
		private Color _SplitBackColor = Color.FromArgb(41, 87, 165);
		/// <summary>
		/// Backing field of TutorialLayout. DoLandscapeLayout and DoPortraitLayout assign it
		/// directly so that the property setter does not call DoLayout again.
		/// </summary>
		private ToolWindowLayout _Layout;
		private UserGuideSettings _Settings;

		private CRWebBrowser Browser;
		/// <summary>
		/// Storages opened on first use by the SettingsStorage and PagesStatusStorage getters and
		/// reopened after SaveChanges disposes them.
		/// </summary>
		private DevExpress.CodeRush.Core.DecoupledStorage _SettingsStorage;
		private DevExpress.CodeRush.Core.DecoupledStorage _PagesStatusStorage;

		private UserGuideTags _UserGuideTags;
		/// <summary>
		/// 5000 ms one-shot timer; a topic that keeps the focus until it ticks is marked read.
		/// </summary>
		private Timer tmrAge;
		/// <summary>
		/// 250 ms debounce timer for the search box; each edit restarts it, and its tick runs
		/// DoSearch once.
		/// </summary>
		private Timer tmrSearch;
		private ContextMenu mnuTree;
		private ImageList ilCodeRushLogo;
		private ZenmeRixEvents crEvents;
		private TreeListColumn treeListColumn1;
		private Splitter split;
		private Panel pnlBrowser;
		private TreeList tlPages;
		private DevExpress.ZenmeRix.Controls.XtraEditors.ButtonEdit edtSearch;
		private TreeListColumn colTutorials;
		private Panel pnlLogo;
		private Panel pnlTreeList;
		private Panel pnlTool;
		private MenuItem miBack;
		private MenuItem miForward;
		private MenuItem miOptions;
		private MenuItem miSep3;
		private MenuItem miSep4;
		private MenuItem miSep5;
		private MenuItem miSep6;
		private MenuItem miSep7;		
		private MenuItem miEditTopicHint;

        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnSearch;
        private System.Windows.Forms.Label lblSearch;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnForward;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnBack;
		private MenuItem miSep1;
		private MenuItem miEditTopicProduct;
		private DevExpress.CodeRush.Core.Action actMoveTopicUp;
		private DevExpress.CodeRush.Core.Action actMoveTopicDown;
		private DevExpress.CodeRush.Core.Action actSetUserGuideOption;
		private DescriptionHint _Hint;

		/// <summary>
		/// Designer controls are created first, then Initialize sets up the title font, the hint
		/// and the tag handler table that rendering needs.
		/// </summary>
		public UserGuideWindow()
		{
			InitializeComponent();
			Initialize();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null)) components.Dispose();
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Builds the context menu that the tree and the browser share, the timers and the
		/// registered CodeRush actions. It also creates a FileSystemWatcher whose events are
		/// marshalled to this control through SynchronizingObject, and the initial docking of the
		/// tree panel, splitter and browser panel that the layout methods later rearrange.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			DevExpress.CodeRush.Core.Parameter param5 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
			DevExpress.CodeRush.Core.Parameter param6 = new DevExpress.CodeRush.Core.Parameter(new DevExpress.CodeRush.Core.StringParameterType());
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(UserGuideWindow));
			this.mnuTree = new System.Windows.Forms.ContextMenu();
			this.miBack = new System.Windows.Forms.MenuItem();
			this.miForward = new System.Windows.Forms.MenuItem();
			this.miSep1 = new System.Windows.Forms.MenuItem();
			this.miFilterBy = new System.Windows.Forms.MenuItem();
			this.miAllLanguages = new System.Windows.Forms.MenuItem();
			this.miActiveLanguage = new System.Windows.Forms.MenuItem();
			this.menuItem6 = new System.Windows.Forms.MenuItem();
			this.miSep2 = new System.Windows.Forms.MenuItem();
			this.miEditPage = new System.Windows.Forms.MenuItem();
			this.miAddTopic = new System.Windows.Forms.MenuItem();
			this.miAddRootTopic = new System.Windows.Forms.MenuItem();
			this.miDeleteTopic = new System.Windows.Forms.MenuItem();
			this.miEditTopicProduct = new System.Windows.Forms.MenuItem();
			this.miEditTopicHint = new System.Windows.Forms.MenuItem();
			this.miSep3 = new System.Windows.Forms.MenuItem();
			this.miCopyTopicTechSupportMessage = new System.Windows.Forms.MenuItem();
			this.miCopyTopicLink = new System.Windows.Forms.MenuItem();
			this.miCopyPageLink = new System.Windows.Forms.MenuItem();
			this.miSep4 = new System.Windows.Forms.MenuItem();
			this.miMoveTopicUp = new System.Windows.Forms.MenuItem();
			this.miMoveTopicDown = new System.Windows.Forms.MenuItem();
			this.miSep5 = new System.Windows.Forms.MenuItem();
			this.miMarkTopicRead = new System.Windows.Forms.MenuItem();
			this.miMarkSubTopicsRead = new System.Windows.Forms.MenuItem();
			this.miSep6 = new System.Windows.Forms.MenuItem();
			this.miMarkTopicUnread = new System.Windows.Forms.MenuItem();
			this.miMarkSubTopicsUnread = new System.Windows.Forms.MenuItem();
			this.miSep7 = new System.Windows.Forms.MenuItem();
			this.miOptions = new System.Windows.Forms.MenuItem();
			this.tmrAge = new System.Windows.Forms.Timer(this.components);
			this.fileWatcher = new System.IO.FileSystemWatcher();
			this.tmrSearch = new System.Windows.Forms.Timer(this.components);
			this.ilCodeRushLogo = new System.Windows.Forms.ImageList(this.components);
			this.crEvents = new DevExpress.ZenmeRix.PlugInCore.ZenmeRixEvents(this.components);
			this.cmdBrowseBack = new DevExpress.CodeRush.Core.Action(this.components);
			this.cmdBrowseForward = new DevExpress.CodeRush.Core.Action(this.components);
			this.Browser = new DevExpress.CodeRush.UserControls.CRWebBrowser();
			this.treeListColumn1 = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
			this.split = new System.Windows.Forms.Splitter();
			this.pnlBrowser = new System.Windows.Forms.Panel();
			this.pnlLogo = new System.Windows.Forms.Panel();
			this.tlPages = new DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList();
			this.colTutorials = new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn();
			this.btnSearch = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
			this.lblSearch = new System.Windows.Forms.Label();
			this.edtSearch = new DevExpress.ZenmeRix.Controls.XtraEditors.ButtonEdit();
			this.pnlTreeList = new System.Windows.Forms.Panel();
			this.pnlTool = new System.Windows.Forms.Panel();
			this.btnForward = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
			this.btnBack = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
			this.actSetUserGuideOption = new DevExpress.CodeRush.Core.Action(this.components);
			this.actMoveTopicUp = new DevExpress.CodeRush.Core.Action(this.components);
			this.actMoveTopicDown = new DevExpress.CodeRush.Core.Action(this.components);
			((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.fileWatcher)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.crEvents)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cmdBrowseBack)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.cmdBrowseForward)).BeginInit();
			this.pnlBrowser.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.tlPages)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.edtSearch.Properties)).BeginInit();
			this.pnlTreeList.SuspendLayout();
			this.pnlTool.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.actSetUserGuideOption)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actMoveTopicUp)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.actMoveTopicDown)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// mnuTree
			// 
			this.mnuTree.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					this.miBack,
																					this.miForward,
																					this.miSep1,
																					this.miFilterBy,
																					this.miSep2,
																					this.miEditPage,
																					this.miAddTopic,
																					this.miAddRootTopic,
																					this.miDeleteTopic,
																					this.miEditTopicProduct,
																					this.miEditTopicHint,
																					this.miSep3,
																					this.miCopyTopicTechSupportMessage,
																					this.miCopyTopicLink,
																					this.miCopyPageLink,
																					this.miSep4,
																					this.miMoveTopicUp,
																					this.miMoveTopicDown,
																					this.miSep5,
																					this.miMarkTopicRead,
																					this.miMarkSubTopicsRead,
																					this.miSep6,
																					this.miMarkTopicUnread,
																					this.miMarkSubTopicsUnread,
																					this.miSep7,
																					this.miOptions});
			this.mnuTree.Popup += new System.EventHandler(this.mnuTree_Popup);
			// 
			// miBack
			// 
			this.miBack.Index = 0;
			this.miBack.Text = "Back";
			this.miBack.Click += new System.EventHandler(this.miBack_Click);
			// 
			// miForward
			// 
			this.miForward.Index = 1;
			this.miForward.Text = "Forward";
			this.miForward.Click += new System.EventHandler(this.miForward_Click);
			// 
			// miSep1
			// 
			this.miSep1.Index = 2;
			this.miSep1.Text = "-";
			// 
			// miFilterBy
			// 
			this.miFilterBy.Index = 3;
			this.miFilterBy.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																					   this.miAllLanguages,
																					   this.miActiveLanguage,
																					   this.menuItem6});
			this.miFilterBy.Text = "Filter by...";
			// 
			// miAllLanguages
			// 
			this.miAllLanguages.Checked = true;
			this.miAllLanguages.Index = 0;
			this.miAllLanguages.Text = "All languages";
			this.miAllLanguages.Click += new System.EventHandler(this.miAllLanguages_Click);
			// 
			// miActiveLanguage
			// 
			this.miActiveLanguage.Index = 1;
			this.miActiveLanguage.Text = "Active language";
			this.miActiveLanguage.Click += new System.EventHandler(this.miActiveLanguage_Click);
			// 
			// menuItem6
			// 
			this.menuItem6.Index = 2;
			this.menuItem6.Text = "-";
			// 
			// miSep2
			// 
			this.miSep2.Index = 4;
			this.miSep2.Text = "-";
			// 
			// miEditPage
			// 
			this.miEditPage.Index = 5;
			this.miEditPage.Text = "Edit Page";
			this.miEditPage.Click += new System.EventHandler(this.miEditPage_Click);
			// 
			// miAddTopic
			// 
			this.miAddTopic.Index = 6;
			this.miAddTopic.Text = "Add Topic";
			this.miAddTopic.Click += new System.EventHandler(this.miAddTopic_Click);
			// 
			// miAddRootTopic
			// 
			this.miAddRootTopic.Index = 7;
			this.miAddRootTopic.Text = "Add Root Topic";
			this.miAddRootTopic.Click += new System.EventHandler(this.miAddRootTopic_Click);
			// 
			// miDeleteTopic
			// 
			this.miDeleteTopic.Index = 8;
			this.miDeleteTopic.Text = "Delete Topic";
			this.miDeleteTopic.Click += new System.EventHandler(this.miDeleteTopic_Click);
			// 
			// miEditTopicProduct
			// 
			this.miEditTopicProduct.Index = 9;
			this.miEditTopicProduct.Text = "Edit Topic Product";
			this.miEditTopicProduct.Click += new System.EventHandler(this.miEditTopicProduct_Click);
			// 
			// miEditTopicHint
			// 
			this.miEditTopicHint.Index = 10;
			this.miEditTopicHint.Text = "Edit Topic Hint";
			this.miEditTopicHint.Visible = false;
			this.miEditTopicHint.Click += new System.EventHandler(this.miEditTopicHint_Click);
			// 
			// miSep3
			// 
			this.miSep3.Index = 11;
			this.miSep3.Text = "-";
			// 
			// miCopyTopicTechSupportMessage
			// 
			this.miCopyTopicTechSupportMessage.Index = 12;
			this.miCopyTopicTechSupportMessage.Text = "Copy topic path (for technical support)";
			this.miCopyTopicTechSupportMessage.Click += new System.EventHandler(this.miCopyTopicTechSupportMessage_Click);
			// 
			// miCopyTopicLink
			// 
			this.miCopyTopicLink.Index = 13;
			this.miCopyTopicLink.Text = "Copy topic link";
			this.miCopyTopicLink.Click += new System.EventHandler(this.miCopyTopicLink_Click);
			// 
			// miCopyPageLink
			// 
			this.miCopyPageLink.Index = 14;
			this.miCopyPageLink.Text = "Copy page link";
			this.miCopyPageLink.Click += new System.EventHandler(this.miCopyPageLink_Click);
			// 
			// miSep4
			// 
			this.miSep4.Index = 15;
			this.miSep4.Text = "-";
			// 
			// miMoveTopicUp
			// 
			this.miMoveTopicUp.Index = 16;
			this.miMoveTopicUp.Text = "Move topic up";
			this.miMoveTopicUp.Click += new System.EventHandler(this.miMoveTopicUp_Click);
			// 
			// miMoveTopicDown
			// 
			this.miMoveTopicDown.Index = 17;
			this.miMoveTopicDown.Text = "Move topic down";
			this.miMoveTopicDown.Click += new System.EventHandler(this.miMoveTopicDown_Click);
			// 
			// miSep5
			// 
			this.miSep5.Index = 18;
			this.miSep5.Text = "-";
			// 
			// miMarkTopicRead
			// 
			this.miMarkTopicRead.Index = 19;
			this.miMarkTopicRead.Text = "Mark topic as read";
			this.miMarkTopicRead.Click += new System.EventHandler(this.miMarkTopicRead_Click);
			// 
			// miMarkSubTopicsRead
			// 
			this.miMarkSubTopicsRead.Index = 20;
			this.miMarkSubTopicsRead.Text = "Mark topic and children as read";
			this.miMarkSubTopicsRead.Click += new System.EventHandler(this.miMarkSubTopicsRead_Click);
			// 
			// miSep6
			// 
			this.miSep6.Index = 21;
			this.miSep6.Text = "-";
			// 
			// miMarkTopicUnread
			// 
			this.miMarkTopicUnread.Index = 22;
			this.miMarkTopicUnread.Text = "Mark topic as unread";
			this.miMarkTopicUnread.Click += new System.EventHandler(this.miMarkTopicUnread_Click);
			// 
			// miMarkSubTopicsUnread
			// 
			this.miMarkSubTopicsUnread.Index = 23;
			this.miMarkSubTopicsUnread.Text = "Mark topic and children as unread";
			this.miMarkSubTopicsUnread.Click += new System.EventHandler(this.miMarkSubTopicsUnread_Click);
			// 
			// miSep7
			// 
			this.miSep7.Index = 24;
			this.miSep7.Text = "-";
			// 
			// miOptions
			// 
			this.miOptions.Index = 25;
			this.miOptions.Text = "Options...";
			this.miOptions.Click += new System.EventHandler(this.miOptions_Click);
			// 
			// tmrAge
			// 
			this.tmrAge.Interval = 5000;
			this.tmrAge.Tick += new System.EventHandler(this.tmrAge_Tick);
			// 
			// fileWatcher
			// 
			this.fileWatcher.EnableRaisingEvents = true;
			this.fileWatcher.NotifyFilter = System.IO.NotifyFilters.LastWrite;
			this.fileWatcher.SynchronizingObject = this;
			this.fileWatcher.Changed += new System.IO.FileSystemEventHandler(this.fileWatcher_Changed);
			// 
			// tmrSearch
			// 
			this.tmrSearch.Interval = 250;
			this.tmrSearch.Tick += new System.EventHandler(this.tmrSearch_Tick);
			// 
			// ilCodeRushLogo
			// 
			this.ilCodeRushLogo.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilCodeRushLogo.ImageStream")));
			this.ilCodeRushLogo.TransparentColor = System.Drawing.Color.Transparent;
			this.ilCodeRushLogo.Images.SetKeyName(0, "");
			// 
			// crEvents
			// 
			this.crEvents.DocumentLanguageChanged += new DevExpress.CodeRush.Core.DocumentLanguageChangedHandler(this.crEvents_DocumentLanguageChanged);
			this.crEvents.BeginShutdown += new DevExpress.CodeRush.Core.DefaultHandler(this.crEvents_BeginShutdown);
			this.crEvents.OptionsChanged += new DevExpress.CodeRush.Core.OptionsChangedEventHandler(this.crEvents_OptionsChanged);
			// 
			// cmdBrowseBack
			// 
			this.cmdBrowseBack.ActionName = "TutorialBrowseBack";
			this.cmdBrowseBack.ButtonText = "Browse Back";
			this.cmdBrowseBack.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
			this.cmdBrowseBack.Description = "Moves backward through the history of pages displayed in the User Guide";
			this.cmdBrowseBack.ImageBackColor = System.Drawing.Color.Empty;
			this.cmdBrowseBack.ToolbarItem.ButtonIsPressed = false;
			this.cmdBrowseBack.ToolbarItem.Image = null;
			this.cmdBrowseBack.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.cmdBrowseBack_Execute);
			// 
			// cmdBrowseForward
			// 
			this.cmdBrowseForward.ActionName = "TutorialBrowseForward";
			this.cmdBrowseForward.ButtonText = "Browse Forward";
			this.cmdBrowseForward.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
			this.cmdBrowseForward.Description = "Moves forward through the history of pages displayed in the User Guide";
			this.cmdBrowseForward.ImageBackColor = System.Drawing.Color.Empty;
			this.cmdBrowseForward.ToolbarItem.ButtonIsPressed = false;
			this.cmdBrowseForward.ToolbarItem.Image = null;
			this.cmdBrowseForward.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.cmdBrowseForward_Execute);
			// 
			// Browser
			// 
			this.Browser.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.Browser.ContextMenu = this.mnuTree;
			this.Browser.Dock = System.Windows.Forms.DockStyle.Fill;
			this.Browser.HTML = "<P></P>";
			this.Browser.Location = new System.Drawing.Point(0, 27);
			this.Browser.Name = "Browser";
			this.Browser.Size = new System.Drawing.Size(719, 228);
			this.Browser.TabIndex = 7;
			this.Browser.WebBrowserElementEvent += new DevExpress.CodeRush.UserControls.WebBrowserElementEventHandler(this.Browser_WebBrowserElementEvent);
			this.Browser.MouseDown += new System.Windows.Forms.MouseEventHandler(this.Browser_MouseDown);
			// 
			// treeListColumn1
			// 
			this.treeListColumn1.Caption = "Tutorials";
			this.treeListColumn1.FieldName = "Tutorials";
			this.treeListColumn1.Name = "treeListColumn1";
            this.treeListColumn1.SortOrder = SortOrder.Ascending;
			this.treeListColumn1.Visible = true;
			this.treeListColumn1.VisibleIndex = 0;
			this.treeListColumn1.Width = 91;
			// 
			// split
			// 
			this.split.BackColor = System.Drawing.Color.FromArgb(41, 87, 165);
			this.split.Dock = System.Windows.Forms.DockStyle.Top;
			this.split.Location = new System.Drawing.Point(0, 158);
			this.split.MinSize = 0;
			this.split.Name = "split";
			this.split.Size = new System.Drawing.Size(719, 27);
			this.split.TabIndex = 6;
			this.split.TabStop = false;
			this.split.SplitterMoving += new System.Windows.Forms.SplitterEventHandler(this.split_SplitterMoving);
			this.split.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.split_SplitterMoved);
			this.split.SizeChanged += new System.EventHandler(this.split_SizeChanged);
			this.split.Paint += new System.Windows.Forms.PaintEventHandler(this.split_Paint);
			this.split.DoubleClick += new System.EventHandler(this.split_DoubleClick);
			this.split.MouseMove += new System.Windows.Forms.MouseEventHandler(this.split_MouseMove);
			// 
			// pnlBrowser
			// 
			this.pnlBrowser.Controls.Add(this.Browser);
			this.pnlBrowser.Controls.Add(this.pnlLogo);
			this.pnlBrowser.Dock = System.Windows.Forms.DockStyle.Fill;
			this.pnlBrowser.Location = new System.Drawing.Point(0, 185);
			this.pnlBrowser.Name = "pnlBrowser";
			this.pnlBrowser.Size = new System.Drawing.Size(719, 255);
			this.pnlBrowser.TabIndex = 10;
			// 
			// pnlLogo
			// 
			this.pnlLogo.BackColor = System.Drawing.Color.FromArgb(41, 87, 165);
			this.pnlLogo.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnlLogo.Location = new System.Drawing.Point(0, 0);
			this.pnlLogo.Name = "pnlLogo";
			this.pnlLogo.Size = new System.Drawing.Size(719, 27);
			this.pnlLogo.TabIndex = 13;
			this.pnlLogo.Visible = false;
			this.pnlLogo.SizeChanged += new System.EventHandler(this.pnlLogo_SizeChanged);
			this.pnlLogo.Paint += new System.Windows.Forms.PaintEventHandler(this.pnlLogo_Paint);
			this.pnlLogo.DoubleClick += new System.EventHandler(this.pnlLogo_DoubleClick);
			// 
			// tlPages
			// 
			this.tlPages.AllowDrop = true;
			this.tlPages.Columns.AddRange(new DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn[] {this.colTutorials});
			this.tlPages.ContextMenu = this.mnuTree;
			this.tlPages.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tlPages.Location = new System.Drawing.Point(0, 27);
			this.tlPages.Name = "tlPages";
			this.tlPages.OptionsBehavior.DragNodes = true;
            this.tlPages.OptionsBehavior.Editable = false;
			this.tlPages.OptionsBehavior.MoveOnEdit = false;
			this.tlPages.OptionsBehavior.ShowToolTips = false;
			this.tlPages.OptionsView.ShowColumns = false;
			this.tlPages.OptionsView.ShowHorzLines = false;
			this.tlPages.OptionsView.ShowIndicator = false;
			this.tlPages.OptionsView.ShowVertLines = false;
            this.tlPages.Size = new System.Drawing.Size(719, 131);
			this.tlPages.StateImageList = this.Images16x16;
			this.tlPages.TabIndex = 5;
			this.tlPages.BeforeDragNode += new DevExpress.ZenmeRix.Controls.XtraTreeList.BeforeDragNodeEventHandler(this.tlPages_BeforeDragNode);
			this.tlPages.AfterExpand += new DevExpress.ZenmeRix.Controls.XtraTreeList.NodeEventHandler(this.tlPages_AfterExpand);
			this.tlPages.AfterCollapse += new DevExpress.ZenmeRix.Controls.XtraTreeList.NodeEventHandler(this.tlPages_AfterCollapse);
			this.tlPages.AfterDragNode += new DevExpress.ZenmeRix.Controls.XtraTreeList.NodeEventHandler(this.tlPages_AfterDragNode);
			this.tlPages.FocusedNodeChanged += new DevExpress.ZenmeRix.Controls.XtraTreeList.FocusedNodeChangedEventHandler(this.tlPages_FocusedNodeChanged);
			this.tlPages.CompareNodeValues += new DevExpress.ZenmeRix.Controls.XtraTreeList.CompareNodeValuesEventHandler(this.tlPages_CompareNodeValues);
			this.tlPages.CustomDrawNodeCell += new DevExpress.ZenmeRix.Controls.XtraTreeList.CustomDrawNodeCellEventHandler(this.tlPages_CustomDrawNodeCell);
			this.tlPages.CustomDrawNodeButton += new DevExpress.ZenmeRix.Controls.XtraTreeList.CustomDrawNodeButtonEventHandler(this.tlPages_CustomDrawNodeButton);
			this.tlPages.MouseDown += new System.Windows.Forms.MouseEventHandler(this.tlPages_MouseDown);
			this.tlPages.MouseLeave += new System.EventHandler(this.tlPages_MouseLeave);
			this.tlPages.MouseHover += new System.EventHandler(this.tlPages_MouseHover);
			this.tlPages.MouseMove += new System.Windows.Forms.MouseEventHandler(this.tlPages_MouseMove);
			// 
			// colTutorials
			// 
			this.colTutorials.Caption = "Tutorials";
			this.colTutorials.FieldName = "Tutorials";
			this.colTutorials.MinWidth = 33;
			this.colTutorials.Name = "colTutorials";
            this.colTutorials.SortOrder = SortOrder.Ascending;
			this.colTutorials.Visible = true;
			this.colTutorials.VisibleIndex = 0;
			this.colTutorials.Width = 91;
			// 
			// btnSearch
			// 
			this.btnSearch.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnSearch.Appearance.BackColor = System.Drawing.Color.Transparent;
			this.btnSearch.Appearance.Options.UseBackColor = true;
			this.btnSearch.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
			this.btnSearch.ImageIndex = 388;
			this.btnSearch.ImageList = this.Images16x16;
			this.btnSearch.ImageLocation = DevExpress.ZenmeRix.Controls.XtraEditors.ImageLocation.MiddleCenter;
			this.btnSearch.Location = new System.Drawing.Point(643, 2);
			this.btnSearch.Name = "btnSearch";
			this.btnSearch.Size = new System.Drawing.Size(22, 22);
			this.btnSearch.TabIndex = 2;
			this.btnSearch.TabStop = false;
			this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
			// 
			// lblSearch
			// 
			this.lblSearch.AutoSize = true;
			this.lblSearch.Location = new System.Drawing.Point(4, 7);
			this.lblSearch.Name = "lblSearch";
			this.lblSearch.Size = new System.Drawing.Size(72, 13);
			this.lblSearch.TabIndex = 0;
			this.lblSearch.Text = "Topic Search:";
			// 
			// edtSearch
			// 
			this.edtSearch.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
				| System.Windows.Forms.AnchorStyles.Right)));
			this.edtSearch.Location = new System.Drawing.Point(84, 4);
			this.edtSearch.Name = "edtSearch";
			this.edtSearch.Size = new System.Drawing.Size(551, 20);
			this.edtSearch.TabIndex = 1;
			this.edtSearch.EditValueChanged += new System.EventHandler(this.edtSearch_EditValueChanged);
			// 
			// pnlTreeList
			// 
			this.pnlTreeList.Controls.Add(this.tlPages);
			this.pnlTreeList.Controls.Add(this.pnlTool);
			this.pnlTreeList.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnlTreeList.Location = new System.Drawing.Point(0, 0);
			this.pnlTreeList.Name = "pnlTreeList";
			this.pnlTreeList.Size = new System.Drawing.Size(719, 158);
			this.pnlTreeList.TabIndex = 8;
			// 
			// pnlTool
			// 
			this.pnlTool.Controls.Add(this.btnSearch);
			this.pnlTool.Controls.Add(this.edtSearch);
			this.pnlTool.Controls.Add(this.lblSearch);
			this.pnlTool.Dock = System.Windows.Forms.DockStyle.Top;
			this.pnlTool.Location = new System.Drawing.Point(0, 0);
			this.pnlTool.Name = "pnlTool";
			this.pnlTool.Size = new System.Drawing.Size(719, 27);
			this.pnlTool.TabIndex = 12;
			this.pnlTool.SizeChanged += new System.EventHandler(this.pnlTool_SizeChanged);
			// 
			// btnForward
			// 
			this.btnForward.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnForward.Appearance.BackColor = System.Drawing.Color.Transparent;
			this.btnForward.Appearance.Options.UseBackColor = true;
			this.btnForward.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
			this.btnForward.ImageIndex = 11;
			this.btnForward.ImageList = this.Images16x16;
			this.btnForward.Location = new System.Drawing.Point(692, 2);
			this.btnForward.Name = "btnForward";
			this.btnForward.Size = new System.Drawing.Size(22, 22);
			this.btnForward.TabIndex = 4;
			this.btnForward.TabStop = false;
			this.btnForward.Click += new System.EventHandler(this.btnForward_Click);
			// 
			// btnBack
			// 
			this.btnBack.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
			this.btnBack.Appearance.BackColor = System.Drawing.Color.Transparent;
			this.btnBack.Appearance.Options.UseBackColor = true;
			this.btnBack.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.UltraFlat;
			this.btnBack.ImageIndex = 9;
			this.btnBack.ImageList = this.Images16x16;
			this.btnBack.ImageLocation = DevExpress.ZenmeRix.Controls.XtraEditors.ImageLocation.MiddleCenter;
			this.btnBack.Location = new System.Drawing.Point(668, 2);
			this.btnBack.Name = "btnBack";
			this.btnBack.Size = new System.Drawing.Size(22, 22);
			this.btnBack.TabIndex = 3;
			this.btnBack.TabStop = false;
			this.btnBack.Click += new System.EventHandler(this.btnBack_Click);
			// 
			// actSetUserGuideOption
			// 
			this.actSetUserGuideOption.ActionName = "SetGuideOption";
			this.actSetUserGuideOption.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
			this.actSetUserGuideOption.Description = "Sets options for the User Guide. Used internally by CodeRush to configure the User Guide from within its content pages.";
			this.actSetUserGuideOption.ImageBackColor = System.Drawing.Color.Empty;
			param5.DefaultValue = "";
			param5.Description = "The name of the user guide option to set.";
			param5.Name = "optionName";
			param5.Optional = false;
			param6.DefaultValue = "";
			param6.Description = "The new value for the guide option.";
			param6.Name = "value";
			param6.Optional = false;
			this.actSetUserGuideOption.Parameters.Add(param5);
			this.actSetUserGuideOption.Parameters.Add(param6);
			this.actSetUserGuideOption.ToolbarItem.ButtonIsPressed = false;
			this.actSetUserGuideOption.ToolbarItem.Image = null;
			this.actSetUserGuideOption.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actSetUserGuideOption_Execute);
			// 
			// actMoveTopicUp
			// 
			this.actMoveTopicUp.ActionName = "MoveTopicUp";
			this.actMoveTopicUp.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
			this.actMoveTopicUp.Description = "Moves the active topic up.";
			this.actMoveTopicUp.ImageBackColor = System.Drawing.Color.Empty;
			this.actMoveTopicUp.ToolbarItem.ButtonIsPressed = false;
			this.actMoveTopicUp.ToolbarItem.Image = null;
			this.actMoveTopicUp.VisibleToUsers = false;
			this.actMoveTopicUp.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actMoveTopicUp_Execute);
			// 
			// actMoveTopicDown
			// 
			this.actMoveTopicDown.ActionName = "MoveTopicDown";
			this.actMoveTopicDown.CommonMenu = DevExpress.CodeRush.Menus.VsCommonBar.None;
			this.actMoveTopicDown.Description = "Moves the active topic down.";
			this.actMoveTopicDown.ImageBackColor = System.Drawing.Color.Empty;
			this.actMoveTopicDown.ToolbarItem.ButtonIsPressed = false;
			this.actMoveTopicDown.ToolbarItem.Image = null;
			this.actMoveTopicDown.VisibleToUsers = false;
			this.actMoveTopicDown.Execute += new DevExpress.CodeRush.Core.CommandExecuteEventHandler(this.actMoveTopicDown_Execute);
			// 
			// UserGuideWindow
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.btnForward);
			this.Controls.Add(this.btnBack);
			this.Controls.Add(this.pnlBrowser);
			this.Controls.Add(this.split);
			this.Controls.Add(this.pnlTreeList);
			this.ImageIndex = ((DevExpress.CodeRush.Core.IntSerializedObject)(resources.GetObject("$this.ImageIndex")));
			this.Name = "UserGuideWindow";
			this.Size = new System.Drawing.Size(719, 440);
			this.WindowHide += new System.EventHandler(this.UserGuideWindow_WindowHide);
			this.Load += new System.EventHandler(this.UserGuideWindow_Load);
			this.SizeChanged += new System.EventHandler(this.UserGuideWindow_SizeChanged);
			((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.fileWatcher)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.crEvents)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cmdBrowseBack)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.cmdBrowseForward)).EndInit();
			this.pnlBrowser.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.tlPages)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.edtSearch.Properties)).EndInit();
			this.pnlTreeList.ResumeLayout(false);
			this.pnlTool.ResumeLayout(false);
			this.pnlTool.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.actSetUserGuideOption)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actMoveTopicUp)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.actMoveTopicDown)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// _PageParameters and _UserGuideTags must exist before a page is rendered, because
		/// ReplaceTutorialHTML uses both; GetTitleWidth needs _TitleFont once Title changes.
		/// </summary>
		private void Initialize()
		{
			_TitleFont = new Font("Microsoft Sans Serif", 14, FontStyle.Bold, GraphicsUnit.Point, ((System.Byte)(0)));

			_PageParameters = new Hashtable();
			_Hint = new DescriptionHint();
			_Hint.MaxWidth = 300;
			LoadUserGuideTagHandlers();
		}

		/// <summary>
		/// Loads the option page's stored values into Settings and applies them to this window; it
		/// runs on Load and again when the User Guide options page changes.
		/// </summary>
		private void LoadUserGuideSettings()
		{
			using (DecoupledStorage writer = OptUserGuide.Storage)
			{
				Settings.LoadFrom(writer);
			}

			// AutomaticLayout is applied first because the Portrait and Landscape setters do
			// nothing while automatic layout is on; Right and Left come after, since a change of
			// ContentsPosition runs ReLayout.
			_CustomKeyBindingTopic = Settings.CustomKeyBindingTopic;
			AutomaticLayout = Settings.AutomaticLayout;
			PortraitLayout = Settings.PortraitLayout;
			LandscapeLayout = Settings.LandscapeLayout;
			RightLayout = Settings.RightLayout;
			LeftLayout = Settings.LeftLayout;
			DisableTopicsEditing(!Settings.ShowEditMenus);

			// _LastFileLoaded is still null on first load, so only a later options change
			// re-renders the page so that new text clips and prompts take effect.
			if (_LastFileLoaded != null)
			{
				DisplayPage(_LastFileLoaded);
			}
		}

		/// <summary>
		/// A fresh load from the documentation path matches the stored tree, so the dirty flag is
		/// cleared.
		/// </summary>
		private void LoadStaticTopics()
		{
			UserGuideStorage.Load(tlPages, UserGuidePaths.DocumentationPath);
			_ChangesWereMade = false;
		}

		private void SaveStaticTopics()
		{
			if (_ChangesWereMade)
			{
				UserGuideStorage.Save(tlPages, UserGuidePaths.DocumentationPath);
				_ChangesWereMade = false;
			}
		}

		/// <summary>
		/// _IsLoading stops focus changes during the fill from loading pages. Static topics are
		/// loaded before dynamic ones because LoadDynamicTopics looks for the "Reference" node that
		/// the static load creates. The finally block ends the unbound load and clears the flag
		/// even if loading throws.
		/// </summary>
		private void LoadDocumentation()
		{
			_IsLoading = true;

			tlPages.BeginUnboundLoad();
			try
			{
				LoadStaticTopics();
				LoadDynamicTopics();
				SetStates(tlPages.Nodes);
				Resort();
			}
			finally
			{
				tlPages.EndUnboundLoad();
				_IsLoading = false;
			}
		}

		/// <summary>
		/// The order matters: settings fix the layout, FillFilterMenu must add the language items
		/// before GetFilter checks one, and the tree must be loaded before LoadHTML renders the
		/// focused node and AutoSize measures rows.
		/// </summary>
		private void LoadUserGuideContents()
		{		        			        
			LoadUserGuideSettings();
			FillFilterMenu();
			GetFilter();
			LoadDocumentation();
			LoadHTML();
			AutoSize(null);						
		}

		#region Tag Handlers

		/// <summary>
		/// "filtergroup" and "filter" are content tags, so their handlers get the enclosed text in
		/// ta.Contents; "img" and "link" are HTML tags whose handlers return an attribute name and
		/// a replacement value; the rest return replacement HTML.
		/// </summary>
		private void LoadUserGuideTagHandlers()
		{
			this._UserGuideTags = new UserGuideTags();
			this._UserGuideTags.AddTag("content", new HandleTagDelegate(this.HandleContent));
			this._UserGuideTags.AddTag("textclip", new HandleTagDelegate(this.HandleTextClip));
			this._UserGuideTags.AddContentTag("filtergroup", new HandleTagDelegate(this.HandleFilterGroup));
			this._UserGuideTags.AddContentTag("filter", new HandleTagDelegate(this.HandleFilter));
			this._UserGuideTags.AddTag("subtopics", new HandleTagDelegate(this.HandleSubList));
			this._UserGuideTags.AddTag("nexttopic", new HandleTagDelegate(this.HandleNextPage));
			this._UserGuideTags.AddTag("prevtopic", new HandleTagDelegate(this.HandlePrevPage));
			this._UserGuideTags.AddTag("keycmd", new HandleTagDelegate(this.HandleKeyCmd));
			this._UserGuideTags.AddTag("classdoc", new HandleTagDelegate(this.HandleClassDoc));
			this._UserGuideTags.AddTag("products", new HandleTagDelegate(this.HandleProducts));

			this._UserGuideTags.AddHtmlTag("img", new HandleTagDelegate(this.HandleImageTag));
			this._UserGuideTags.AddHtmlTag("link", new HandleTagDelegate(this.HandleStyleSheetLink));
		}

        /// <summary>
        /// Thin wrappers over UserGuideLogHelper; LogIncreaseLevel and LogDecreaseLevel bracket
        /// nested messages, as the try/finally in ProcessLink does.
        /// </summary>
        private void LogIncreaseLevel(string msg)
        {
            UserGuideLogHelper.LogIncreaseLevel(msg);
        }

        private void LogDecreaseLevel()
        {
            UserGuideLogHelper.LogDecreaseLevel();
        }

        private void LogMessage(string msg)
        {
            UserGuideLogHelper.LogMessage(msg);
        }

        private void LogMessage(string format, params object[] args)
        {
            UserGuideLogHelper.LogMessage(format, args);
        }

        private void LogException(string msg, Exception exception)
        {
            UserGuideLogHelper.LogException(msg, exception);
        }

		/// <summary>
		/// Emits a "!C~" link that ProcessLastClassLink parses later: class="List"
		/// fullclass="A.B.List" becomes &lt;a href="!C~A.B.List~classdoc.htm"&gt;List&lt;/a&gt;, so
		/// the full class name is available as %LastClassName% when classdoc.htm is rendered.
		/// </summary>
		private TagHandleResult HandleClassDoc(TagArguments ta)
		{
			string className = ta.Attributes["class"];
			string fullClassName = ta.Attributes["fullclass"];
			return new TagHandleResult(string.Format("<a href=\"!C~{1}~{2}\">{0}</a>", 
				   className,
				   fullClassName,
				   "classdoc.htm"));
		}

		private TagHandleResult HandleKeyCmd(TagArguments ta)
		{
			return new TagHandleResult(GetKeyCommandHtml(ta.Attributes["command"]));
		}

		/// <summary>
		/// Looks up the text clip stored in Settings under the tag's name attribute.
		/// </summary>
		private TagHandleResult HandleTextClip(TagArguments ta)
		{
			return new TagHandleResult(Settings.TextClips[ta.Attributes["name"]]);
		}

		/// <summary>
		/// Lists the children of _CurrentNode as "!~TOPIC(path)" links. Each label is the child
		/// page's title, or the tree text when the page is internal or its title is empty. A node
		/// without children yields an empty string.
		/// </summary>
		private TagHandleResult HandleSubList(TagArguments ta)
		{
			if (_CurrentNode.HasChildren)
			{
				StringBuilder result = new StringBuilder();
				result.Append("<ul>");
				for(int i = 0; i < _CurrentNode.Nodes.Count; i++)
				{
					TreeListNode node = _CurrentNode.Nodes[i];
					result.Append("<li><a href=\"!~TOPIC(");
					result.Append(NodeToPath(node));
					result.Append(")\">");
					// For internal paths the page file is not read; the tree text is used as the
					// label.
					if (IsPathWithInternal(node))
					{
						result.Append(node.GetDisplayText(0));
					}
					else
					{
						string html = GetTitle(ReadFile(RootedHtmlPath(node)));
						if (html != null && html.Length > 0)
						{
							result.Append(html);
						}
						else
						{
							result.Append(node.GetDisplayText(0));
						}
					}
					result.Append("</a></li>");
				}
				result.Append("</ul>");
				return new TagHandleResult(result.ToString());
			}
			return new TagHandleResult("");
		}

		/// <summary>
		/// Runs filter replacement over the group's body. If nothing but whitespace survives, no
		/// block matched the current filter, so the body is processed again with _AllowDefaultLang
		/// set. Example: a group with "CSharp" and "default" blocks, filtered to another language,
		/// comes out empty on the first pass and keeps the "default" block on the second.
		/// </summary>
		private TagHandleResult HandleFilterGroup(TagArguments ta)
		{
			string result = ta.Contents;
			TagHandler handleFilterTag = KnownUserGudeTags.CreateContentTagHandler("filter", new HandleTagDelegate(this.HandleFilter));
			result = Replacer.Run(result, handleFilterTag);
			if (result.Trim() == "")
			{
				_AllowDefaultLang = true;
				// try/finally resets the flag even if replacement throws, so later filter tags are
				// not affected.
				try
				{
					result = ta.Contents;
					result = Replacer.Run(result, handleFilterTag);
				}
				finally
				{
					_AllowDefaultLang = false;
				}
			}
			return new TagHandleResult(result);
		}

		/// <summary>
		/// Keeps or drops one filter block. With FilterOption.All every block is kept. Otherwise
		/// the block's lang is compared with the active editor language (Active) or with
		/// _FilterLanguage (Selected). lang="default" is kept only under All or on
		/// HandleFilterGroup's second pass.
		/// </summary>
		private TagHandleResult HandleFilter(TagArguments ta)
		{
			bool allowAll = _FilterOption == FilterOption.All;
			string filterLanguage = _FilterLanguage;
			if (_FilterOption == FilterOption.Active)
			{
				string activeLanguage = CodeRush.Language.Active;
				filterLanguage = activeLanguage;
			}            
			string lang = ta.Attributes["lang"];
			// Replace lang="default" with anything up to the first <filter> block
			if (lang == "default")
			{
				if (_AllowDefaultLang | allowAll)
				{
					return new TagHandleResult(ta.Contents);
				}
				return new TagHandleResult("");
			}

			// Replace specific filter only if it's active
			if (lang == filterLanguage | allowAll)
			{
				return new TagHandleResult(ta.Contents);
			}
			return new TagHandleResult("");
		}

		/// <summary>
		/// Finds the "TutorialContent" extension whose ContentName matches the tag's name
		/// attribute, ignoring case, and returns the HTML it produces from the tag attributes; with
		/// no match the tag becomes an empty string.
		/// </summary>
		private TagHandleResult HandleContent(TagArguments ta)
		{
			string id = ta.Attributes["name"].ToLower();
			PlugInExtension[] extensions = CodeRush.PlugInExtensions["TutorialContent"];
			TutorialContentProvider ct = null;
			for (int i = 0; i < extensions.Length; i++)
			{
				if (((TutorialContentProvider)(object)extensions[i]).ContentName.ToLower() == id)
				{
					ct = (TutorialContentProvider)(object)extensions[i];
					break;
				}
			}
			if (ct != null)
			{
				TutorialContentEventArgs e = new TutorialContentEventArgs(ta.Attributes);
				ct.DoGetContent(e);
				return new TagHandleResult(e.Result);
			}
			return new TagHandleResult(string.Empty);
		}

		private TagHandleResult HandleNextPage(TagArguments ta)
		{
			int selectedTopicIndex = GetNodeIndex(tlPages.FocusedNode);
			// With parent="1", GetNextSibling climbs to the next sibling of the nearest ancestor
			// that has one when _CurrentNode is the last child, so the link can lead out of a
			// section.
			TreeListNode nextTopic = GetNextSibling(_CurrentNode, ta.Attributes["parent"] == "1");
			if (nextTopic != null)
			{
				// The prompt template's %title% is replaced by the next page's title, read from
				// its file.
				string strNextSibling = Settings.NextTopicPrompt.Replace("%title%", GetTitle(ReadFile(RootedHtmlPath(nextTopic))));
				return new TagHandleResult("<a href=\"!~TOPIC(" + NodeToPath(nextTopic) + ")\">" + strNextSibling + "</a>");
			}
			return new TagHandleResult("");
		}

		private TagHandleResult HandlePrevPage(TagArguments ta)
		{
			int selectedTopicIndex = GetNodeIndex(tlPages.FocusedNode);
			// With parent="1", GetPrevSibling returns the parent itself when _CurrentNode is the
			// first child.
			TreeListNode prevTopic = GetPrevSibling(this._CurrentNode, ta.Attributes["parent"] == "1");
			if (prevTopic != null)
			{
				string strPrevSibling = Settings.PrevTopicPrompt.Replace("%title%", GetTitle(ReadFile(RootedHtmlPath(prevTopic))));
				return new TagHandleResult("<a href=\"!~TOPIC(" + NodeToPath(prevTopic) + ")\">" + strPrevSibling + "</a>");
			}
			return new TagHandleResult("");
		}

		/// <summary>
		/// Renders the products as an HTML table sorted by ZenmeRixProductComparer; the counter i
		/// is passed by reference to Html.Row for every row.
		/// </summary>
		private TagHandleResult HandleProducts(TagArguments ta)
		{
            ZenmeRixProduct[] products = ProductManager.Products;
            Array.Sort(products, new ZenmeRixProductComparer());
			StringBuilder productStrBuilder = new StringBuilder();
            productStrBuilder.Append(Html.TableStart());
			int i = 0;
			for (int j = products.Length, _i = 0; _i < j; ++_i)
			{
                ZenmeRixProduct product = products[_i];
                productStrBuilder.Append(Html.Row(ref i, product.Title, product.Description));
			}
            productStrBuilder.Append(Html.TableEnd());
            return new TagHandleResult(productStrBuilder.ToString());
		}

		/// <summary>
		/// Rewrites the src attribute to the full media path, so pages can use short image names.
		/// </summary>
		private TagHandleResult HandleImageTag(TagArguments ta)
		{
			string src = ta.Attributes["src"];
			string path = UserGuidePaths.CompleteMediaPath(src);
			return new TagHandleResult("src", path);
		}

		/// <summary>
		/// Handles only link tags with at least two attributes whose rel is "stylesheet", rewriting
		/// href to the full media path; other link tags get null instead of a result.
		/// </summary>
		private TagHandleResult HandleStyleSheetLink(TagArguments ta)
		{
			if (ta.Attributes.Count < 2)
			{
				return null;
			}

			string rel = ta.Attributes["rel"];
			if (rel.ToLower() != "stylesheet")
			{
				return null;
			}

			string href = ta.Attributes["href"];
			string path = UserGuidePaths.CompleteMediaPath(href);
			return new TagHandleResult("href", path);
		}

		#endregion

		/// <summary>
		/// Runs when the window hides. It saves the tree if it changed and disposes both storages;
		/// the property getters reopen them on the next access.
		/// </summary>
		private void SaveChanges()
		{
			SaveStaticTopics();

			if (_SettingsStorage != null && !_SettingsStorage.IsDisposed)
			{
				_SettingsStorage.Dispose();
				_SettingsStorage = null;
			}

			if (_PagesStatusStorage != null && !_PagesStatusStorage.IsDisposed)
			{
				_PagesStatusStorage.Dispose();
				_PagesStatusStorage = null;
			}
		}

		/// <summary>
		/// Topic editing here means drag-and-drop reordering; the edit menu items are shown or
		/// hidden separately in mnuTree_Popup.
		/// </summary>
		private void DisableTopicsEditing(bool aDisable)
		{
			tlPages.OptionsBehavior.DragNodes = !aDisable;
		}

		#region Filter Option functions

		/// <summary>
		/// Appends one item per known language after the three fixed items (All, Active,
		/// separator); Language_Click uses the item's text as the filter language.
		/// </summary>
		private void FillFilterMenu()
		{
			ArrayList knownLanguages = CodeRush.Language.AllKnownLanguages;
			foreach (string l in knownLanguages)
			{
				MenuItem m = new MenuItem(l);                
				m.Click += new EventHandler(Language_Click);
				miFilterBy.MenuItems.Add(m);
			}
		}

		private void GetFilter()
		{
			// The stored option defaults to All and the language to an empty string when nothing
			// was saved.
			_FilterOption = SettingsStorage.ReadEnum<FilterOption>("config", "filteroption", FilterOption.All);
			_FilterLanguage = SettingsStorage.ReadString("config", "filterlanguage", string.Empty);
            
			ClearFilterMenu();
			switch (_FilterOption)
			{
				case FilterOption.Active:
					miActiveLanguage.Checked = true;
               break;
				case FilterOption.All:
					miAllLanguages.Checked = true;
               break;
				case FilterOption.Selected:
					// Starts at 3 to skip the fixed items, so only the language entries are
					// compared with _FilterLanguage.
					for (int i = 3; i < miFilterBy.MenuItems.Count; i++)
					{
						MenuItem m = miFilterBy.MenuItems[i];
						if (m.Text == _FilterLanguage)
						{
							m.Checked = true;
							break;
						}
					}
               break;
            default:
               break;
			}
		}

		/// <summary>
		/// Callers set _FilterOption and _FilterLanguage first; this persists them, moves the check
		/// mark to the clicked item and re-renders the page so the filter tags are evaluated again.
		/// </summary>
		private void SetFilter(MenuItem aMenu)
		{
			SettingsStorage.WriteString("config", "filteroption", _FilterOption.ToString());
			SettingsStorage.WriteString("config", "filterlanguage", _FilterLanguage);
			SettingsStorage.UpdateStorage();

			ClearFilterMenu();
			aMenu.Checked = true;
			InternalReloadPage();
		}

		private void ClearFilterMenu()
		{
			foreach (MenuItem m in miFilterBy.MenuItems)
			{
				m.Checked = false;
			}
		}

		#endregion

		#region Tree Functions

		/// <summary>
		/// Walks a backslash-separated path one level at a time and creates missing nodes.
		/// "Reference\Templates" finds or adds "Reference" at the root, then finds or adds
		/// "Templates" under it, and returns the last node.
		/// </summary>
		private TreeListNode AddToTree(string aPath)
		{
			string[] ss = aPath.Split('\\');
			TreeListNodes nodes = tlPages.Nodes;
			TreeListNode iParentNode = null;
			TreeListNode iNode = null;
			for (int i = 0; i < ss.Length; i++)
			{
				iNode = FindNode(nodes, ss[i]);
				if (iNode == null)
				{
					iNode = tlPages.AppendNode(new object[] {ss[i]}, iParentNode);
				}
				iParentNode = iNode;
				nodes = iParentNode.Nodes;
			}
			return iNode;
		}

		/// <summary>
		/// Returns the first node whose column-0 text equals aName exactly (case-sensitive), or
		/// null.
		/// </summary>
		private TreeListNode FindNode(TreeListNodes aNodes, string aName)
		{
			TreeListNode result = null;
			for(int i = 0; i < aNodes.Count; i++)
			{
				if (aNodes[i].GetDisplayText(0) == aName)
				{
					result = aNodes[i];
					break;
				}
			}
			return result;
		}

		private void SetStateImage(TreeListNode aNode)
		{
			if (aNode.HasChildren)
			{
				if (IsRead(aNode))
				{
					aNode.StateImageIndex = INT_PagesImgIdxOld;
				}
				else
				{
					aNode.StateImageIndex = INT_PagesImgIdx;
				}

			}
			else
			{
				if (IsRead(aNode))
				{
					aNode.StateImageIndex = INT_PageImgIdxOld;
				}
				else
				{
					aNode.StateImageIndex = INT_PageImgIdx;
				}
			}
		}

		/// <summary>
		/// Recurses through the whole subtree so nested topics get their icons too.
		/// </summary>
		private void SetStates(TreeListNodes aNodes)
		{
			foreach (TreeListNode tln in aNodes)
			{
				SetStateImage(tln);
				if (tln.HasChildren)
				{
					SetStates(tln.Nodes);
				}
			}
		}

		private TreeListNode GetNextSibling(TreeListNode aTreeListNode)
		{
			return GetNextSibling(aTreeListNode, false);
		}

		/// <summary>
		/// When aToParent is true and the node is the last of its siblings, the search moves up:
		/// the last child of a last child yields the grandparent's next sibling, and a root-level
		/// last node yields null.
		/// </summary>
		private TreeListNode GetNextSibling(TreeListNode aTreeListNode, bool aToParent)
		{
			if (aTreeListNode == null) return null;
			TreeListNodes nodes = GetNodeContainer(aTreeListNode);
			if (nodes != null)
			{
				int i = GetNodeIndex(aTreeListNode);
				if (i < nodes.Count - 1)
				{
					return nodes[i + 1];
				}
			}
			if (aToParent && (aTreeListNode.ParentNode != null))
			{
				return GetNextSibling(aTreeListNode.ParentNode, true);
			}
			return null;
		}

		private TreeListNode GetPrevSibling(TreeListNode aTreeListNode)
		{
			return GetNextSibling(aTreeListNode, false);
		}

		/// <summary>
		/// Returns the previous sibling; when aToParent is true and the node is first, it returns
		/// the parent rather than the parent's previous sibling.
		/// </summary>
		private TreeListNode GetPrevSibling(TreeListNode aTreeListNode, bool aToParent)
		{
			if (aTreeListNode == null) return null;
			TreeListNodes nodes = GetNodeContainer(aTreeListNode);
			if (nodes != null)
			{
				int i = GetNodeIndex(aTreeListNode);
				if (i > 0)
				{
					return nodes[i - 1];
				}
			}
			if (aToParent && (aTreeListNode.ParentNode != null))
			{
				return aTreeListNode.ParentNode;
			}
			return null;
		}

		/// <summary>
		/// Steps through the tree in display order: the first child of an expanded node, else the
		/// next sibling, else the next sibling of the nearest ancestor that has one.
		/// VisibleNodeCount counts rows this way.
		/// </summary>
		private TreeListNode GetNextVisibleNode(TreeListNode aTreeListNode)
		{
			if (aTreeListNode == null)
			{
				return null;
			}
			if ((aTreeListNode.Expanded) && (aTreeListNode.HasChildren))
			{
				return aTreeListNode.Nodes[0];
			}

			TreeListNode result = GetNextSibling(aTreeListNode);
			while (result == null)
			{
				aTreeListNode = aTreeListNode.ParentNode;
				if (aTreeListNode == null)
				{
					return null;
				}
				result = GetNextSibling(aTreeListNode);
			}
			return result;
		}

		#endregion

		#region Get Functions

		/// <summary>
		/// A null or empty stream gives null, and a missing tag gives an empty string. Only the
		/// exact form "&lt;tag&gt;" without attributes is matched, case-sensitively. Example:
		/// "&lt;title&gt;Intro&lt;/title&gt;" with "title" starts copying at 0 + 5 + 2 = 7 and
		/// stops at 12, returning "Intro".
		/// </summary>
		private string GetTagContents(string aHTMLStream, string aTag)
		{
			if (aHTMLStream == null || aHTMLStream.Length == 0)
			{
				return null;
			}
			if (aTag == null || aTag.Length == 0)
			{
				return string.Empty;
			}

			int lTagStart = aHTMLStream.IndexOf("<" +  aTag + ">");
			if (lTagStart < 0)
			{
				return string.Empty;
			}
			int lTagEnd = aHTMLStream.IndexOf("</" + aTag + ">", lTagStart);
			if ((lTagStart < 0) || (lTagEnd < 0))
			{
				return string.Empty;
			}
			int lCopyPosStart = lTagStart + aTag.Length + 2;
			int lCopyLen = lTagEnd - lCopyPosStart;
			if (lCopyLen > 0)
			{
				return aHTMLStream.Substring(lCopyPosStart, lCopyLen);
			}
			return string.Empty;			
		}

		private string GetTitle(string aContent)
		{
			// Entities are decoded, so "A &amp; B" gives "A & B".
			return HttpUtility.HtmlDecode(GetTagContents(aContent, "title"));
		}

		#endregion

		#region Properties
		private int VisibleNodeCount
		{
			get
			{
				int result = 0;
				for (TreeListNode tln = tlPages.Nodes.FirstNode; tln != null; tln = GetNextVisibleNode(tln))
				{
					result++;
				}
				return result;
			}
		}

		#endregion

		#region Add topic functions

		/// <summary>
		/// Opens the shown page for editing. A path that is not rooted is replaced by the focused
		/// node's documentation file. A configured "editor" is started with the quoted path;
		/// otherwise the file opens in the IDE through DTE.
		/// </summary>
		private void EditCurrentFile()
		{
            string filePath = _LastFileLoaded;
			if (!Path.IsPathRooted(filePath))
			{
                TreeListNode focusedNode = tlPages.FocusedNode;
                filePath = GetDocumentationFilePath(focusedNode);
			}
            string editor = SettingsStorage.ReadString("config", "editor", null);
			if (editor != null)
			{
				try
				{
                    // The path is quoted before being passed as the editor argument.
                    filePath = "\"" + filePath + "\"";
					ProcessRunner process = new ProcessRunner(editor, filePath, true);
					process.Execute();
				}
				catch (Exception ex)
				{
					// Failures to start the editor are reported to the user rather than thrown.
					MessageBox.Show("Error editing page: " + ex.Message);
				}
			}
			else
			{
				((DTE)CodeRush.ApplicationObject).ItemOperations.OpenFile(filePath, Constants.vsViewKindPrimary);
			}
		}

		private TreeListNode AddTopic(TreeListNode parent, string topic, string fileName)
		{
			string path = NodeToPath(parent, topic);
			// Only the node and its entry are added; the page file itself is copied by
			// CreateTopicFile before this is called.
			_ChangesWereMade = true;
			TreeListNode node = tlPages.AppendNode(new object[] {topic}, parent);
			node.Tag = new UserGuideWrapper(new UserGuideEntry(topic, fileName));
			return node;
		}

		private TreeListNode AddRootTopic(string topic, string fileName, string product)
		{
			_ChangesWereMade = true;
			TreeListNode node = tlPages.AppendNode(new object[] {topic}, null);
			node.Tag = new UserGuideWrapper(new UserGuideEntry(topic, fileName, product));
			return node;
		}

		/// <summary>
		/// A cancelled dialog returns before any change. Otherwise the template is copied into the
		/// product's documentation folder, the node is added, and the icons are refreshed.
		/// </summary>
		private void CreateRootTopic()
		{
			string topic = String.Empty;
			string file = String.Empty;
			string product = String.Empty;
			
			if (frmNewRootTopic.Show(ref topic, ref file, ref product) == false)
			{
				return;
			}

            string productFolder = UserGuidePaths.GetProductDocumentationFolder(product);
			CreateTopicFile(productFolder, file);
            TreeListNode addedNode = AddRootTopic(topic, file, product);
			SetStates(tlPages.Nodes);

			// Focusing the new node loads its page through tlPages_FocusedNodeChanged, so
			// EditCurrentFile then finds the new file in _LastFileLoaded.
			tlPages.SetFocusedNode(addedNode);
			EditCurrentFile();
		}

		/// <summary>
		/// Child topics are created in the parent's documentation folder, or in ZenmeRixPath when
		/// the parent has none; the dialog receives that folder.
		/// </summary>
		private void CreateTopic(TreeListNode aParent)
		{
			string topic = String.Empty;
			string file = String.Empty;

			string parentDocumentationFolder = GetDocumentationFolderPath(aParent);
			// Topics whose parent has no folder go under the ZenmeRix path.
			if (parentDocumentationFolder == String.Empty)
				parentDocumentationFolder = UserGuidePaths.ZenmeRixPath;

			if (NewTopicForm.Show(ref topic, ref file, parentDocumentationFolder) == false)
			{
				return;
			}

            CreateTopicFile(parentDocumentationFolder, file);
            TreeListNode addedNode = AddTopic(aParent, topic, file);
            SetStates(tlPages.Nodes);

			tlPages.SetFocusedNode(addedNode);
			EditCurrentFile();
		}

		/// <summary>
		/// Copies tutorialtemplate.htm to the new file name, overwriting an existing file; a copy
		/// failure is logged and the node is still added by the caller.
		/// </summary>
		private void CreateTopicFile(string folder, string file)
		{
			if (folder == null || file == null)
				return;

			string defaultTemplateFilePath = Path.Combine(UserGuidePaths.ZenmeRixPath, "tutorialtemplate.htm");
			string addedFilePath = Path.Combine(folder, file);
			try
			{
				File.Copy(defaultTemplateFilePath, addedFilePath, true);
			}
			catch (Exception ex)
			{
				Log.SendException(ex);
			}
		}
		
		/// <summary>
		/// A null parent means the "Add Root Topic" path, which also asks for a product.
		/// </summary>
		private void NewTopic(TreeListNode aParent)
		{
			if (aParent == null)
			{
				CreateRootTopic();
				return;
			}

			CreateTopic(aParent);
		}

		#endregion
		
		#region Sort topic functions

		/// <summary>
		/// Setting SortOrder to None and back forces the tree to re-sort, with
		/// tlPages_CompareNodeValues deciding the order.
		/// </summary>
		private void Resort()
		{
			colTutorials.SortOrder = SortOrder.None;
			colTutorials.SortOrder = SortOrder.Ascending;
		}

		#endregion

		private string MakeTemp()
		{
			return UserGuidePaths.GetTempFilePath();
		}

		private string GetKeyCmd(string actionName)
		{
			string[] keys = CodeRush.Key.ActionToKeyNames(actionName);
			// Joins every key bound to the action, giving text such as "Ctrl+A or Ctrl+B".
			return CodeRush.StrUtil.SeparateValues(keys, " or ");
		}

        private string NodeToPath(TreeListNode aNode, string aStartWith)
        {
            return TreeListUtils.NodeToPath(aNode, aStartWith);
        }

		private string NodeToPath(TreeListNode aNode)
		{
            return TreeListUtils.NodeToPath(aNode);
		}

		/// <summary>
		/// A file that cannot be opened or read yields an empty string, so callers get an empty
		/// title instead of an exception.
		/// </summary>
		private string ReadFile(string aFileName)
		{
			try
			{
				using (FileStream input = new FileStream(aFileName, FileMode.Open, FileAccess.Read))
				{
					using (StreamReader reader = new StreamReader(input))
					{
						return reader.ReadToEnd();
					}
				}
			}
			catch
			{
				return "";
			}
		}

		private bool IsPathWithInternal(TreeListNode node)
		{
			string path = "";
			UserGuideWrapper tag = GetWrapper(node);
			path = tag.HtmlFile;
			return UserGuidePaths.IsPathWithInternal(path);
		}

		/// <summary>
		/// Nodes without a wrapper give an empty path, and DisplayPage returns without navigating
		/// for an empty name.
		/// </summary>
		private string RootedHtmlPath(TreeListNode aNode)
		{
			UserGuideWrapper tag = GetWrapper(aNode);
			if (tag != null)
			{
                return UserGuidePaths.RootedHtmlPath(tag.HtmlFile);
			}
			return string.Empty;
		}

        /// <summary>
        /// Like the members that follow, this delegates to TreeListUtils with tlPages where a tree
        /// is needed.
        /// </summary>
        private ArrayList GetRootNodesByProduct (string name)
        {
            return TreeListUtils.GetRootNodesByProduct(tlPages, name);
        }

        private bool IsPathTopic(TreeListNode node)
        {
            return TreeListUtils.IsPathTopic(node);
        }

        private bool IsPathTopic(TreeListNode node, string name)
        {
            return TreeListUtils.IsPathTopic(node, name);
        }

        private void CollectPathNodesByProduct(ArrayList result, TreeListNodes nodes, string name)
        {
            TreeListUtils.CollectPathNodesByProduct(result, nodes, name);
        }

        private ArrayList GetPathNodesByProduct(string name)
        {
            return TreeListUtils.GetPathNodesByProduct(tlPages, name);
        }

        private TreeListNode GetRootParentNode(TreeListNode node)
        {
            return TreeListUtils.GetRootParentNode(node);
        }

		private string GetDocumentationFolderPath(TreeListNode node)
		{					
            return TreeListUtils.GetDocumentationFolderPath(node);
		}

        private string GetProduct(TreeListNode node)
        {
            return TreeListUtils.GetProduct(node);
        }

        private string GetDocumentationFilePath(TreeListNode node)
        {
            return TreeListUtils.GetDocumentationFilePath(node);
        }

		public TreeListNode FindNodeByTreePath(string path)
		{			
			return TreeListUtils.FindNodeByTreePath(tlPages, path);
		}

		public static UserGuideWrapper GetWrapper(TreeListNode node)
		{
            return TreeListUtils.ToWrapper(node);
		}

		public static TreeListNode FindNodeByPath(TreeListNodes nodes, string path)
		{
            return TreeListUtils.FindNodeByPath(nodes, path);
		}

		public static TreeListNode FindNodeByTreePath(TreeListNodes nodes, string path)
		{
            return TreeListUtils.FindNodeByTreePath(nodes, path);
		}

		/// <summary>
		/// Entities are decoded and forward slashes turned into backslashes, so
		/// "Reference/Templates" finds the tree path "Reference\Templates".
		/// </summary>
		private TreeListNode TopicPathToNode(string aPath)
		{
			aPath = HttpUtility.HtmlDecode(aPath);
			aPath = aPath.Replace("/", @"\");
			return FindNodeByTreePath(aPath);
		}

		#region File Link Processing

		private void AddParam(string paramName, string paramValue)
		{
			_PageParameters[paramName] = paramValue;
		}

		/// <summary>
		/// Splits an embedded "$(name=value,...)$" section off a command. "Cmd$(Language=CSharp)$"
		/// leaves "Cmd" in command and stores Language=CSharp. Text after the closing $ is dropped.
		/// Entries without "=" are skipped, and without two distinct $ the command is unchanged but
		/// the parameters are still cleared.
		/// </summary>
		private void RetreivePageParameters(ref string command)
		{
			_PageParameters.Clear();
			int equalPos = -1;
			int commaPos = command.IndexOf("$");
			int lastCommaPos = command.LastIndexOf("$");
			if (commaPos > -1 && lastCommaPos > commaPos)
			{
				string param = command.Substring(commaPos + 1, lastCommaPos - commaPos - 1);
				string rest1 = command.Substring(0, commaPos);
				string rest2 = command.Substring(lastCommaPos + 1);
				command = rest1;
				int openBracketPos = param.IndexOf("(");
				int closeBracketPos = param.LastIndexOf(")");
				if (openBracketPos > -1 && closeBracketPos > openBracketPos)
				{
					string paramName = "", paramValue = "";
					param = param.Substring(openBracketPos + 1, closeBracketPos - openBracketPos - 1);
					string[] stringArray = CodeRush.StrUtil.ParseCSV(param);
					foreach (string param1 in stringArray)
					{
						equalPos = param1.IndexOf("=");
						if (equalPos > -1)
						{
							paramName = param1.Substring(0, equalPos);
							paramValue = param1.Substring(equalPos + 1);
							AddParam(paramName, paramValue);
						}
					}
				}
			}
		}

		/// <summary>
		/// The handlers are tried in a fixed order: "!~" commands, "!C~" class links, "!L~" command
		/// links, then local files. An exception is logged and the method returns false, which
		/// leaves the browser's default handling in place.
		/// </summary>
		private bool ProcessLink(string fileName)
		{
            LogIncreaseLevel(string.Format("Processing link: {0}.", fileName));
            try
            {
                // We will try to process link in a such order
                if (ProcessInternalCommand(fileName))
                    return true;
                if (ProcessLastClassLink(fileName))
                    return true;
                if (ProcessLastCommandLink(fileName))
                    return true;
                if (ProcessLocalFile(fileName))
                    return true;            
            }            
            catch (Exception exception)
            {
                LogException("Exception has been raised while processing user guide link!", exception);                
            }
            finally
            {
                LogDecreaseLevel();
            }
			return false;
		}

        /// <summary>
        /// Takes the text after "!~URL(" up to the first ")" and starts it as a new process, so the
        /// system opens it with its default handler.
        /// </summary>
        private bool ProcessURL(string fileName)
        {
            int urlPos = fileName.IndexOf("!~URL(");
            if (urlPos > -1)
            {
                fileName = fileName.Substring(urlPos + 6);
                urlPos = fileName.IndexOf(")");
                if (urlPos > -1)
                    fileName = fileName.Substring(0, urlPos);
                LogMessage("Starting default browser with URL: {0}.", fileName);
                System.Diagnostics.Process sysProcess = new System.Diagnostics.Process();
                sysProcess.StartInfo.FileName = fileName;
                sysProcess.Start();
                return true;
            }
            return false;
        }

		/// <summary>
		/// The topic path is URL-decoded here and HTML-decoded in TopicPathToNode. Focusing the
		/// node loads its page through the focus event. An unknown path still returns true, so the
		/// link is not treated as a file.
		/// </summary>
		private bool ProcessTopicCommand(string fileName)
		{
			int topicPos = fileName.IndexOf("!~TOPIC(");
			if (topicPos > -1)
			{
				string encodedTopicName = fileName.Substring(topicPos + 8);
				topicPos = encodedTopicName.IndexOf(")");
				if (topicPos > -1)
				{
					encodedTopicName = encodedTopicName.Substring(0, topicPos);
				}
				string decodedTopicName = HttpUtility.UrlDecode(encodedTopicName);
                LogMessage("Topic command: {0}. Decoded: {1}", encodedTopicName, decodedTopicName);
				TreeListNode node = TopicPathToNode(decodedTopicName);
				if (node != null)
				{
					tlPages.SetFocusedNode(node);
					tmrAge.Start();
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// Splits the text after "!~" into a command name and arguments. The %20 decoding runs
		/// before %25, so "%2520" ends up as a literal "%20" rather than a space. The arguments
		/// then go through ReplaceTutorialHTML, so placeholders such as %LastClassName% and guide
		/// tags expand before CodeRush.Command.Execute runs.
		/// </summary>
		private bool ProcessCodeRushCommand(string fileName)
		{
			int cmdPos = fileName.IndexOf("!~");
			if (cmdPos > -1)
			{
				fileName = fileName.Substring(cmdPos + 2);
				string args;
				CodeRush.StrUtil.SeparateParams(ref fileName, out args);
                args = args.Replace("%20", " ");
                args = args.Replace("%25", "%");
				args = ReplaceTutorialHTML(args).Trim();
                LogMessage("Executing CodeRush command: {0}({1})", fileName, args);
				CodeRush.Command.Execute(fileName, args);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Every "!~" link is consumed here: URLs and topics first, and anything else is executed
		/// as a CodeRush command.
		/// </summary>
		private bool ProcessInternalCommand(string fileName)
		{
            int cmdPos = fileName.IndexOf("!~");
            if (cmdPos > -1)
            {
                if (ProcessURL(fileName))
                    return true;
                if (ProcessTopicCommand(fileName))
                    return true;
                ProcessCodeRushCommand(fileName);
                return true;
            }
            return false;
		}

		private bool ProcessLastClassLink(string fileName)
		{
			int classPos = fileName.IndexOf("!C~");
			if (classPos > -1)
			{
				fileName = fileName.Substring(classPos + 3);
				classPos = fileName.IndexOf("~");
				if (classPos > -1)
				{
					_LastClassName = fileName.Substring(0, classPos);
					fileName = "file://" + fileName.Substring(classPos + 1);
					_LastSimpleClassName = CodeRush.Language.GetSimpleTypeName(_LastClassName);
                    LogMessage("Processing class documentation link: {0}", fileName);
					return ProcessLocalFile(fileName);
				}
			}
			return false;
		}

		/// <summary>
		/// Cuts an argument list off a command name: "Foo(bar)" gives "Foo", text without "(" is
		/// returned as is, and null or empty gives an empty string.
		/// </summary>
		private string GetLastCommandName(string command)
		{
			if (command == null || command.Length == 0)
			{
				return string.Empty;
			}
			int pos = command.IndexOf("(");
			if (pos < 0)
			{
				return command;
			}
			return command.Substring(0, pos);
		}

		private bool ProcessLastCommandLink(string fileName)
		{
			int cmdPos = fileName.IndexOf("!L~");
			if (cmdPos > -1)
			{
				fileName = fileName.Substring(cmdPos + 3);
				cmdPos = fileName.LastIndexOf("~");
				if (cmdPos > -1)
				{
					_LastCommandName = fileName.Substring(0, cmdPos).Replace("%20", " ");
					RetreivePageParameters(ref _LastCommandName);
					_LastCommandName = GetLastCommandName(_LastCommandName);
					fileName = "file://" + fileName.Substring(cmdPos + 1);
                    LogMessage("Processing command link: {0}", fileName);
					return ProcessLocalFile(fileName);
				}
			}
			return false;
		}

		private bool ProcessLocalFile(string fileName)
		{
			string filenameOnly = fileName;
			if (fileName.StartsWith("file://"))
			{
				if (fileName.StartsWith("file:///"))
				{
					filenameOnly = fileName.Substring(8);
				}
				else
				{
					filenameOnly = fileName.Substring(7);
				}
				if (filenameOnly.LastIndexOf("#") > 0)
				{
					return false;
				}
			}
                
            LogMessage("Loading content: {0}", filenameOnly);
			TreeListNode node = FindNodeByPath(tlPages.Nodes, filenameOnly);
			if (node != null)
			{
				LoadHTML(node);
			}
			else
			{
				PushHistory();
				_ThisPageHistory = new UserGuideHistoryItem(null, string.Empty);
				string rootedPath = UserGuidePaths.RootedPath(filenameOnly);
				if (rootedPath == string.Empty)
				{
					rootedPath = UserGuidePaths.RootedPath(Path.GetFileName(filenameOnly));
				}

				DisplayPage(rootedPath);
			}
			return true;
		}

        private TreeListNodes GetNodeContainer(TreeListNode aNode)
        {
            return TreeListUtils.GetNodeContainer(aNode);
        }

        private int GetNodeIndex(TreeListNode aNode)
        {
			return TreeListUtils.GetNodeIndex(aNode);
        }

		/// <summary>
		/// Searches in depth-first order from aStartAt, entering the children of non-matching nodes
		/// whether or not they are expanded. The caller upper-cases aSearchText and each node text
		/// is upper-cased here, so "temp" matches "Templates".
		/// </summary>
		private TreeListNode SearchTreeFrom(TreeListNodes aNodes, int aStartAt, string aSearchText)
		{
			TreeListNode result = null;
			for (int i = aStartAt; i < aNodes.Count; i++)
			{
				string text = aNodes[i].GetDisplayText(0);
				if (text.ToUpper().IndexOf(aSearchText) == -1)
				{
					result = SearchTreeFrom(aNodes[i].Nodes, 0, aSearchText);
					if (result != null)
					{
						break;
					}
				}
				else
				{
					result = aNodes[i];
					break;
				}
			}
			return result;
		}

		/// <summary>
		/// Finds the next match after the focused node by searching the later siblings, with their
		/// subtrees, of the focused node and then of each ancestor; with no match it wraps around
		/// to the start of the tree. Only the match's immediate parent is expanded before it is
		/// focused and loaded.
		/// </summary>
		private void DoSearch()
		{
			if (edtSearch.EditValue == null)
			{
				return;
			}
			string searchText = ((string)edtSearch.EditValue).ToUpper();
			if (searchText.Length == 0)
			{
				return;
			}
			TreeListNode node = null;
			for (TreeListNode tln = tlPages.FocusedNode; tln != null; tln = tln.ParentNode)
			{
				TreeListNodes nodes;
				if (tln.ParentNode == null)
				{
					nodes = tlPages.Nodes;
				}
				else
				{
					nodes = tln.ParentNode.Nodes;
				}
				int iNextNodeIndex = GetNodeIndex(tln) + 1;
				node = SearchTreeFrom(nodes, iNextNodeIndex, searchText);
				if (node != null)
				{
					break;
				}
			}
			if (node == null)
			{
				node = SearchTreeFrom(tlPages.Nodes, 0, searchText);
			}
			if (node != null)
			{
				if (node.ParentNode != null)
				{
					node.ParentNode.Expanded = true;
				}
				tlPages.SetFocusedNode(node);
				LoadHTML(node);
				tmrAge.Start();
			}
		}

		#endregion

		#region History

		/// <summary>
		/// Pushes the current page's entry unless it is the same object already on top of the back
		/// list, so reloading the same entry does not add duplicates; with no current entry nothing
		/// is pushed.
		/// </summary>
		private void PushHistory()
		{
			if (_ThisPageHistory != null)
			{
				if (_TutorialHistory.Count > 0)
				{
					UserGuideHistoryItem last = (UserGuideHistoryItem)_TutorialHistory.Peek();
					if (last != null)
					{
						if (_ThisPageHistory != last)
						{
							_TutorialHistory.Push(_ThisPageHistory);
						}
					}
				}
				else
				{
					_TutorialHistory.Push(_ThisPageHistory);
				}
			}
		}

		private void CheckHistoryButtons()
		{
			btnBack.Enabled = _TutorialHistory.Count > 0;
			btnForward.Enabled = _TutorialHistoryFwd.Count > 0;
			miBack.Enabled = _TutorialHistory.Count > 0;
			miForward.Enabled = _TutorialHistoryFwd.Count > 0;
		}

		/// <summary>
		/// Writes the stored rendered HTML back to the entry's temp file and navigates to it, so
		/// the page shows as it was rendered without running tag processing again. _IsLoading keeps
		/// the focus change from loading the node's page on top of it.
		/// </summary>
		private void LoadHistory(UserGuideHistoryItem aItem)
		{
			if (aItem.FileName != null)
			{
				using (StreamWriter sw = new StreamWriter(aItem.FileName))
				{
					sw.Write(aItem.Text);
				}
				Title = GetTitle(aItem.Text);
				if (aItem.Node != null)
				{
					if (aItem.Node != tlPages.FocusedNode)
					{
						_IsLoading = true;
						tlPages.SetFocusedNode(aItem.Node);
						_IsLoading = false;
					}
				}
				CheckHistoryButtons();
				Browser.Navigate(aItem.FileName, false);
			}
		}

		/// <summary>
		/// Takes the last entry of the back history and moves the current page onto the forward
		/// history, so Forward can return to it.
		/// </summary>
		public void Back()
		{
			UserGuideHistoryItem item = _TutorialHistory.Last();
			if (item != null)
			{
				if (_ThisPageHistory != null)
				{
					_TutorialHistoryFwd.Push(_ThisPageHistory);
				}
				_ThisPageHistory = item;
				LoadHistory(item);
			}
		}

		public void Forward()
		{
			UserGuideHistoryItem item = _TutorialHistoryFwd.Last();
			if (item != null)
			{
				if (_ThisPageHistory != null)
				{
					_TutorialHistory.Push(_ThisPageHistory);
				}
				_ThisPageHistory = item;
				LoadHistory(item);
			}
		}

		#endregion

		private void LoadHTML()
		{
			LoadHTML(tlPages.FocusedNode);
		}
		
		/// <summary>
		/// _CurrentNode is set before rendering because sub-list and next/prev tags read it. The
		/// previous page goes to history and a fresh entry tied to this node becomes current.
		/// </summary>
		private void LoadHTML(TreeListNode aTreeListNode)
		{			
			_CurrentNode = aTreeListNode;
			PushHistory();
			_ThisPageHistory = new UserGuideHistoryItem(aTreeListNode, "");

			DisplayPage(RootedHtmlPath(aTreeListNode));
		}

		/// <summary>
		/// DisplayPage throws on a null name, so these reloads rely on a page having been shown
		/// already.
		/// </summary>
		private void InternalReloadPage()
		{
			DisplayPage(_LastFileLoaded);
		}

		private void InternalReloadPage(bool aFreshPage)
		{
			DisplayPage(_LastFileLoaded, aFreshPage);
		}

		private void DisplayPage(string fileName)
		{
			DisplayPage(fileName, true);
		}

		/// <summary>
		/// Names are trimmed and URL-decoded, so "My%20Page.htm" becomes "My Page.htm". A name
		/// without a directory takes the directory of its rooted path. The watcher is pointed at
		/// this one file, so saving it in an editor re-renders the page through
		/// fileWatcher_Changed.
		/// </summary>
		private void DisplayPage(string fileName, bool freshPage)
		{
			if (fileName == null)
				throw new ArgumentNullException("fileName");

			string displayPageName = fileName.Trim();
			if ((displayPageName == null) || displayPageName == string.Empty)
				return;

			string decodedDisplayPageName = HttpUtility.UrlDecode(displayPageName);
            LogMessage("Trying to display page: {0}, Decoded: {1}.", displayPageName, decodedDisplayPageName);

			string startPath = Path.GetDirectoryName(decodedDisplayPageName);
			if (startPath == null || startPath == string.Empty)
			{
				startPath = Path.GetDirectoryName(UserGuidePaths.RootedPath(decodedDisplayPageName));
			}

			fileWatcher.Path = startPath;
			fileWatcher.Filter = Path.GetFileName(decodedDisplayPageName);
			fileWatcher.EnableRaisingEvents = true;

			_LastFileLoaded = decodedDisplayPageName;
			string path = GetTutorialText(decodedDisplayPageName);

			// New pages navigate to the fresh temp file; with freshPage false and the same path as
			// _LastFileNavigated the browser reloads in place instead.
			if ((path != _LastFileNavigated) | freshPage)
			{
				Browser.Navigate(path, false);
			}
			else
			{
				Browser.Reload();
			}
			CheckHistoryButtons();
		}

		/// <summary>
		/// Renders a page file into a temp file and returns the temp path with any "#fragment"
		/// kept. "C:\Docs\a.htm#sec" reads C:\Docs\a.htm and returns the temp path plus "#sec".
		/// _ThisPageHistory must be set, because its Text and FileName receive the result. A
		/// missing file renders an error page, and that entry gets no FileName.
		/// </summary>
		private string GetTutorialText(string aFileName)
		{
			string result = "";
			string subFileName = "";
			string resultWithoutSubFileName = aFileName;
			int subFileNamePos = aFileName.IndexOf("#");
			if (subFileNamePos != -1)
			{
				subFileName = aFileName.Substring(subFileNamePos);
				resultWithoutSubFileName = aFileName.Substring(0, subFileNamePos);
			}
			_TutorialHistoryFwd.Clear();
			if (File.Exists(resultWithoutSubFileName))
			{
				string fileText = ReadFile(resultWithoutSubFileName);
				result = MakeTemp();
				using (StreamWriter sw = new StreamWriter(result))
				{
					_ThisPageHistory.Text = ReplaceTutorialHTML(fileText);
					_ThisPageHistory.FileName = result;
					sw.Write(_ThisPageHistory.Text);
				}
				Title = GetTitle(_ThisPageHistory.Text);
				result += subFileName;
			}
			else
			{
				result = MakeTemp();
				using (StreamWriter sw = new StreamWriter(result))
				{
					_ThisPageHistory.Text = string.Format("<html><body><H1>Error</H1><p>File not found {0}</p></body></html>", resultWithoutSubFileName);
					sw.Write(_ThisPageHistory.Text);
				}
			}
			return result;
		}
		
		/// <summary>
		/// Replaces the three fixed placeholders, then one %name% per page parameter; with
		/// Language=CSharp stored, "%Language%" becomes "CSharp". A null value replaces its
		/// placeholder with nothing.
		/// </summary>
		private string ReplaceParamsHTML(string content)
		{
			string result = content;
			result = result.Replace("%LastClassName%", _LastClassName);
			result = result.Replace("%LastSimpleClassName%", _LastSimpleClassName);
			result = result.Replace("%LastCommandName%", _LastCommandName);
			foreach (string paramName in _PageParameters.Keys)
			{
				result = result.Replace("%" + paramName + "%", (string)_PageParameters[paramName]);
			}            
			return result;
		}

		/// <summary>
		/// Parameters are substituted before tag processing, so a tag attribute such as
		/// command="%LastCommandName%" already holds the real value when its handler runs. The
		/// charset meta is inserted only after an exact lowercase "&lt;head&gt;".
		/// </summary>
		private string ReplaceTutorialHTML(string content)
		{
			string result = content;
			result = ReplaceParamsHTML(result);
			result = _UserGuideTags.Process(result);
			if (result != null)
			{
				result = result.Replace("<head>", "<head><meta http-equiv=\"Content-Type\" content=\"text/html;charset=utf-8\">");
			}
			return result;
		}

        private static string ConvertToHtmlHex(char ch)
        {
            // Writes a decimal numeric character reference, for example 'A' becomes "&#65;".
            return String.Format("&#{0};", (int)ch);
        }

        /// <summary>
        /// Encodes each character as a decimal character reference: "A+" becomes
        /// "&amp;#65;&amp;#43;"; null or empty gives an empty string.
        /// </summary>
        private static string ConvertToHtmlHex(string str)
        {
            if (String.IsNullOrEmpty(str))
                return String.Empty;

            StringBuilder strBuilder = new StringBuilder(str.Length);
            for (int _i = 0; _i < str.Length; ++_i)
            {
                strBuilder.Append(ConvertToHtmlHex(str[_i]));
            }
            return strBuilder.ToString();
        }

		/// <summary>
		/// With no bindings, it returns one link labelled "(no binding)" that points at the custom
		/// key binding topic. Otherwise it builds one link per bound key, using the first action
		/// name for that key, and joins them with " or ". The key text is fully encoded as
		/// character references, so characters such as '&lt;' or '&amp;' in a key name cannot be
		/// read as markup.
		/// </summary>
		internal static string GetKeyCommandHtml(string commandName)
		{
			NameValueCollection bindings = CodeRush.Key.GetAllBindings(commandName);
			StringCollection keys = new StringCollection();
			if (bindings == null || bindings.Count == 0)
			{
				return Html.CommandLink(commandName, _CustomKeyBindingTopic, "(no binding)");
			}
			else
			{
				for (int i = 0; i < bindings.Count; i++)
				{
					string actionName, keys20;
					string[] actions = bindings.GetValues(i);
					if (actions.Length > 0)
					{
						actionName = actions[0];
					}
					else
					{
						actionName = "";
					}

				    keys20 = bindings.GetKey(i);
				    keys20 = ConvertToHtmlHex(keys20);
					// Add to collection
					keys.Add(Html.CommandLink(actionName, _CustomKeyBindingTopic, keys20));
				}
			}
			return CodeRush.StrUtil.SeparateValues(keys, " or ");
		}

		public void ReloadPage()
		{
			InternalReloadPage(false);
		}

		/// <summary>
		/// Names ending in ".htm" or ".html" (case-sensitive) are displayed directly. Anything else
		/// is treated as a tree path, and focusing the matching node loads its page through the
		/// focus event.
		/// </summary>
		public void ShowPage(string path)
		{
			if (path.EndsWith(".htm") || path.EndsWith(".html"))
			{
				DisplayPage(path);
				return;
			}
			TreeListNode node = FindNodeByTreePath(path);
			if (node != null)
			{
				tlPages.SetFocusedNode(node);
			}
		}

		#region Menu Functions

		/// <summary>
		/// The read flag is keyed by the node's tree path in the "oldpages" section, and any stored
		/// value counts as read. Nodes without a wrapper report unread, so renaming or moving a
		/// topic also loses its read mark.
		/// </summary>
		private bool IsRead(TreeListNode aNode)
		{
			UserGuideWrapper tag = GetWrapper(aNode);
			if (tag != null)
			{
				string path = NodeToPath(aNode);
				string result = PagesStatusStorage.ReadString("oldpages", path, null);
				if (result != null)
				{
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Storage is flushed on every call, and the icon is refreshed even for nodes without a
		/// wrapper.
		/// </summary>
		private void MarkTopicRead(TreeListNode aNode)
		{
			UserGuideWrapper tag = GetWrapper(aNode);
			if (tag != null)
			{
				string path = NodeToPath(aNode);
				PagesStatusStorage.WriteString("oldpages", path, "true");
				PagesStatusStorage.UpdateStorage();
			}
			SetStateImage(aNode);
		}

		private void MarkTopicUnread(TreeListNode aNode)
		{
			UserGuideWrapper tag = GetWrapper(aNode);
			if (tag != null)
			{
				string path = NodeToPath(aNode);
				PagesStatusStorage.DeleteKey("oldpages", path);
				PagesStatusStorage.UpdateStorage();
			}
			SetStateImage(aNode);
		}

		/// <summary>
		/// Marks the node and then its descendants, depth first; storage is flushed once per node.
		/// </summary>
		private void MarkTopicsRead(TreeListNode aNode)
		{
			MarkTopicRead(aNode);
			if (aNode.HasChildren)
			{
				foreach (TreeListNode node in aNode.Nodes)
				{
					MarkTopicsRead(node);
				}
			}
		}

		private void MarkTopicsUnread(TreeListNode aNode)
		{
			MarkTopicUnread(aNode);
			if (aNode.HasChildren)
			{
				foreach (TreeListNode node in aNode.Nodes)
				{
					MarkTopicsUnread(node);
				}
			}
		}

		#endregion

		#region UI Painting Functions

		/// <summary>
		/// Measures the bounds where the string would actually be drawn, using one character range
		/// that spans the whole string; the format is copied so the caller's format is not changed.
		/// An empty string gives a zero-size rectangle at the layout origin.
		/// </summary>
		private RectangleF StringRectF(Graphics aGraphics, string aStr, Font aFont, Rectangle aRectangle, System.Drawing.StringFormat aStringFormat)
		{
			RectangleF result = new RectangleF(aRectangle.X, aRectangle.Y, aRectangle.Width, aRectangle.Height);
			if (aStr == "")
			{
					result.Width = 0;
					result.Height = 0;
					return result;
			}
			CharacterRange[] ranges = new CharacterRange[] {new CharacterRange(0, aStr.Length)};
			using (StringFormat format = new StringFormat(aStringFormat))
			{
				format.SetMeasurableCharacterRanges(ranges);
				Region[] regions = new Region[1];
				regions = aGraphics.MeasureCharacterRanges(aStr, aFont, result, format);
				using (Region region = regions[0])
				{
					return region.GetBounds(aGraphics);
				}
			}
		}

		/// <summary>
		/// Measures on the control that paints the title: the splitter in portrait layout, the logo
		/// panel in landscape layout. The width is rounded up to whole pixels.
		/// </summary>
		private int GetTitleWidth()
		{
			StringFormat sf = StringFormat.GenericDefault;
			sf.FormatFlags = StringFormatFlags.NoWrap;
			sf.Trimming = StringTrimming.EllipsisCharacter;
			Graphics gfx = split.CreateGraphics();
			Rectangle clientrect = split.ClientRectangle;
            if (TutorialLayout == ToolWindowLayout.Landscape)
			{
				gfx.Dispose();
				gfx = pnlLogo.CreateGraphics();
				clientrect = pnlLogo.ClientRectangle;
			}
			try
			{
				return (int)Math.Ceiling(StringRectF(gfx, Title, _TitleFont, clientrect, sf).Width);
			}
			finally
			{
				gfx.Dispose();
				sf.Dispose();
			}
		}

		/// <summary>
		/// Narrows the title bounds so the text stops before the Back/Forward buttons. In portrait
		/// layout the buttons share the title row only when the tree is collapsed (split.Top is 0).
		/// In landscape layout the subtracted width depends on whether the buttons sit on this
		/// window (contents on the left) or on pnlLogo (contents on the right).
		/// </summary>
		private void PaintLogo(Graphics g, Rectangle r)
		{
			bool first = true;
			Rectangle textBounds = r;
			if (TutorialLayout == ToolWindowLayout.Portrait)
			{
				if (split.Top == 0)
				{
					textBounds.Width -= (textBounds.Right - btnBack.Left) + INT_SplitWidth;
				}
				else
				{
					textBounds.Width -= INT_SplitWidth;
				}
			}
			else if (TutorialLayout == ToolWindowLayout.Landscape)
			{
				if (ContentsPosition == Position.Left)
				{
					textBounds.Width -= (Width - btnBack.Left) + INT_SplitWidth;
				}
				else if (ContentsPosition == Position.Right)
				{
					textBounds.Width -= (textBounds.Right - btnBack.Left) + INT_SplitWidth;
				}
			}

			// Title starts with "- ", so removing hyphens turns "- Intro" into " Intro" for the
			// text-only branch.
			string text = Title.Replace("-", "");
			StringFormat sf = StringFormat.GenericDefault;
			sf.FormatFlags = StringFormatFlags.NoWrap;
			sf.Trimming = StringTrimming.EllipsisCharacter;
			
			if (DrawCodeRushLogo)
			{
				if (DrawCodeRushLogo == first)
				{
					textBounds.X = INT_LogoLeft + ilCodeRushLogo.ImageSize.Width + INT_LogoTitleSpace;
					textBounds.Width = textBounds.Width - (INT_LogoLeft + ilCodeRushLogo.ImageSize.Width + INT_LogoTitleSpace);
					ilCodeRushLogo.Draw(g, INT_LogoLeft, INT_LogoTop, 0);
					g.DrawString(Title, _TitleFont, Brushes.White, textBounds, sf);
				}
			}
			else
			{
				textBounds.X = INT_LogoLeft;
				textBounds.Width -= INT_LogoLeft;
				g.DrawString(text, _TitleFont, Brushes.White, textBounds, sf);
			}
		}

		private void SetBFBackColor(Color color)
		{
			btnBack.BackColor = color;
			btnForward.BackColor = color;
		}

		/// <summary>
		/// The Back/Forward buttons take the splitter's blue when they sit on the title strip: in
		/// landscape layout, or in portrait layout with the tree collapsed. Otherwise they use the
		/// normal control color.
		/// </summary>
		private void CorrectButtonsBackColor()
		{
			if (TutorialLayout == ToolWindowLayout.Landscape)
			{
				SetBFBackColor(_SplitBackColor);
				return;
			}
			if (TutorialLayout == ToolWindowLayout.Portrait)
			{
				if (split.Top == 0)
				{
					SetBFBackColor(_SplitBackColor);
					return;
				}
				SetBFBackColor(SystemColors.Control);
			}
		}

		/// <summary>
		/// When the search box becomes narrower than the search button, the label is hidden and the
		/// box stretched to the left edge, with its old left edge saved; the label comes back once
		/// the box has room again. Back/Forward are hidden when they would start left of the
		/// browser panel.
		/// </summary>
		private void CorrectButtonsVisibility()
		{
			if (edtSearch.Width < btnSearch.Width && lblSearch.Visible)
			{
				_OldLeft = edtSearch.Left;
				edtSearch.Left = 2;
				edtSearch.Width = btnSearch.Left - 4;
				lblSearch.Visible = false;
			}
			else if (edtSearch.Right > _OldLeft + btnSearch.Width && !lblSearch.Visible)
			{
				edtSearch.Left = _OldLeft;
				edtSearch.Width = btnSearch.Left - 4 - _OldLeft;
				lblSearch.Visible = true;
			}

			if (btnBack.Left < pnlBrowser.Left)
			{
				btnBack.Visible = false;
				btnForward.Visible = false;
			}
			else
			{
				btnBack.Visible = true;
				btnForward.Visible = true;
			}
		}

		/// <summary>
		/// Works out the width the title strip has before the buttons, then turns the logo off if
		/// logo, gap and title do not fit. Example: with a 16 px logo and a 200 px title the strip
		/// needs 1 + 16 + 4 + 200 = 221 px, so a btnBack.Left of 210 turns the logo off.
		/// </summary>
		public void CorrectTitleVisibility()
		{
			int oldWidth = 0;

			if (TutorialLayout == ToolWindowLayout.Landscape)
			{
				if (ContentsPosition == Position.Right)
				{
					oldWidth = btnBack.Left;
				}
				else if (ContentsPosition == Position.Left)
				{
					oldWidth = btnBack.Left - pnlTreeList.Width;
				}
			}
			else
			{
				if (split.Top == 0)
				{
					oldWidth = btnBack.Left;
				}
				else
				{
					oldWidth = Width;
				}
			}

			if (INT_LogoLeft + ilCodeRushLogo.ImageSize.Width + INT_LogoTitleSpace + _TitleWidth > oldWidth)
			{
				DrawCodeRushLogo = false;
			}
			else
			{
				DrawCodeRushLogo = true;
			}
		}

		/// <summary>
		/// Top collapses the tree panel's height and Left/Right collapse its width, saving the size
		/// first; Normal restores it. In portrait layout the restored height is at least pnlTool's
		/// height, so the search row stays visible.
		/// </summary>
		private void MoveSplitter(Position splitterMoving)
		{
			switch(splitterMoving)
			{
				case Position.Top:
					_OldHeight = pnlTreeList.Height;
					pnlTreeList.Height = 0;
					SetBFBackColor(_SplitBackColor);
                    break;
                case Position.Left:
                case Position.Right:
				    _OldWidth = pnlTreeList.Width;
				    pnlTreeList.Width = 0;
                    break;
				case Position.Normal:
					if (TutorialLayout == ToolWindowLayout.Landscape)
					{
						pnlTreeList.Width = _OldWidth;
					}
					else
					{
						if (_OldHeight < pnlTool.Height)
						{
							_OldHeight = pnlTool.Height;
						}
						pnlTreeList.Height = _OldHeight;
						SetBFBackColor(SystemColors.Control);
					}
					break;
			}
			pnlTreeList.PerformLayout();
		}

		/// <summary>
		/// Toggles the tree on a double-click of the title strip. The splitter sitting at the edge
		/// means collapsed: Top is 0 in portrait, Left is 0 with contents on the left, and Right
		/// equals Width with contents on the right.
		/// </summary>
		private void ShowHideSplitter()
		{
			if (TutorialLayout == ToolWindowLayout.Portrait)
			{
				if (split.Top != 0)
				{
					MoveSplitter(Position.Top);
				}
				else
				{
					MoveSplitter(Position.Normal);
				}
				return;
			}
			if (TutorialLayout == ToolWindowLayout.Landscape)
			{
				if (ContentsPosition == Position.Left)
				{
					if (split.Left != 0)
					{
						MoveSplitter(Position.Left);
					}
					else
					{
						MoveSplitter(Position.Normal);
					}
					return;
				}
				if (ContentsPosition == Position.Right)
				{
					if (split.Right != this.Width)
					{
						MoveSplitter(Position.Right);
					}
					else
					{
						MoveSplitter(Position.Normal);
					}
				}
			}


		}

		protected void DoLayout()
		{
			if (AutomaticLayout)
			{
				BestLayout();
				return;
			}
			if (TutorialLayout == ToolWindowLayout.Landscape)
			{
				DoLandscapeLayout();
				return;
			}
			if (TutorialLayout == ToolWindowLayout.Portrait)
			{
				DoPortraitLayout();
			}
		}

		/// <summary>
		/// Picks landscape layout when the window is wider than tall and portrait otherwise, and
		/// redoes the layout only when that choice differs from the current one.
		/// </summary>
		public void BestLayout()
		{
			if (Width > Height)
			{
				if (TutorialLayout != ToolWindowLayout.Landscape)
				{
					DoLandscapeLayout();
				}
				return;
			}
			if (TutorialLayout != ToolWindowLayout.Portrait)
			{
				DoPortraitLayout();
			}
		}

		/// <summary>
		/// Unlike BestLayout, this redoes the layout even when it is unchanged; ContentsPosition
		/// uses it so the tree moves to the new side.
		/// </summary>
		public void ReLayout()
		{
			if (Width > Height)
			{
				DoLandscapeLayout();
				return;
			}
			if (Width <= Height)
			{
				DoPortraitLayout();
			}
		}

		/// <summary>
		/// Reparents the buttons and right-aligns them on the control. With width 719, 22 px
		/// buttons and a 2 px gap, Back lands at 719 - 22 - 22 - 4 = 671 and Forward at 671 + 22 +
		/// 2 = 695.
		/// </summary>
		private void PlaceButtonsOn(Control control)
		{
			control.Controls.Add(btnBack);
			control.Controls.Add(btnForward);
			btnBack.BringToFront();
			btnForward.BringToFront();

			btnBack.Top = INT_ToolButtonsTop;
			btnBack.Left = control.Width - btnBack.Width - btnForward.Width - INT_ToolButtonsSpace * 2;
			btnForward.Top = INT_ToolButtonsTop;
			btnForward.Left = btnBack.Right + INT_ToolButtonsSpace;
		}

		private void LayoutButtons()
		{
			if (TutorialLayout == ToolWindowLayout.Portrait)
			{
				PlaceButtonsOn(this);

				// In portrait layout the search button moves left of the Back/Forward pair, and
				// the edit box fills the space up to it.
				btnSearch.Left = pnlTreeList.Width - btnSearch.Width - btnBack.Width - btnForward.Width - INT_ToolButtonsSpace * 2;
				edtSearch.Width = btnSearch.Left - INT_ToolButtonsSpace - edtSearch.Left;
				return;
			}
			if (TutorialLayout == ToolWindowLayout.Landscape)
			{
				if (ContentsPosition == Position.Left)
				{
					PlaceButtonsOn(this);
					return;
				}
				if (ContentsPosition == Position.Right)
				{
					PlaceButtonsOn(pnlLogo);
				}
			}
		}

		/// <summary>
		/// WinForms docks controls from back to front, so bringing the tree, then the splitter,
		/// then the browser forward lets the Fill-docked browser take the space left over. A tree
		/// collapsed in portrait (zero height) stays collapsed with zero width; otherwise it takes
		/// half the window width.
		/// </summary>
		public void DoLandscapeLayout()
		{
			_Layout = ToolWindowLayout.Landscape;
            
			bool getWidthFromOld = pnlTreeList.Height == 0;

			pnlTreeList.BringToFront();
			if (ContentsPosition == Position.Left)
			{
				pnlTreeList.Dock = DockStyle.Left;
				split.Dock = DockStyle.Left;
			}
			else if (ContentsPosition == Position.Right)
			{
				pnlTreeList.Dock = DockStyle.Right;
				split.Dock = DockStyle.Right;
			}

			if (!getWidthFromOld)
			{
				pnlTreeList.Width = this.Width / 2;
			}
			else
			{
				pnlTreeList.Width = 0;
			}

			split.BringToFront();
			split.Cursor = Cursors.VSplit;
			split.Width = INT_SplitWidth;

			pnlBrowser.BringToFront();
			pnlBrowser.Dock = DockStyle.Fill;

			pnlLogo.Visible = true;

			btnBack.BringToFront();
			btnForward.BringToFront();

			// The search button sits at pnlTool's right edge with a margin equal to its Top, and
			// the edit box is widened to end 2 px before it.
			btnSearch.Left = pnlTool.Right - btnSearch.Width - btnSearch.Top;
			edtSearch.Width += btnSearch.Left - 2 - edtSearch.Right;

			LayoutButtons();

			CorrectButtonsBackColor();
		}

		/// <summary>
		/// The logo panel is hidden because portrait layout paints the title on the splitter. A
		/// tree collapsed in landscape (zero width) stays collapsed with zero height; otherwise
		/// AutoSize picks its height.
		/// </summary>
		public void DoPortraitLayout()
		{
			_Layout = ToolWindowLayout.Portrait;

			bool getHeightFromOld = pnlTreeList.Width == 0;

			pnlLogo.Visible = false;

			pnlTreeList.BringToFront();
			pnlTreeList.Dock = System.Windows.Forms.DockStyle.Top;
			if (!getHeightFromOld)
			{
				AutoSize(null);
			}
			else
			{
				pnlTreeList.Height = 0;
			}

			split.BringToFront();
			split.Dock = System.Windows.Forms.DockStyle.Top;
			split.Cursor = Cursors.HSplit;
			split.Height = INT_LogoControlHeight;

			pnlBrowser.BringToFront();
			pnlBrowser.Dock = DockStyle.Fill;

			btnBack.BringToFront();
			btnForward.BringToFront();

			btnSearch.Left = btnBack.Left - btnSearch.Width - INT_ToolButtonsSpace;
			edtSearch.Width += btnSearch.Left - 2 - edtSearch.Right;

			LayoutButtons();
			
			CorrectButtonsBackColor();
		}

		/// <summary>
		/// Runs only in portrait layout with AdjustSplitter on and the tree panel open. If the rows
		/// from the top visible node to the tree's last shown node fit in the list, the panel
		/// shrinks to them, capped at 60% of the window. If they do not fit, the changed node's
		/// last shown descendant is checked: a fit leaves the height alone, too much to fit the cap
		/// scrolls instead, and otherwise the panel grows to show it.
		/// </summary>
		private void AutoSize(TreeListNode node)
		{
			if (tlPages.Nodes.Count == 0) return;
			if (!(Settings.AdjustSplitter && pnlTreeList.Height > 0 && PortraitLayout)) return;

			int visibleHeight = GetNodesDistance(GetTopVisibleNode(), GetLastCollapsedNode(null));
			if (!IsVisibleHeight(visibleHeight))
			{
				TreeListNode treeListNode = GetLastCollapsedNode(node);
				visibleHeight = GetNodesDistance(GetTopVisibleNode(), treeListNode);
				if (!IsVisibleHeight(visibleHeight))
				{
					if (!IsAllowedHeight(visibleHeight))
					{
						DoScrollWithMouseMove(node, treeListNode);
						return;
					}
				}
				else return;
			}
			pnlTreeList.Height = Math.Min(visibleHeight, GetAllowedHeight()) + pnlTool.Height;
		}

		/// <summary>
		/// Scrolls so the subtree's last row is shown, then moves the mouse pointer up by the
		/// distance the clicked node moved, so the pointer stays over the node that was expanded.
		/// </summary>
		private void DoScrollWithMouseMove(TreeListNode node, TreeListNode lastNode)
		{
			int firstDistance = GetNodesDistance(GetTopVisibleNode(), node);
			ScrollToNode(lastNode);
			int secondDistance = GetNodesDistance(GetTopVisibleNode(), node);
			int delta = firstDistance - secondDistance;
			if (delta > 0)
				Cursor.Position = new Point(Cursor.Position.X, Cursor.Position.Y - delta);
		}

		/// <summary>
		/// Shifts the top row by the gap between the target's row index and the last visible index,
		/// then by one more row if the target is still not last.
		/// </summary>
		private void ScrollToNode(TreeListNode node)
		{
			int lastVisibleIndex = GetLastVisibleNodeIndex();
			int nodeVisibleIndex = tlPages.GetVisibleIndexByNode(node);
			tlPages.TopVisibleNodeIndex += nodeVisibleIndex - lastVisibleIndex;
			if (GetLastVisibleNodeIndex() != nodeVisibleIndex)
				tlPages.TopVisibleNodeIndex += 1;
		}

		private bool IsAllowedHeight(int newHeight)
		{
			if (newHeight <= GetAllowedHeight())
				return true;
			return false;
		}

		private bool IsVisibleHeight(int newHeight)
		{
			if (newHeight <= tlPages.Height)
				return true;
			return false;
		}

		private int GetAllowedHeight()
		{
			// 60% of the window height, e.g. 264 px for a 440 px window.
			return (int)(this.Height * 0.6);
		}

		private TreeListNode GetTopVisibleNode()
		{
			return tlPages.GetNodeByVisibleIndex(tlPages.TopVisibleNodeIndex);
		}

		private int GetNodesDistance(TreeListNode first, TreeListNode last)
		{
			// Counts rows inclusively: visible indexes 2 and 6 give (4 + 1) rows times RowHeight,
			// which is 90 px at 18 px per row.
			int distance = Math.Abs(tlPages.GetVisibleIndexByNode(last) - tlPages.GetVisibleIndexByNode(first));
			return (distance + 1) * tlPages.ViewInfo.RowHeight;
		}

		private TreeListNode GetLastVisibleNode()
		{
			return tlPages.GetNodeByVisibleIndex(GetLastVisibleNodeIndex());
		}

		/// <summary>
		/// Follows the last child down through expanded nodes to the last row shown under the node,
		/// or under the whole tree when node is null.
		/// </summary>
		private TreeListNode GetLastCollapsedNode(TreeListNode node)
		{
			TreeListNode result = node == null ? tlPages.Nodes.LastNode : node;
			while (result.Expanded)
			{
				result = result.Nodes.LastNode;
			}
			return result;
		}

		private int GetLastVisibleNodeIndex()
		{
			return tlPages.ViewInfo.VisibleRowCount + tlPages.TopVisibleNodeIndex;
		}

		#endregion

		/// <summary>
		/// Unlike AddTopic, this does not set _ChangesWereMade, so rebuilding the generated
		/// template nodes does not by itself cause the tree to be saved.
		/// </summary>
		private TreeListNode AddDynamicTopic(TreeListNode parent, string topic, string fileName)
		{
			TreeListNode node = tlPages.AppendNode(new object[] {topic}, parent);
			node.Tag = new UserGuideWrapper(new UserGuideEntry(topic, fileName));
			return node;
		}

		private void RemoveDynamicTopic(TreeListNode parent, string topic)
		{
			TreeListNode node = FindNodeByTreePath(parent.Nodes, topic);
			if (node != null)
			{
				parent.Nodes.Remove(node);
			}
		}

		/// <summary>
		/// Finds or creates the Reference\Templates node and rebuilds its children for the current
		/// language. If the focus is on one of the children being removed, it moves to the parent
		/// first. This runs on load and after every document language change.
		/// </summary>
		public void LoadDynamicTopics()
		{
			TreeListNode parent = FindNodeByTreePath(tlPages.Nodes, STR_Templates);
			if (parent == null)
			{
				parent = FindNodeByTreePath(tlPages.Nodes, STR_Reference);
				if (parent != null)
				{
					parent = AddDynamicTopic(parent, "Templates", STR_TemplatesHTML);
				}
			}

			if (parent != null)
			{
				if (parent.Nodes.IndexOf(tlPages.FocusedNode) > -1)
				{
					tlPages.FocusedNode = parent;
				}
				parent.Nodes.Clear();

				LoadActiveTemplates(parent);
				LoadGlobalTemplates(parent);

				SetStates(parent.Nodes);
			}
		}

		public void LoadGlobalTemplates(TreeListNode node)
		{
			string topic = "Global Templates";
			// This "!L~" name is handled by ProcessLastCommandLink when the node gets the focus,
			// with an empty Language parameter for the page.
			string fileName = "!L~$(Language=)$~Reference_LanguageTemplates.htm";

			TreeListNode n = AddDynamicTopic(node, topic, fileName);
		}

		/// <summary>
		/// Uses the active language, falling back to the last language stored by
		/// crEvents_DocumentLanguageChanged; with neither, no node is added. A language "CSharp"
		/// gives "CSharp Templates" linked with Language=CSharp.
		/// </summary>
		public void LoadActiveTemplates(TreeListNode node)
		{
			string lang = CodeRush.Language.Active;
			if (lang == null || lang == "")
			{
				lang = LastLanguage;
			}
			if (lang != null && lang != "")
			{
				string topic = string.Format("{0} Templates", lang);
				string fileName = string.Format("!L~$(Language={0})$~Reference_LanguageTemplates.htm", lang);
				TreeListNode n = AddDynamicTopic(node, topic, fileName);
			}
		}

		#region Properties

		private UserGuideSettings Settings
		{
			get
			{
				if (_Settings == null)
					_Settings = new UserGuideSettings();
				return _Settings;
			}
		}

		/// <summary>
		/// The getter prefixes "- " to separate the title from the logo, or returns "" when the
		/// title is empty. The setter measures and repaints only when the value actually changes.
		/// </summary>
		public string Title
		{
			get
			{
				if (_Title != "")
				{
					return "- " + _Title;
				}
				return "";
			}
			set
			{
				if (_Title != value)
				{
					_Title = value;
					_TitleWidth = GetTitleWidth();
					split.Invalidate();
					pnlLogo.Invalidate();
				}
			}
		}

		/// <summary>
		/// Reopened when missing or disposed, because SaveChanges disposes it whenever the window
		/// hides.
		/// </summary>
		public DecoupledStorage SettingsStorage
		{
			get
			{
				if(_SettingsStorage == null || _SettingsStorage.IsDisposed)
				{
					_SettingsStorage = CodeRush.Options.GetStorage(STR_Category, STR_Topics);
				}
				return _SettingsStorage;
			}
		}

		public DecoupledStorage PagesStatusStorage
		{
			get
			{
				if (_PagesStatusStorage == null || _PagesStatusStorage.IsDisposed)
				{
					_PagesStatusStorage = CodeRush.Options.GetStorage(STR_Category, STR_PagesStatus);
				}
				return _PagesStatusStorage;
			}
		}

		public string LastLanguage
		{
			get
			{
				return SettingsStorage.ReadString("config", "lastlanguage", null);
			}
		}

		/// <summary>
		/// Setting false repaints even when the value is unchanged; setting true repaints only on a
		/// change.
		/// </summary>
		public bool DrawCodeRushLogo
		{
			get
			{
				return false;
			}
			set
			{
				if (_DrawCodeRushLogo != value || !value)
				{
					_DrawCodeRushLogo = value;
					split.Invalidate();
					pnlLogo.Invalidate();
				}
			}
		}

		public bool AutomaticLayout
		{
			get
			{
				return _AutomaticLayout;
			}
			// Turning automatic layout on or off applies the layout at once through DoLayout.
			set
			{
				if (_AutomaticLayout != value)
				{
					_AutomaticLayout = value;
					DoLayout();
				}
			}
		}

		public ToolWindowLayout TutorialLayout
		{
			get
			{
				return _Layout;
			}
			set
			{
				if (_Layout != value)
				{
					_Layout = value;
					DoLayout();
				}
			}
		}

		public bool PortraitLayout
		{
			get
			{
				return TutorialLayout == ToolWindowLayout.Portrait;
			}
			// Setting false does nothing, and setting true is ignored while automatic layout is
			// on.
			set
			{
				if (value)
				{
					if (!AutomaticLayout)
						TutorialLayout = ToolWindowLayout.Portrait;
				}
			}
		}

		public bool LandscapeLayout
		{
			get
			{
				return TutorialLayout == ToolWindowLayout.Landscape;
			}
			set
			{
				if (value)
				{
					if (!AutomaticLayout)
						TutorialLayout = ToolWindowLayout.Landscape;
				}
			}
		}

		/// <summary>
		/// Defaults to Right; a change runs ReLayout, which chooses the layout from the window's
		/// shape.
		/// </summary>
		private Position _ContentsPosition = Position.Right;
		public Position ContentsPosition
		{
			get
			{
				return _ContentsPosition;
			}
			set
			{
				if (_ContentsPosition != value)
				{
					_ContentsPosition = value;
					ReLayout();
				}
			}
		}

		public bool LeftLayout
		{
			get
			{
				return ContentsPosition == Position.Left;
			}
			// Setting false leaves the position unchanged; only a true value moves the contents.
			set
			{
				if (value)
				{
					if (ContentsPosition != Position.Left)
					{
						ContentsPosition = Position.Left;
					}
				}
			}
		}

		public bool RightLayout
		{
			get
			{
				return ContentsPosition == Position.Right;
			}
			set
			{
				if (value)
				{
					if (ContentsPosition != Position.Right)
					{
						ContentsPosition = Position.Right;
					}
				}
			}
		}

		#endregion

		#region Actions

		/// <summary>
		/// Applies an option sent from a guide page, e.g. optionName "Layout" with value
		/// "AutoLeft". "Left" and "Right" leave AutomaticLayout as it is, so while automatic layout
		/// is on they only change the side. An unknown option or layout value returns without
		/// saving; "Splitter" saves Settings even for an unrecognized value.
		/// </summary>
		private void actSetUserGuideOption_Execute(ExecuteEventArgs ea)
		{
			string optionName = actSetUserGuideOption.Parameters["optionName"].ValueAsStr;
			string value = actSetUserGuideOption.Parameters["value"].ValueAsStr;
			if (optionName == "Layout")
			{
				if (value == "Auto")
				{
					AutomaticLayout = true;
				}
				else if (value == "Top")
				{
					AutomaticLayout = false;
					PortraitLayout = true;
				}
				else if (value == "Landscape")
				{
					AutomaticLayout = false;
					LandscapeLayout = true;
				}
				else if (value == "Left")
				{
					LandscapeLayout = true;
					LeftLayout = true;
				}
				else if (value == "Right")
				{
					LandscapeLayout = true;
					RightLayout = true;
				}
				else if (value == "AutoLeft")
				{
					AutomaticLayout = true;
					LeftLayout = true;
				}
				else if (value == "AutoRight")
				{
					AutomaticLayout = true;
					RightLayout = true;
				}
				else
				{
					return;
				}
			}
			else if (optionName == "Splitter")
			{
				if (value == "Auto")
				{
					Settings.AdjustSplitter = true;
				}
				else if (value == "Manual")
				{
					Settings.AdjustSplitter = false;
				}
			}
			else
			{
				return;
			}

			using (DecoupledStorage storage = OptUserGuide.Storage)
			{
				Settings.SaveTo(storage);
			}			
		}

		#endregion

		/// <summary>
		/// The mouse's extra buttons act as browser Back and Forward.
		/// </summary>
		private void Browser_MouseDown(object sender, MouseEventArgs e)
		{
			if (e.Button == MouseButtons.XButton1)
			{
				Back();
			}
			else if (e.Button == MouseButtons.XButton2)
			{
				Forward();
			}
		}

		/// <summary>
		/// Only clicks on anchor elements are handled; the raw href goes to ProcessLink, and a
		/// handled link sets ReturnValue to false to stop the browser's own navigation.
		/// </summary>
		private void Browser_WebBrowserElementEvent(object sender, WebBrowserElementEventArgs ea)
		{
            LogMessage("User Guide element event: {0}.", ea.EventType);
			if (ea.EventType != "click" || ea.SrcElement == null)
			{
				return;
			}
			if (ea.SrcElement.TagName.ToLower() != "a")
			{
				return;
			}
			string path = ea.SrcElement.GetAttribute("href").ToString();
			if (ProcessLink(path))
			{
				ea.ReturnValue = false;
			}
		}

		/// <summary>
		/// Focus returns to the browser so keyboard scrolling works on the page just shown.
		/// </summary>
		private void btnBack_Click(object sender, System.EventArgs e)
		{
			Back();
			Browser.Focus();
		}

		private void btnForward_Click(object sender, System.EventArgs e)
		{
			Forward();
			Browser.Focus();
		}

		private void btnSearch_Click(object sender, System.EventArgs e)
		{
			DoSearch();
			tlPages.Focus();
		}

		private void btnSearch_ItemClick(object sender, DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventArgs e)
		{
			DoSearch();
		}

		private void cmdBrowseBack_Execute(ExecuteEventArgs ea)
		{
			Back();
		}

		private void cmdBrowseForward_Execute(ExecuteEventArgs ea)
		{
			Forward();
		}

		/// <summary>
		/// Stores the new language as the fallback for LoadActiveTemplates, rebuilds the template
		/// nodes and re-renders the page so "filter" tags follow the newly active language.
		/// </summary>
		private void crEvents_DocumentLanguageChanged(DocumentLanguageChangedEventArgs ea)
		{
			SettingsStorage.WriteString("config", "lastlanguage", ea.NewLanguage);
			SettingsStorage.UpdateStorage();
			LoadDynamicTopics();
			if (_LastFileLoaded != null)
			{
				InternalReloadPage();
			}
		}

		private void crEvents_OptionsChanged(OptionsChangedEventArgs ea)
		{
			if (ea.OptionsPages.Contains(typeof(OptUserGuide)))
			{
				LoadUserGuideSettings();
			}
		}

		/// <summary>
		/// Stops the age timer and unhooks the browser events wired in InitializeComponent before
		/// the browser is disposed.
		/// </summary>
		private void crEvents_BeginShutdown()
		{
			tmrAge.Stop();
			Browser.WebBrowserElementEvent -= new WebBrowserElementEventHandler(Browser_WebBrowserElementEvent);
			Browser.MouseDown -= new MouseEventHandler(Browser_MouseDown);
			Browser.Dispose();
		}

		/// <summary>
		/// Restarting the timer debounces typing: quick keystrokes produce one search 250 ms after
		/// the last one.
		/// </summary>
		private void edtSearch_EditValueChanged(object sender, System.EventArgs e)
		{
			tmrSearch.Enabled = false;
			tmrSearch.Enabled = true;
		}

		/// <summary>
		/// SynchronizingObject is this control, so the reload runs on the UI thread.
		/// </summary>
		private void fileWatcher_Changed(object sender, FileSystemEventArgs e)
		{
			InternalReloadPage();
		}

		private void Language_Click(object sender, EventArgs e)
		{
			_FilterOption = FilterOption.Selected;
			_FilterLanguage = ((MenuItem)sender).Text;
			SetFilter((MenuItem)sender);
		}

		private void miEditPage_Click(object sender, System.EventArgs e)
		{
			EditCurrentFile();
		}

		private void miAddTopic_Click(object sender, System.EventArgs e)
		{
			NewTopic(tlPages.FocusedNode);
		}

		private void miAddRootTopic_Click(object sender, System.EventArgs e)
		{
			NewTopic(null);
		}

		private void miCopyTopicTechSupportMessage_Click(object sender, EventArgs e)
		{		
			string result = string.Format("To learn more, see this section of the CodeRush User Guide:\n\n{0}\n\nYou can bring up the Guide by selecting \"User Guide\" from the DevExpress menu.", 
				NodeToPath(tlPages.FocusedNode));
			Clipboard.SetDataObject(result, true);
		}

		/// <summary>
		/// The path is URL-encoded inside "!~TOPIC(...)" to match the decoding in
		/// ProcessTopicCommand; "Reference\Templates" becomes "Reference%5cTemplates".
		/// </summary>
		private void miCopyTopicLink_Click(object sender, EventArgs e)
		{
			string nodePath = NodeToPath(tlPages.FocusedNode);
			string encodedNodePath = HttpUtility.UrlEncode(nodePath);
			string result = string.Format("<a href=\"!~TOPIC({0})\">{1}</a>",
				encodedNodePath, nodePath);

			Clipboard.SetDataObject(result, true);
		}

		/// <summary>
		/// The link holds only the file name, so it resolves relative to the guide's pages; the
		/// title is HTML-encoded for the link text.
		/// </summary>
		private void miCopyPageLink_Click(object sender, EventArgs e)
		{
			string encodedTitle = HttpUtility.HtmlEncode(_Title);
			string result = string.Format("<a href=\"{0}\">{1}</a>", 
				Path.GetFileName(_LastFileLoaded), encodedTitle);
			Clipboard.SetDataObject(result, true);
		}

		/// <summary>
		/// Swaps the focused topic with its previous sibling; the first sibling is left alone.
		/// BeginUpdate/EndUpdate give a single repaint, and the dirty flag makes the new order get
		/// saved.
		/// </summary>
		private void miMoveTopicUp_Click(object sender, EventArgs e)
		{
			TreeListNode selectedNode = tlPages.FocusedNode;
			TreeListNodes listNodes;
			if (selectedNode.ParentNode == null)
			{
				listNodes = tlPages.Nodes;
			}
			else
			{
				listNodes = selectedNode.ParentNode.Nodes;
			}
			int curIndex = listNodes.IndexOf(selectedNode);
			int newIndex = curIndex - 1;
			if (newIndex >= 0)
			{
				tlPages.BeginUpdate();
				try
				{
					TreeListNode aDisplacedNode = listNodes[newIndex];
					int id = selectedNode.Id;
					tlPages.SetNodeIndex(selectedNode, newIndex);
					tlPages.SetNodeIndex(aDisplacedNode, newIndex + 1);
					_ChangesWereMade = true;
				}
				finally
				{
					tlPages.EndUpdate();
				}
			}
		}

		/// <summary>
		/// Swaps the focused topic with its next sibling; the last sibling is left alone.
		/// </summary>
		private void miMoveTopicDown_Click(object sender, EventArgs e)
		{
			TreeListNode selectedNode = tlPages.FocusedNode;
			TreeListNodes listNodes;
			if (selectedNode.ParentNode == null)
			{
				listNodes = tlPages.Nodes;
			}
			else
			{
				listNodes = selectedNode.ParentNode.Nodes;
			}
			int curIndex = listNodes.IndexOf(selectedNode);
			int newIndex = curIndex + 1;
			if (newIndex < listNodes.Count)
			{
				tlPages.BeginUpdate();
				try
				{
					TreeListNode aDisplacedNode = listNodes[newIndex];
					tlPages.SetNodeIndex(selectedNode, newIndex);
					tlPages.SetNodeIndex(aDisplacedNode, newIndex - 1);
					_ChangesWereMade = true;
					Refresh();
				}
				finally
				{
					tlPages.EndUpdate();
				}
			}
		}

		/// <summary>
		/// Topics without an Entry cannot be deleted; the confirmation shows the full tree path,
		/// and icons are refreshed after removal.
		/// </summary>
		private void miDeleteTopic_Click(object sender, EventArgs e)
		{
			TreeListNode selectedNode = tlPages.FocusedNode;
			UserGuideWrapper wrapper = GetWrapper(selectedNode);
			if (wrapper.Entry == null)
			{
				return;
			}
			string topicPath = NodeToPath(selectedNode);
			if(MessageBox.Show(string.Format("Are you sure you want to delete the topic \"{0}\"?", topicPath), "Delete topic", MessageBoxButtons.YesNo) == DialogResult.Yes)
			{
				tlPages.DeleteNode(selectedNode);
				_ChangesWereMade = true;
				SetStates(tlPages.Nodes);
			}
		}

		private void miEditTopicHint_Click(object sender, EventArgs e)
		{
			TreeListNode selectedNode = tlPages.FocusedNode;
			UserGuideWrapper wrapper = GetWrapper(selectedNode);
			if (wrapper.Entry == null)
			{
				return;
			}
			string name = wrapper.Entry.Name;
			string hint = wrapper.Hint;
			if (frmEditTopicHint.Show(name, ref hint))
			{
				wrapper.Hint = hint;				
			}
		}

		private void miOptions_Click(object sender, EventArgs e)
		{
			CodeRush.Command.Execute("Options", @"Tool Windows\User Guide");
		}

		private void miBack_Click(object sender, EventArgs e)
		{
			Back();
		}

		private void miForward_Click(object sender, EventArgs e)
		{
			Forward();
		}

		private void miAllLanguages_Click(object sender, EventArgs e)
		{
			_FilterOption = FilterOption.All;
			SetFilter((MenuItem)sender);
		}

		private void miActiveLanguage_Click(object sender, EventArgs e)
		{
			_FilterOption = FilterOption.Active;
			SetFilter((MenuItem)sender);
		}

		private void miMarkTopicRead_Click(object sender, EventArgs e)
		{
			TreeListNode selectedNode = tlPages.FocusedNode;
			MarkTopicRead(selectedNode);
		}

		private void miMarkSubTopicsRead_Click(object sender, EventArgs e)
		{
			TreeListNode selectedNode = tlPages.FocusedNode;
			MarkTopicsRead(selectedNode);
		}

		private void miMarkTopicUnread_Click(object sender, EventArgs e)
		{
			TreeListNode selectedNode = tlPages.FocusedNode;
			MarkTopicUnread(selectedNode);
		}

		private void miMarkSubTopicsUnread_Click(object sender, EventArgs e)
		{
			TreeListNode selectedNode = tlPages.FocusedNode;
			MarkTopicsUnread(selectedNode);
		}

		/// <summary>
		/// Both the tree and the browser use this menu. Back/Forward appear only when it opens over
		/// the browser, and the editing items follow ShowEditMenus. The age timer is stopped so
		/// opening the menu does not mark the topic read. Read or unread items are shown according
		/// to the topic's current status.
		/// </summary>
		private void mnuTree_Popup(object sender, EventArgs e)
		{
			miBack.Visible = mnuTree.SourceControl == Browser;
			miForward.Visible = mnuTree.SourceControl == Browser;
			miSep1.Visible = mnuTree.SourceControl == Browser;

			bool allowEdit = Settings.ShowEditMenus;
			miSep2.Visible = allowEdit;
			miEditPage.Visible = allowEdit;
			miAddTopic.Visible = allowEdit;
			miAddRootTopic.Visible = allowEdit;
			miDeleteTopic.Visible = allowEdit;
			miEditTopicProduct.Visible = allowEdit;

			miSep3.Visible = allowEdit;
			miCopyPageLink.Visible = allowEdit;
			miCopyTopicLink.Visible = allowEdit;
			miCopyTopicTechSupportMessage.Visible = allowEdit;

			miSep4.Visible = allowEdit;
			miMoveTopicUp.Visible = allowEdit;
			miMoveTopicDown.Visible = allowEdit;

			//avoid change status when right clicked on node
			tmrAge.Stop(); 
			TreeListNode selectedNode = tlPages.FocusedNode;

			UserGuideWrapper wrapper = GetWrapper(selectedNode);
			if (wrapper == null)
			{
				return;
			}

			bool topicIsRead = IsRead(selectedNode);
			bool topicHasChildren = selectedNode.HasChildren;

			miSep5.Visible = true;
			miMarkTopicRead.Visible = !topicIsRead;
			miMarkSubTopicsRead.Visible = !topicIsRead & topicHasChildren;
			miSep6.Visible = false;
			miMarkTopicUnread.Visible = topicIsRead;
			miMarkSubTopicsUnread.Visible = topicIsRead & topicHasChildren;

			if (Settings.ShowEditMenus)
			{
				// Delete is disabled for nodes without an Entry, matching the check in
				// miDeleteTopic_Click.
				miDeleteTopic.Enabled = wrapper.Entry != null;
			}
		}

		/// <summary>
		/// In landscape layout the title is painted on pnlLogo; in portrait layout split_Paint
		/// paints it on the splitter.
		/// </summary>
		private void pnlLogo_Paint(object sender, PaintEventArgs e)
		{
			if (TutorialLayout == ToolWindowLayout.Landscape)
			{
				PaintLogo(e.Graphics, pnlLogo.ClientRectangle);
			}
		}

		private void pnlLogo_SizeChanged(object sender, EventArgs e)
		{
			CorrectTitleVisibility();
			CorrectButtonsVisibility();
			pnlLogo.Refresh();
		}

		private void pnlTool_SizeChanged(object sender, EventArgs e)
		{
			CorrectButtonsVisibility();
		}

		private void pnlLogo_DoubleClick(object sender, EventArgs e)
		{
			ShowHideSplitter();
		}

		/// <summary>
		/// Stops a drag from making the tree shorter than the search row, e.g. SplitY 10 becomes 27
		/// when pnlTool is 27 px tall; a splitter already collapsed to the top is not clamped.
		/// </summary>
		private void split_SplitterMoving(object sender, SplitterEventArgs e)
		{
			if (e.SplitY < pnlTool.Height)
			{
				if (split.Top != 0)
				{
					e.SplitY = pnlTool.Height;
				}
			}
		}

		/// <summary>
		/// After a drag, an open tree panel is held to at least the search row's height, while a
		/// fully collapsed one stays at 0.
		/// </summary>
		private void split_SplitterMoved(object sender, SplitterEventArgs e)
		{
			if (pnlTreeList.Height != 0)
			{
				if (pnlTreeList.Height < pnlTool.Height)
				{
					pnlTreeList.Height = pnlTool.Height;
				}
			}
			CorrectButtonsBackColor();
		}

		private void split_DoubleClick(object sender, EventArgs e)
		{
			ShowHideSplitter();
		}

		/// <summary>
		/// With the tree collapsed in portrait layout, the cursor is normal over the button area so
		/// that area does not look draggable.
		/// </summary>
		private void split_MouseMove(object sender, MouseEventArgs e)
		{
			if (TutorialLayout == ToolWindowLayout.Portrait)
			{
				if (split.Top == 0 && e.X > btnBack.Left)
				{
					split.Cursor = Cursors.Default;
				}
				else
				{
					split.Cursor = Cursors.HSplit;
				}
			}
			else
			{
				split.Cursor = Cursors.VSplit;
			}
		}

		private void split_SizeChanged(object sender, EventArgs e)
		{
			CorrectTitleVisibility();
			split.Refresh(); ;
		}

		private void split_Paint(object sender, PaintEventArgs e)
		{
			if (TutorialLayout == ToolWindowLayout.Portrait)
			{
				PaintLogo(e.Graphics, split.ClientRectangle);
			}
		}

		private void tlPages_AfterCollapse(object sender, NodeEventArgs e)
		{
			AutoSize(e.Node);
		}

		/// <summary>
		/// A drag-and-drop reorder marks the tree for saving when the window hides.
		/// </summary>
		private void tlPages_AfterDragNode(object sender, NodeEventArgs e)
		{
			_ChangesWereMade = true;
		}

		private void tlPages_AfterExpand(object sender, NodeEventArgs e)
		{
			AutoSize(e.Node);
		}

		/// <summary>
		/// Only topics with an Entry can be dragged.
		/// </summary>
		private void tlPages_BeforeDragNode(object sender, BeforeDragNodeEventArgs e)
		{
			UserGuideWrapper wrapper = GetWrapper(e.Node);
			if (wrapper.Entry == null)
			{
				e.CanDrag = false;
			}
		}

		/// <summary>
		/// Nodes whose wrappers both have a non-negative Order are sorted by it (Orders 2 and 5
		/// compare as -1); otherwise their current positions are compared, which keeps the existing
		/// order. A null Node1 leaves Result unchanged.
		/// </summary>
		private void tlPages_CompareNodeValues(object sender, CompareNodeValuesEventArgs e)
		{
			if (e.Node1 == null) return;

			UserGuideWrapper wrapper1 = GetWrapper(e.Node1);
			UserGuideWrapper wrapper2 = GetWrapper(e.Node2);
			if (wrapper1 != null && wrapper1.Order >= 0 && wrapper2 != null && wrapper2.Order >= 0)
			{
				e.Result = wrapper1.Order.CompareTo(wrapper2.Order);
				return;
			}
			int iIndex1 = GetNodeIndex(e.Node1);
			int iIndex2 = GetNodeIndex(e.Node2);
			e.Result = iIndex1.CompareTo(iIndex2);
		}

		/// <summary>
		/// When themes are not in use, draws its own plus/minus box: the horizontal bar for every
		/// node and the vertical bar only for collapsed nodes, then marks the event handled.
		/// </summary>
		private void tlPages_CustomDrawNodeButton(object sender, CustomDrawNodeButtonEventArgs e)
		{
			TreeList tl = (TreeList)sender;
			if (!(tl.LookAndFeel.UseWindowsXPTheme && DevExpress.ZenmeRix.Controls.Utils.WXPaint.Painter.ThemesEnabled))
			{
				Rectangle r = e.Bounds;
				r.X += 1;
				r.Y += 1;
				r.Height = 8;
				r.Width = 8;
				Pen p1 = SystemPens.ControlDark; 
				Pen p2 = SystemPens.WindowFrame;
				Brush b = SystemBrushes.Window; 
				e.Graphics.FillRectangle(b, r);
				e.Graphics.DrawRectangle(p1, r);
				e.Graphics.DrawLine(p2, r.X + 2, r.Y + 4, r.X + 6, r.Y + 4);
				if (!e.Expanded)
					e.Graphics.DrawLine(p2, r.X + 4, r.Y + 2, r.X + 4, r.Y + 6);

				e.Handled = true;
			}
		}

		/// <summary>
		/// For the focused cell only, paints a gradient behind the text's measured size, using
		/// blends of the highlight and window colors, and suppresses the default drawing.
		/// </summary>
		private void tlPages_CustomDrawNodeCell(object sender, CustomDrawNodeCellEventArgs ea)
		{
			if ((ea.Column == tlPages.FocusedColumn) && (ea.Node == tlPages.FocusedNode))
			{
				Graphics g = ea.Graphics;
				Rectangle textRect = ea.Bounds;
				g.FillRectangle(SystemBrushes.Window, textRect);
				string text = ea.CellText;
				Size size = g.MeasureString(text, ea.Appearance.GetFont()).ToSize();
				int margin = (textRect.Height - size.Height) / 2 - 1;
				textRect = new Rectangle(textRect.X + 1, textRect.Y + margin, size.Width + 2, size.Height + 2);
				using (Brush nodeNameBackground = new System.Drawing.Drawing2D.LinearGradientBrush(textRect, CodeRush.Color.Blend(SystemColors.Highlight, SystemColors.Window, 3), CodeRush.Color.Blend(SystemColors.Highlight, SystemColors.Window, 15), 180))
				{
					g.FillRectangle(nodeNameBackground, textRect);
				}
				g.DrawString(text, ea.Appearance.GetFont(), SystemBrushes.WindowText, textRect.X, textRect.Y + 1);
				ea.Handled = true;
			}
		}

		private void tlPages_FocusedNodeChanged(object sender, FocusedNodeChangedEventArgs e)
		{
			// Ignored while loading. Nodes whose documentation path is an "!L~" link, such as the
			// generated template topics, are handled by ProcessLastCommandLink and return before
			// the age timer starts. Other nodes load their page and restart the 5-second read
			// timer.
			if (!_IsLoading)
			{
				UserGuideWrapper wrapper = GetWrapper(e.Node);
				if (wrapper != null)
				{
					string fileName = GetDocumentationFilePath(e.Node);
					if (ProcessLastCommandLink(fileName))
					{
						return;
					}
				}
				LoadHTML();
				_BeingReadNode = e.Node;
				tmrAge.Stop();
				tmrAge.Start();
			}
		}

		/// <summary>
		/// A right-click on a cell focuses that node first, so the context menu acts on it; nodes
		/// without a Tag are ignored.
		/// </summary>
		private void tlPages_MouseDown(object sender, MouseEventArgs e)
		{
			TreeListHitTest hitTest = tlPages.ViewInfo.GetHitTest(new Point(e.X, e.Y));
			if (hitTest != null)
			{
				if (hitTest.HitInfoType == HitInfoType.Cell ||
					hitTest.HitInfoType == HitInfoType.Column)
				{
					TreeListNode node = hitTest.RowInfo.Node;
					if (node == null || node.Tag == null)
					{
						return;
					}
					if ((hitTest.HitInfoType == HitInfoType.Cell) && (e.Button == MouseButtons.Right))
					{
						tlPages.SetFocusedNode(node);
					}
				}
			}
		}

		private void tmrSearch_Tick(object sender, EventArgs e)
		{
			tmrSearch.Enabled = false;
			DoSearch();
		}

		/// <summary>
		/// Marks the topic read only if the node focused when the timer started still has the focus
		/// and is not yet marked.
		/// </summary>
		private void tmrAge_Tick(object sender, EventArgs e)
		{
			tmrAge.Stop();
			TreeListNode node = tlPages.FocusedNode;
			if ((_BeingReadNode == node) && (!IsRead(node)))
			{
				MarkTopicRead(node);
			}
		}

		private void UserGuideWindow_Load(object sender, EventArgs e)
		{
			LoadUserGuideContents();
		}

		private void UserGuideWindow_WindowHide(object sender, EventArgs e)
		{
			SaveChanges();
		}

		/// <summary>
		/// With automatic layout, a resize can switch between portrait and landscape layout.
		/// </summary>
		private void UserGuideWindow_SizeChanged(object sender, EventArgs e)
		{
			if (_AutomaticLayout)
			{
				BestLayout();
			}
			this.Refresh();
		}

		private void tlPages_MouseHover(object sender, EventArgs e)
		{
			
		}

		private void tlPages_MouseLeave(object sender, EventArgs e)
		{
		}

		private void tlPages_MouseMove(object sender, MouseEventArgs e)
		{
		}

		private void miEditTopicProduct_Click(object sender, EventArgs e)
		{
			frmEditProduct.Show(tlPages.FocusedNode);
		}

		/// <summary>
		/// Both actions reuse the menu handlers, which do not use their arguments, so passing nulls
		/// is enough.
		/// </summary>
		private void actMoveTopicUp_Execute(ExecuteEventArgs ea)
		{
			miMoveTopicUp_Click(null, null);
		}

		private void actMoveTopicDown_Execute(ExecuteEventArgs ea)
		{
			miMoveTopicDown_Click(null, null);
		}
	}
}
