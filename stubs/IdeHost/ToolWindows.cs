// Stand-in for the IDE's tool windows (IVsUIShell.CreateToolWindow/FindToolWindow, the tool window's
// IVsWindowFrame and its EnvDTE.Window; the IDE can't run here): a frame holds the pane's Windows Forms
// control in a form of its own, titled with the window's caption, shown and hidden as the frame is,
// and tells the frame's view helper (IVsWindowFrameNotify) when it is shown, hidden or closed. Each
// window the run shows is reported ("Shown tool window <caption>."); it stays up until the run ends.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using EnvDTE;
using Microsoft.VisualStudio.Shell.Interop;
using IOleServiceProvider = Microsoft.VisualStudio.OLE.Interop.IServiceProvider;

namespace IdeHost
{
	public partial class VsUIShell
	{
		readonly List<ToolWindowFrame> _ToolWindows = new List<ToolWindowFrame>();
		internal TextWriter Out;
		internal IOleServiceProvider Services;

		/// <summary>
		/// Makes the frame of a tool window in its persistence slot for the pane (a pane object; the
		/// stand-in creates none from a class id), sited with the shell's services as the IDE does.
		/// </summary>
		public int CreateToolWindow(uint grfCTW, uint dwToolWindowId, object punkTool, ref Guid rclsidTool, ref Guid rguidPersistenceSlot, ref Guid rguidAutoActivate, IOleServiceProvider psp, string pszCaption, int[] pfDefaultPosition, out IVsWindowFrame ppWindowFrame)
		{
			ppWindowFrame = null;
			IVsWindowPane pane = punkTool as IVsWindowPane;
			if (pane == null)
				return HResult.E_INVALIDARG;
			pane.SetSite(Services);
			Guid slot = rguidPersistenceSlot;
			ToolWindowFrame frame = new ToolWindowFrame(this, slot, pszCaption, pane);
			_ToolWindows.RemoveAll(f => f.Slot == slot);
			_ToolWindows.Add(frame);
			ppWindowFrame = frame.Proxy;
			return 0;
		}

		/// <summary>The frame of the tool window in the slot, if one was created (the stand-in creates none on its own).</summary>
		public int FindToolWindow(uint grfFTW, ref Guid rguidPersistenceSlot, out IVsWindowFrame ppWindowFrame)
		{
			Guid slot = rguidPersistenceSlot;
			ToolWindowFrame frame = _ToolWindows.Find(f => f.Slot == slot);
			ppWindowFrame = frame == null ? null : frame.Proxy;
			return frame == null ? 1 : 0;
		}

		internal void Closed(ToolWindowFrame frame) { _ToolWindows.Remove(frame); }
	}

	/// <summary>
	/// The frame of a tool window (IVsWindowFrame): its properties, and the form that holds the
	/// pane's control while it is shown.
	/// </summary>
	public class ToolWindowFrame
	{
		const int VSFPROPID_ViewHelper = -3011;
		readonly VsUIShell _Shell;
		readonly IVsWindowPane _Pane;
		readonly Dictionary<int, object> _Properties = new Dictionary<int, object>();
		public readonly Guid Slot;
		public readonly IVsWindowFrame Proxy;
		Form _Form;
		Rectangle _Bounds = new Rectangle(0, 0, 200, 100);

		public ToolWindowFrame(VsUIShell shell, Guid slot, string caption, IVsWindowPane pane)
		{
			_Shell = shell;
			_Pane = pane;
			Slot = slot;
			Proxy = ComStandIn.Create<IVsWindowFrame>(this);
			_Properties[(int)__VSFPROPID.VSFPROPID_Type] = 2; // a tool window
			_Properties[(int)__VSFPROPID.VSFPROPID_Caption] = caption;
			_Properties[(int)__VSFPROPID.VSFPROPID_GuidPersistenceSlot] = slot;
			_Properties[(int)__VSFPROPID.VSFPROPID_FrameMode] = (int)VSFRAMEMODE.VSFM_Float;
			_Properties[(int)__VSFPROPID.VSFPROPID_ExtWindowObject] = ComStandIn.Create<Window>(new DteToolWindow(this));
		}

		public string Caption
		{
			get { return (string)_Properties[(int)__VSFPROPID.VSFPROPID_Caption]; }
			set
			{
				// A shown window retitled (the References window names what it found) is reported.
				if (Visible && value != Caption)
					_Shell.Out.WriteLine("Tool window {0} retitled {1}.", Caption, value);
				_Properties[(int)__VSFPROPID.VSFPROPID_Caption] = value;
				if (_Form != null)
					_Form.Text = value;
			}
		}

		public bool Visible { get { return _Form != null && _Form.Visible; } }

		/// <summary>The pane's Windows Forms control (the IDE hosts its window in the frame).</summary>
		public Control Control
		{
			get
			{
				Microsoft.VisualStudio.Shell.WindowPane pane = _Pane as Microsoft.VisualStudio.Shell.WindowPane;
				return pane == null ? null : pane.Window as Control;
			}
		}

		public int GetProperty(int propid, out object pvar) { return _Properties.TryGetValue(propid, out pvar) ? 0 : HResult.E_INVALIDARG; }
		public int SetProperty(int propid, object var) { _Properties[propid] = var; return 0; }

