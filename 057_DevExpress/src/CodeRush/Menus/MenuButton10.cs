/*
 * Connects a command-bar button to IMenuButton. Face, mask, state, style and hyperlink settings
 * are forwarded to the underlying button, and clicks go to subscribers of Click. The click hook is
 * attached only once a handler exists. It goes on the CommandBarEvents given at construction if
 * there are any, otherwise on the button's own Click. It is detached before moves, deletion and
 * cleanup. SetFace keeps a clone of the original image. That clone is redrawn, with a
 * pressed-state overlay while IsDown, whenever IsDown changes or the IDE theme changes.
 */
using System;
using System.Drawing;

using Microsoft.VisualStudio.CommandBars;
using EnvDTE;
using DevExpress.CodeRush.Win32;
using stdole;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.VSCore10;

namespace DevExpress.CodeRush.Menus {
	public partial class MenuButton10 : MenuControl10, IMenuButton {
		/// <summary>
		/// Guards against attaching the click handler twice.
		/// </summary>
		bool _ClickHooked;

		MenuButtonClickEventHandler _Click;
		MenuButtonClickEventArgs _ClickArgs;
		bool _IsDown;
		static Image _TransparentEnableButton;
		static bool _EnableButtonInDark;
		bool _ThemeChangedHadled;
		Bitmap _OriginalFace;
		CommandBarEvents _Events;
		MenuButtonClickEventHandler _SavedClick;

		internal MenuButton10(CommandBarButton button) : this(button, null) { }

		internal MenuButton10(CommandBarButton button, CommandBarEvents events)
			: base(button) { _Events = events; }
		
		#region Private Methods
		internal MenuButtonClickEventHandler GetClick() { return _Click; }

		/// <summary>
		/// The InstanceId check drops clicks raised for any control other than this one. A single
		/// args object is filled, passed to the handlers, its CancelDefault is copied back to the
		/// IDE, and then it is cleared for the next click.
		/// </summary>
		private void ehClick(CommandBarButton Ctrl, ref bool CancelDefault) {
			if (_Click == null) return;
			if (Ctrl == null) return;
			if (Ctrl.InstanceId != Control.InstanceId) return;
			MenuButtonClickEventArgs args = ClickArgs;
			args.SetValues(this);
			_Click(this, args);
			CancelDefault = args.CancelDefault;
			args.ClearValues();
		}

		/// <summary>
		/// When a handler is assigned, the hook is removed before the base move and attached again
		/// afterwards. Without a handler nothing is hooked or unhooked.
		/// </summary>
		public override void MoveTo(MenuBar bar, int index) {
			bool saveClick = _Click != null;
			if (saveClick) UnhookClickIfNeeded();
			base.MoveTo(bar, index);
			if (saveClick) HookClickIfNeeded();
		}
		
		/// <summary>
		/// Only the handler delegate is saved and restored. The hook flag is left as it is.
		/// </summary>
		internal override void SaveState() { _SavedClick = _Click; }
		internal override void RestoreState() { _Click = _SavedClick; }

		/// <summary>
		/// A picture of type 1 is read as a bitmap handle with a palette and cloned, so the result
		/// outlives the temporary source disposed by the using block. A type 3 picture is read as
		/// an icon handle. Any other type, or null, gives null.
		/// </summary>
		private Bitmap GetBitmapFromIPictureDisp(IPictureDisp pic) {
			Bitmap bmp = null;
			if (pic == null) return bmp;
			if (pic.Type == 1) {
				using (Bitmap source = Image.FromHbitmap(new IntPtr(pic.Handle), new IntPtr(pic.hPal)))
					bmp = source.Clone() as Bitmap;

			}
			else if (pic.Type == 3) {
				bmp = Icon.FromHandle(new IntPtr(pic.Handle)).ToBitmap();
			}
			return bmp;
		}

		/// <summary>
		/// Same flow as ehClick, for clicks delivered through CommandBarEvents. Handled is never
		/// changed.
		/// </summary>
		private void _Events_Click(object CommandBarControl, ref bool Handled, ref bool CancelDefault) {
			if (_Click == null) return;
			CommandBarButton CommandBarButton = CommandBarControl as CommandBarButton;
			if (CommandBarButton == null) return;
			if (CommandBarButton.InstanceId != Control.InstanceId) return;
			MenuButtonClickEventArgs args = ClickArgs;
			args.SetValues(this);
			_Click(this, args);
			CancelDefault = args.CancelDefault;
			args.ClearValues();
		}

