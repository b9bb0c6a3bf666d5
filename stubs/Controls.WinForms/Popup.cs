// Stand-in for the Windows Forms control suite that can't be had (no registry serves it): the
// popup form of the popup editors, their close-up arguments, popup placement, the skin colours
// and the focus-rectangle and theme painters, with only the members the parts call, done with
// Windows Forms and System.Drawing.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.LookAndFeel;

namespace DevExpress.ZenmeRix.Controls.XtraEditors.Popup {
	/// <summary>How a popup is closed: normally (QueryCloseUp may refuse) or at once.</summary>
	public enum PopupCloseMode { Normal, Immediate }

	/// <summary>The borderless form a popup editor shows its popup control in; it closes the popup when it loses the focus.</summary>
	public class PopupBaseForm : Form {
		readonly PopupContainerEdit ownerEdit;
		public PopupBaseForm(PopupContainerEdit ownerEdit) {
			this.ownerEdit = ownerEdit;
			FormBorderStyle = FormBorderStyle.None;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			KeyPreview = true;
		}
		public PopupContainerEdit OwnerEdit { get { return ownerEdit; } }
		protected override void OnDeactivate(EventArgs e) {
			base.OnDeactivate(e);
			if(ownerEdit != null) ownerEdit.OnPopupFormDeactivate();
		}
	}
}

namespace DevExpress.ZenmeRix.Controls.XtraEditors.Controls {
	using DevExpress.ZenmeRix.Controls.XtraEditors.Popup;

	public class CloseUpEventArgs : EventArgs {
		public CloseUpEventArgs(PopupCloseMode closeMode) { CloseMode = closeMode; }
		public PopupCloseMode CloseMode { get; private set; }
	}
	public delegate void CloseUpEventHandler(object sender, CloseUpEventArgs e);
}

namespace DevExpress.ZenmeRix.Controls.Utils {
	public static class ControlUtils {
		/// <summary>
		/// Where a popup of that size goes: at the preferred point below an editor, or above the
		/// editor's top when it would leave the bottom of the screen; moved left to stay on it.
		/// </summary>
		public static Point CalcLocation(Point preferredLocation, Point topLocation, Size size) {
			Rectangle area = Screen.FromPoint(preferredLocation).WorkingArea;
			Point result = preferredLocation;
			if(result.Y + size.Height > area.Bottom && topLocation.Y - size.Height >= area.Top)
				result.Y = topLocation.Y - size.Height;
			if(result.X + size.Width > area.Right)
				result.X = area.Right - size.Width;
			if(result.X < area.Left)
				result.X = area.Left;
			return result;
		}
	}

	/// <summary>The theme painter: whether Windows Forms paints with the system's visual styles.</summary>
	public class WXPaint {
		static readonly WXPaint painter = new WXPaint();
		public static WXPaint Painter { get { return painter; } }
		public bool ThemesEnabled { get { return Application.RenderWithVisualStyles; } }
	}
}

namespace DevExpress.ZenmeRix.Controls.Utils.Paint {
	/// <summary>The suite's painter of plain shapes.</summary>
	public class XPaint {
		static readonly XPaint graphics = new XPaint();
		public static XPaint Graphics { get { return graphics; } }
		public void DrawFocusRectangle(System.Drawing.Graphics g, Rectangle r, Color foreColor, Color backColor) {
			ControlPaint.DrawFocusRectangle(g, r, foreColor, backColor);
		}
	}
}

namespace DevExpress.ZenmeRix.Controls.Skins {
	public class SkinColor {
		public SkinColor(Color backColor) { BackColor = backColor; }
		public Color BackColor { get; private set; }
	}
	public class SkinElement {
		public SkinElement(SkinColor color) { Color = color; }
		public SkinColor Color { get; private set; }
	}
	/// <summary>The painted elements of a look and feel, by name.</summary>
	public class Skin {
		readonly Dictionary<string, SkinElement> elements = new Dictionary<string, SkinElement>();
		public SkinElement this[string name] {
			get { SkinElement element; return elements.TryGetValue(name, out element) ? element : null; }
			internal set { elements[name] = value; }
		}
	}
	/// <summary>
	/// The elements every look and feel has. Without the suite's skin files the skin is the one
	/// Windows Forms paints with: the selection is the system highlight.
	/// </summary>
	public static class CommonSkins {
		public const string SkinSelection = "Selection";
		public static Skin GetSkin(UserLookAndFeel lookAndFeel) {
			Skin skin = new Skin();
			skin[SkinSelection] = new SkinElement(new SkinColor(SystemColors.Highlight));
			return skin;
		}
	}
}
