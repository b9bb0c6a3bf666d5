// Stand-in for the control suite's button view info (DevExpress.ZenmeRix.Controls.XtraEditors.ViewInfo and
// .Drawing): only the members the parts call. A simple button paints in the state its view info gives for
// the mouse and its Enabled: the one Windows Forms paints, or, where the view info says otherwise, that one.
using System;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using DevExpress.ZenmeRix.Controls.Utils.Drawing;
using DevExpress.ZenmeRix.Controls.XtraEditors.Drawing;
using DevExpress.ZenmeRix.Controls.XtraEditors.ViewInfo;

namespace DevExpress.ZenmeRix.Controls.XtraEditors.Drawing {
	/// <summary>A button being painted.</summary>
	public partial class EditorButtonObjectInfoArgs {
		public EditorButtonObjectInfoArgs(Control owner) { Owner = owner; }
		public Control Owner { get; private set; }
	}
}

namespace DevExpress.ZenmeRix.Controls.XtraEditors.ViewInfo {
	/// <summary>What a styled control paints.</summary>
	public class BaseStyleControlViewInfo {
		public BaseStyleControlViewInfo(Control owner) { Owner = owner; }
		public Control Owner { get; private set; }
	}

	public class SimpleButtonViewInfo : BaseStyleControlViewInfo {
		public SimpleButtonViewInfo(SimpleButton owner) : base(owner) { }
		/// <summary>The state the button paints in, from the one the mouse and Enabled give.</summary>
		protected virtual ObjectState CalcButtonState(EditorButtonObjectInfoArgs buttonInfo, ObjectState state) { return state; }
		internal ObjectState GetButtonState(ObjectState state) { return CalcButtonState(new EditorButtonObjectInfoArgs(Owner), state); }
	}
}

namespace DevExpress.ZenmeRix.Controls.XtraEditors {
	public partial class SimpleButton {
		BaseStyleControlViewInfo viewInfo;
		bool mouseOver, mouseDown;

		protected virtual BaseStyleControlViewInfo CreateViewInfo() { return new SimpleButtonViewInfo(this); }
		BaseStyleControlViewInfo ViewInfo { get { return viewInfo ?? (viewInfo = CreateViewInfo()); } }
		ObjectState MouseState {
			get {
				if(!Enabled) return ObjectState.Disabled;
				if(mouseDown) return ObjectState.Pressed;
				return mouseOver ? ObjectState.Hot : ObjectState.Normal;
			}
		}
		protected override void OnMouseEnter(EventArgs e) { mouseOver = true; base.OnMouseEnter(e); }
		protected override void OnMouseLeave(EventArgs e) { mouseOver = false; base.OnMouseLeave(e); }
		protected override void OnMouseDown(MouseEventArgs e) { mouseDown = e.Button == MouseButtons.Left; base.OnMouseDown(e); }
		protected override void OnMouseUp(MouseEventArgs e) { mouseDown = false; base.OnMouseUp(e); }
		protected override void OnPaint(PaintEventArgs e) {
			ObjectState state = MouseState;
			SimpleButtonViewInfo info = ViewInfo as SimpleButtonViewInfo;
			ObjectState painted = info == null ? state : info.GetButtonState(state);
			if(painted == state) {
				base.OnPaint(e);
				return;
			}
			PushButtonState pushState = painted == ObjectState.Pressed ? PushButtonState.Pressed : painted == ObjectState.Hot ? PushButtonState.Hot
				: painted == ObjectState.Disabled ? PushButtonState.Disabled : PushButtonState.Normal;
			ButtonRenderer.DrawButton(e.Graphics, ClientRectangle, Text, Font, Image, ImageRectangle(), Focused && ShowFocusCues, pushState);
		}
		System.Drawing.Rectangle ImageRectangle() {
			if(Image == null) return System.Drawing.Rectangle.Empty;
			return new System.Drawing.Rectangle((Width - Image.Width) / 2, (Height - Image.Height) / 2, Image.Width, Image.Height);
		}
	}
}
