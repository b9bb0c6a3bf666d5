/*
 * Wraps one IDE tool window whose GUID, title, icon and menu placement come either from attributes
 * and resources on a plug-in control type or from explicit constructor arguments; on VS2008 and
 * earlier both constructors also register the GUID under the IDE's ToolWindows registry key.
 * Nothing is created in the IDE until Show runs, whether from the menu button click or from
 * setting Visible to true. The first Show builds a shell frame, hosts a new plug-in control
 * instance in it, sets the tab picture and maybe the size. Later calls only reveal or activate it.
 * Dispose tears the pieces down again.
 */
using System;
using VisualStudioServices = DevExpress.ZenmeRix.Interop.VisualStudioServices;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DevExpress.CodeRush.Diagnostics.ToolWindows;
using DevExpress.CodeRush.Win32;
using DevExpress.CodeRush.VisualStudio.Utils;
using DevExpress.ZenmeRix.Controls.Utils;
using DevExpress.ZenmeRix.Interop;
using Microsoft.Win32;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using OleInterop = Microsoft.VisualStudio.OLE.Interop;
using DevExpress.CodeRush.StructuralParser;
using DevExpress.CodeRush.Common;
using DevExpress.ZenmeRix.Common;
using DevExpress.ZenmeRix.Threading;

