/*
 * Base control for plug-in tool windows hosted in a Visual Studio window frame. Setup through
 * IToolWindowPlugInSetUp.Initialize stores the window and frame, hands the frame a nested notifier
 * and subscribes to UI context changes; CleanUp removes that subscription. The notifier turns
 * frame show, hide, size and close callbacks into WindowShown, WindowHidden and WindowClosed.
 * These keep the _IsShowing flag and raise the public WindowShow, WindowHide and WindowClose
 * events. Shown and hidden are raised only when the flag actually flips, so repeated frame
 * notifications produce one event, while a close is always raised.
 */
namespace DevExpress.CodeRush.PlugInCore
{
    using System.ComponentModel;
    using System.ComponentModel.Design;
    using System.Drawing;
    using System.Runtime.InteropServices;
    using System.Windows.Forms;
    using DevExpress.CodeRush.Core;
    using EnvDTE;
    using Microsoft.VisualStudio.Shell.Interop;
    using Core = DevExpress.CodeRush.Core;
    using ZenmeRix.Controls.Utils;
    using ZenmeRix.Interop;
    using DevExpress.CodeRush.StructuralParser;
    using DevExpress.CodeRush.VisualStudio.Utils;
    using NativeMethods = DevExpress.CodeRush.Win32.NativeMethods;


    [ToolboxItem(false)]
    [ComVisible(true)]
    public class ToolWindowPlugIn : WindowPlugin, IToolWindowPlugIn, IToolWindowPlugInSetUp
    {

        /// <summary>
        /// Must run before the frame reports anything: until then _Frame and _Window are null and
        /// no notifier exists. The caption read last replaces any Title assigned earlier, which had
        /// only reached the cached field.
        /// </summary>
        void IToolWindowPlugInSetUp.Initialize(Window window, IVsWindowFrame frame)
        {
            _Window = window;
            _Frame = frame;
            _Notifier = new ToolWindowNotifier(this, _Frame);

            // Passes the notifier to the frame through SetProperty; the notifier's callbacks are
            // what call WindowShown, WindowHidden and WindowClosed.
            _Frame.SetProperty(-3011, _Notifier);
            Core.EventNexus.CmdUIContextChanged += new System.EventHandler(EventNexus_CmdUIContextChanged);
            _Title = _Window.Caption;
        }
        void IToolWindowPlugInSetUp.CleanUp()
        {
            // A new delegate for the same method and instance compares equal to the one added, so
            // this removes the subscription made in Initialize.
            Core.EventNexus.CmdUIContextChanged -= new System.EventHandler(EventNexus_CmdUIContextChanged);
        }
        private void EventNexus_CmdUIContextChanged(object sender, System.EventArgs e)
        {
            // Catches a window that became invisible without a hide callback; only acts while
            // showing, so a hidden or uninitialised plug-in ignores the event.
            if (_IsShowing && _Window != null)
            {
                if(!_Window.Visible)
                    WindowHidden();
            }
        }

        /// <summary>
        /// Routes to the protected virtual, which returns false unless a subclass overrides it.
        /// </summary>
        bool IToolWindowPlugInSetUp.SetTabPicture(Window window)
        {
            return SetTabPicture(window);
        }

        private class ToolWindowNotifier : IVsWindowFrameNotify, IVsWindowFrameNotify2, IVsWindowFrameNotify3
        {
            /// <summary>
            /// Both arguments are required; a null one throws before any state is stored.
            /// </summary>
            public ToolWindowNotifier(ToolWindowPlugIn plugIn, 
                                      IVsWindowFrame frame)
            {
                if (plugIn == null) 
                    throw new System.ArgumentNullException("plugIn");

                if (frame == null) 
                    throw new System.ArgumentNullException("frame");

                _PlugIn = plugIn;
                _Frame = frame;
            }

