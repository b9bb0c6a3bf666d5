/*
 * Hosts a keyboard-binding editor and a mouse-binding editor docked to fill the same area, so only
 * the visible one is seen. Callers pick which one shows through the Show and Toggle methods, and
 * reach either editor directly through the two read-only properties. Change events from each
 * editor are re-raised as this control's own KeyChanged and MouseActionChanged events.
 * LayoutControls sets a fixed size and position for both editors, then falls back to showing the
 * keyboard editor.
 */
using System.Drawing;
using System.ComponentModel;
using DevExpress.CodeRush.PlugInCore;
using System.Windows.Forms;

namespace ZenvoFen
	{
		public class BindingEditControl : ZenmeRixUserControl
		{
			KeysEditControl edKeys;
			MouseEditControl edMouse;
			private System.ComponentModel.Container components = null;
			
			public BindingEditControl()   {
				InitializeComponent();
			}

			protected override void Dispose( bool disposing ) {
				if( disposing )
				{
					if (components != null) 
					{
						components.Dispose();
					}
				}
				base.Dispose( disposing );
			}

			#region Component Designer generated code

			private void InitializeComponent() {
				this.edKeys = new KeysEditControl();
				this.edMouse = new MouseEditControl();
				this.SuspendLayout();
				// 
				// edKeys
				// 
				this.edKeys.Dock = DockStyle.Fill;
				this.edKeys.Location = new Point(0, 0);
				this.edKeys.Name = "edKeys";
				this.edKeys.Size = new Size(268, 80);
				this.edKeys.TabIndex = 0;
				this.edKeys.KeyChanged += new KeyChangedEventHandler(edKeys_KeyChanged);
				// 
				// edMouse
				// 
				this.edMouse.Dock = DockStyle.Fill;
				this.edMouse.Location = new Point(0, 0);
				this.edMouse.Name = "edMouse";
				this.edMouse.Size = new Size(268, 80);
				this.edMouse.TabIndex = 1;
				this.edMouse.MouseActionChanged += new MouseActionChangedEventHandler(edMouse_MouseActionChanged);
				// 
				// BindingEditControl
				// 
				this.Controls.Add(this.edMouse);
				this.Controls.Add(this.edKeys);
				this.Name = "BindingEditControl";
				this.Size = new Size(268, 80);
				this.ResumeLayout(false);

			}

			#endregion

			private void LayoutControls() 			{
				Size = new Size(269, 80);
				edKeys.Size = Size;
				edMouse.Size = Size;
				Point itsLoc = new Point(0, 0);
				edKeys.Location = itsLoc;
				edMouse.Location = itsLoc;
				ShowKeysControl();
			}
			public void ShowKeysControl() {
				edKeys.Visible = true;
				edMouse.Visible = false;
			}
			public void ShowMouseControl() {
				edKeys.Visible = false;
				edMouse.Visible = true;
			}
			/// <summary>
			/// Each editor is visible only when type matches it, so a BindingType other than
			/// Keyboard or Mouse hides both editors.
			/// </summary>
			public void ToggleControls(BindingType type) {
				edKeys.Visible = type == BindingType.Keyboard;
				edMouse.Visible = type == BindingType.Mouse;
			}
			public event MouseActionChangedEventHandler MouseActionChanged;
			public event KeyChangedEventHandler KeyChanged;
			/// <summary>
			/// This passes on the inner editor as sender, not this control, and does nothing when
			/// no handler is attached.
			/// </summary>
			private void edKeys_KeyChanged(object sender, KeyChangedEventArgs ea) {
				if (KeyChanged != null)
					KeyChanged(sender, ea);
			}
			private void edMouse_MouseActionChanged(object sender, MouseActionChangedEventArgs ea) {
				if (MouseActionChanged != null)
					MouseActionChanged(sender, ea);
			}
			public KeysEditControl KeysControl {
				get { return edKeys; }
			}
			public MouseEditControl MouseControl {
				get { return edMouse; }
			}
		}
	}
