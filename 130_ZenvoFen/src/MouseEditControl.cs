namespace ZenvoFen
{
	using System;
	using System.Drawing;
	using DevExpress.CodeRush.Core;

	/// <summary>
	/// Control that allows the user to define a mouse shortcut.
	/// </summary>
	public class MouseEditControl : DevExpress.CodeRush.PlugInCore.ZenmeRixUserControl
	{
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckButton btnShift;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckButton btnAlt;
		private DevExpress.ZenmeRix.Controls.XtraEditors.CheckButton btnCtrl;
		private System.Windows.Forms.Label lblMousePlus;
		private DevExpress.ZenmeRix.Controls.XtraEditors.ComboBoxEdit cmbMouseItems;
		private System.Windows.Forms.Label lblShiftKey;
		private System.Windows.Forms.Label lblMouse;
		private System.Windows.Forms.Label label1;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;

		/// <summary>
		/// Stores the shortcut defined by this edit control
		/// </summary>
		private MouseShortcut _Shortcut;

		/// <summary>
		/// Initializes a new instance of the <see cref="MouseEditControl"/> class.
		/// </summary>
		public MouseEditControl() : base()
		{
			InitializeComponent();

			// Replaced by null whenever no mouse item is selected, so code here must not assume it
			// is non-null.
			_Shortcut = new MouseShortcut();
		}

		/// <summary>
		/// Attempts to clean up any resources being used.
		/// </summary>
		/// <param name="disposing"><see langword="true"/> if managed resources should be
		/// disposed; otherwise, <see langword="false"/>.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (_Shortcut != null)
				{
					_Shortcut = null;
				}

				if (components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.btnShift = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckButton();
			this.btnAlt = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckButton();
			this.btnCtrl = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckButton();
			this.lblMousePlus = new System.Windows.Forms.Label();
			this.cmbMouseItems = new DevExpress.ZenmeRix.Controls.XtraEditors.ComboBoxEdit();
			this.lblShiftKey = new System.Windows.Forms.Label();
			this.lblMouse = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.cmbMouseItems.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// btnShift
			// 
			this.btnShift.Location = new System.Drawing.Point(184, 5);
			this.btnShift.Name = "btnShift";
			this.btnShift.Size = new System.Drawing.Size(48, 24);
			this.btnShift.TabIndex = 11;
			this.btnShift.Text = "Shift";
			this.btnShift.CheckedChanged += new System.EventHandler(this.BindingDataChanged);
			// 
			// btnAlt
			// 
			this.btnAlt.Location = new System.Drawing.Point(136, 5);
			this.btnAlt.Name = "btnAlt";
			this.btnAlt.Size = new System.Drawing.Size(48, 24);
			this.btnAlt.TabIndex = 10;
			this.btnAlt.Text = "Alt";
			this.btnAlt.CheckedChanged += new System.EventHandler(this.BindingDataChanged);
			// 
			// btnCtrl
			// 
			this.btnCtrl.Location = new System.Drawing.Point(88, 5);
			this.btnCtrl.Name = "btnCtrl";
			this.btnCtrl.Size = new System.Drawing.Size(48, 24);
			this.btnCtrl.TabIndex = 9;
			this.btnCtrl.Text = "Ctrl";
			this.btnCtrl.CheckedChanged += new System.EventHandler(this.BindingDataChanged);
			// 
			// lblMousePlus
			// 
			this.lblMousePlus.ForeColor = System.Drawing.SystemColors.GrayText;
			this.lblMousePlus.Location = new System.Drawing.Point(20, 26);
			this.lblMousePlus.Name = "lblMousePlus";
			this.lblMousePlus.Size = new System.Drawing.Size(32, 16);
			this.lblMousePlus.TabIndex = 12;
			this.lblMousePlus.Text = "+";
			// 
			// cmbMouseItems
			// 
			this.cmbMouseItems.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.cmbMouseItems.EditValue = "(select one)";
			this.cmbMouseItems.Location = new System.Drawing.Point(64, 38);
			this.cmbMouseItems.Name = "cmbMouseItems";
			this.cmbMouseItems.Properties.Buttons.AddRange(new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton[] {
																															   new DevExpress.ZenmeRix.Controls.XtraEditors.Controls.EditorButton(DevExpress.ZenmeRix.Controls.XtraEditors.Controls.ButtonPredefines.Combo)});
			this.cmbMouseItems.Properties.Items.AddRange(new object[] {
																		  "Left Click",
																		  "Middle Click",
																		  "Right Click",
																		  "Wheel Up",
																		  "Wheel Down",
																		  "Browse Forward",
																		  "Browse Back"});
			this.cmbMouseItems.Properties.SelectedIndexChanged += new System.EventHandler(this.BindingDataChanged);
			this.cmbMouseItems.Size = new System.Drawing.Size(196, 19);
			this.cmbMouseItems.TabIndex = 14;
			// 
			// lblShiftKey
			// 
			this.lblShiftKey.Location = new System.Drawing.Point(8, 10);
			this.lblShiftKey.Name = "lblShiftKey";
			this.lblShiftKey.Size = new System.Drawing.Size(76, 16);
			this.lblShiftKey.TabIndex = 8;
			this.lblShiftKey.Text = "Shift Key:";
			// 
			// lblMouse
			// 
			this.lblMouse.Location = new System.Drawing.Point(8, 42);
			this.lblMouse.Name = "lblMouse";
			this.lblMouse.Size = new System.Drawing.Size(76, 16);
			this.lblMouse.TabIndex = 13;
			this.lblMouse.Text = "Mouse:";
			// 
			// label1
			// 
			this.label1.ForeColor = System.Drawing.SystemColors.GrayText;
			this.label1.Location = new System.Drawing.Point(20, 60);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(224, 16);
			this.label1.TabIndex = 15;
			this.label1.Text = "(valid when Code Editor has focus)";
			// 
			// MouseEditControl
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.btnShift,
																		  this.btnAlt,
																		  this.btnCtrl,
																		  this.lblMousePlus,
																		  this.cmbMouseItems,
																		  this.lblShiftKey,
																		  this.lblMouse,
																		  this.label1});
			this.Name = "MouseEditControl";
			this.Size = new System.Drawing.Size(269, 80);
			((System.ComponentModel.ISupportInitialize)(this.cmbMouseItems.Properties)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Updates the stored shortcut to match the state of the controls.
		/// </summary>
		public void UpdateShortcut()
		{
			// If control has no mouse action; reset Shortcut 
			if (cmbMouseItems.SelectedIndex == -1)
			{
				// With no action chosen the stored shortcut becomes null, and MouseActionChanged
				// then carries a null shortcut.
				_Shortcut = null;
			}
			else 
			{
				if (_Shortcut == null)
				{
					// Recreated after an earlier reset to null so the modifier and action fields
					// can be copied in again.
					_Shortcut = new MouseShortcut();
				}
				_Shortcut.CtrlKeyDown = btnCtrl.Checked;
				_Shortcut.AltKeyDown = btnAlt.Checked;
				_Shortcut.ShiftKeyDown = btnShift.Checked;
				_Shortcut.MouseAction = GetMouseAction();
			}
		}

		/// <summary>
		/// Updates and returns a <see cref="MouseShortcut"/> representing the state of the controls.
		/// </summary>
		/// <returns>A <see cref="MouseShortcut"/> identical to the state of the controls.</returns>
		private MouseShortcut ShortcutFromControls()
		{
			UpdateShortcut();
			return _Shortcut;
		}

		/// <summary>
		/// Raises the <see cref="MouseActionChanged"/> event.
		/// </summary>
		private void BindingDataChanged(object sender, System.EventArgs e)
		{
			// Modifier buttons and the combo all route here, so any change refreshes the stored
			// shortcut and reports it.
			MouseShortcut shortcut = ShortcutFromControls();
			// The stored instance is passed, not a copy, so it is later changed by further edits.
			OnMouseActionChanged(shortcut);
		}

		#region Event Handling
		public event MouseActionChangedEventHandler MouseActionChanged;

		protected void OnMouseActionChanged(MouseShortcut shortcut)
		{
			if (MouseActionChanged != null)
			{
				MouseActionChangedEventArgs ea = new MouseActionChangedEventArgs();
				ea.SetValues(shortcut);
				MouseActionChanged(this, ea);
			}
		}
		#endregion

		/// <summary>
		/// Set the currently selected index of the combobox
		/// </summary>
		public void SetSelectedIndex(MouseAction action)
		{
			// Indices follow the order of items added in InitializeComponent; reordering the combo
			// items requires changing this switch and GetMouseAction together.
			switch (action)
			{
				case MouseAction.LeftClick:
					cmbMouseItems.SelectedIndex = 0;
					break;

				case MouseAction.MiddleClick:
					cmbMouseItems.SelectedIndex = 1;
					break;

				case MouseAction.RightClick:
					cmbMouseItems.SelectedIndex = 2;
					break;

				case MouseAction.WheelUp:
					cmbMouseItems.SelectedIndex = 3;
					break;

				case MouseAction.WheelDown:
					cmbMouseItems.SelectedIndex = 4;
					break;

				case MouseAction.BrowseForward:
					cmbMouseItems.SelectedIndex = 5;
					break;

				case MouseAction.BrowseBack:
					cmbMouseItems.SelectedIndex = 6;
					break;
			}
			// An action outside the listed values leaves the selection unchanged but still
			// refreshes the shortcut.
			UpdateShortcut();
		}

		/// <summary>
		/// Returns the currently selected mouse action
		/// </summary>
		public MouseAction GetMouseAction()
		{
			MouseAction result;
			switch (cmbMouseItems.SelectedIndex)
			{
				case 0:
					result = MouseAction.LeftClick;
					break;

				case 1:
					result = MouseAction.MiddleClick;
					break;

				case 2:
					result = MouseAction.RightClick;
					break;

				case 3:
					result = MouseAction.WheelUp;
					break;

				case 4:
					result = MouseAction.WheelDown;
					break;

				case 5:
					result = MouseAction.BrowseForward;
					break;

				case 6:
					result = MouseAction.BrowseBack;
					break;

				// An empty selection (index -1) also yields LeftClick; UpdateShortcut checks for
				// -1 itself before calling this.
				default:
					result = MouseAction.LeftClick;
					break;
			}
			return result;
		}

		/// <summary>
		/// Gives focus to mouse items combo box
		/// </summary>
		public void FocusMouseItemsEdit()
		{
			cmbMouseItems.Focus();
		}

		/// <summary>
		/// Enable or disable the modifier controls
		/// </summary>
		public void EnableControls(bool enable)
		{
			// Only the modifier buttons are toggled; the mouse action combo stays enabled.
			lblMousePlus.Enabled = enable;
			btnCtrl.Enabled = enable;
			btnAlt.Enabled = enable;
			btnShift.Enabled = enable;
		}

		#region Properties
		/// <summary>
		/// Value of the Alt button's Checked property
		/// </summary>
		public bool AltKeyDown
		{
			set
			{
				btnAlt.Checked = value;
				// Setting the button also raises CheckedChanged, which already updates the
				// shortcut; this call keeps it up to date regardless.
				UpdateShortcut();
			}
			get { return btnAlt.Checked; }
		}

		/// <summary>
		/// Value of the Ctrl button's Checked property
		/// </summary>
		public bool CtrlKeyDown
		{
			set
			{
				btnCtrl.Checked = value;
				UpdateShortcut();
			}
			get { return btnCtrl.Checked; }
		}

		/// <summary>
		/// Value of the Shift button's Checked property
		/// </summary>
		public bool ShiftKeyDown
		{
			set
			{
				btnShift.Checked = value;
				UpdateShortcut();
			}
			get { return btnShift.Checked; }
		}
		#endregion
	}
}