            /// <summary>
            /// Used only for log text: a name from __FRAMESHOW wins, then one from __FRAMESHOW2,
            /// otherwise the raw value in lower-case hex, so an undefined 255 prints as ff.
            /// </summary>
            private static string PrettyPrintShowFlag(int fShow)
            {
                if (ZenmeRix.Utils.EnumEx<__FRAMESHOW>.IsDefined(fShow))
                    return ((__FRAMESHOW)fShow).ToString();

                if (ZenmeRix.Utils.EnumEx<__FRAMESHOW2>.IsDefined(fShow))
                    return ((__FRAMESHOW2)fShow).ToString();

                return fShow.ToString("x");
            }

            /// <summary>
            /// Dockable changes are only logged; every callback here returns S_OK whether or not
            /// logging is enabled.
            /// </summary>
            int IVsWindowFrameNotify.OnDockableChange(int fDockable)
            {
                if (ToolWindowsServices.LogToolWindowInfo)
                    Diagnostics.ToolWindows.Log.SendMsg(Diagnostics.ImageTypeClass.Window,
                                                        "IVsWindowFrameNotify.OnDockableChange( fDockable = {0} )",
                                                        Unmanaged.Int32ToBool(fDockable));

                return NativeMethods.S_OK;
            }
            int IVsWindowFrameNotify.OnMove()
            {
                if (ToolWindowsServices.LogToolWindowInfo)
                    Diagnostics.ToolWindows.Log.SendMsg(Diagnostics.ImageTypeClass.Window,
                                                        "IVsWindowFrameNotify.OnMove( )");
                return NativeMethods.S_OK;
            }
            int IVsWindowFrameNotify.OnShow(int fShow)
            {
                if (ToolWindowsServices.LogToolWindowInfo)
                    Diagnostics.ToolWindows.Log.SendMsg(Diagnostics.ImageTypeClass.Window,
                                                        "IVsWindowFrameNotify.OnShow( fShow = {0} )", 
                                                        PrettyPrintShowFlag(fShow));

                // Both a normal show and the start of an auto-hide slide count as shown; any other
                // value, including __FRAMESHOW2 flags, falls through with no effect.
                switch((__FRAMESHOW)fShow)
                {
                    case __FRAMESHOW.FRAMESHOW_WinShown:
                    case __FRAMESHOW.FRAMESHOW_AutoHideSlideBegin:
                        _PlugIn.WindowShown();
                        break;
                    
                    case __FRAMESHOW.FRAMESHOW_WinHidden:
                        _PlugIn.WindowHidden();
                        break; 
                    
                    case __FRAMESHOW.FRAMESHOW_WinClosed: 
                        _PlugIn.WindowClosed();
                        break;
                }
                return NativeMethods.S_OK;
            }
            int IVsWindowFrameNotify.OnSize()
            {
                if (ToolWindowsServices.LogToolWindowInfo)
                    Diagnostics.ToolWindows.Log.SendMsg(Diagnostics.ImageTypeClass.Window,
                                                        "IVsWindowFrameNotify.OnSize( )");

                // A frame shrunk to an empty size is treated as hidden; WindowHidden ignores this
                // if the window was already hidden.
                if (WindowFrameUtils.GetSize(_Frame).IsEmpty)
                    _PlugIn.WindowHidden();

                return NativeMethods.S_OK;
            }

            /// <summary>
            /// Reports the close and leaves pgrfSaveOptions unchanged; the IVsWindowFrameNotify3
            /// version below does the same.
            /// </summary>
            int IVsWindowFrameNotify2.OnClose(ref uint pgrfSaveOptions)
            {
                if (ToolWindowsServices.LogToolWindowInfo)
                    Diagnostics.ToolWindows.Log.SendMsg(Diagnostics.ImageTypeClass.Window,
                                                        "IVsWindowFrameNotify2.OnClose( pgrfSaveOptions = {0} )", 
                                                        (__FRAMECLOSE)pgrfSaveOptions);
                _PlugIn.WindowClosed();
                return NativeMethods.S_OK;
            }

