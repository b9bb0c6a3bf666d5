using System;
using System.Drawing;
using Microsoft.VisualStudio.CommandBars;

namespace DevExpress.CodeRush.VisualStudio.Menus.Impl10
{
    public partial class MenuButton10 : MenuControl10, IMenuButton
    {
        #region Members
        private bool _ClickHooked;
        private MenuButtonClickEventHandler _Click;
        private MenuButtonClickEventArgs _ClickArgs;
        private bool _IsDown;
        #endregion
        #region constructors
        internal MenuButton10(CommandBarButton button)
            : this(button, null)
        {
        }
        internal MenuButton10(CommandBarButton button, EnvDTE.CommandBarEvents events)
            : base(button)
        {
            _Events = events;
        }
        #endregion
        #region Finalize
        protected internal override void CleanUp()
        {
            UnhookClickIfNeeded();
            if (_ThemeChangedHadled)
                _ThemeChangedHadled = false;
        }
        protected override void DeleteControl()
        {
            UnhookClickIfNeeded();
            base.DeleteControl();
        }
        #endregion
        internal MenuButtonClickEventHandler GetClick()
        {
            return _Click;
        }
        /// <summary>
        /// Runs the click handlers only for the button with this instance id, since the event may
        /// be raised for other buttons too; the handlers' CancelDefault is passed back to the IDE.
        /// </summary>
        private void ehClick(CommandBarButton control, ref bool cancelDefault)
        {
            if (_Click == null) return;
            if (control == null) return;
            if (control.InstanceId != Control.InstanceId) return;
            // One event-args object is reused for every click and cleared afterwards, so handlers
            // must not keep it after returning.
            MenuButtonClickEventArgs e = this.ClickArgs;
            e.SetValues(this);
            _Click(this, e);
            cancelDefault = e.CancelDefault;
            e.ClearValues();
        }

