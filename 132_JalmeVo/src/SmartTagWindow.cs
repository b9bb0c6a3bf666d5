/*
 * Shows a small borderless window that paints a smart-tag button, opens a popup menu of smart-tag
 * items just below itself, and runs the item the user accepts. A left mouse-up opens the menu at
 * once. A hover opens it only after the cursor has moved more than 2 pixels from its reference
 * point, tracked in _ForbidMenu and _InitialCaretPos. InitializeMenu builds the menu either from
 * the providers handler given to SetProviders or through a background availability check.
 * Accepting an item raises MenuAccepted, then runs the item and closes the window. Closing the
 * menu defers its hide and raises MenuClosed.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.Win32;
using MouseEventArgs = System.Windows.Forms.MouseEventArgs;
using DevExpress.ZenmeRix.Platform;
using DevExpress.CodeRush.Diagnostics.General;

using Drawing = DevExpress.ZenmeRix.Platform.Drawing;

namespace JalmeVo
{
    public class SmartTagWindow : MessageHintBase
    {
        private IContainer components;
        /// <summary>
        /// Gap in pixels between this window's bottom edge and the menu's top edge.
        /// </summary>
        private const int INT_MenuSpace = 1;
        /// <summary>
        /// The current popup, or null; InitializeMenu sets it and HideMenuWindow clears it.
        /// </summary>
        SmartTagPopupMenu _Menu;
        /// <summary>
        /// Prepared once in InitializeVariables and reused; only its Window field is updated before
        /// each TrackMouseEvent call.
        /// </summary>
        private TRACKMOUSEEVENT _TrackMouseEventRequestArgs;
        /// <summary>
        /// While true, hovering does not open the menu; it starts true, MouseMove clears it and a
        /// non-left mouse-up sets it again.
        /// </summary>
        private bool _ForbidMenu;
        /// <summary>
        /// Screen cursor position that CursorWasShifted measures from; set on Load, on a non-left
        /// mouse-up and on each qualifying move.
        /// </summary>
        private Point _InitialCaretPos;

        private bool _MouseInForm;
        public event EventHandler MenuAccepted;
        public event EventHandler MenuClosed;
        public event EventHandler TagDeactivated;

        /// <summary>
        /// Must be set through SetProviders, or InitializeMenu returns before doing anything, in
        /// both the sync and async modes.
        /// </summary>
        GetSmartTagProvidersHandler _GetProvidersHandler;

        ColorSetting clrsBorder;
        ColorSetting clrsCircle;

        public SmartTagWindow()
        {
            InitializeComponent();
            InitializeVariables();
        }

        void InitializeVariables() 
        {
            _TrackMouseEventRequestArgs = new TRACKMOUSEEVENT();
            _TrackMouseEventRequestArgs.Initialize();
            _ForbidMenu = true;
            _InitialCaretPos = Point.Empty;
            // A null setting here makes GetBorderColor and GetCircleColor fall back to the
            // SmartTagOptions defaults.
            clrsBorder = CodeRush.Color.GetColorSetting("ZenmeRix Smart Tag", "Border");
            clrsCircle = CodeRush.Color.GetColorSetting("ZenmeRix Smart Tag", "Circle");
        }

        private void InitializeComponent()
        {
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.SystemColors.InactiveCaptionText;
            this.BorderColor = System.Drawing.Color.Transparent;
            this.ClientSize = new System.Drawing.Size(24, 10);
            this.Cursor = Cursors.Hand;
            this.DockPadding.All = 2;
            this.IsDragableByMouse = false;
            this.Name = "SmartTagWindow";
            this.HasShadow = false;
            this.Click += new EventHandler(AvailabilitySmartTag_Click);
            this.MouseUp += new MouseEventHandler(SmartTagWindow_MouseUp);
            this.Load += new EventHandler(SmartTagWindow_Load);
            this.MouseHover += new EventHandler(AvailabilitySmartTag_MouseHover);
            this.Paint += new PaintEventHandler(AvailabilitySmartTag_Paint);
            this.MouseMove += new MouseEventHandler(SmartTagWindow_MouseMove);
            this.MouseEnter += new EventHandler(AvailabilitySmartTag_MouseEnter);
            this.MouseLeave += new EventHandler(AvailabilitySmartTag_MouseLeave);

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// MenuAccepted fires before the item runs, so listeners are told even if execution throws
        /// (ExecuteRefactoring logs that).
        /// </summary>
        void Menu_Accepted(object sender, ISmartTagItem item)
        {
            if (MenuAccepted != null)
            {
                MenuAccepted(this, EventArgs.Empty);
            }
            ISmartTagItem selected = item as ISmartTagItem;
            if (selected != null)
            {
                ExecuteRefactoring(selected);
            }
        }

        /// <summary>
        /// The hide is queued with BeginInvoke, so it runs after this handler returns; MenuClosed
        /// is raised before that hide happens.
        /// </summary>
        private void Menu_MenuClosed(object sender, EventArgs e)
        {
            if (_Menu != null && !_Menu.IsDisposed)
            {
                _Menu.BeginInvoke(new MethodInvoker(HideMenuWindow));
            }
            if (MenuClosed != null)
            {
                MenuClosed(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Clearing _Menu lets a later hover open a new menu and makes MenuActive return false.
        /// </summary>
        void HideMenuWindow()
        {
            if (_Menu == null || _Menu.IsDisposed)
            {
                return;
            }
            
            _Menu.Hide();
            _Menu = null;
        }

        void InitializeMenu()
        {
            if (_GetProvidersHandler == null)
            {
                return;
            }
            // Example: Left 100 and Bottom 50 give a menu origin of (100, 51).
            Point menuOrigin = new Point(this.Left, this.Bottom + INT_MenuSpace);
            try
            {
                // In async mode the menu is created first and handed, with every provider from
                // SmartTagEnginePlugIn, to the background checker; _GetProvidersHandler is not
                // called here.
                if (this.Options.UseAsyncSmartTagMenu)
                {
                    _Menu = SmartTagPopupMenu.Create(menuOrigin, true);
                    _Menu.ParentedBySmartTagWindow = true;
                    SmartTagProviderBase[] availableProviders = SmartTagEnginePlugIn.GetSmartTagProviders();
                    AvailabilityCheckerInSeparateThread.Instance.StartAvailabilityCheckInSeparateThread(menuOrigin, _Menu, availableProviders);
                }
                else
                {
                    SmartTagProviderBase[] availableProviders = _GetProvidersHandler();
                    // With no providers no menu is built and _Menu keeps its previous value.
                    if (availableProviders == null || availableProviders.Length == 0)
                    {
                        return;
                    }
                    _Menu = SmartTagPopupMenu.Create(menuOrigin, availableProviders);
                }
                // These subscriptions and the ShowPopup call apply to menus from either branch.
                _Menu.MenuClosed += new EventHandler(Menu_MenuClosed);
                _Menu.Accepted += new MenuItemAcceptedEventHandler(Menu_Accepted);
                _Menu.ParentedBySmartTagWindow = true;
                _Menu.ShowPopup(menuOrigin);
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed; if one happens after Create, _Menu stays set.
                DevExpress.CodeRush.Diagnostics.LogBase<DevExpress.CodeRush.Diagnostics.General.Log>.SendException(ex);
            }
        }

        void ExecuteRefactoring(ISmartTagItem provider)
        {
            try
            {
                SmartTagUtils.Execute(provider);
            }
            catch (Exception ex)
            {
                DevExpress.CodeRush.Diagnostics.LogBase<DevExpress.CodeRush.Diagnostics.General.Log>.SendException(ex);
            }
            finally
            {
                // Runs whether execution succeeded or threw, so an accepted item always ends with
                // this window closed.
                this.Close();
            }
        }

        Color GetBorderColor()
        {
            if (clrsBorder != null)
            {
                return clrsBorder.Color;
            }
            return SmartTagOptions.DEFAULT_BorderColor;
        }

        Color GetCircleColor()
        {
            if (clrsCircle != null)
            {
                return clrsCircle.Color;
            }
            return SmartTagOptions.DEFAULT_CircleColor;
        }

        int GetCircleOpacity()
        {
            return this.Options.CircleOpacity;
        }

        /// <summary>
        /// Moved means more than 2 pixels on either axis: from (10,10), (13,10) counts but (12,12)
        /// does not.
        /// </summary>
        bool CursorWasShifted(Point cursor)
        {
            return (Math.Abs(cursor.X - _InitialCaretPos.X) > 2 || Math.Abs(cursor.Y - _InitialCaretPos.Y) > 2);
        }

        /// <summary>
        /// Uses SmartTagOptions.Default while the engine has no options object.
        /// </summary>
        SmartTagOptions Options
        {
            get
            {
                if (SmartTagEngine.Options == null)
                {
                    return SmartTagOptions.Default;
                }
                return SmartTagEngine.Options;
            }
        }

        #region Public Interface: Window

        /// <summary>
        /// A missing, disposed or inactive menu is left alone.
        /// </summary>
        public void CloseMenu()
        {
            if (_Menu == null || _Menu.IsDisposed)
            {
                return;
            }
            if (_Menu.IsActive)
            {
                _Menu.HidePopup();
            }
        }

        /// <summary>
        /// The best size is truncated, so 24.7 by 10.4 becomes 24 by 10.
        /// </summary>
        public override void BestLayout()
        {
            SizeF size = SmartTagPainting.GetBestSize();
            this.Width = (int)size.Width;
            this.Height = (int)size.Height;
        }

        public void SetProviders(GetSmartTagProvidersHandler getProvidersHandler)
        {
            _GetProvidersHandler = getProvidersHandler;
        }
       
        #endregion

        #region Public Interface: Icon
        public void DrawIcon(Graphics gr, RectangleF rect)
        {
            SmartTagPainting.DrawButton(gr, rect, false, false, GetBorderColor(), GetCircleColor(), GetCircleOpacity());
        }

        public void DrawIconInSelection(Graphics gr, RectangleF rect)
        {
            SmartTagPainting.DrawButton(gr, rect, true, true, GetBorderColor(), GetCircleColor(), GetCircleOpacity());
        }

        public void DrawInsertIcon(Graphics gr, RectangleF rect)
        {
            SmartTagPainting.DrawButton(gr, rect, true, true, GetBorderColor(), GetCircleColor(), GetCircleOpacity());
        }

        public void SetIconProperties(CRSmartTagVisual tile)
        {
            tile.BorderColorProperty.Value = Drawing.Color.ConvertFrom(GetBorderColor());
            // CircleOpacity becomes the alpha channel; Color.FromArgb throws ArgumentException if
            // it falls outside 0 to 255.
            Color fillColor = Color.FromArgb(GetCircleOpacity(), GetCircleColor());
            tile.FillColorProperty.Value = Drawing.Color.ConvertFrom(fillColor);
        }

        public void SetIconInSelectionProperties(CRSmartTagVisual tile)
        {
            tile.BorderColorProperty.Value = Drawing.Color.ConvertFrom(GetBorderColor());
            Color fillColor = Color.FromArgb(GetCircleOpacity(), GetCircleColor());
            tile.FillColorProperty.Value = Drawing.Color.ConvertFrom(fillColor);
        }
        #endregion

        #region  Event Handlers
        /// <summary>
        /// The window paints with both selection flags set, the same call DrawIconInSelection
        /// makes.
        /// </summary>
        private void AvailabilitySmartTag_Paint(object sender, PaintEventArgs e)
        {
            DrawInsertIcon(e.Graphics, this.ClientRectangle);
        }

        private void AvailabilitySmartTag_Click(object sender, EventArgs e)
        {
        }

        private void SmartTagWindow_MouseUp(object sender, MouseEventArgs e)
        {
            // Any non-left button blocks the hover menu again, resets the reference point and
            // re-arms Win32 mouse tracking for this handle.
            if (e.Button != MouseButtons.Left)
            {
                _ForbidMenu = true;
                _InitialCaretPos = Cursor.Position;
                _TrackMouseEventRequestArgs.Window = (HWND)Handle;
                NativeMethods.TrackMouseEvent(ref _TrackMouseEventRequestArgs);
                return;
            }
            // A left-button release replaces any active menu with a freshly built one.
            CloseMenu();
            InitializeMenu();
        }

        private void AvailabilitySmartTag_MouseEnter(object sender, EventArgs e)
        {
            _MouseInForm = true;
        }

        private void AvailabilitySmartTag_MouseHover(object sender, EventArgs e)
        {
            // A hover opens a menu only when none exists and the cursor has moved since the last
            // block.
            if (_Menu == null)
            {
                if (!_ForbidMenu)
                {
                    InitializeMenu();
                }
            }
        }

        private void AvailabilitySmartTag_MouseLeave(object sender, EventArgs e)
        {
            _MouseInForm = false;
            // TagDeactivated fires only when no menu is active; leaving while the menu is active
            // raises nothing.
            if (!MenuActive)
            {
                if (TagDeactivated != null)
                {
                    TagDeactivated(this, EventArgs.Empty);
                }
            }
        }

        private void SmartTagWindow_MouseMove(object sender, MouseEventArgs e)
        {
            // Once hovering is unblocked, moves are ignored until a non-left mouse-up blocks it
            // again.
            if (!_ForbidMenu)
            {
                return;
            }
            if (CursorWasShifted(Cursor.Position))
            {
                _InitialCaretPos = Cursor.Position;
                _ForbidMenu = false;
                // Tracking is re-armed so a new hover notification can arrive after the move.
                _TrackMouseEventRequestArgs.Window = (HWND)Handle;
                NativeMethods.TrackMouseEvent(ref _TrackMouseEventRequestArgs);
            }
        }

        private void SmartTagWindow_Load(object sender, EventArgs e)
        {
            _InitialCaretPos = Cursor.Position;
        }
        #endregion

        public bool MenuActive
        {
            get
            {
                // Returns true only while a menu exists and reports itself active; after
                // HideMenuWindow runs it is false.
                if (_Menu == null)
                {
                    return false;
                }
                return _Menu.IsActive;
            }
        }

        public bool MouseInForm
        {
            get { return _MouseInForm; }
            set { _MouseInForm = value; }
        }

        /// <summary>
        /// Matches the 24-pixel client width set in InitializeComponent.
        /// </summary>
        public static int DefaultWidth
        {
            get { return 24; }
        }
    }
}