		public int IsVisible() { return Visible ? 0 : 1; }
		public int IsOnScreen(out int pfOnScreen) { pfOnScreen = Visible ? 1 : 0; return 0; }

		/// <summary>Shows the frame's form, made the first time with the pane's control in it, and reports it.</summary>
		public int Show()
		{
			if (Visible)
			{
				_Form.Activate();
				return 0;
			}
			if (_Form == null)
			{
				Control control = Control;
				if (control == null)
					return HResult.E_INVALIDARG;
				_Form = new Form { Text = Caption, ShowInTaskbar = false, StartPosition = FormStartPosition.Manual, Bounds = _Bounds, Tag = this };
				control.Dock = DockStyle.Fill;
				_Form.Controls.Add(control);
				// The user's close hides a tool window, as in the IDE.
				_Form.FormClosing += (s, e) => { if (e.CloseReason == CloseReason.UserClosing) { e.Cancel = true; Hide(); } };
			}
			_Form.Show();
			_Shell.Out.WriteLine("Shown tool window {0}.", Caption);
			if (Environment.GetEnvironmentVariable("IDEHOST_LOG") != null && Control != null && Control.Controls.Count > 0)
				Console.Error.WriteLine("Tool window {0} holds {1}.", Caption, Control.Controls[0].GetType().FullName);
			Notify(__FRAMESHOW.FRAMESHOW_WinShown);
			return 0;
		}

		public int ShowNoActivate() { return Show(); }

		public int Hide()
		{
			if (!Visible)
				return 0;
			_Form.Hide();
			Notify(__FRAMESHOW.FRAMESHOW_WinHidden);
			return 0;
		}

		/// <summary>Closes the frame: its form goes, and with it the pane's control.</summary>
		public int CloseFrame(uint grfSaveOptions)
		{
			Notify(__FRAMESHOW.FRAMESHOW_WinClosed);
			if (_Form != null)
			{
				_Form.Controls.Clear();
				_Form.Dispose();
				_Form = null;
			}
			_Pane.ClosePane();
			_Shell.Closed(this);
			return 0;
		}

		public int GetFramePos(VSSETFRAMEPOS[] pdwSFP, out Guid pguidRelativeTo, out int px, out int py, out int pcx, out int pcy)
		{
			Rectangle bounds = _Form != null ? _Form.Bounds : _Bounds;
			if (pdwSFP != null && pdwSFP.Length > 0)
				pdwSFP[0] = VSSETFRAMEPOS.SFP_fFloat;
			pguidRelativeTo = Guid.Empty;
			px = bounds.X;
			py = bounds.Y;
			pcx = bounds.Width;
			pcy = bounds.Height;
			return 0;
		}

		public int SetFramePos(VSSETFRAMEPOS dwSFP, ref Guid rguidRelativeTo, int x, int y, int cx, int cy)
		{
			_Bounds = new Rectangle(x, y, cx, cy);
			if (_Form != null)
				_Form.Bounds = _Bounds;
			return 0;
		}

		internal Size Size
		{
			get { return _Form != null ? _Form.Size : _Bounds.Size; }
			set { _Bounds.Size = value; if (_Form != null) _Form.Size = value; }
		}

		void Notify(__FRAMESHOW show)
		{
			object helper;
			if (_Properties.TryGetValue(VSFPROPID_ViewHelper, out helper) && helper is IVsWindowFrameNotify)
				((IVsWindowFrameNotify)helper).OnShow((int)show);
		}
	}

	/// <summary>A tool window as the automation model sees it (EnvDTE.Window over its frame).</summary>
	public class DteToolWindow
	{
		readonly ToolWindowFrame _Frame;

		public DteToolWindow(ToolWindowFrame frame) { _Frame = frame; }

		public string get_Caption() { return _Frame.Caption; }
		public void set_Caption(string pbstrTitle) { _Frame.Caption = pbstrTitle; }
		public bool get_Visible() { return _Frame.Visible; }
		public void set_Visible(bool pfVisible) { if (pfVisible) _Frame.Show(); else _Frame.Hide(); }
		public int get_Width() { return _Frame.Size.Width; }
		public void set_Width(int plWidth) { _Frame.Size = new Size(plWidth, _Frame.Size.Height); }
		public int get_Height() { return _Frame.Size.Height; }
		public void set_Height(int plHeight) { _Frame.Size = new Size(_Frame.Size.Width, plHeight); }
		public void Activate() { _Frame.Show(); }
		public void Close(vsSaveChanges SaveChanges) { _Frame.CloseFrame(0); }
		public bool get_AutoHides() { return false; }
		public string get_ObjectKind() { return _Frame.Slot.ToString("B").ToUpperInvariant(); }
		public string get_Kind() { return "Tool"; }
		public vsWindowType get_Type() { return vsWindowType.vsWindowTypeToolWindow; }
		public Document get_Document() { return null; }

		/// <summary>The tab's picture: the stand-in's frames have no tab, so it is not drawn.</summary>
		public void SetTabPicture(object Picture) { }
	}

	public partial class Ide
	{
		/// <summary>The shell's tool windows report what they show to the run's output.</summary>
		void AddToolWindows()
		{
			_UIShell.Out = _Out;
			_UIShell.Services = _Services;
		}
	}
}