namespace DevExpress.CodeRush.Core {
	public class ToolWindow : DisposableObject {
		/// <summary>
		/// ShouldSetSize applies the plug-in's own size only while the frame still measures exactly
		/// this 200 by 100.
		/// </summary>
		private static readonly Size DefaultSize = new Size(DEFAULT_VS_WINDOW_WIDTH, DEFAULT_VS_WINDOW_HEIGHT);
		private const int DEFAULT_VS_WINDOW_WIDTH = 200;
		private const int DEFAULT_VS_WINDOW_HEIGHT = 100;
		private bool _AddMenuButton = true;
		private System.Guid _Guid;
		private TransparentBitmap _Image;
		private Color _ImageBackColor;
		/// <summary>
		/// Stays -1 unless RetrieveImageFromType finds an index resource or a caller sets
		/// ImageIndex; it is handed to GetAnyBitmap16x16 together with _Image.
		/// </summary>
		private int _ImageIndex = -1;
		private DevExpress.CodeRush.Menus.IMenuButton _MenuButton;
		private bool _RestoreOnStartUp = true;
		private string _SubMenu;
		private string _Title;
		/// <summary>
		/// A null value marks a proxy created without a type; SetType or the demand load in the
		/// Type getter fills it in.
		/// </summary>
		private Type _Type;
		/// <summary>
		/// _VsWindow, _PlugIn and _Frame are assigned together by the first Show; _VsWindow being
		/// null is how Show tells that nothing exists yet.
		/// </summary>
		private EnvDTE.Window _VsWindow;
		private IToolWindowPlugIn _PlugIn;
		private IVsWindowFrame _Frame;
		internal ToolWindow(Type type) {
			if (type == null)
				throw new ArgumentNullException("type");
			// Any failure here, such as a missing required attribute, is logged and swallowed, so
			// the remaining fields keep their defaults while _Type is still assigned below.
			try {
				// GuidAttribute and TitleAttribute are required: RetrieveAttribute throws unless
				// exactly one of each is present.
				_Guid = new Guid(((GuidAttribute)RetrieveAttribute(type, typeof(GuidAttribute), false)).Value);
				_Title = ((TitleAttribute)RetrieveAttribute(type, typeof(TitleAttribute), false)).Title;
				AddMenuButtonAttribute addMenuButtonAttribute = RetrieveAttribute(type, typeof(AddMenuButtonAttribute), true) as AddMenuButtonAttribute;
				if (addMenuButtonAttribute != null)
					_AddMenuButton = addMenuButtonAttribute.AddMenuButton;
				RestoreOnStartUpAttribute restoreOnStartUpAttribute = RetrieveAttribute(type, typeof(RestoreOnStartUpAttribute), true) as RestoreOnStartUpAttribute;
				if (restoreOnStartUpAttribute != null)
					_RestoreOnStartUp = restoreOnStartUpAttribute.Restore;
				// The direct cast is fine because an optional, absent attribute comes back as
				// null, which leaves the empty sub menu and puts the button straight into the
				// container.
				SubMenuAttribute subMenuAttribute = (SubMenuAttribute)RetrieveAttribute(type, typeof(SubMenuAttribute), true);
				if (subMenuAttribute != null)
					_SubMenu = subMenuAttribute.Name;
				else _SubMenu = string.Empty;
				// Besides returning the image, this call also sets _ImageIndex and
				// _ImageBackColor.
				_Image = RetrieveImageFromType(type);
				// Runs after the title is known, because the registry warning message quotes it.
				CreateRegistryKey();
			} catch (Exception ex) {
				Log.SendException("Cannot create ToolWindow from System.Type.", ex);
			}
			_Type = type;
		}
		/// <summary>
		/// Builds a proxy with no type, so IsProxy stays true until SetType; an empty subMenu is
		/// accepted, only null is rejected.
		/// </summary>
		internal ToolWindow(System.Guid guid, TransparentBitmap image, int imageIndex, string subMenu, string title, bool addMenuButton, bool restoreOnStartUp) {
			if (subMenu == null)
				throw new ArgumentNullException("subMenu");
			if (title == null)
				throw new ArgumentNullException("title");
			_Guid = guid;
			_Image = image;
			_ImageIndex = imageIndex;
			_SubMenu = subMenu;
			_Title = title;
			_AddMenuButton = addMenuButton;
			_RestoreOnStartUp = restoreOnStartUp;
			CreateRegistryKey();
		}
		void ehMenuButton_Click(object sender, DevExpress.CodeRush.Menus.MenuButtonClickEventArgs e) {
			Log.Send("ehMenuButton_Click");
			Show();
		}
		private void CreateRegistryKey() {
			// The "B" format yields the braced GUID text used as the registry sub key name.
			if (CodeRush.VSSettings.VersionAtMost(VisualStudioVersion.VS2008))
				CreateRegistryKey(_Guid.ToString("B"), _Title);
		}
		private void CreateRegistryKey(string guid, string title) {
			if (string.IsNullOrEmpty(guid))
				return;
			if (string.IsNullOrEmpty(guid))
				return;
			// Paths are relative to HKEY_LOCAL_MACHINE and built from the IDE's RegistryRoot; the
			// "Full" variants below only serve the log messages.
			string toolWindowsKeyPath = System.IO.Path.Combine(((EnvDTE._DTE)CodeRush.ApplicationObject).RegistryRoot, "ToolWindows");
			string toolWindowsSubKeyPath = System.IO.Path.Combine(toolWindowsKeyPath, guid);
			string toolWindowsKeyPathFull = System.IO.Path.Combine("HKEY_LOCAL_MACHINE", toolWindowsKeyPath);
			string toolWindowsSubKeyPathFull = System.IO.Path.Combine("HKEY_LOCAL_MACHINE", toolWindowsSubKeyPath);
			try {
				// An existing key means the window is already registered; if even reading fails,
				// the method logs and gives up without trying to write.
				using (RegistryKey subKey = Registry.LocalMachine.OpenSubKey(toolWindowsSubKeyPath)) {
					if (subKey != null)
						return;
				}
			} catch {
				Log.SendWarningWithStackTrace("Could not read from registry key at \"{0}\"", toolWindowsSubKeyPathFull);
				return;
			}
			try {
				// Opening for write and creating the key can fail for lack of permission; any
				// exception lands in the catch, which logs the keys involved and continues.
				using (RegistryKey toolWindowsKey = Registry.LocalMachine.OpenSubKey(toolWindowsKeyPath, true)) {
					RegistryKey toolWindowSubKey = null;
					try {
						// Checks again through the writable handle before creating, so an existing
						// key is never overwritten.
						toolWindowSubKey = toolWindowsKey.OpenSubKey(guid, true);
						if (toolWindowSubKey != null)
							return;

						toolWindowSubKey = toolWindowsKey.CreateSubKey(guid);
						// The default value holds the GUID string and DontForceCreate is written
						// as a DWORD of 1.
						toolWindowSubKey.SetValue(String.Empty, guid);
						toolWindowSubKey.SetValue("DontForceCreate", (Int32)1);
					} finally {
						if (toolWindowSubKey != null)
							toolWindowSubKey.Dispose();
					}
				}
			} catch {
				Log.SendStrings(DevExpress.CodeRush.Diagnostics.ImageTypeClass.Warning, "Could not write to system registry.",
					"The ZenmeRix requires full registry access for the following keys:",
					toolWindowsKeyPathFull,
					toolWindowsSubKeyPath,
					string.Empty,
					"Please check with your administrator to increase your permissions for these registry keys.",
					string.Empty,
					"Consequence: The position of ZenmeRix tool window, \"" + title + "\" may not be restored properly."
				);
			}
		}
		/// <summary>
		/// OleLoadPictureFile works from a file path, so the bitmap goes through a temporary .bmp
		/// file before its IPictureDisp reaches SetTabPicture.
		/// </summary>
		private void AssignBitmap(EnvDTE.Window window, TransparentBitmap bmp) {
			string tempFile = System.IO.Path.GetTempFileName();
			stdole.IPictureDisp obj;
			// Pixels in the image's background color are replaced by RGB(0,254,0), the same color
			// RetrieveImageFromType falls back to.
			using (Bitmap biNew = bmp.ReplaceColor(_ImageBackColor, Color.FromArgb(0, 254, 0))) {
				using (System.IO.FileStream stream = new System.IO.FileStream(tempFile, System.IO.FileMode.Create)) {
					biNew.Save(stream, System.Drawing.Imaging.ImageFormat.Bmp);
				}
			}
			try {
				obj = (stdole.IPictureDisp)NativeMethods.OleLoadPictureFile(tempFile);
			} catch (DllNotFoundException) {
				// No OLE pictures where oleaut32 is missing (Mono): the window keeps the tab's default picture.
				Log.SendWarning("Could not load tab picture for tool window, \"{0}\"", _Title);
				System.IO.File.Delete(tempFile);
				return;
			}
			// A picture that fails to apply is only logged. A null picture throws to the caller,
			// and Show logs that.
			if (obj != null) {
				try {
					window.SetTabPicture(obj);
				} catch {
					Log.SendWarning("Could not set tab picture for tool window, \"{0}\"", _Title);
				}
			} else
				throw new InvalidComObjectException("IPictureDisp could not be created.");
			System.IO.File.Delete(tempFile);
		}
		/// <summary>
		/// Returns false for a hidden or auto-hidden frame. Otherwise it returns true only when the
		/// frame is exactly DefaultSize. For example, a visible docked 200x100 frame gives true,
		/// while 300x100 keeps its current size.
		/// </summary>
		private static bool ShouldSetSize(IVsWindowFrame frame, Size size) {
			FrameMode mode = WindowFrameUtils.GetFrameMode(frame);
			bool IsMinimized = (frame.IsVisible() != VSConstants.S_OK) || (mode == FrameMode.AutoHide);
			if (IsMinimized)
				return false;
			Size frameSize = WindowFrameUtils.GetSize(frame);
			return (frameSize == DefaultSize);
		}
		/// <summary>
		/// Constructor exceptions arrive wrapped in TargetInvocationException; the type name is
		/// logged and the same exception is rethrown into Show's handler.
		/// </summary>
		private UserControl CreatePlugInControl(Type type) {
			try {
				return (UserControl)Activator.CreateInstance(type);
			} catch (System.Reflection.TargetInvocationException) {
				Log.SendError("There was a problem invoking the constructor for \"{0}\", the exception follows.", type.FullName);
				throw;
			}
		}
		/// <summary>
		/// Creates a fresh DxToolWindow pane and a new shell frame keyed by the given GUID as
		/// persistence slot. If the pane reports no ToolClsid, its IVsWindowPane is passed
		/// directly; otherwise windowPane stays null and the shell builds the pane from that class
		/// id.
		/// </summary>
		private IVsWindowFrame CreateToolWindowFrame(System.Guid guid, string title, out DxToolWindow shim) {
			int instance = 0;
			shim = null;
			Type toolWindowType = typeof(DxToolWindow);
			if (toolWindowType == null)
				throw new ArgumentNullException("toolWindowType");
			if (instance < 0)
				return null;
			if (!toolWindowType.IsSubclassOf(typeof(ToolWindowPane)))
				return null;

			ToolWindowPane window = (ToolWindowPane)Activator.CreateInstance(toolWindowType);
			shim = window as DxToolWindow;

			// Get the IVsWindowPane corresponding to the window pane
			uint flags = (uint)__VSCREATETOOLWIN.CTW_fInitNew;
			System.Guid emptySlot = System.Guid.Empty;
			System.Guid persistence = window.ToolClsid;
			IVsWindowPane windowPane = null;
			if (persistence.CompareTo(System.Guid.Empty) == 0)
				windowPane = window.GetIVsWindowPane() as IVsWindowPane;

			// Create the Tool Window
			System.Guid rguidPersistenceSlot = guid;
			IVsWindowFrame frame;
			IVsUIShell uiShell = VisualStudioServices.VsUIShell;
			if (uiShell == null)
				return null;
			// Any frame already registered in this slot is disposed, when it supports IDisposable,
			// before a new one is created with CTW_fInitNew.
			uiShell.FindToolWindow((uint)instance, ref rguidPersistenceSlot, out frame);
			if (frame != null) {
				IDisposable disposableFrame = frame as IDisposable;
				if (disposableFrame != null)
					disposableFrame.Dispose();
			}
			int hr = uiShell.CreateToolWindow(flags, (uint)instance, windowPane, ref persistence, ref rguidPersistenceSlot, ref emptySlot, null, title, null, out frame);
			// A failing HRESULT becomes an exception here, which Show catches and logs.
			Microsoft.VisualStudio.ErrorHandler.ThrowOnFailure(hr);

			// Set the Tool Window
			window.Frame = frame;
			return frame;
		}
		/// <summary>
		/// The order matters: frame, then its automation window, then the control hosted in the
		/// shim panel, then setup and tab picture, and finally visibility and size.
		/// </summary>
		private void CreateToolWindow(Type type, string title, System.Guid guid, TransparentBitmap image, out IToolWindowPlugIn plugIn, out EnvDTE.Window window, out IVsWindowFrame frame) {
			DxToolWindow dxToolWindow;
			frame = CreateToolWindowFrame(guid, title, out dxToolWindow);
			if (frame == null)
				Log.SendWarning("Could not get IVsWindowFrame for this tool window.");
			window = CodeRush.Windows.GetWindowFromWindowFrame(frame);
			UserControl control = CreatePlugInControl(type);
			// The size is captured before Dock.Fill resizes the control to the panel.
			int pCX = control.Width;
			int pCY = control.Height;
			ToolWindowShim layoutPanel = dxToolWindow.GetControl();
			layoutPanel.Controls.Add(control);
			control.Dock = DockStyle.Fill;
			plugIn = control as IToolWindowPlugIn;
			// IToolWindowPlugInSetUp is optional; SetTabPicture returning true means the plug-in
			// set its own picture, so the class image is used only otherwise.
			IToolWindowPlugInSetUp setup = control as IToolWindowPlugInSetUp;
			bool bTabPictureSet = false;
			if (setup != null) {
				setup.Initialize(window, frame);
				bTabPictureSet = setup.SetTabPicture(window);
			} else {
				Log.SendWarning("ToolWindow does not implement IToolWindowPlugInSetUp.");
			}
			if (!bTabPictureSet && image != null)
				AssignBitmap(window, image);
			// The window is shown before the size check because ShouldSetSize returns false for an
			// invisible frame.
			window.Visible = true;
			if (ShouldSetSize(frame, new Size(pCX, pCY))) {
				window.Width = pCX;
				window.Height = pCY;
			}
		}
		private System.Drawing.Imaging.ColorPalette Get16ColorPalette() {
			using (Bitmap bmp = new Bitmap(0, 0, System.Drawing.Imaging.PixelFormat.Format4bppIndexed)) {
				System.Drawing.Imaging.ColorPalette colorPalette = bmp.Palette;
				for (int i = 0; i < colorPalette.Entries.Length; i++) {
					if (colorPalette.Entries[i] == Color.FromArgb(0, 255, 0))
						colorPalette.Entries[i] = Color.FromArgb(0, 254, 0);
				}
				return colorPalette;
			}
		}
		/// <summary>
		/// Looks only at attributes declared on the type itself, not inherited ones. Zero or two
		/// matches throw when the attribute is required and return null when it is optional.
		/// </summary>
		private object RetrieveAttribute(Type type, Type attributeType, bool optional) {
			object[] attributes = type.GetCustomAttributes(attributeType, false);
			if (attributes == null || attributes.Length != 1)
				if (!optional)
					throw new InvalidOperationException(string.Format("{0} does not have a {1}.", type.FullName, attributeType.FullName));
				else return null;
			return attributes[0];
		}
		/// <summary>
		/// Resolves the icon in order. A stored "$this.ImageIndex" that yields a shared 16x16
		/// bitmap wins. Otherwise the "$this.Image" resource is used with its back color. With no
		/// image at all, a solid 16x16 square of RGB(0,254,0) is drawn.
		/// </summary>
		private TransparentBitmap RetrieveImageFromType(Type type) {
			// Reads the resources named after the type's full name in the type's assembly.
			System.Resources.ResourceManager rm = new System.Resources.ResourceManager(type);
			IntSerializedObject imageIndex = rm.GetObject("$this.ImageIndex") as IntSerializedObject;
			if (imageIndex != null) {
				_ImageIndex = imageIndex.Value;
				TransparentBitmap tb = TransparentBitmapHelper.GetAnyBitmap16x16(imageIndex.Value, null);
				if (tb != null)
					return tb;
			}
			object imageBackColor = rm.GetObject("$this.ImageBackColor");
			Bitmap rmImage = rm.GetObject("$this.Image") as Bitmap;
			if (rmImage == null) {
				rmImage = new Bitmap(16, 16);
				_ImageBackColor = Color.FromArgb(0, 254, 0);
				using (Graphics g = Graphics.FromImage(rmImage)) {
					Brush background = new SolidBrush(_ImageBackColor);
					g.FillRectangle(background, 0, 0, 16, 16);
					background.Dispose();
				}
			} else if (imageBackColor == null && System.Drawing.Image.IsAlphaPixelFormat(rmImage.PixelFormat))
				// bmp.PixelFormat is 32bppPARGB, so we need to explicitly set the imageBackColor if not set
				imageBackColor = Color.FromArgb(0, 0, 0, 0);    // Transparent
			if (imageBackColor != null)
				_ImageBackColor = (Color)imageBackColor;
			else _ImageBackColor = Color.FromArgb(0, 254, 0);
			return new TransparentBitmap(rmImage, _ImageBackColor);
		}
		/// <summary>
		/// Each teardown step has its own try that catches only ObjectDisposedException, so one
		/// already-disposed piece does not stop the rest. The plug-in gets CleanUp, Dispose and
		/// FinalizePlugIn, in that order.
		/// </summary>
		protected override void Dispose(bool disposing) {
			{
				if (disposing) {
					try {
						if (_PlugIn != null) {
							IToolWindowPlugInSetUp setup = _PlugIn as IToolWindowPlugInSetUp;
							if (setup != null)
								setup.CleanUp();
							if (_PlugIn is IDisposable)
								(_PlugIn as IDisposable).Dispose();
							_PlugIn.FinalizePlugIn();
						}
					} catch (System.ObjectDisposedException e) {
						Log.SendException(e);
					}
					try {
						if (_MenuButton != null) {
							_MenuButton.Delete();
							_MenuButton = null;
						}
					} catch (System.ObjectDisposedException e) {
						Log.SendException(e);
					}
					try {
						if (_Frame != null) {
							IDisposable disposableFrame = _Frame as IDisposable;
							if (disposableFrame != null)
								disposableFrame.Dispose();
						}
					} catch (System.ObjectDisposedException e) {
						Log.SendException(e);
					}
					try {
						if (_VsWindow != null) {
							_VsWindow.Close(EnvDTE.vsSaveChanges.vsSaveChangesNo);
							_VsWindow = null;
						}
					} catch (System.ObjectDisposedException e) {
						Log.SendException(e);
					}
				}
			}
		}
		#region internal
		/// <summary>
		/// Returns silently when AddMenuButton is false, even for a null container.
		/// </summary>
		internal void CreateMenuButton(DevExpress.CodeRush.Menus.IMenuContainer container) {
			if (!_AddMenuButton) {
				Log.Send("!_AddMenuButton");
				return;
			}
			if (container == null)
				throw new ArgumentNullException("container");
			// Off the main thread on VS2010 and earlier, the call re-queues itself with
			// BeginInvoke and returns at once, so _MenuButton is assigned later and exceptions
			// there are only logged.
			if (SynchronizationManager.InvokeRequired && VisualStudioManager.VersionAtMost(DevExpress.ZenmeRix.Common.VisualStudioVersion.VS2010)) {
				// Calling Set_Tab_Picture and Invalidate on an IDE created off of the main VS thread will throw (.net)
				// ErrorHandler.ThrowOnFailure(IVsUIWindowFrame.Show()) will throw (vsl)
				SynchronizedInvoker invoker = delegate() {
					try {
						CreateMenuButton(container);
					} catch ( Exception e ) {
						Log.SendException(e);
					}
				};
				SynchronizationManager.BeginInvoke(invoker, null);
				return;
			}

			// An existing popup with this sub menu name is reused, so windows naming the same
			// SubMenu share one popup.
			if (_SubMenu != null && _SubMenu != string.Empty) {
				DevExpress.CodeRush.Menus.IMenuPopup lPopup = container.Find(DevExpress.CodeRush.Menus.ControlType.Popup, _SubMenu) as DevExpress.CodeRush.Menus.IMenuPopup;
				if (lPopup == null) {
					Log.Send("lPopup == null");
					lPopup = container.AddPopup();
					lPopup.Caption = _SubMenu;
					lPopup.Tag = _SubMenu;
				}
				container = lPopup;
			}
			_MenuButton = container.AddButton();
			_MenuButton.Caption = _Title;
			UpdateButtonFace();

			Log.Send("Subscribe to _MenuButton.Click");
			_MenuButton.Click += new DevExpress.CodeRush.Menus.MenuButtonClickEventHandler(ehMenuButton_Click);
		}
		/// <summary>
		/// Also repaints the plug-in control when it is a Control, even if no menu button exists.
		/// The icon style is applied only for a non-empty, valid bitmap.
		/// </summary>
		public void UpdateButtonFace() {
			if (_PlugIn is Control)
				((Control)(object)_PlugIn).Invalidate(true);
			if (_MenuButton == null)
				return;
			TransparentBitmap bmp = TransparentBitmapHelper.GetAnyBitmap16x16(ImageIndex, Image);
			if (bmp != null && !bmp.IsEmptyBitmap && bmp.IsValidBitmap) {
				_MenuButton.Style = DevExpress.CodeRush.Menus.ButtonStyle.Icon;
				_MenuButton.SetFace(bmp.Bitmap, bmp.MaskBitmap);
			}
		}
		internal bool IsProxy() {
			return _Type == null;
		}
		internal void SetType(Type type) {
			_Type = type;
		}
		internal IVsWindowFrame Frame {
			get { return _Frame; }
		}
		#endregion
		public void Hide() {
			if (_VsWindow != null)
				_VsWindow.Visible = false;
		}
		/// <summary>
		/// Handles three states: not yet created (build everything), hidden (show), visible
		/// (activate). The idle timer is paused throughout and resumed in finally, and exceptions
		/// are logged rather than rethrown.
		/// </summary>
		public void Show() {
			CodeRush.DisableIdleTimer();
			Log.SendMsg(DevExpress.CodeRush.Diagnostics.ImageTypeClass.Window, "Show: \"{0}\"", _Title);
			try {
				if (_VsWindow == null) {
					// Reading this.Type may demand-load the type of a proxy window.
					TransparentBitmap tempImage = TransparentBitmapHelper.GetAnyBitmap16x16(ImageIndex, _Image);
					CreateToolWindow(this.Type, _Title, _Guid, tempImage, out _PlugIn, out _VsWindow, out _Frame);
				} else if (!_VsWindow.Visible)
					_VsWindow.Visible = true;
				else _VsWindow.Activate();
			} catch (System.Exception e) {
				Log.SendException(e);
			} finally {
				CodeRush.ResumeIdleTimer();
			}
		}
		public System.Guid Guid {
			get { return _Guid; }
		}
		public TransparentBitmap Image {
			get { return _Image; }
		}
		[TypeConverter(typeof(DevExpress.ZenmeRix.Controls.Utils.Design.ImageCollectionImagesConverter))]
		[Browsable(false)]
		public object Images {
			get { return SharedImages.Images16x16; }
		}
		[ImageListAttribute("Images")]
		[DefaultValue(-1)]
		[Editor(typeof(DevExpress.ZenmeRix.Controls.Utils.Design.ImageIndexesEditor), typeof(System.Drawing.Design.UITypeEditor))]
		public int ImageIndex {
			get { return _ImageIndex; }
			set { _ImageIndex = value; }
		}
		public DevExpress.CodeRush.Menus.IMenuButton MenuButton {
			get { return _MenuButton; }
		}
		public IToolWindowPlugIn PlugIn {
			get { return _PlugIn; }
		}
		/// <summary>
		/// Null until the first Show has created the plug-in.
		/// </summary>
		public UserControl PlugInControl {
			get {
				if (_PlugIn == null)
					return null;
				return _PlugIn.PlugInControl;
			}
		}
		public string SubMenu {
			get { return _SubMenu; }
		}
		public string Title {
			get { return _Title; }
		}
		public bool AddMenuButton {
			get { return _AddMenuButton; }
		}
		public bool RestoreOnStartUp {
			get { return _RestoreOnStartUp; }
		}
		/// <summary>
		/// For a proxy, it asks the loader to demand-load by braced GUID, which is expected to call
		/// SetType. If _Type is still null afterwards, a DemandLoadException is thrown.
		/// </summary>
		public Type Type {
			get {
				if (IsProxy()) {
					CodeRush.LoaderEngine.Demand(DemandType.ToolWindow, _Guid.ToString("B"));
					if (_Type == null)
						throw new DemandLoadException(string.Format("Demand-loaded ToolWindow '{0}' not set on package load.", _Guid));
				}
				return _Type;
			}
		}
		/// <summary>
		/// Reports false before the window has been created; setting true creates it through Show.
		/// </summary>
		public bool Visible {
			get {
				if (_VsWindow == null)
					return false;
				return _VsWindow.Visible;
			}
			set {
				if (value)
					Show();
				else
					Hide();
			}
		}
		public EnvDTE.Window Window {
			get { return _VsWindow; }
		}
	}
}