            int IVsWindowFrameNotify3.OnClose(ref uint pgrfSaveOptions)
            {
                if (ToolWindowsServices.LogToolWindowInfo)
                    Diagnostics.ToolWindows.Log.SendMsg(Diagnostics.ImageTypeClass.Window,
                                                        "IVsWindowFrameNotify3.OnClose( pgrfSaveOptions = {0} )", 
                                                        (__FRAMECLOSE)pgrfSaveOptions);
                _PlugIn.WindowClosed();
                return NativeMethods.S_OK;
            }
            int IVsWindowFrameNotify3.OnDockableChange(int fDockable, int x, int y, int w, int h)
            {
                if (ToolWindowsServices.LogToolWindowInfo)
                    Diagnostics.ToolWindows.Log.SendMsg(Diagnostics.ImageTypeClass.Window,
                                                        "IVsWindowFrameNotify3.OnDockableChange( fDockable = {0}, x = {1}, y = {2}, w = {3}, h = {4} )",
                                                        Unmanaged.Int32ToBool(fDockable), x, y, w, h);

                return NativeMethods.S_OK;
            }
            int IVsWindowFrameNotify3.OnMove(int x, int y, int w, int h)
            {
                if (ToolWindowsServices.LogToolWindowInfo)
                    Diagnostics.ToolWindows.Log.SendMsg(Diagnostics.ImageTypeClass.Window,
                                                        "IVsWindowFrameNotify3.OnMove( x = {0}, y = {1}, w = {2}, h = {3} )",
                                                        x, y, w, h);

                return NativeMethods.S_OK;
            }
            /// <summary>
            /// Mirrors IVsWindowFrameNotify.OnShow, so frames using either interface drive the same
            /// transitions.
            /// </summary>
            int IVsWindowFrameNotify3.OnShow(int fShow)
            {
                if (ToolWindowsServices.LogToolWindowInfo)
                    Diagnostics.ToolWindows.Log.SendMsg(Diagnostics.ImageTypeClass.Window,
                                                        "IVsWindowFrameNotify3.OnShow( fShow = {0} )",
                                                        PrettyPrintShowFlag(fShow));

                switch((__FRAMESHOW)fShow)
                {
                    case __FRAMESHOW.FRAMESHOW_WinShown:
                    case __FRAMESHOW.FRAMESHOW_AutoHideSlideBegin:
                        _PlugIn.WindowShown();
                        break;
                    
                    case __FRAMESHOW.FRAMESHOW_WinHidden:
                        _PlugIn.WindowHidden();
                        break; 
                    
                    case __FRAMESHOW.FRAMESHOW_WinClosed: 
                        _PlugIn.WindowClosed();
                        break;
                }
                return NativeMethods.S_OK;
            }
            int IVsWindowFrameNotify3.OnSize(int x, int y, int w, int h)
            {
                if (ToolWindowsServices.LogToolWindowInfo)
                    Diagnostics.ToolWindows.Log.SendMsg(Diagnostics.ImageTypeClass.Window,
                                                        "IVsWindowFrameNotify3.OnSize( x = {0}, y = {1}, w = {2}, h = {3} )", 
                                                        x, y, w, h);

                // Only a width and height that are both zero count as hidden; here the size
                // arrives as arguments instead of being queried from the frame.
                if (w == 0 && h == 0)
                    _PlugIn.WindowHidden();

                return NativeMethods.S_OK;
            }

            /// <summary>
            /// Back-reference to the plug-in whose transition methods the callbacks invoke.
            /// </summary>
            private ToolWindowPlugIn _PlugIn;
            private IVsWindowFrame _Frame;
        }

        /// <summary>
        /// Override to set the tool window's tab picture; the return value is passed back unchanged
        /// to the setup caller.
        /// </summary>
        protected virtual bool SetTabPicture(Window window) { return false; }

        /// <summary>
        /// Hides the tool window.
        /// </summary>
        public void Hide() { Core.CodeRush.ToolWindows.Hide(this.GetType()); }
        /// <summary>
        /// Shows the tool window.
        /// </summary>
        public void Show() { Core.CodeRush.ToolWindows.Show(this.GetType()); }

