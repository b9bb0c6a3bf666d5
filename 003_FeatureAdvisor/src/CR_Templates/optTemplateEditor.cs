/*
 * Declares the controls, constants and working state of the "Editor" / "Templates" options page,
 * along with its constructor and the strings that name the page. The constructor calls
 * InitializeComponent first, then sizes the expansion editor from its row height and sets up hint
 * and mouse-tracking state. The static GetCategory and GetPageName supply the category and page
 * strings. The instance Category and PageName overrides and the static Storage property all read
 * those strings through these two methods, so the page's registered name and its option storage
 * key come from a single place.
 */
using System.Windows.Forms;
using System.Collections;
using System.Xml.Serialization;
using System.Drawing;
using System.Collections.Generic;

using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;

using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;

using DevExpress.CodeRush.Interop;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Win32;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.UserControls;

namespace CR_Templates
{
    public partial class optTemplateEditor : OptionsPage
    {
        private TreeListColumn tlcName;

        /// <summary>
        /// Eight integer constants named for folder, template and alternate-expansion node states,
        /// numbered from 0 to 7 with no gaps; any new state added to this set should keep the
        /// numbering contiguous.
        /// </summary>
        const int IMG_FolderClosed = 0;
        const int IMG_FolderOpen = 1;
        const int IMG_TemplateNodeSelected = 2;
        const int IMG_TemplateNode = 3;
        const int IMG_FolderClosedHover = 4;
        const int IMG_FolderOpenHover = 5;
        const int IMG_ParentOfAlternateExpansionsSelected = 6;
        const int IMG_ParentOfAlternateExpansions = 7;

        /// <summary>
        /// Fixed strings: a bracketed misc-category label, a "(no binding)" display text, an
        /// underscore used as a file-name separator, and the ".bak" and ".xml" extensions; each
        /// extension includes its leading dot.
        /// </summary>
        const string STR_MiscCategory = "{Misc}";
        const string STR_NoBinding = "(no binding)";
        const string STR_FileNameSeparator = "_";
        const string STR_BakExtension = ".bak";
        const string STR_XmlExtension = ".xml";

        /// <summary>
        /// Standard Win32 message identifiers: WM_KEYDOWN is 0x0100 and WM_KEYUP is 0x0101.
        /// </summary>
        const int WM_KEYDOWN = 0x0100;
        const int WM_KEYUP = 0x0101;


        ContextPicker ContextPicker1;