		/// <summary>
		/// Returns true as soon as any pixel has alpha below 255. A fully opaque image reads every
		/// pixel, for example 256 reads for 16x16.
		/// </summary>
		private bool HasAlphaChannel(Bitmap bmp) {
			if (bmp == null)
				return false;
			for (int h = 0; h < bmp.Height; h++) {
				for (int w = 0; w < bmp.Width; w++) {
					if (bmp.GetPixel(w, h).A < 255)
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Does nothing until SetFace has stored an original. Work happens on a clone, so the
		/// stored original keeps no transparency or overlay and can be redrawn after later IsDown
		/// or theme changes. Opaque images get TransparentBitmap's colour made transparent. The
		/// clone is disposed once the OLE picture has been created from it.
		/// </summary>
		private void SetFaceInternal(Bitmap bmp) {
			if (bmp == null) return;
			var newBitmap = (Bitmap)bmp.Clone();
			if (!HasAlphaChannel(newBitmap))
			{
				var transparent = new TransparentBitmap(newBitmap);
				newBitmap.MakeTransparent(transparent.TransparentColor);
			}

			if (IsDown)
				using (var graphics = Graphics.FromImage(newBitmap))
					graphics.DrawImage(TransparentEnableButton, 0, 0);

			Button.Picture = NativeMethods.OleCreatePictureIndirect(newBitmap) as StdPicture;
			newBitmap.Dispose();
		}

		/// <summary>
		/// Attaches to the control's click (through the IDE's command-bar events when they were
		/// given) once a handler is assigned.
		/// </summary>
		private void HookClickIfNeeded() {
			if (_ClickHooked || _Click == null) return;
			if (_Events != null)
				_Events.Click += _Events_Click;
			else
				Button.Click += ehClick;
			_ClickHooked = true;
		}

		private void UnhookClickIfNeeded() {
			if (!_ClickHooked) return;
			if (_Events != null)
				_Events.Click -= _Events_Click;
			else
				Button.Click -= ehClick;
			_ClickHooked = false;
		}

		/// <summary>
		/// Created on first use and then reused for every click and direct OnClick-free dispatch.
		/// </summary>
		private MenuButtonClickEventArgs ClickArgs {
			get {
				if (_ClickArgs == null) _ClickArgs = new MenuButtonClickEventArgs();
				return _ClickArgs;
			}
		}

		/// <summary>
		/// Only the dark-theme image is cached. If the last build was for the dark theme and dark
		/// is still active, the cached image is returned. Otherwise the image is rebuilt: the light
		/// resource at 0.7 opacity on every light-theme call, or the dark resource at full opacity.
		/// </summary>
		private static Image TransparentEnableButton {
			get {
				bool isDarkThemeEnabled = DevExpress.CodeRush.Core.CodeRush.VSSettings.IsDarkThemeEnabled();
				if (isDarkThemeEnabled && _EnableButtonInDark && _TransparentEnableButton != null)
					return _TransparentEnableButton;
				_EnableButtonInDark = isDarkThemeEnabled;
				Bitmap original = isDarkThemeEnabled ? Resource.EnableButtonDark : Resource.EnabledButton;
				float opacity = isDarkThemeEnabled ? 1f : 0.7f;
				_TransparentEnableButton = DevExpress.CodeRush.Core.CodeRush.Graphics.SetImageOpacity(original, opacity);
				return _TransparentEnableButton;
			}
		}
		#endregion

		#region Protected
		/// <summary>
		/// Detaches the click hook and, if it was subscribed, the theme-change handler, so the IDE
		/// stops calling into this object.
		/// </summary>
		protected override void CleanUp() {
			UnhookClickIfNeeded();
			if (_ThemeChangedHadled) {
				DevExpress.CodeRush.Core.CodeRush.VSSettings.VSThemeChanged -= new EventHandler(VSSettings_VSThemeChanged);
				_ThemeChangedHadled = false;
			}
		}


		/// <summary>
		/// Redraws from the stored original, so the overlay picks up the newly active theme.
		/// </summary>
		private void VSSettings_VSThemeChanged(object sender, EventArgs e) {
			SetFaceInternal(_OriginalFace);
		}

		protected override void DeleteControl() {
			UnhookClickIfNeeded();
			base.DeleteControl();
		}

		/// <summary>
		/// Calls the handlers directly with the caller's args, without the InstanceId check or the
		/// shared args object.
		/// </summary>
		internal void OnClick(MenuButtonClickEventArgs e) { if (_Click != null) _Click(this, e); }
		/// <summary>
		/// Marks the hook as attached without subscribing to anything.
		/// </summary>
		internal void SetClickHooked() { _ClickHooked = true; }
		#endregion

		#region Public Properties
		public CommandBarButton Button { get { return (CommandBarButton)Control; } }
		internal bool ClickAssigned { get { return _Click != null; } }
		#endregion
		#region IMenuButton Implementation
		#region Public Methods
		public void CopyFace() { Button.CopyFace(); }
		public void PasteFace() { Button.PasteFace(); }
		public void ResetFace() { Button.BuiltInFace = true; }
		/// <summary>
		/// Clones the input, so the caller can dispose its bitmap. The theme-change subscription is
		/// added only on the first call.
		/// </summary>
		public void SetFace(Bitmap bmp) {
			if (bmp == null)
				throw new ArgumentNullException("bmp");
			_OriginalFace = (Bitmap)bmp.Clone();
			SetFaceInternal(_OriginalFace);
			if (!_ThemeChangedHadled) 
			{
				DevExpress.CodeRush.Core.CodeRush.VSSettings.VSThemeChanged += new EventHandler(VSSettings_VSThemeChanged);
				_ThemeChangedHadled = true;
			}
		}
		public void SetFace(Bitmap bmp, Bitmap mask) {
			SetFace(bmp);
		}
		#endregion
		#region Public Properties
		public bool BuiltInFace { get { return Button.BuiltInFace; } }
		public Bitmap Face { get { return _OriginalFace; } set { SetFace(value); } }
		public int FaceID { get { return Button.FaceId; } set { Button.FaceId = value; } }
		public ButtonHyperlinkType HyperlinkType {
			get { return EnumConverter.ToButtonHyperlinkType(Button.HyperlinkType); }
			set { Button.HyperlinkType = EnumConverter.ToMsoCommandBarButtonHyperlinkType(value); }
		}
		/// <summary>
		/// The getter converts the button's mask picture back to a Bitmap and gives null when there
		/// is none or its type is not supported. The setter rejects null.
		/// </summary>
		public Bitmap Mask {
			get {
				IPictureDisp xPic = Button.Mask as IPictureDisp;
				return GetBitmapFromIPictureDisp(xPic);
			}
			set {
				if (value == null) throw new ArgumentNullException("value");
				Button.Mask = NativeMethods.OleCreatePictureIndirect(value) as StdPicture;
			}
		}
		public string ShortcutText { get { return string.Empty; } set { } }
		public ButtonState State {
			get { return EnumConverter.ToButtonState(Button.State); }
			set { Button.State = EnumConverter.ToMsoButtonState(value); }
		}
		public ButtonStyle Style {
			get { return EnumConverter.ToButtonStyle(Button.Style); }
			set { Button.Style = EnumConverter.ToMsoButtonStyle(value); }
		}
		/// <summary>
		/// Setting the same value does nothing. A change redraws the face with or without the
		/// pressed overlay.
		/// </summary>
		public bool IsDown {
			get { return _IsDown; }
			set {
				if (_IsDown == value)
					return;
				_IsDown = value;
				SetFaceInternal(_OriginalFace);
			}
		}
		#endregion
		#region Public Events
		/// <summary>
		/// Adding a handler attaches the hook if it is not yet attached. Removing a handler calls
		/// the unhook routine.
		/// </summary>
		public event MenuButtonClickEventHandler Click {
			add { _Click += value; HookClickIfNeeded(); }
			remove { _Click -= value; UnhookClickIfNeeded(); }
		}
		#endregion
		#endregion
	}
}