        /// <summary>
        /// The guard makes hide notifications idempotent: a WinHidden followed by a zero-size
        /// OnSize raises WindowHide once.
        /// </summary>
        private void WindowHidden()
        {
            if (!_IsShowing)
                return;
            
            _IsShowing = false;
            if (WindowHide != null)
                WindowHide(this, System.EventArgs.Empty);
        }
        /// <summary>
        /// The guard makes show notifications idempotent: a WinShown followed by AutoHideSlideBegin
        /// raises WindowShow once.
        /// </summary>
        private void WindowShown()
        {
            if (_IsShowing)
                return;
            
            _IsShowing = true;
            if (WindowShow != null)
                WindowShow(this, System.EventArgs.Empty);
        }
        /// <summary>
        /// Resets _IsShowing, so a show after the close is reported again.
        /// </summary>
        private void WindowClosed()
        {
            // Unlike the other two transitions there is no guard, so every close notification
            // raises WindowClose.
            _IsShowing = false;
            if (WindowClose != null)
                WindowClose(this, System.EventArgs.Empty);
        }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public string Title
        {
            get
            {
                // The live caption wins once a window is attached; before Initialize the cached
                // _Title is returned.
                if (_Window != null)
                    return _Window.Caption;
                return _Title;
            }
            set
            {
                // Null is stored as an empty string; the cache is updated even when no window is
                // attached.
                if (value == null)
                    value = string.Empty;
                if (_Window != null)
                    _Window.Caption = value;
                _Title = value;
            }
        }
        [Category("Tool Window")]
        [Description("Load a 16x16 image, 16-bit depth, using only the standard 16 Windows colors (for compatibility with VS 2002 and VS 2003). The background (transparent) color should be RGB (0, 254, 0).")]
        public Bitmap Image
        {
            get { return base._Image; }
            set { base.SetImage(value); }
        }
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ImageCollectionBase Images16x16;
        
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public UserControl PlugInControl
        {
            // Returns the plug-in itself, which is the UserControl.
            get { return this; }
        }
        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Window Window
        {
            get { return _Window; }
        }
        [Browsable(false)]
        public bool IsAutoHides
        {
            // False before Initialize, when no window is attached.
            get { if (_Window == null) return false; return _Window.AutoHides; }
        }
        [EditorBrowsable(EditorBrowsableState.Never)]
        public bool IsShowing
        {
            // Reflects the last transition seen by WindowShown, WindowHidden or WindowClosed;
            // false until the first show.
            get { return _IsShowing; }
        }
        [Category("Tool Window"), Description("Occurs when this tool window is hidden in Visual Studio.")]
        public event System.EventHandler WindowHide;
        [Category("Tool Window"), Description("Occurs when this tool window is shown in Visual Studio.")]
        public event System.EventHandler WindowShow;
        [Category("Tool Window"), Description("Occurs when this tool window is closed in Visual Studio.")]
        public event System.EventHandler WindowClose;
        [Category("Tool Window"), Description("Occurs when this tool window processes additional arguments.")]
        public event ProcessArgsHandler ProcessArgs;
        public void OnProcessArgs(ToolWindowArgs args)
        {
            // Without subscribers the arguments are ignored.
            if (ProcessArgs == null)
                return;
            ProcessArgs(args);
        }

        #region Inherited

        private void InitializeComponent()
        {
            ((ISupportInitialize)this).BeginInit();
            this.SuspendLayout();
            // 
            // ToolWindowPlugIn
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "ToolWindowPlugIn";
            ((ISupportInitialize)this).EndInit();
            this.ResumeLayout(false);
        }
        #endregion
        #region Constructor & Destructor
        public ToolWindowPlugIn()
        {
            // Every instance starts with the shared 16x16 image collection, which a subclass or
            // designer can replace.
            Images16x16 = SharedImages.Images16x16;
        }
        #endregion
        /// <summary>
        /// Set by Initialize and null until then, which Title, IsAutoHides and the context-change
        /// handler check for.
        /// </summary>
        private Window _Window;
        private IVsWindowFrame _Frame;
        private ToolWindowNotifier _Notifier;
        /// <summary>
        /// Guards the show and hide transitions so each raises its event once per change.
        /// </summary>
        private bool _IsShowing;
        private string _Title;
    }
}