        private DevExpress.ZenmeRix.Controls.XtraEditors.GroupControl grpTrigger;

        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbnEitherTrigger;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbnSecondaryTrigger;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbnPrimaryTrigger;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkAutomaticDoubleEquals;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkAutoSemiColon;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkCaseSensitiveTemplateName;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblCommand;
        private TreeListWithInsideMargins tlTemplates;
        private System.Windows.Forms.ImageList SelectImages;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblTemplateComment;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblUseIn1;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblExpansion;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnNewCategory;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnNewTemplate;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnDeleteNode;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnSearch;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnPrevExpansion;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnNextExpansion;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnNewExpansion;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnDeleteExpansion;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnRaisePriority;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnLowerPriority;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Panel panel3;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SplitterControl splitter1;
        private System.Windows.Forms.ContextMenu cmTreeview;
        private System.Windows.Forms.MenuItem miNewCategory;
        private System.Windows.Forms.MenuItem miNewTemplate;
        private System.Windows.Forms.MenuItem miEnabled;
        private System.Windows.Forms.MenuItem miCreateAlias;
        private System.Windows.Forms.MenuItem miDuplicate;
        private System.Windows.Forms.MenuItem miRename;
        private System.Windows.Forms.MenuItem miInsertAlias0;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblTemplate;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl label1;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblCategory;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl label2;
        private DevExpress.ZenmeRix.Controls.XtraEditors.MemoEdit memoCategoryComment;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl label3;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl label4;
        private System.Windows.Forms.Panel pnlTemplate;
        private System.Windows.Forms.Panel pnlCategory;
        private DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit edTemplateComment;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl label6;
        private DevExpress.ZenmeRix.Controls.XtraEditors.ColorEdit cbActionHintColor;
        private DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit edActionHint;
        private System.Windows.Forms.MenuItem miNewRootCategory;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnCmdPaste;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnCmdCursor;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnCmdMarker;
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.MenuItem miMoveTo;
        private System.Windows.Forms.MenuItem menuItem2;
        private DevExpress.CodeRush.PlugInCore.ActionHint actHntTest;
        private DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList tlCatTemplates;
        private DevExpress.ZenmeRix.Controls.XtraEditors.Repository.RepositoryItemTextEdit repositoryItemTextEdit2;
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl label8;
        private System.Windows.Forms.MenuItem miCopyContext;
        private System.Windows.Forms.MenuItem miPasteContext;
        private System.Windows.Forms.MenuItem menuItem5;
        private DevExpress.ZenmeRix.Controls.XtraEditors.ComboBoxEdit cmbCommand;
        private System.Windows.Forms.MenuItem miInsertAlias;
        private DevExpress.CodeRush.PlugInCore.ActionHint actionHint1;
        private System.Windows.Forms.MenuItem miExpansionUndo;
        private System.Windows.Forms.MenuItem miExpansionCut;
        private System.Windows.Forms.MenuItem miExpansionCopy;
        private System.Windows.Forms.MenuItem miExpansionPaste;
        private System.Windows.Forms.MenuItem menuItem1;
        private System.Windows.Forms.MenuItem menuItem3;
        private System.Windows.Forms.MenuItem miExpansionDelete;
        private System.Windows.Forms.MenuItem miExpansionSelectAll;
        private System.Windows.Forms.Timer SearchTimer;
        private DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit edSearch;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkSuppressLast;
        private DevExpress.ZenmeRix.Controls.XtraEditors.MemoEdit edDependentNamespaces;
        private DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit lblUseIn;
        private System.Windows.Forms.MenuItem miMoveToRoot;
        private System.Windows.Forms.MenuItem miDelete;
        private DevExpress.ZenmeRix.Controls.Rallador.SourceCode.SyntaxDocument sdExpansion;
        private System.Windows.Forms.Panel pnlExpansionBorder;
        private DevExpress.ZenmeRix.Controls.Rallador.Windows.Forms.SyntaxBoxControl edExpansion;
        private System.Windows.Forms.MenuItem menuItem4;
        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel4;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SplitterControl splitter2;
        private System.Windows.Forms.MenuItem _miJumpTo;
        private System.Windows.Forms.MenuItem miInsertCommand;
        private System.Windows.Forms.MenuItem miInsertStringProvider;
        private System.Windows.Forms.ContextMenu cmEditor;
        /// <summary>
        /// Guard flags for internal updates, manual node focusing, splitter changes and resizing on
        /// open; as bool fields they start out false.
        /// </summary>
        private bool _UpdatingInternally;
        private bool _FocusingNodeManually;
        private bool _ChangingSplitterInternally;
        private bool _ResizingOnOpen;
        /// <summary>
        /// The loaded template set and the wrapper for the current item; both are null until
        /// assigned.
        /// </summary>
        private TemplateLanguages _AllTemplates;
        private TemplateWrapper _Current;
        /// <summary>
        /// As an enum field it defaults to DialogResult.None, the zero value, until it is set.
        /// </summary>
        private DialogResult _OverwriteAll;
        private TreeListNode _LastCategoryHinted;
        private TreeListNode lastHighlightedCategoryNode;
        private TreeListNode _LastEditedNode;
        private TreeListNode _FocusedNode;
        private TreeListNode _LastFocusedNode;
        private TreeListNode _CanExpandNode;
        private string _SelectNodePath;
        /// <summary>
        /// Static, so one value is shared by every instance of this page rather than held per
        /// instance.
        /// </summary>
        private static Template _SelectTemplate;
        private TreeListNode _NodeToSelect;
        /// <summary>
        /// Starts at (-1, -1) in the constructor instead of the default (0, 0).
        /// </summary>
        private System.Drawing.Point _CursorPos;
        private TRACKMOUSEEVENT _TrackMouseEventRequestArgs;
        private bool _HintIsShown;
        /// <summary>
        /// Back and forward navigation stacks are created at declaration, so they exist before the
        /// constructor body runs and are never null when the page starts; they are untyped, so
        /// anything popped must be cast.
        /// </summary>
        private Stack _BackHistory = new Stack();
        private Stack _ForwardHistory = new Stack();
        /// <summary>
        /// Created at declaration, like the stacks above, so it is non-null from the start.
        /// </summary>
        private HistoryList _LastMoveTo = new HistoryList();
        /// <summary>
        /// A non-generic Hashtable: keys and values are object, a lookup for a missing key returns
        /// null, and adding a key that already exists throws.
        /// </summary>
        private System.Collections.Hashtable _CommandMenuLookup = new System.Collections.Hashtable();
        private string _SingleJumpTo = "";
        private DevExpress.ZenmeRix.Controls.XtraEditors.LabelControl lblSearch;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnBlockAnchor;
        private MenuItem miExport;
        private MenuItem miImport;
        private SaveFileDialog dlgSave;
        private OpenFileDialog dlgOpen;
        private MenuItem miEISeparator;
        private DescriptionHint _DescriptionHint;
        private TemplateCategory _CorrectedCategory;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnBrowseBack;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnBrowseForward;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnSearchDeep;
        private MenuItem miCollapseNodes;
        private MenuItem miCNSeparator;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkIsMultiFile;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit chkSuppressFormatting;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnLink;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnFinalTarget;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnField;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnLinkedField;
        private MenuItem miExtractTemplate;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnTestActionHint;
        private DevExpress.ZenmeRix.Controls.Utils.DefaultToolTipController defaultToolTipController1;
        private DevExpress.ZenmeRix.Controls.XtraTreeList.Columns.TreeListColumn cmnName;
        /// <summary>
        /// Also a non-generic Hashtable created at declaration, so the same rules apply: missing
        /// keys return null and duplicate Add calls throw.
        /// </summary>
        private System.Collections.Hashtable MoveToItems = new System.Collections.Hashtable();
        /// <summary>
        /// Defaults to false until it is set.
        /// </summary>
        private bool _TemplatesBackupExists;