        /// <summary>
        /// Click hooking is dropped before the move and set up again after it, so the moved control
        /// gets the handlers.
        /// </summary>
        public override void MoveTo(MenuBar bar, int index)
        {
            bool hooked = _Click != null;
            if (hooked)
                UnhookClickIfNeeded();
            base.MoveTo(bar, index);
            if (hooked)
                HookClickIfNeeded();
        }
        internal override void SaveState()
        {
            _SavedClick = _Click;
        }
        internal override void RestoreState()
        {
            _Click = _SavedClick;
        }
        #region helpers
        /// <summary>
        /// Picture type 1 is a bitmap and 3 an icon; any other type returns null.
        /// </summary>
        private Bitmap GetBitmapFromIPictureDisp(stdole.IPictureDisp pic)
        {
            Bitmap b = null;
            if (pic == null) return b;
            if (pic.Type == 1)
                using (Bitmap hb = Bitmap.FromHbitmap(new IntPtr(pic.Handle), new IntPtr(pic.hPal)))
                    b = hb.Clone() as Bitmap;
            else if (pic.Type == 3)
                b = Icon.FromHandle(new IntPtr(pic.Handle)).ToBitmap();
            return b;
        }
        /// <summary>
        /// Same filtering as ehClick, for events delivered through the DTE CommandBarEvents object.
        /// </summary>
        private void _Events_Click(object commandBarControl, ref bool handled, ref bool cancelDefault)
        {
            if (_Click == null) return;
            CommandBarButton btn = commandBarControl as CommandBarButton;
            if (btn == null) return;
            if (btn.InstanceId != Control.InstanceId) return;
            MenuButtonClickEventArgs e = this.ClickArgs;
            e.SetValues(this);
            _Click(this, e);
            cancelDefault = e.CancelDefault;
            e.ClearValues();
        }
        /// <summary>
        /// Returns true at the first pixel whose alpha is below 255; every pixel is read for an
        /// opaque image, so large images cost more.
        /// </summary>
        private bool HasAlphaChannel(Bitmap bmp)
        {
            if (bmp == null) return false;
            for (int y = 0; y < bmp.Height; y++)
            {
                for (int x = 0; x < bmp.Width; x++)
                {
                    if (bmp.GetPixel(x, y).A < byte.MaxValue)
                        return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Works on a clone so the stored original face is never changed; opaque images are given a
        /// transparent colour before being set on the button.
        /// </summary>
        private void SetFaceInternal(Bitmap bmp)
        {
            if (bmp == null) return;
            Bitmap b = (Bitmap)bmp.Clone();
            if (!HasAlphaChannel(b))
            {
                DevExpress.CodeRush.Win32.TransparentBitmap tb = new DevExpress.CodeRush.Win32.TransparentBitmap(b);
                b.MakeTransparent(tb.TransparentColor);
            }
            // The pressed-state overlay is drawn only when an overlay image exists;
            // TransparentEnableButton always returns null, so nothing is drawn.
            if (this.IsDown)
            {
                if (TransparentEnableButton != null)
                {
                    using (Graphics g = Graphics.FromImage(b))
                    {
                        g.DrawImage(TransparentEnableButton, 0, 0);
                    }
                }
            }
            Button.Picture = DevExpress.CodeRush.Win32.NativeMethods.OleCreatePictureIndirect(b) as stdole.StdPicture;
            b.Dispose();
        }
        #endregion
        internal void OnClick(MenuButtonClickEventArgs e)
        {
            if (_Click != null) _Click(this, e);
        }
        /// <summary>
        /// Rebuilds the button picture from the stored original face so it follows the new theme.
        /// </summary>
        public void OnVSSettingsVSThemeChanged(object sender, EventArgs e)
        {
            SetFaceInternal(_OriginalFace);
        }
        #region internal helpers
        internal void SetClickHooked()
        {
            _ClickHooked = true;
        }
        #endregion
        internal bool ClickAssigned
        {
            get
            {
                return _Click != null;
            }
        }
        public CommandBarButton Button
        {
            get { return (CommandBarButton)Control; }
        }
        public void CopyFace()
        {
            Button.CopyFace();
        }
        public void PasteFace()
        {
            Button.PasteFace();
        }
        public void ResetFace()
        {
            Button.BuiltInFace = true;
        }
        /// <summary>
        /// Keeps a private copy of the bitmap so the face can be rebuilt later when the pressed
        /// state or theme changes.
        /// </summary>
        public void SetFace(Bitmap bmp)
        {
            if (bmp == null) throw new System.ArgumentNullException("bmp");
            _OriginalFace = (Bitmap)bmp.Clone();
            SetFaceInternal(_OriginalFace);
            if (_ThemeChangedHadled) return;
            _ThemeChangedHadled = true;
        }
        /// helper object for us
        private EnvDTE.CommandBarEvents _Events;
        /// borrowed from storage for (future) use
        private MenuButtonClickEventHandler _SavedClick;
        /// <summary>
        /// The mask argument is ignored; only the bitmap is applied.
        /// </summary>
        public void SetFace(Bitmap bmp, Bitmap mask)
        {
            this.SetFace(bmp);
        }
        /// This property returns true if the face of the button is put point to a builtin Office button
        public bool BuiltInFace
        {
            get
            {
                return Button.BuiltInFace;
            }
        }
        // This property allows you to retrieve or sets the current face for the command bar button control
        public Bitmap Face
        {
            get
            {
                return _OriginalFace;
            }
            set
            {
                SetFace(value);
            }
        }
        /// This property allows you to retrieve or set a builtin FaceID
        public int FaceID
        {
            get 
            { 
                return Button.FaceId; 
            }
            set 
            {
                Button.FaceId = value;
            }
        }
        /// This property allows you to retrieve or set the Type for the command bar button control to determine how the Parameter property will be interpreted when button is pressed
        public ButtonHyperlinkType HyperlinkType
        {
            get { return EnumConverter.ToButtonHyperlinkType(Button.HyperlinkType); }
            set { Button.HyperlinkType = EnumConverter.ToMsoCommandBarButtonHyperlinkType(value); }
        }
        /// This property allows you to retrieve or put the mask to use when applying the face to the command bar button control
        public Bitmap Mask
        {
            // Returns null when the mask is not an IPictureDisp of bitmap or icon type.
            get 
            {
                return GetBitmapFromIPictureDisp(Button.Mask as stdole.IPictureDisp);
            }
            // Null is rejected, but any other value is not stored or applied.
            set
            {
                if (value == null) throw new System.ArgumentNullException("value");
            }
        }
        /// This property allows you to retrieve or set the shortcut text for the command bar button control
        public string ShortcutText
        {
            get
            {
                return string.Empty;//hack because we can't read back what is put here...;
            }
            set
            {
                // VS doesn't support this
            }
        }
        /// This property allows you to retrieve or set a value that reflects the state for the command bar button control. 
        /// Returns/sets a state for the CommandBarButton. The ButtonState may be Down, Pressed, or Normal.
        public ButtonState State
        {
            get { return EnumConverter.ToButtonState(Button.State); }
            set { Button.State = EnumConverter.ToMsoButtonState(value); }
        }
        /// This property allows you to retrieve or set the current display style (graphic, text, or graphic and text) for the command bar button control
        public ButtonStyle Style
        {
            get { return EnumConverter.ToButtonStyle(Button.Style); }
            set { Button.Style = EnumConverter.ToMsoButtonStyle(value); }
        }
        /// Bool: is the button in a 'down' state?
        public bool IsDown
        {
            get
            {
                return _IsDown;
            }
            // Setting the same value does nothing; a change rebuilds the face from the stored
            // original.
            set
            {
                if (_IsDown == value) return;
                _IsDown = value;
                SetFaceInternal(_OriginalFace);
            }
        }
        private System.Drawing.Bitmap _OriginalFace;
        /// <summary>
        /// Each add or remove changes the handler list and then updates the underlying click hook.
        /// </summary>
        public event MenuButtonClickEventHandler Click
        {
            add
            {
                _Click += value;
                HookClickIfNeeded();
            }
            remove
            {
                _Click -= value;
                UnhookClickIfNeeded();
            }
        }
        /// <summary>
        /// Created lazily on the first click and reused afterwards.
        /// </summary>
        private MenuButtonClickEventArgs ClickArgs
        {
            get
            {
                if (_ClickArgs == null)
                    _ClickArgs = new MenuButtonClickEventArgs();
                return _ClickArgs;
            }
        }
        private bool _ThemeChangedHadled;
        private static System.Drawing.Image TransparentEnableButton
        {
            get
            {
                return null;
            }
        }
    }
}
