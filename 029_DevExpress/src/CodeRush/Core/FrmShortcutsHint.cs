/*
 * Shows a sliding shortcut-hint window: a tabbed title, a legend header with key and behavior
 * columns, one row per visible shortcut, and close, hide and optional help buttons. Layout runs in
 * a fixed order: OnBeforeShow refreshes key names, marks the last row and measures title and
 * legend text; GetSize then measures the rows and works out the form size; DrawContent paints from
 * those cached sizes, so they must be set before painting. Handlers on the ShortcutsHint model can
 * take over row sizing, icon sizing and row or icon drawing, and each is checked before the
 * default path runs. Mouse handlers and a 200 ms timer track which button is hovered or pressed
 * and which one is the tooltip target, while Visual Studio and IntelliSense events change the
 * window's z-order or visibility.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Diagnostics;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.CodeRush.Win32;
using DevExpress.CodeRush.Win32.Structs;
using EnvDTE;

namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// Implements ITooltipProvider through ShowToolTip, which picks tooltip text from the control
    /// it is given and shows nothing for any control other than the three buttons.
    /// </summary>
    public class FrmShortcutsHint : SlideWindow, ITooltipProvider
    {
        /// <summary>
        /// Runs only while the cursor is over a button, as CheckMousePosition decides. It re-reads
        /// Cursor.Position every 200 ms, so hover state and the tooltip target are updated even
        /// when no MouseMove arrives.
        /// </summary>
        private System.Windows.Forms.Timer _CheckToolTipTimer;
        /// <summary>
        /// Static, so it affects every instance. When false, the hide button is not hit-tested,
        /// placed, painted or counted in the form width, and releasing the mouse over its bounds
        /// does nothing.
        /// </summary>
        public static bool ShowHideButton = true;
        /// <summary>
        /// Vertical padding above the key and behavior text in each row. It is static, so changing
        /// it affects every open hint and every later layout.
        /// </summary>
        public static int TextTopBottomMargin = 2;

        /// <summary>
        /// The legend header texts, plus the texts given to each row for undefined keys and for
        /// joining alternative keys. The legend texts are measured in CalculateCoordinates, so a
        /// change made after OnBeforeShow does not resize the legend until the next show.
        /// </summary>
        private string _Behavior = "Behavior";
        private string _Key = "Key";
        private string _Undefined = "{undefined}";
        private string _Or = " or ";

        /// <summary>
        /// When true, closing and hiding skip the hints-service calls, and the close tooltip
        /// describes a preview.
        /// </summary>
        bool _DesignTime = false;
        bool _MouseInCloseButton;
        bool _MouseDownInCloseButton;
        bool _MouseInHideButton;
        bool _MouseDownInHideButton;
        bool _MouseInHelpButton;
        bool _MouseDownInHelpButton;
        /// <summary>
        /// Layout cache in pixels. CalculateCoordinates fills the title and legend text sizes,
        /// GetSize fills the row maxima and the form and legend sizes, and the Draw methods only
        /// read these values. Each stays zero until its method has run.
        /// </summary>
        int _FormHeight;
        int _LegendHeight;
        int _FormWidth;
        int _TitleHeight;
        int _TotalRowHeight;
        int _TitleTextWidth;
        int _TitleTextHeight;
        int _LegendTextHeight;
        int _LegendKeyTextWidth;
        int _LegendBehaviorTextWidth;
        int _MaxKeyTextWidth;
        int _MaxBehaviorTextWidth;
        int _MaxBehaviorRowWidth;
        int _MaxIconWidth;
        /// <summary>
        /// One instance is reused for every row. SetDrawRowEventArgs overwrites all of its fields,
        /// Handled included, before each OnDrawRow call, so a handler sees only the current row's
        /// values.
        /// </summary>
        DrawRowEventArgs _DrawRowEventArgs;
        /// <summary>
        /// The negated client position of the last mouse press. Adding it to the cursor's screen
        /// position during a left-button drag keeps the pressed point of the form under the cursor.
        /// </summary>
        private Point _MouseOffet;
        const string STR_ShowUserGuide = "ShowUserGuide";

        /// <summary>
        /// Indices into ilImages. Each button's up image is followed by its pressed image, and
        /// FrmShortcutsHint_Paint chooses between the two.
        /// </summary>
        private const int INT_CloseButtonUp = 0;
        private const int INT_CloseButtonDown = 1;
        private const int INT_HideButtonUp = 2;
        private const int INT_HideButtonDown = 3;
        private const int INT_HelpButtonUp = 4;
        private const int INT_HelpButtonDown = 5;

        /// <summary>
        /// Built once from the hint settings when the form is created. Appearance changes rebuild
        /// only brushes and pens, so these fonts keep their first settings, and DisposeObjects is
        /// the only place they are released.
        /// </summary>
        private Font TitleFont = new Font(CodeRush.Hints.Settings.TitleFontName, (float)CodeRush.Hints.Settings.TitleFontSize, CodeRush.Hints.Settings.TitleFontStyle);
        private Font LegendFont = new Font(CodeRush.Hints.Settings.LegendFontName, (float)CodeRush.Hints.Settings.LegendFontSize, CodeRush.Hints.Settings.LegendFontStyle);
        private Font KeyFont = new Font(CodeRush.Hints.Settings.KeyFontName, (float)CodeRush.Hints.Settings.KeyFontSize, CodeRush.Hints.Settings.KeyFontStyle);
        private Font BehaviorFont = new Font(CodeRush.Hints.Settings.BehaviorFontName, (float)CodeRush.Hints.Settings.BehaviorFontSize, CodeRush.Hints.Settings.BehaviorFontStyle);
        private Font BehaviorEmphasisFont = new Font(CodeRush.Hints.Settings.BehaviorEmphasisFontName, (float)CodeRush.Hints.Settings.BehaviorEmphasisFontSize, CodeRush.Hints.Settings.BehaviorEmphasisFontStyle);

        /// <summary>
        /// The title band height is top margin + measured title text height + bottom margin.
        /// </summary>
        private const int _TitleTopMargin = 5;
        private const int _TitleBottomMargin = 2;

        private const int INT_InterButtonSpacing = 2;
        private const int INT_KeyLabelYOffset = 2;
        /// <summary>
        /// Used in DrawTitle as the x offset of the title tab's right edge, and in ShowToolTip as a
        /// value subtracted from the cursor height.
        /// </summary>
        private const int INT_CursorHeightAdjust = 11;
        /// <summary>
        /// Subtracted from the measured title string size so the tab fits more tightly around the
        /// text.
        /// </summary>
        private const int INT_TitleHeightSubtract = 3;
        private const int INT_TitleWidthSubtract = 2;
        private const int _LegendTopMargin = 2;
        private const int _LegendBottomMargin = 2;
        private const int INT_CursorHintVerticalSpacing = 3;

        private Brush TitleBackgroundBrush;
        private Brush LegendBackgroundBrush;
        private Brush LegendTextBrush;
        private Brush DataBackgroundBrush;
        private Brush TitleBrush;
        private Brush KeyTextBrush;
        private Brush BehaviorTextBrush;

        private Pen HorizontalLinePen;
        private Pen VerticalLinePen;
        Pen KeyVerticalHighlightPen;
        Pen KeyVerticalShadowPen;
        Pen BehaviorVerticalHighlightPen;
        Pen LegendHorizontalHighlightPen;
        Pen LegendHorizontalShadowPen;
        Pen TitleOutlinePen;
        Pen TitleHighlightPen;
        Pen TitleDiagonalHighlightPen;
        Pen FormOutlinePen;
        Pen FormTopLinePen;
        Pen FormInsideLowerRightShadowPen;
        Pen GroupSeparatorPen;

        /// <summary>
        /// The model being shown. Sizing, drawing, UpdateKeyNames, OnBeforeShow and AnimationSpeed
        /// read its members without a null check, so it must be assigned before the form is laid
        /// out or shown.
        /// </summary>
        private ShortcutsHint _ShortcutsHint;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnClose;
        private System.Windows.Forms.ImageList ilImages;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnHide;
        private System.Windows.Forms.ImageList ilBehaviorIcons;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnHelp;
        /// <summary>
        /// Derived by the ShortcutsHint setter and true only when the model has a non-empty
        /// UserGuidePage. It controls help-button hit-testing, placement, painting and width.
        /// </summary>
        internal bool _ShowHelpButton = false;
        private const int _ButtonTopMargin = 4;
        private const int _ButtonRightMargin = 4;
        internal const int INT_IconMargin = 2;
        /// <summary>
        /// Replaced in the constructor by the image width of the behavior icon list. Because it is
        /// static, the last form constructed sets it for all instances.
        /// </summary>
        internal static int INT_IconWidth = 15;
        private IContainer components;
        private const int _TextLeftRightMargin = 4;

        /// <summary>
        /// Passes nulls, so the default legend texts are kept.
        /// </summary>
        public FrmShortcutsHint() : this(null, null)
        {			
        }

        /// <summary>
        /// Brushes and pens are created before InitializeComponent, while the icon width can be
        /// read only after InitializeComponent has created ilBehaviorIcons. InitalizeAppearance and
        /// the font field initializers both read CodeRush.Hints.Settings, so the hints service must
        /// exist before a form is built.
        /// </summary>
        public FrmShortcutsHint(string key, string behavior)
        {
            InitalizeAppearance();
            if (key != null) Key = key;
            if (behavior != null) Behavior = behavior;
            InitializeComponent();
            _CheckToolTipTimer = new System.Windows.Forms.Timer();
            _CheckToolTipTimer.Interval = 200;
            _CheckToolTipTimer.Tick += new EventHandler(CheckToolTipTimer_Tick);
            _DrawRowEventArgs = new DrawRowEventArgs();
            INT_IconWidth = ilBehaviorIcons.ImageSize.Width;
            // Dispose removes these four subscriptions. A new delegate for the same method on the
            // same instance compares equal, so the removal finds the original.
            EventNexus.VisualStudioDeactivated += new DefaultHandler(EventNexus_VisualStudioDeactivated);
            EventNexus.VisualStudioActivated += new DefaultHandler(EventNexus_VisualStudioActivated);
            EventNexus.IntellisenseActivated += new DefaultHandler(EventNexus_IntellisenseActivated);
            EventNexus.IntellisenseDeactivated += new DefaultHandler(EventNexus_IntellisenseDeactivated);            
        }

        /// <summary>
        /// Unsubscribes, stops the timer and clears the tooltip target whether or not disposing is
        /// true. Components and the GDI objects are released only when disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            EventNexus.VisualStudioActivated -= new DefaultHandler(EventNexus_VisualStudioActivated);
            EventNexus.VisualStudioDeactivated -= new DefaultHandler(EventNexus_VisualStudioDeactivated);
            EventNexus.IntellisenseActivated -= new DefaultHandler(EventNexus_IntellisenseActivated);
            EventNexus.IntellisenseDeactivated -= new DefaultHandler(EventNexus_IntellisenseDeactivated);

            if (_CheckToolTipTimer != null)
                _CheckToolTipTimer.Stop();
            // Clears the tooltip tracking so the hints service no longer points at this form's
            // buttons.
            if (CodeRush.Hints != null)
                CodeRush.Hints.SetLastTooltipControlUnderMouse(null, null);
            if( disposing )
            {
                if (components != null)
                    components.Dispose();
                DisposeObjects();
            }
            base.Dispose( disposing );
        }

        /// <summary>
        /// Disposes the fonts, brushes and pens of this window.
        /// </summary>
        private void DisposeObjects()
        {
            if(TitleFont != null)
                TitleFont.Dispose();
            if(BehaviorEmphasisFont != null)
                BehaviorEmphasisFont.Dispose();
            if(LegendTextBrush != null)
                LegendTextBrush.Dispose();
            if(LegendFont != null)
                LegendFont.Dispose();
            if(KeyFont != null)
                KeyFont.Dispose();
            if(BehaviorFont != null)
                BehaviorFont.Dispose();
            if(TitleBackgroundBrush != null)
                TitleBackgroundBrush.Dispose();
            if(LegendBackgroundBrush != null)
                LegendBackgroundBrush.Dispose();
            if(DataBackgroundBrush != null)
                DataBackgroundBrush.Dispose();
            if(TitleBrush != null)
                TitleBrush.Dispose();
            if(KeyTextBrush != null)
                KeyTextBrush.Dispose();
            if(BehaviorTextBrush != null)
                BehaviorTextBrush.Dispose();
            if(HorizontalLinePen != null)
                HorizontalLinePen.Dispose();
            if(VerticalLinePen != null)
                VerticalLinePen.Dispose();
            if(KeyVerticalHighlightPen != null)
                KeyVerticalHighlightPen.Dispose();
            if(KeyVerticalShadowPen != null)
                KeyVerticalShadowPen.Dispose();
            if(BehaviorVerticalHighlightPen != null)
                BehaviorVerticalHighlightPen.Dispose();
            if(LegendHorizontalHighlightPen != null)
                LegendHorizontalHighlightPen.Dispose();
            if(LegendHorizontalShadowPen != null)
                LegendHorizontalShadowPen.Dispose();
            if(TitleOutlinePen != null)
                TitleOutlinePen.Dispose();
            if(TitleHighlightPen != null)
                TitleHighlightPen.Dispose();
            if(TitleDiagonalHighlightPen != null)
                TitleDiagonalHighlightPen.Dispose();
            if(FormOutlinePen != null)
                FormOutlinePen.Dispose();
            if(FormTopLinePen != null)
                FormTopLinePen.Dispose();
            if(FormInsideLowerRightShadowPen != null)
                FormInsideLowerRightShadowPen.Dispose();
            if(GroupSeparatorPen != null)
                GroupSeparatorPen.Dispose();
        }

        /// <summary>
        /// Only btnClose gets a Click handler. The hide and help buttons are handled in
        /// FrmShortcutsHint_MouseUp by testing the release point against their bounds. DrawButtons
        /// replaces the button locations set here each time the content is drawn.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources=new ComponentResourceManager(typeof(FrmShortcutsHint));
            this.btnClose = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            this.ilImages = new System.Windows.Forms.ImageList(this.components);
            this.btnHide = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            this.btnHelp = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            this.ilBehaviorIcons = new System.Windows.Forms.ImageList(this.components);
            this.SuspendLayout();
            // 
            // btnClose
            // 
            this.btnClose.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.btnClose.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.HotFlat;
            this.btnClose.ImageIndex = 0;
            this.btnClose.ImageList = this.ilImages;
            this.btnClose.ImageLocation = DevExpress.ZenmeRix.Controls.XtraEditors.ImageLocation.MiddleCenter;
            this.btnClose.Location = new System.Drawing.Point(98, 4);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(12, 12);
            this.btnClose.TabIndex = 1;
            this.btnClose.TabStop = false;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // ilImages
            // 
            this.ilImages.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilImages.ImageStream")));
            this.ilImages.TransparentColor = System.Drawing.Color.Transparent;
            this.ilImages.Images.SetKeyName(0, "");
            this.ilImages.Images.SetKeyName(1, "");
            this.ilImages.Images.SetKeyName(2, "");
            this.ilImages.Images.SetKeyName(3, "");
            this.ilImages.Images.SetKeyName(4, "");
            this.ilImages.Images.SetKeyName(5, "");
            // 
            // btnHide
            // 
            this.btnHide.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.btnHide.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.HotFlat;
            this.btnHide.ImageIndex = 2;
            this.btnHide.ImageList = this.ilImages;
            this.btnHide.ImageLocation = DevExpress.ZenmeRix.Controls.XtraEditors.ImageLocation.MiddleCenter;
            this.btnHide.Location = new System.Drawing.Point(85, 4);
            this.btnHide.Name = "btnHide";
            this.btnHide.Size = new System.Drawing.Size(12, 12);
            this.btnHide.TabIndex = 2;
            this.btnHide.TabStop = false;
            // 
            // btnHelp
            // 
            this.btnHelp.Anchor = (System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right);
            this.btnHelp.ButtonStyle = DevExpress.ZenmeRix.Controls.XtraEditors.Controls.BorderStyles.HotFlat;
            this.btnHelp.ImageIndex = 4;
            this.btnHelp.ImageList = this.ilImages;
            this.btnHelp.ImageLocation = DevExpress.ZenmeRix.Controls.XtraEditors.ImageLocation.MiddleCenter;
            this.btnHelp.Location = new System.Drawing.Point(72, 4);
            this.btnHelp.Name = "btnHelp";
            this.btnHelp.Size = new System.Drawing.Size(12, 12);
            this.btnHelp.TabIndex = 3;
            this.btnHelp.TabStop = false;
            // 
            // ilBehaviorIcons
            // 
            this.ilBehaviorIcons.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("ilBehaviorIcons.ImageStream")));
            this.ilBehaviorIcons.TransparentColor = System.Drawing.Color.Transparent;
            this.ilBehaviorIcons.Images.SetKeyName(0, "");
            this.ilBehaviorIcons.Images.SetKeyName(1, "");
            // 
            // FrmShortcutsHint
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(114, 119);
            this.Controls.Add(this.btnHelp);
            this.Controls.Add(this.btnHide);
            this.Controls.Add(this.btnClose);
            this.Name = "FrmShortcutsHint";
            this.Text = "FrmShortcutsHint";
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.FrmShortcutsHint_Paint);
            this.MouseDown += new System.Windows.Forms.MouseEventHandler(this.FrmShortcutsHint_MouseDown);
            this.MouseMove += new System.Windows.Forms.MouseEventHandler(this.FrmShortcutsHint_MouseMove);
            this.MouseUp += new System.Windows.Forms.MouseEventHandler(this.FrmShortcutsHint_MouseUp);
            this.ResumeLayout(false);

        }

        /// <summary>
        /// Creates brushes and pens from the current settings. When the appearance changes this
        /// runs again, and the previous objects are disposed by the caller before being replaced.
        /// </summary>
        private void InitalizeAppearance()
        {
            // Every brush and pen created here is also listed in the DisposeAll call in
            // OnHintsAppearanceChanged and in DisposeObjects. A new one must be added to both
            // lists, or the old object leaks when it is replaced.
            TitleBackgroundBrush = new SolidBrush( CodeRush.Hints.Settings.TitleBackgroundColor );
            LegendBackgroundBrush = new SolidBrush(CodeRush.Hints.Settings.LegendBackgroundColor);
            LegendTextBrush = new SolidBrush(CodeRush.Hints.Settings.LegendTextColor);
            DataBackgroundBrush = new SolidBrush(CodeRush.Hints.Settings.DataBackgroundColor);
            TitleBrush = new SolidBrush(CodeRush.Hints.Settings.TitleColor);
            KeyTextBrush = new SolidBrush(CodeRush.Hints.Settings.KeyTextColor);
            BehaviorTextBrush = new SolidBrush(CodeRush.Hints.Settings.BehaviorTextColor);
            HorizontalLinePen = new Pen(CodeRush.Hints.Settings.HorizontalLineColor);
            VerticalLinePen = new Pen(CodeRush.Hints.Settings.VerticalLineColor);
            KeyVerticalHighlightPen = new Pen(CodeRush.Hints.Settings.KeyVerticalHighlightColor);
            KeyVerticalShadowPen = new Pen(CodeRush.Hints.Settings.KeyVerticalShadowColor);
            BehaviorVerticalHighlightPen = new Pen(CodeRush.Hints.Settings.BehaviorVerticalHighlightColor);
            LegendHorizontalHighlightPen = new Pen(CodeRush.Hints.Settings.LegendHorizontalHighlightColor);
            LegendHorizontalShadowPen = new Pen(CodeRush.Hints.Settings.LegendHorizontalShadowColor);
            TitleOutlinePen = new Pen(CodeRush.Hints.Settings.TitleOutlineColor);
            TitleHighlightPen = new Pen(CodeRush.Hints.Settings.TitleHighlightColor);
            TitleDiagonalHighlightPen = new Pen(CodeRush.Hints.Settings.TitleDiagonalHighlightColor);
            FormOutlinePen = new Pen(CodeRush.Hints.Settings.FormOutlineColor);
            FormTopLinePen = new Pen(CodeRush.Hints.Settings.FormTopLineColor);
            FormInsideLowerRightShadowPen = new Pen(CodeRush.Hints.Settings.FormInsideLowerRightShadowColor);
            GroupSeparatorPen = new Pen(CodeRush.Hints.Settings.GroupSeparatorColor);
        }

        /// <summary>
        /// Takes client coordinates and updates the hover flag of each visible button. Hover flags
        /// of hidden buttons keep their last value. The tooltip target is chosen by priority:
        /// close, then hide, then help. The timer is restarted only while a button is hovered;
        /// otherwise the target is cleared and the timer stays off.
        /// </summary>
        private void CheckMousePosition(int xPos, int yPos)
        {
            // Disabling first and enabling again at the end restarts the full 200 ms interval on
            // every call.
            _CheckToolTipTimer.Enabled = false;
            if (CodeRush.Hints == null)
                return;
            this.MouseInCloseButton = this.btnClose.Bounds.Contains(xPos, yPos);
            if (ShowHideButton)
                this.MouseInHideButton = this.btnHide.Bounds.Contains(xPos, yPos);
            if (_ShowHelpButton)
                this.MouseInHelpButton = this.btnHelp.Bounds.Contains(xPos, yPos);
            if (this.MouseInCloseButton)
                CodeRush.Hints.SetLastTooltipControlUnderMouse(this, this.btnClose);
            else if (this.MouseInHideButton)
                CodeRush.Hints.SetLastTooltipControlUnderMouse(this, this.btnHide);
            else if (this.MouseInHelpButton)
                CodeRush.Hints.SetLastTooltipControlUnderMouse(this, this.btnHelp);
            else
            {
                CodeRush.Hints.SetLastTooltipControlUnderMouse(null, null);
                return;
            }
            _CheckToolTipTimer.Enabled = true;
        }

        /// <summary>
        /// Runs the ShowUserGuide command for the page. Nothing happens for a null or empty page,
        /// or before CodeRush is initialized.
        /// </summary>
        private void ShowHelp(string userGuidePage)
        {
            if (userGuidePage != null && userGuidePage != "" && CodeRush.Initialized)
            {
                CodeRush.Command.Execute(STR_ShowUserGuide, userGuidePage);
            }
        }

        /// <summary>
        /// Returns "-" when there is no model or its title is null or empty, so measuring and
        /// drawing never get an empty title.
        /// </summary>
        private string ShortcutsHintTitle
        {
            get 
            { 
                if (_ShortcutsHint == null || _ShortcutsHint.Title == null || _ShortcutsHint.Title.Length <= 0)
                    return "-";
                else
                    return _ShortcutsHint.Title;
            }
        }

        /// <summary>
        /// Measures with a Graphics taken from a throwaway 10x10 bitmap, so it does not need the
        /// form's own handle. For example, a measured title of 60x18 gives a text width of 58, a
        /// text height of 15 and a title height of 5 + 15 + 2 = 22.
        /// </summary>
        private void CalculateCoordinates()
        {
            Image I = new Bitmap(10, 10);
            using (Graphics gr = Graphics.FromImage(I))
            {
                SizeF sTitle = CodeRush.Graphics.MeasureString(gr, this.ShortcutsHintTitle, TitleFont);
                _TitleTextWidth = (int)sTitle.Width - INT_TitleWidthSubtract;
                _TitleTextHeight = (int)sTitle.Height - INT_TitleHeightSubtract;
                // Measures the two legend words together so that one height covers both.
                _LegendTextHeight = (int)(CodeRush.Graphics.MeasureString(gr, _Behavior + _Key, LegendFont)).Height;
                _LegendKeyTextWidth = (int)(CodeRush.Graphics.MeasureString(gr, _Key, LegendFont)).Width;
                _LegendBehaviorTextWidth = (int)(CodeRush.Graphics.MeasureString(gr, _Behavior, LegendFont)).Width;
                _TitleHeight = _TitleTopMargin + _TitleTextHeight + _TitleBottomMargin;
            }
            I.Dispose();
        }

        /// <summary>
        /// Returns true only when size handlers exist and one of them sets Handled. The row then
        /// takes the handler's size and its height is added to the running total. When it returns
        /// false the total is left unchanged and the caller measures the row itself. Handled rows
        /// do not count toward the key, behavior or icon width maxima.
        /// </summary>
        private bool HandleCalcRowSizeEvent(Graphics graphics, ShortcutsHintRow shortcutsHintRow, ref int totalRowHeight)
        {
            bool Result = false;
            if (_ShortcutsHint == null || !_ShortcutsHint.HasCalcRowSizeHandlers || shortcutsHintRow == null)
                return Result;
            CalcRowSizeEventArgs e = new CalcRowSizeEventArgs(shortcutsHintRow, graphics);
            _ShortcutsHint.OnCalcRowSize(e);
            if (e.Handled)
            {
                Result = true;
                shortcutsHintRow.SetDefaultSize(e.RowWidth, e.RowHeight);
                totalRowHeight += shortcutsHintRow.Height;
            }
            return Result;
        }

        /// <summary>
        /// Applies only to rows with a Custom icon. When a handler sets Handled, the row takes the
        /// handler's icon size and maxIconWidth is raised directly if that icon is wider.
        /// </summary>
        private bool HandleCalcIconSizeEvent(Graphics graphics, ShortcutsHintRow shortcutsHintRow, ref int maxIconWidth)
        {
            bool Result = false;
            if (_ShortcutsHint == null || !_ShortcutsHint.HasCalcIconSizeHandlers)
                return Result;
            if (shortcutsHintRow == null || shortcutsHintRow.Icon != BehaviorIcon.Custom)
                return Result;
            CalcIconSizeEventArgs e = new CalcIconSizeEventArgs(shortcutsHintRow, graphics);
            _ShortcutsHint.OnCalcIconSize(e);
            if (e.Handled)
            {
                Result = true;
                shortcutsHintRow.SetIconSize(e.IconWidth, e.IconHeight);
                if (shortcutsHintRow.IconWidth > maxIconWidth)
                    maxIconWidth = shortcutsHintRow.IconWidth;
            }
            return Result;
        }

        /// <summary>
        /// Resets every maximum and then measures the visible rows. A row's behavior width includes
        /// its icon plus the text margin only when it has an icon. At the end, left and right
        /// margins are added to each maximum. For example, a widest key of 40 becomes 48, and a
        /// 15-pixel icon with 100 pixels of behavior text gives 119, which becomes 127.
        /// </summary>
        private void CalculateTotalRowSize(Graphics graphics)
        {
            _TotalRowHeight = 0;
            _MaxKeyTextWidth = 0;
            _MaxBehaviorTextWidth = 0;
            _MaxIconWidth = 0;
            _MaxBehaviorRowWidth = 0;
            foreach (ShortcutsHintRow shortcutsHintRow in _ShortcutsHint.Shortcuts)
            {
                if (shortcutsHintRow.Visible)
                {
                    bool HandleCalcRowSizeEventResult = HandleCalcRowSizeEvent(graphics, shortcutsHintRow, ref _TotalRowHeight);
                    if (!HandleCalcRowSizeEventResult)
                    {
                        // Any custom icon size supplied by a handler is stored on the row before
                        // CalculateSize measures the row's texts.
                        bool HandleCalcIconSizeEventResult = HandleCalcIconSizeEvent(graphics, shortcutsHintRow, ref _MaxIconWidth);
                        shortcutsHintRow.CalculateSize(graphics, KeyFont, BehaviorFont, BehaviorEmphasisFont);
                        _TotalRowHeight += shortcutsHintRow.Height;
                        if (shortcutsHintRow.KeyWidth > _MaxKeyTextWidth)
                            _MaxKeyTextWidth = shortcutsHintRow.KeyWidth;
                        if (shortcutsHintRow.BehaviorWidth > _MaxBehaviorTextWidth)
                            _MaxBehaviorTextWidth = shortcutsHintRow.BehaviorWidth;
                        if (shortcutsHintRow.IconWidth > _MaxIconWidth)
                            _MaxIconWidth = shortcutsHintRow.IconWidth;
                        if (shortcutsHintRow.IconWidth > 0)
                        {
                            if (shortcutsHintRow.IconWidth + shortcutsHintRow.BehaviorWidth + _TextLeftRightMargin > _MaxBehaviorRowWidth)
                                _MaxBehaviorRowWidth = shortcutsHintRow.IconWidth + shortcutsHintRow.BehaviorWidth + _TextLeftRightMargin;
                        }
                        else if (shortcutsHintRow.BehaviorWidth > _MaxBehaviorRowWidth)
                            _MaxBehaviorRowWidth = shortcutsHintRow.BehaviorWidth;
                    }
                }
            }
            // Margins are added after the loop, so even with no visible rows each width is 8
            // rather than 0.
            _MaxKeyTextWidth += 2 * _TextLeftRightMargin;
            _MaxBehaviorTextWidth += 2 * _TextLeftRightMargin;
            _MaxBehaviorRowWidth += 2 * _TextLeftRightMargin;
        }

        /// <summary>
        /// Uses the same rectangle that DrawShortcut fills: one pixel in from the left and top,
        /// form width minus 3 wide, and row height minus 1 tall, so the outline and the row's
        /// separator line are not covered.
        /// </summary>
        private void SetDrawRowEventArgs(ShortcutsHintRow shortcutsHintRow, Graphics graphics, int yPos)
        {
            _DrawRowEventArgs.Row = shortcutsHintRow;
            _DrawRowEventArgs.Gr = graphics;
            _DrawRowEventArgs.BackgroundBrush = DataBackgroundBrush;
            _DrawRowEventArgs.Location = new Point(1, yPos + 1);
            _DrawRowEventArgs.Size = new Size(_FormWidth - 3, shortcutsHintRow.Height - 1);
            _DrawRowEventArgs.Handled = false;
        }

        /// <summary>
        /// With no draw handlers this returns false without touching the shared args, so the
        /// default drawing runs.
        /// </summary>
        private bool HandleDrawRowEvent(ShortcutsHintRow shortcutsHintRow, Graphics graphics, int yPos)
        {
            if (_ShortcutsHint == null || !_ShortcutsHint.HasDrawRowHandlers)
                return false;
            SetDrawRowEventArgs(shortcutsHintRow, graphics, yPos);
            _ShortcutsHint.OnDrawRow(_DrawRowEventArgs);
            return _DrawRowEventArgs.Handled;
        }

        /// <summary>
        /// Offers a custom icon to the draw-icon handlers at the given point and returns whether
        /// one of them painted it.
        /// </summary>
        private bool HandleDrawIconEvent(ShortcutsHintRow shortcutsHintRow, Graphics graphics, int X, int Y)
        {
            if (_ShortcutsHint == null || !_ShortcutsHint.HasDrawIconHandlers || shortcutsHintRow == null)
                return false;
            Point Location = new Point(X, Y);
            DrawIconEventArgs e = new DrawIconEventArgs(shortcutsHintRow, graphics, Location);
            _ShortcutsHint.OnDrawIcon(e);
            return e.Handled;
        }

        /// <summary>
        /// Clears the row background first, so a row handler draws onto an empty row. By default
        /// the key is drawn at x = 3 and the behavior column starts after the widest key. Behavior
        /// text is pushed past the widest icon only when this row actually painted an icon. For
        /// example, with a key column of 48 and a widest icon of 15, the icon goes at 54 and the
        /// text at 69; a row without an icon puts its text at 52.
        /// </summary>
        private void DrawShortcut(ShortcutsHintRow shortcutsHintRow, Graphics graphics, ref int yPos)
        {
            graphics.FillRectangle(DataBackgroundBrush, 1, yPos + 1, _FormWidth - 3, shortcutsHintRow.Height - 1);
            bool HandleDrawRowEventResult = HandleDrawRowEvent(shortcutsHintRow, graphics, yPos);
            if (!HandleDrawRowEventResult)
            {
                graphics.DrawString(shortcutsHintRow.KeyName, KeyFont, KeyTextBrush, 3f, yPos + TextTopBottomMargin + INT_KeyLabelYOffset);
                int TextBehaviorXPos = _MaxKeyTextWidth + _TextLeftRightMargin;
                int BehaviorIconXPos = TextBehaviorXPos + _MaxIconWidth + INT_IconMargin;
                int YPos = yPos + TextTopBottomMargin;
                bool IconPainted = false;
                // Paint behavior icon
                if (shortcutsHintRow.Icon != BehaviorIcon.Custom)
                {
                    // Cancel maps to image 1 and Commit to image 0. Any other non-custom icon
                    // leaves the index at -1 and draws nothing.
                    int ImageIndex = -1;
                    if (shortcutsHintRow.Icon == BehaviorIcon.Cancel)
                        ImageIndex = 1;
                    else if (shortcutsHintRow.Icon == BehaviorIcon.Commit)
                        ImageIndex = 0;
                    if (ImageIndex >= 0)
                    {
                        ilBehaviorIcons.Draw(graphics, TextBehaviorXPos + INT_IconMargin, YPos + INT_IconMargin, ilBehaviorIcons.ImageSize.Width, ilBehaviorIcons.ImageSize.Height, ImageIndex);
                        IconPainted = true;
                    }
                }
                else
                {
                    IconPainted = HandleDrawIconEvent(shortcutsHintRow, graphics, TextBehaviorXPos + INT_IconMargin, YPos + INT_IconMargin);
                }

                if (!IconPainted)
                    BehaviorIconXPos = TextBehaviorXPos;
                // Paint behavior text
                shortcutsHintRow.PaintBehaviorText(graphics, BehaviorFont, BehaviorEmphasisFont, BehaviorTextBrush, BehaviorIconXPos, YPos);
                graphics.DrawLine(VerticalLinePen, _MaxKeyTextWidth, yPos, _MaxKeyTextWidth, yPos + shortcutsHintRow.Height);
            }
            // The separator line below the row is drawn even when a handler painted the row. A
            // LastRow row, or any style other than Standard or GroupSeparator, gets the inner
            // shadow pen.
            yPos += shortcutsHintRow.Height;
            Pen HorizontalLinePenToUse;
            if (shortcutsHintRow.RowStyle == RowStyle.Standard)
                HorizontalLinePenToUse = HorizontalLinePen;
            else if (shortcutsHintRow.RowStyle == RowStyle.GroupSeparator)
                HorizontalLinePenToUse = GroupSeparatorPen;
            else
                HorizontalLinePenToUse = FormInsideLowerRightShadowPen;
            graphics.DrawLine(HorizontalLinePenToUse, 1, yPos, _FormWidth - 2, yPos);
        }

        /// <summary>
        /// Selects rows by the same Visible test as CalculateTotalRowSize, so the rows drawn fill
        /// exactly the _TotalRowHeight that GetSize reserved.
        /// </summary>
        private void DrawShortcuts(Graphics gr, ref int yPos)
        {
            foreach (ShortcutsHintRow shortcutsHintRow in _ShortcutsHint.Shortcuts)
                if (shortcutsHintRow.Visible)
                    DrawShortcut(shortcutsHintRow, gr, ref yPos);
        }

        /// <summary>
        /// Draws the title tab with clipped top corners: first the outline, then an inner highlight
        /// and the diagonal corner pixels. The tab width comes from _TitleTextWidth, so
        /// CalculateCoordinates must have run. yPos is advanced by the title height.
        /// </summary>
        private void DrawTitle(Graphics gr, ref int yPos)
        {
            gr.FillRectangle(TitleBackgroundBrush, 0, 0, _TitleTextWidth + 2 * _TitleTopMargin + 4, _TitleHeight);
            gr.DrawString(this.ShortcutsHintTitle, TitleFont, TitleBrush, 3f, 2f);
            gr.DrawLine(TitleOutlinePen, 0, 4, 0, _TitleHeight);
            gr.DrawLine(TitleOutlinePen, 0, 3, 3, 0);
            gr.DrawLine(TitleOutlinePen, 4, 0, _TitleTextWidth + 7, 0);
            gr.DrawLine(TitleOutlinePen, _TitleTextWidth + 8, 0, _TitleTextWidth + INT_CursorHeightAdjust, 3);
            gr.DrawLine(TitleOutlinePen, _TitleTextWidth + INT_CursorHeightAdjust, 4, _TitleTextWidth + INT_CursorHeightAdjust, _TitleHeight);
            gr.DrawLine(TitleHighlightPen, 1, 4, 1, _TitleHeight);
            gr.DrawLine(TitleHighlightPen, 1, 4, 4, 1);
            gr.DrawLine(TitleDiagonalHighlightPen, 1, 3, 3, 1);
            gr.DrawLine(TitleHighlightPen, 4, 1, _TitleTextWidth + 7, 1);
            gr.DrawLine(TitleHighlightPen, _TitleTextWidth + 7, 1, _TitleTextWidth + 10, 4);
            gr.DrawLine(TitleDiagonalHighlightPen, _TitleTextWidth + 8, 1, _TitleTextWidth + 10, 3);
            gr.DrawLine(TitleHighlightPen, _TitleTextWidth + 10, 4, _TitleTextWidth + 10, _TitleHeight);
            yPos += _TitleHeight;
        }

        /// <summary>
        /// Splits the legend into key and behavior cells at _MaxKeyTextWidth, positions everything
        /// from _TitleHeight rather than yPos, and needs _LegendHeight and _FormWidth from GetSize.
        /// Only the returned yPos depends on the value passed in.
        /// </summary>
        private void DrawLegend(Graphics gr, ref int yPos)
        {
            Rectangle KeyLegendRect = new Rectangle(1, _TitleHeight + 1, _MaxKeyTextWidth - 2, _LegendHeight);
            gr.FillRectangle(LegendBackgroundBrush, KeyLegendRect);
            Rectangle BehaviorLegendRect = new Rectangle(_MaxKeyTextWidth + 1, _TitleHeight + 1, _FormWidth - _MaxKeyTextWidth - 3, _LegendHeight);
            gr.FillRectangle(LegendBackgroundBrush, BehaviorLegendRect);
            gr.DrawLine(FormTopLinePen, 1, _TitleHeight, _FormWidth - 2 - 2, _TitleHeight);
            gr.DrawLine(FormOutlinePen, 0, _TitleHeight, 0, _FormHeight);
            gr.DrawLine(FormOutlinePen, _FormWidth - 3, _TitleHeight + 1, _FormWidth - 2, _TitleHeight + 2);
            gr.DrawLine(KeyVerticalHighlightPen, 1, _TitleHeight + 1, 1, _TitleHeight + _LegendHeight - 1);
            gr.DrawLine(KeyVerticalShadowPen, _MaxKeyTextWidth - 1, _TitleHeight + 1, _MaxKeyTextWidth - 1, _TitleHeight + _LegendHeight);
            gr.DrawLine(BehaviorVerticalHighlightPen, _MaxKeyTextWidth, _TitleHeight + 1, _MaxKeyTextWidth, _TitleHeight + _LegendHeight);
            gr.DrawLine(LegendHorizontalShadowPen, _FormWidth - 2, _TitleHeight + 1 + 2, _FormWidth - 2, _TitleHeight + _LegendHeight);
            gr.DrawLine(LegendHorizontalHighlightPen, 2, _TitleHeight + 1, _MaxKeyTextWidth - 2, _TitleHeight + 1);
            gr.DrawLine(LegendHorizontalHighlightPen, _MaxKeyTextWidth + 1, _TitleHeight + 1, _FormWidth - 2 - 2, _TitleHeight + 1);
            gr.DrawLine(LegendHorizontalShadowPen, 2, _TitleHeight + _LegendHeight, _FormWidth - 2, _TitleHeight + _LegendHeight);
            gr.DrawString(_Key, LegendFont, LegendTextBrush, 3f, _TitleHeight + _LegendTopMargin);
            gr.DrawString(_Behavior, LegendFont, LegendTextBrush, _MaxKeyTextWidth + 5, _TitleHeight + _LegendTopMargin);
            yPos += _LegendHeight;
        }

        /// <summary>
        /// Right-aligns the close button in the first row area below the title and places hide and
        /// then help to its left. Width builds up the offset from the close button's X. For
        /// example, with a form width of 200 and 12-pixel buttons, close sits at 184, hide at 170
        /// and help at 156. The up images are drawn here, and FrmShortcutsHint_Paint draws the
        /// pressed ones.
        /// </summary>
        private void DrawButtons( Graphics gr, int yPos )
        {
            int yButtonPos = _TitleHeight + _ButtonTopMargin;
            int Width = btnClose.Width;
            btnClose.Location = new Point(_FormWidth - Width - _ButtonRightMargin, yButtonPos);
            int ImageWidth = ilImages.ImageSize.Width;
            int ImageHeight = ilImages.ImageSize.Height;
            ilImages.Draw(gr, btnClose.Location.X, btnClose.Location.Y, ImageWidth, ImageHeight, INT_CloseButtonUp);
            if (ShowHideButton)
            {
                Width += INT_InterButtonSpacing;
                btnHide.Location = new Point(btnClose.Location.X - Width, btnClose.Location.Y);
                Width += btnHide.Width;
                ilImages.Draw(gr, btnHide.Location.X, btnHide.Location.Y, ImageWidth, ImageHeight, INT_HideButtonUp);
            }
            if (_ShowHelpButton)
            {
                Width += INT_InterButtonSpacing;
                btnHelp.Location = new Point(btnClose.Location.X - Width, btnClose.Location.Y);
                ilImages.Draw(gr, btnHelp.Location.X, btnHelp.Location.Y, ImageWidth, ImageHeight, INT_HelpButtonUp);
            }
        }

        /// <summary>
        /// Passes the current undefined and "or" texts to every row, hidden rows included, before
        /// each row rebuilds its key name.
        /// </summary>
        private void UpdateKeyNames()
        {
            foreach (ShortcutsHintRow shortcutsHintRow in _ShortcutsHint.Shortcuts)
            {
                shortcutsHintRow.UndefinedText = this.UndefinedText;
                shortcutsHintRow.OrText = OrText;
                shortcutsHintRow.UpdateKeyName();
            }
        }

        /// <summary>
        /// Clears the hints service's reference to this form before the base class closes it.
        /// </summary>
        protected override void CloseForm()
        {
            if (CodeRush.Hints != null)
                CodeRush.Hints.FrmShortcutsHint = null;
            base.CloseForm();
        }

        /// <summary>
        /// The order matters because each Draw call advances yPos. The title and legend come first,
        /// then the right outline and the inner shadow from the legend bottom down, then the rows,
        /// the bottom outline, and finally the buttons on top.
        /// </summary>
        protected override void DrawContent(Graphics gr)
        {
            int yPos = 0;
            DrawTitle(gr, ref yPos);
            DrawLegend(gr, ref yPos);
            gr.DrawLine(FormOutlinePen, _FormWidth - 1, _TitleHeight, _FormWidth - 1, _FormHeight);
            gr.DrawLine(FormInsideLowerRightShadowPen, _FormWidth - 2, yPos + 1, _FormWidth - 2, _FormHeight - 1);
            DrawShortcuts(gr, ref yPos);
            gr.DrawLine(FormOutlinePen, 0, _FormHeight - 1, _FormWidth, _FormHeight - 1);
            DrawButtons( gr, yPos );

        }

        /// <summary>
        /// Returns the screen rectangle of the completion pane window from GetWindowRect. It
        /// returns Rectangle.Empty when there is no handle or the call fails.
        /// </summary>
        private static Rectangle GetIntellisenceRect()
        {
            HWND CompletorPaneHandle = CodeRush.Windows.CompletorPaneHandle;
            if (CompletorPaneHandle.IsEmpty)
                return Rectangle.Empty;
            RECT CompletorPaneRect = new RECT();
            if (NativeMethods.GetWindowRect(CompletorPaneHandle, ref CompletorPaneRect))
                return CompletorPaneRect.ToRectangle();
            return Rectangle.Empty;
        }

        /// <summary>
        /// Falls back to the IntelliSense engine's rectangle when the pane gives none. It returns
        /// false when neither rectangle is known.
        /// </summary>
        private bool IntersentsWithIntellisence()
        {
            Rectangle IntellisenceRect = GetIntellisenceRect();
            if (IntellisenceRect.IsEmpty && CodeRush.Windows.IntellisenseEngine != null)
                IntellisenceRect = CodeRush.Windows.IntellisenseEngine.IntellisenseRect.ConvertTo<Rectangle>();
            
            if (IntellisenceRect.IsEmpty)
                return false;

            return IntellisenceRect.IntersectsWith(this.Bounds);
        }

        /// <summary>
        /// Delays the overlap check by 300 ms with a new timer for each activation. tmr_Tick stops
        /// that timer and unhooks it the first time it fires.
        /// </summary>
        private void EventNexus_IntellisenseActivated()
        {
          System.Windows.Forms.Timer tmr = new System.Windows.Forms.Timer();
          tmr.Tick += new EventHandler(tmr_Tick);
          tmr.Interval = 300;
          tmr.Start();
        }

        /// <summary>
        /// Logs any exception instead of letting it escape from the timer tick.
        /// </summary>
        private void tmr_Tick(object sender, EventArgs e)
        {
          try
          {
            System.Windows.Forms.Timer tmr = sender as System.Windows.Forms.Timer;
            if (tmr != null)
            {
              tmr.Stop();
              tmr.Tick -= new EventHandler(tmr_Tick);
            }

            if (IntersentsWithIntellisence())
              this.Hide();
          }
          catch(Exception E)
          {
            LogBase<DevExpress.CodeRush.Diagnostics.Core.Log>.SendException(E);
          }
        }

        /// <summary>
        /// Shows the window whenever IntelliSense closes, whether or not the overlap check hid it.
        /// </summary>
        private void EventNexus_IntellisenseDeactivated()
        {
            this.Show();
        }

        /// <summary>
        /// Gets the target point with IntelliSense avoidance turned on, then shifts it by the form
        /// height: upward when the slide is inverted, downward otherwise. It stores the direction
        /// in InvertSlide. For example, a target y of 800 with a height of 120 gives 920, or 680
        /// when inverted.
        /// </summary>
        protected override Point GetLocation()
        {
            bool InvertSlide;
            Point AbsLocation = CalculateLocation(this.Bounds, true, out InvertSlide);
            Point Result = Point.Empty;
            if (InvertSlide)
                Result = new Point(AbsLocation.X, AbsLocation.Y - this.Height);
            else
                Result = new Point(AbsLocation.X, AbsLocation.Y + this.Height);
            this.InvertSlide = InvertSlide;
            return Result;
        }

        /// <summary>
        /// The same as the full overload, without moving away from the IntelliSense pane.
        /// </summary>
        internal static Point CalculateLocation(Rectangle bounds, out bool invertSlide)
        {
            return CalculateLocation( bounds, false, out invertSlide );
        }

        /// <summary>
        /// Picks an anchor point, then returns a top-left corner that puts the form's bottom-right
        /// corner on that anchor. Without an active text view, it uses the bottom-right of the
        /// active window, or of the primary screen's working area, and returns without the
        /// IntelliSense check. Otherwise it normally uses the text view's bottom-right corner.
        /// </summary>
        internal static Point CalculateLocation(Rectangle bounds, bool checkIntellisense, out bool invertSlide)
        {
            TextView TextView = CodeRush.TextViews.Active;
            invertSlide = false;
            int TooltipHeight = bounds.Height;
            int TooltipWidth = bounds.Width;
            if (TextView == null)
            {
                Window wnd = CodeRush.Windows.Active;
                if (wnd != null)
                    return new Point(wnd.Left + wnd.Width - TooltipWidth, wnd.Top + wnd.Height - TooltipHeight);
                else
                    return new Point(Screen.PrimaryScreen.WorkingArea.Right - TooltipWidth, Screen.PrimaryScreen.WorkingArea.Bottom - TooltipHeight);
            }
            Rectangle TextViewBounds = TextView.Bounds;
            Point CaretAbsPoint = TextView.GetPoint(TextView.Caret.Line, TextView.Caret.Offset);
            Point AbsLocation = new Point(0, 0);
            // True when the caret's line reaches into the bottom band of the view, one
            // tooltip-height tall, and the caret is also within one tooltip width of the right
            // edge, so the default spot would cover the caret.
            if (CaretAbsPoint.Y + TextView.LineHeight > TextViewBounds.Bottom - TooltipHeight && CaretAbsPoint.X > TextViewBounds.Right - TooltipWidth)
            {
                Point BottomRight = new Point(TextViewBounds.Right, TextViewBounds.Bottom);
                BottomRight = TextView.ToScreenPoint(BottomRight);
                int RightExcedentX = BottomRight.X;
                Point CaretScreenPoint = TextView.ToScreenPoint(CaretAbsPoint);
                Screen OwnerScreen = CodeRush.Graphics.GetScreenAt(CaretScreenPoint);
                // Places the form just outside the view's right edge when the screen has room
                // there, because the anchor is moved right by one tooltip width.
                if (OwnerScreen != null && RightExcedentX < OwnerScreen.Bounds.Right - TooltipWidth)
                    AbsLocation = TextView.ToScreenPoint(new Point(TextViewBounds.Right + TooltipWidth, TextViewBounds.Bottom));
                else
                {
                    bool CanContinue = true;
                    // Otherwise, if the caret line is above the screen's bottom band, the form
                    // goes in the screen's bottom-right corner.
                    if (OwnerScreen != null && CaretScreenPoint.Y + TextView.LineHeight < OwnerScreen.Bounds.Bottom - TooltipHeight)
                    {
                        AbsLocation = new Point(OwnerScreen.Bounds.Right, OwnerScreen.Bounds.Bottom);
                        CanContinue = false;
                    }
                    if (CanContinue)
                        if (CaretAbsPoint.Y > TextViewBounds.Top + TooltipHeight)
                        {
                            AbsLocation = TextView.ToScreenPoint(new Point(TextViewBounds.Right, TextViewBounds.Top + TooltipHeight));
                            invertSlide = true;
                        }
                        else if (CaretScreenPoint.Y > OwnerScreen.Bounds.Top + TooltipHeight)
                        {
                            AbsLocation = new Point(OwnerScreen.Bounds.Right, OwnerScreen.Bounds.Top + TooltipHeight);
                            invertSlide = true;
                        }
                        else
                            AbsLocation = new Point(OwnerScreen.Bounds.Right, OwnerScreen.Bounds.Bottom);
                }
            }
            else
                AbsLocation = TextView.ToScreenPoint(new Point(TextViewBounds.Right, TextViewBounds.Bottom));
            // For example, an anchor of (1900, 1000) and a size of 200x150 give a top-left of
            // (1700, 850).
            Point Result = new Point(AbsLocation.X - TooltipWidth, AbsLocation.Y - TooltipHeight);
            Rectangle IntellisenceRect = GetIntellisenceRect();
            if (checkIntellisense && !IntellisenceRect.IsEmpty)
            {
                // Moves right of the completion pane when the pane reaches past the form's left
                // edge and below its top minus one height. For example, a pane with right 1750 and
                // bottom 900, against a top of 850, moves X to 1750.
                if (IntellisenceRect.Right > Result.X && IntellisenceRect.Bottom > Result.Y - TooltipHeight)
                {
                    Result.X = IntellisenceRect.Right;
                }
            }
            return Result;
        }

        /// <summary>
        /// Skips null entries, so objects that were never created do no harm.
        /// </summary>
        private static void DisposeAll(params IDisposable[] objects)
        {
            foreach (IDisposable obj in objects)
                if (obj != null)
                    obj.Dispose();
        }

        /// <summary>
        /// Releases and rebuilds only brushes and pens, then repaints. Fonts and cached sizes are
        /// left as they were, so the layout does not change.
        /// </summary>
        private void OnHintsAppearanceChanged(HintsAppearanceChangedEventArgs ea)
        {
            DisposeAll(TitleBackgroundBrush, LegendBackgroundBrush, LegendTextBrush, DataBackgroundBrush, TitleBrush, KeyTextBrush, BehaviorTextBrush,
                HorizontalLinePen, VerticalLinePen, KeyVerticalHighlightPen, KeyVerticalShadowPen, BehaviorVerticalHighlightPen,
                LegendHorizontalHighlightPen, LegendHorizontalShadowPen, TitleOutlinePen, TitleHighlightPen, TitleDiagonalHighlightPen,
                FormOutlinePen, FormTopLinePen, FormInsideLowerRightShadowPen, GroupSeparatorPen);
            InitalizeAppearance();
            Invalidate();
        }

        /// <summary>
        /// Subscribes to appearance changes only once the form is shown. OnClosed removes the
        /// subscription with an equal delegate.
        /// </summary>
        protected override void OnShown(EventArgs e)
        {
            base.OnShown (e);
            if (CodeRush.Hints != null)
                CodeRush.Hints.Appearance.SubscribeToChanges(this, new HintsAppearanceChangedEventHandler(OnHintsAppearanceChanged));
        }

        protected override void OnClosed(EventArgs e)
        {
            base.OnClosed (e);
            if (CodeRush.Hints != null)
                CodeRush.Hints.Appearance.UnsubscribeFromChanges(new HintsAppearanceChangedEventHandler(OnHintsAppearanceChanged));
        }

        /// <summary>
        /// Form width is the key column plus the behavior column plus 6. The key column is the
        /// larger of the legend "Key" text plus margins and the widest key. The behavior column is
        /// the larger of the legend text plus the visible buttons and the widest behavior row. For
        /// example, 48 and 127 give 181. Height is the title, legend and rows plus 2. _TitleHeight
        /// comes from CalculateCoordinates, so OnBeforeShow must run first.
        /// </summary>
        protected override Size GetSize()
        {
            Image I = new Bitmap(10, 10);
            using (Graphics gr = Graphics.FromImage(I))
            {
                CalculateTotalRowSize(gr);
                int X1 = 2 * _TextLeftRightMargin + _LegendKeyTextWidth;
                int XDifference = System.Math.Max(X1, _MaxKeyTextWidth);

                int HideButtonWidth = 0;
                if (ShowHideButton)
                    HideButtonWidth = btnHide.Width + INT_InterButtonSpacing;

                int HelpButtonWidth = 0;
                if (_ShowHelpButton)
                    HelpButtonWidth = btnHelp.Width + INT_InterButtonSpacing;

                int X2 = 2 * _TextLeftRightMargin + _LegendBehaviorTextWidth + btnClose.Width + HideButtonWidth + HelpButtonWidth + _ButtonRightMargin;
                int YDifference = System.Math.Max(X2, _MaxBehaviorRowWidth);
                _FormWidth = XDifference + YDifference + 3 + 3;
                _LegendHeight = _LegendTopMargin + _LegendTextHeight + _LegendBottomMargin;
                _FormHeight = _TitleHeight + _LegendHeight + _TotalRowHeight + 2;
            }
            I.Dispose();
            return new Size(_FormWidth, _FormHeight);
        }

        /// <summary>
        /// Marking the last row as LastRow makes its bottom line use the inner shadow pen. The text
        /// measuring at the end prepares the title and legend sizes that GetSize reads.
        /// </summary>
        protected override void OnBeforeShow()
        {
            base.OnBeforeShow ();
            UpdateKeyNames();
            ShortcutsHintRow Last = _ShortcutsHint.Shortcuts.Last;
            if (Last != null)
                Last.RowStyle = RowStyle.LastRow;
            CalculateCoordinates();
        }

        /// <summary>
        /// Yields eight rectangles relative to the form: the body less the title band and 4 more
        /// pixels, then three narrowing top strips, then the title tab and its three tapering top
        /// rows.
        /// </summary>
        protected override IEnumerable<Rectangle> GetSlideDownRectangles()
        {
            yield return new Rectangle(0, 0, this.Width, this.Height - _TitleHeight - 4);
            yield return new Rectangle(0, 0, this.Width - 1, 2);
            yield return new Rectangle(0, 0, this.Width - 2, 1);
            yield return new Rectangle(0, 0, this.Width - 4, 1);
            yield return new Rectangle(0, 0, _TitleTextWidth + 12, _TitleHeight - 4);
            yield return new Rectangle(1, 0, _TitleTextWidth + 10, 2);
            yield return new Rectangle(2, 0, _TitleTextWidth + 8, 1);
            yield return new Rectangle(4, 0, _TitleTextWidth + 4, 1);
        }

        /// <summary>
        /// The same eight rectangles as GetSlideDownRectangles, in reverse order.
        /// </summary>
        protected override IEnumerable<Rectangle> GetSlideUpRectangles()
        {
            yield return new Rectangle(4, 0, _TitleTextWidth + 4, 1);
            yield return new Rectangle(2, 0, _TitleTextWidth + 8, 1);
            yield return new Rectangle(1, 0, _TitleTextWidth + 10, 2);
            yield return new Rectangle(0, 0, _TitleTextWidth + 12, _TitleHeight - 4);
            yield return new Rectangle(0, 0, this.Width - 4, 1);
            yield return new Rectangle(0, 0, this.Width - 2, 1);
            yield return new Rectangle(0, 0, this.Width - 1, 2);
            yield return new Rectangle(0, 0, this.Width, this.Height - _TitleHeight - 4);
        }

        /// <summary>
        /// Chooses the text by button and returns without a tooltip for any other control. The
        /// tooltip is placed under the cursor at cursor y + cursor height - 11 + 3; a 32-pixel
        /// cursor puts it 24 pixels lower.
        /// </summary>
        public void ShowToolTip(Control controlToHint)
        {
            string tooltip = string.Empty;
            Point p = Cursor.Position;

            if (controlToHint == btnClose)
            {
                if (DesignTime)
                    tooltip = "Close this design-time preview of the shortcut list";
                else
                    tooltip = string.Format("Close this shortcut list\r\n(and suppress future shortcut hinting for {0})", ShortcutsHintTitle);
            }
            else if (controlToHint == btnHelp)
            {
                tooltip = string.Format("Show help for {0}", ShortcutsHintTitle);
            }
            else if (controlToHint == btnHide)
            {
                tooltip = "Hide this shortcut list";
            }
            else
                return;

            // Requires CodeRush.Hints to be non-null, since it is used without a check.
            CodeRush.Hints.ShowTooltip(p.X, p.Y + this.Cursor.Size.Height - INT_CursorHeightAdjust + INT_CursorHintVerticalSpacing, tooltip);
        }

        /// <summary>
        /// Each press and hover setter below returns early when the value is unchanged and
        /// invalidates only that button's bounds. Paint then redraws that single button image.
        /// </summary>
        private bool MouseDownInCloseButton
        {
            get { return _MouseDownInCloseButton; }
            set
            {
                if (_MouseDownInCloseButton == value)
                    return;
                _MouseDownInCloseButton = value;
                Invalidate(btnClose.Bounds);
            }
        }

        /// <summary>
        /// Hovering changes the image only while the button is pressed, because the pressed image
        /// needs both flags, so a repaint is needed only then.
        /// </summary>
        private bool MouseInCloseButton
        {
            get { return _MouseInCloseButton; }
            set
            {
                if (_MouseInCloseButton == value)
                    return;
                _MouseInCloseButton = value;
                if (MouseDownInCloseButton)
                    Invalidate(btnClose.Bounds);
            }
        }

        /// <summary>
        /// Repaints only when the hide button is shown, since a hidden button has no image to
        /// update.
        /// </summary>
        private bool MouseDownInHideButton
        {
            get { return _MouseDownInHideButton; }
            set 
            {
                if (_MouseDownInHideButton == value)
                    return;
                _MouseDownInHideButton = value;
                if (ShowHideButton)
                    Invalidate(btnHide.Bounds);
            }
        }

        private bool MouseInHideButton
        {
            get { return _MouseInHideButton; }
            set
            {
                if (_MouseInHideButton == value)
                    return;
                _MouseInHideButton = value;
                if (ShowHideButton && MouseDownInHideButton)
                    Invalidate(btnHide.Bounds);
            }
        }

        /// <summary>
        /// Repaints only when the help button is shown.
        /// </summary>
        private bool MouseDownInHelpButton
        {
            get { return _MouseDownInHelpButton; }
            set
            {
                if (_MouseDownInHelpButton == value)
                    return;
                _MouseDownInHelpButton = value;
                if (_ShowHelpButton)
                    Invalidate(btnHelp.Bounds);
            }
        }

        private bool MouseInHelpButton
        {
            get { return _MouseInHelpButton; }
            set
            {
                if (_MouseInHelpButton == value)
                    return;
                _MouseInHelpButton = value;
                if (_ShowHelpButton && MouseDownInHelpButton)
                    Invalidate(btnHelp.Bounds);
            }
        }

        /// <summary>
        /// Hidden from editors. It changes the close tooltip text and stops close and hide from
        /// recording suppressed or hidden state with the hints service.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool DesignTime
        {
            get { return _DesignTime; }
            set 
            { 
                if(_DesignTime == value)
                    return;
                _DesignTime = value;
            }
        }

        /// <summary>
        /// The value must be non-null, because its UserGuidePage is read to set _ShowHelpButton.
        /// Assigning the same model again skips that update.
        /// </summary>
        public override ShortcutsHint ShortcutsHint
        {
            get { return _ShortcutsHint; }
            set 
            { 
                if(_ShortcutsHint == value)
                    return;
                _ShortcutsHint = value;
                _ShowHelpButton = _ShortcutsHint.UserGuidePage != "" && _ShortcutsHint.UserGuidePage != null;
            }
        }

        /// <summary>
        /// A new value is measured only when CalculateCoordinates runs again, which happens in
        /// OnBeforeShow.
        /// </summary>
        public string Key
        {
            get { return _Key; }
            set { _Key = value; }
        }

        public string Behavior
        {
            get { return _Behavior; }
            set { _Behavior = value; }
        }

        [Browsable(false), DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        public string UndefinedText
        {
            get { return _Undefined; }
            set { _Undefined = value; }
        }

        [Browsable(false), DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        public string OrText
        {
            get { return _Or; }
            set { _Or = value; }
        }

        /// <summary>
        /// Forwards to the model, so it needs _ShortcutsHint to be set.
        /// </summary>
        public override AnimationSpeed AnimationSpeed
        {
            get { return _ShortcutsHint.AnimationSpeed; }
            set { _ShortcutsHint.AnimationSpeed = value; }
        }

        /// <summary>
        /// Press flags copy the hover flags last set by CheckMousePosition. The offset is saved so
        /// that MouseMove can drag the form.
        /// </summary>
        private void FrmShortcutsHint_MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            MouseDownInCloseButton = _MouseInCloseButton;
            MouseDownInHideButton = _MouseInHideButton;
            MouseDownInHelpButton = _MouseInHelpButton;
            _MouseOffet = new Point(-e.X, -e.Y);
        }

        /// <summary>
        /// Updates the hover state, then drags with the left button unless the press began on a
        /// button. For example, a press at (10, 5) stores (-10, -5), so a cursor at (500, 300)
        /// moves the form to (490, 295).
        /// </summary>
        private void FrmShortcutsHint_MouseMove(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            CheckMousePosition(e.X, e.Y);
            if (e.Button != MouseButtons.Left || MouseDownInCloseButton || MouseDownInHideButton || MouseDownInHelpButton)
                return;
            Point Center = MousePosition;
            Center.Offset(_MouseOffet.X, _MouseOffet.Y);
            this.Location = Center;
        }

        /// <summary>
        /// Clears the press flags first, which repaints the buttons, then acts on the release point
        /// rather than the press point. Close suppresses future appearances and closes the form,
        /// hide records the hint as hidden and slides it down, and help opens the user guide page.
        /// </summary>
        private void FrmShortcutsHint_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            MouseDownInCloseButton = false;
            MouseDownInHideButton = false;
            MouseDownInHelpButton = false;
            if (btnClose.Bounds.Contains(e.X, e.Y))
            {
                if (!DesignTime && CodeRush.Hints != null)
                    CodeRush.Hints.SuppressFutureShortcutsHintAppearances(this.ShortcutsHint);
                CloseForm();
            }
            else if (ShowHideButton && btnHide.Bounds.Contains(e.X, e.Y))
            {
                if (!DesignTime && CodeRush.Hints != null)
                    CodeRush.Hints.SetHiddenShortcutsHint(this.ShortcutsHint);
                SlideDownHide(true);
            }
            else if (_ShowHelpButton && btnHelp.Bounds.Contains(e.X, e.Y))
                ShowHelp(_ShortcutsHint.UserGuidePage);
        }

        /// <summary>
        /// Shows the pressed image only while a button is both pressed and still hovered, so
        /// dragging off a pressed button shows its up image again.
        /// </summary>
        private void FrmShortcutsHint_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            int index = INT_CloseButtonUp;
            if (MouseDownInCloseButton && MouseInCloseButton)
                index = INT_CloseButtonDown;
            ilImages.Draw(e.Graphics, 
                          btnClose.Location.X, 
                          btnClose.Location.Y, 
                          ilImages.ImageSize.Width,
                          ilImages.ImageSize.Height, 
                          index);
            if (ShowHideButton)
            {
                index = INT_HideButtonUp;
                if (MouseDownInHideButton && MouseInHideButton)
                    index = INT_HideButtonDown;
                ilImages.Draw(e.Graphics, 
                              btnHide.Location.X, 
                              btnHide.Location.Y, 
                              ilImages.ImageSize.Width,
                              ilImages.ImageSize.Height, 
                              index);
            }
            if (_ShowHelpButton)
            {
                index = INT_HelpButtonUp;
                if (MouseDownInHelpButton && MouseInHelpButton)
                    index = INT_HelpButtonDown;
                ilImages.Draw(e.Graphics, 
                              btnHelp.Location.X, 
                              btnHelp.Location.Y, 
                              ilImages.ImageSize.Width,
                              ilImages.ImageSize.Height, 
                              index);
            }
        }

        /// <summary>
        /// Turns the cursor's screen position into form coordinates by subtracting the form's
        /// location, then re-runs the hover check.
        /// </summary>
        private void CheckToolTipTimer_Tick(object sender, System.EventArgs e)
        {
            Point p = Cursor.Position;
            Point w = this.Location;
            int X = p.X - w.X;
            int Y = p.Y - w.Y;
            CheckMousePosition(X, Y);
        }

        /// <summary>
        /// Moves the window out of the topmost band without moving, resizing or activating it, and
        /// keeps it shown.
        /// </summary>
        private void EventNexus_VisualStudioDeactivated()
        {
            NativeMethods.SetWindowPos(this, DevExpress.CodeRush.Win32.Constants.HWND_NOTOPMOST, 0, 0, 0, 0, WindowPosFlags.SWP_NOSIZE | WindowPosFlags.SWP_NOMOVE | WindowPosFlags.SWP_NOACTIVATE | WindowPosFlags.SWP_SHOWWINDOW);
        }

        private void EventNexus_VisualStudioActivated()
        {
            // Re-shows the window through the base ShowWindow at its current location.
            ShowWindow(this, this.Location);
        }

        private void btnClose_Click(object sender, System.EventArgs e)
        {            
            // Asks the hints service to hide this hint. Releasing over the same button also runs
            // the close handling in FrmShortcutsHint_MouseUp.
            CodeRush.Hints.HideShortcutsHint(this.ShortcutsHint);
        }
    }
}