        public optTemplateEditor()
        {
            // Must run before the statements below, because they read and change controls that
            // InitializeComponent creates.
            InitializeComponent();

            // The row height is read after the designer setup, so it reflects the editor as
            // configured. For example, a row height of 16 gives a minimum size of (0, 48): room
            // for three rows, while a minimum width of 0 leaves the width unconstrained. A row
            // height of zero or less skips this step, so no minimum is set from a meaningless
            // height.
            int nRowHeight = this.edExpansion.RowHeight;
            if (nRowHeight > 0)
                this.edExpansion.MinimumSize = new Size(0, 3 * nRowHeight);

            // One description hint object is created per page instance, and the hint starts out
            // hidden.
            _DescriptionHint = new DescriptionHint();
            _HintIsShown = false;
            _CursorPos = new Point(-1, -1);
            // TRACKMOUSEEVENT is built and initialized once and kept in a field, so it is ready
            // before any mouse tracking request.
            _TrackMouseEventRequestArgs = new TRACKMOUSEEVENT();
            _TrackMouseEventRequestArgs.Initialize();
        }

        /// <summary>
        /// Both strings are hard-coded, and everything that names the page derives from these two
        /// methods.
        /// </summary>
        public static string GetCategory() { return "Editor"; }
        public static string GetPageName() { return "Templates"; }

        /// <summary>
        /// Each read calls CodeRush.Options.GetStorage again with the category and page name,
        /// because the property keeps no cached result. Being static, it can be reached without
        /// creating the page.
        /// </summary>
        public static DecoupledStorage Storage { get { return CodeRush.Options.GetStorage(GetCategory(), GetPageName()); } }

        /// <summary>
        /// The overrides return the same values as the static methods, so the category and page
        /// name an instance reports always match the key that Storage uses.
        /// </summary>
        public override string Category { get { return GetCategory(); } }
        public override string PageName { get { return GetPageName(); } }
    }
}
