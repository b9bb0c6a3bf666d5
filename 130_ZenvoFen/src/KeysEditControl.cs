namespace ZenvoFen
{
	using System;
	using System.Drawing;

	using DevExpress.CodeRush.Core;
	using DevExpress.ZenmeRix.Controls.XtraEditors;

	/// <summary>
	/// Control that allows the user to set a shortcut.
	/// </summary>
	public class KeysEditControl : DevExpress.CodeRush.PlugInCore.ZenmeRixUserControl
	{
		private DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit txtKey1;

		private DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit txtKey2;
		private System.Windows.Forms.Label lblKey2IsOptional;
		private System.Windows.Forms.Label lblKey1;

		private System.Windows.Forms.Label lblKey2;
		private System.Windows.Forms.Label lblKeyPlus;
		private System.Windows.Forms.ContextMenu popKey;
		private System.Windows.Forms.MenuItem itmSpecialKeys;
		private System.Windows.Forms.MenuItem itmSpecialKeyBackspace;
		private System.Windows.Forms.MenuItem itmSpecialKeyDelete;
		private System.Windows.Forms.MenuItem itmSpecialKeyTab;
		private System.Windows.Forms.MenuItem itmModifiers;
		private System.Windows.Forms.MenuItem itmModifierCtrl;
		private System.Windows.Forms.MenuItem itmModifierAlt;
		private System.Windows.Forms.MenuItem itmModifierRightAlt;
		private System.Windows.Forms.MenuItem itmModifierShift;
		private System.Windows.Forms.MenuItem itmModifierExtended;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Shortcut associated with key1.
		/// </summary>
		private Shortcut _FirstShortcut;
		/// <summary>
		/// Shortcut associated with key2.
		/// </summary>
		private Shortcut _SecondShortcut;

		/// <summary>
		/// Initializes a new instance of the <see cref="KeysEditControl"/> class.
		/// </summary>
		public KeysEditControl()
		{
			InitializeComponent();

			// Each edit box owns its own Shortcut instance for the control's whole lifetime;
			// GetCurrentShortcut picks between them by focus, so neither may be replaced with a
			// shared object.
			_FirstShortcut = new Shortcut();
			_SecondShortcut = new Shortcut();

			// Subscribes to the static EventNexus.KeyPressed, which keeps this control reachable
			// until FinalizeEvents runs in Dispose.
			InitializeEvents();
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
				// Must unsubscribe from the static event here, otherwise the global handler keeps
				// firing into a disposed control.
				FinalizeEvents();

				if (_FirstShortcut != null)
				{
					_FirstShortcut = null;
				}

				if (_SecondShortcut != null)
				{
					_SecondShortcut = null;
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
			this.txtKey1 = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
			this.popKey = new System.Windows.Forms.ContextMenu();
			this.itmSpecialKeys = new System.Windows.Forms.MenuItem();
			this.itmSpecialKeyBackspace = new System.Windows.Forms.MenuItem();
			this.itmSpecialKeyDelete = new System.Windows.Forms.MenuItem();
			this.itmSpecialKeyTab = new System.Windows.Forms.MenuItem();
			this.itmModifiers = new System.Windows.Forms.MenuItem();
			this.itmModifierCtrl = new System.Windows.Forms.MenuItem();
			this.itmModifierAlt = new System.Windows.Forms.MenuItem();
			this.itmModifierRightAlt = new System.Windows.Forms.MenuItem();
			this.itmModifierShift = new System.Windows.Forms.MenuItem();
			this.itmModifierExtended = new System.Windows.Forms.MenuItem();
			this.txtKey2 = new DevExpress.ZenmeRix.Controls.XtraEditors.TextEdit();
			this.lblKey2IsOptional = new System.Windows.Forms.Label();
			this.lblKey1 = new System.Windows.Forms.Label();
			this.lblKey2 = new System.Windows.Forms.Label();
			this.lblKeyPlus = new System.Windows.Forms.Label();
			((System.ComponentModel.ISupportInitialize)(this.txtKey1.Properties)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.txtKey2.Properties)).BeginInit();
			this.SuspendLayout();
			// 
			// txtKey1
			// 
			this.txtKey1.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.txtKey1.Location = new System.Drawing.Point(58, 5);
			this.txtKey1.Name = "txtKey1";
			this.txtKey1.Properties.ContextMenu = this.popKey;
			this.txtKey1.Size = new System.Drawing.Size(200, 19);
			this.txtKey1.TabIndex = 7;
			// 
			// popKey
			// 
			this.popKey.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																				   this.itmSpecialKeys,
																				   this.itmModifiers});
			this.popKey.Popup += new System.EventHandler(this.popKey_Popup);
			// 
			// itmSpecialKeys
			// 
			this.itmSpecialKeys.Index = 0;
			this.itmSpecialKeys.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						   this.itmSpecialKeyBackspace,
																						   this.itmSpecialKeyDelete,
																						   this.itmSpecialKeyTab});
			this.itmSpecialKeys.Text = "Special Keys";
			// 
			// itmSpecialKeyBackspace
			// 
			this.itmSpecialKeyBackspace.Index = 0;
			this.itmSpecialKeyBackspace.Text = "Backspace";
			this.itmSpecialKeyBackspace.Click += new System.EventHandler(this.itmSpecialKeyBackspace_Click);
			// 
			// itmSpecialKeyDelete
			// 
			this.itmSpecialKeyDelete.Index = 1;
			this.itmSpecialKeyDelete.Text = "Delete";
			this.itmSpecialKeyDelete.Click += new System.EventHandler(this.itmSpecialKeyDelete_Click);
			// 
			// itmSpecialKeyTab
			// 
			this.itmSpecialKeyTab.Index = 2;
			this.itmSpecialKeyTab.Text = "Tab";
			this.itmSpecialKeyTab.Click += new System.EventHandler(this.itmSpecialKeyTab_Click);
			// 
			// itmModifiers
			// 
			this.itmModifiers.Index = 1;
			this.itmModifiers.MenuItems.AddRange(new System.Windows.Forms.MenuItem[] {
																						 this.itmModifierCtrl,
																						 this.itmModifierAlt,
																						 this.itmModifierRightAlt,
																						 this.itmModifierShift,
																						 this.itmModifierExtended});
			this.itmModifiers.Text = "Modifiers";
			// 
			// itmModifierCtrl
			// 
			this.itmModifierCtrl.Index = 0;
			this.itmModifierCtrl.Text = "Ctrl";
			this.itmModifierCtrl.Click += new System.EventHandler(this.itmModifierCtrl_Click);
			// 
			// itmModifierAlt
			// 
			this.itmModifierAlt.Index = 1;
			this.itmModifierAlt.Text = "Alt";
			this.itmModifierAlt.Click += new System.EventHandler(this.itmModifierAlt_Click);
			// 
			// itmModifierRightAlt
			// 
			this.itmModifierRightAlt.Index = 2;
			this.itmModifierRightAlt.Text = "Right Alt";
			this.itmModifierRightAlt.Visible = false;
			this.itmModifierRightAlt.Click += new System.EventHandler(this.itmModifierRightAlt_Click);
			// 
			// itmModifierShift
			// 
			this.itmModifierShift.Index = 3;
			this.itmModifierShift.Text = "Shift";
			this.itmModifierShift.Click += new System.EventHandler(this.itmModifierShift_Click);
			// 
			// itmModifierExtended
			// 
			this.itmModifierExtended.Index = 4;
			this.itmModifierExtended.Text = "Extended";
			this.itmModifierExtended.Click += new System.EventHandler(this.itmModifierExtended_Click);
			// 
			// txtKey2
			// 
			this.txtKey2.Anchor = System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
			this.txtKey2.Location = new System.Drawing.Point(58, 37);
			this.txtKey2.Name = "txtKey2";
			this.txtKey2.Properties.ContextMenu = this.popKey;
			this.txtKey2.Size = new System.Drawing.Size(200, 19);
			this.txtKey2.TabIndex = 10;
			// 
			// lblKey2IsOptional
			// 
			this.lblKey2IsOptional.ForeColor = System.Drawing.SystemColors.GrayText;
			this.lblKey2IsOptional.Location = new System.Drawing.Point(22, 59);
			this.lblKey2IsOptional.Name = "lblKey2IsOptional";
			this.lblKey2IsOptional.Size = new System.Drawing.Size(172, 16);
			this.lblKey2IsOptional.TabIndex = 11;
			this.lblKey2IsOptional.Text = "(optional)";
			// 
			// lblKey1
			// 
			this.lblKey1.Location = new System.Drawing.Point(10, 9);
			this.lblKey1.Name = "lblKey1";
			this.lblKey1.Size = new System.Drawing.Size(156, 16);
			this.lblKey1.TabIndex = 6;
			this.lblKey1.Text = "Key 1:";
			// 
			// lblKey2
			// 
			this.lblKey2.Location = new System.Drawing.Point(10, 41);
			this.lblKey2.Name = "lblKey2";
			this.lblKey2.Size = new System.Drawing.Size(156, 16);
			this.lblKey2.TabIndex = 9;
			this.lblKey2.Text = "Key 2:";
			// 
			// lblKeyPlus
			// 
			this.lblKeyPlus.ForeColor = System.Drawing.SystemColors.GrayText;
			this.lblKeyPlus.Location = new System.Drawing.Point(22, 25);
			this.lblKeyPlus.Name = "lblKeyPlus";
			this.lblKeyPlus.Size = new System.Drawing.Size(148, 16);
			this.lblKeyPlus.TabIndex = 8;
			this.lblKeyPlus.Text = "+";
			// 
			// KeysEditControl
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.txtKey1,
																		  this.txtKey2,
																		  this.lblKey2IsOptional,
																		  this.lblKey1,
																		  this.lblKey2,
																		  this.lblKeyPlus});
			this.Name = "KeysEditControl";
			this.Size = new System.Drawing.Size(268, 80);
			((System.ComponentModel.ISupportInitialize)(this.txtKey1.Properties)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.txtKey2.Properties)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
		/// <summary>
		/// Initializes event handling.
		/// </summary>
		private void InitializeEvents()
		{
			DevExpress.CodeRush.Core.EventNexus.KeyPressed += new DevExpress.CodeRush.Core.KeyPressedEventHandler(events_KeyPressed);
		}

		/// <summary>
		/// Finalizes event handling.
		/// </summary>
		private void FinalizeEvents()
		{
			DevExpress.CodeRush.Core.EventNexus.KeyPressed -= new DevExpress.CodeRush.Core.KeyPressedEventHandler(events_KeyPressed);
		}

		/// <summary>
		/// Returns <see langword="true"/> if the <paramref name="aControl"/> or a peer control has input focus.
		/// </summary>
		/// <param name="aControl">The <see cref="System.Windows.Forms.Control"/> to examine for focus.</param>
		/// <returns>Returns <see langword="true"/> if the <paramref name="aControl"/> or a peer control has input focus.</returns>
		private bool IsFocused(System.Windows.Forms.Control aControl)
		{
			// A TextEdit hosts an inner editor that actually takes focus, so a child of aControl
			// being active also counts as focus on aControl.
			return (aControl != null && aControl.Focused) ||
				(ActiveControl != null && ActiveControl.Parent == aControl);
		}

		/// <summary>
		/// Shows the pressed key in aTextEdit and stores it in aShortcut, or clears both on
		/// Backspace or Delete. Returns true when the box is left empty or aShortcut is null, false
		/// only when a key was stored; the caller uses this to decide whether key 2 may be used.
		/// The key is always eaten so the editor never inserts it as text.
		/// </summary>
		private bool HandleKey(KeyPressedEventArgs ea, TextEdit aTextEdit, Shortcut aShortcut)
		{
			bool result = true;

			// Backspace and Delete clear the box instead of becoming the shortcut key; to assign
			// those keys the Special Keys menu is used.
			if (ea.IsBackspace || ea.IsDelete)
			{
				aTextEdit.Text = "";
				if (aShortcut != null)
				{
					aShortcut.Clear();
				}
			}
			else
			{
				aTextEdit.Text = ea.DisplayName;
				// Store key
				if (aShortcut != null)
				{
					aShortcut.Assign(ea);
					result = false;
				}
			}

			// Caret is moved to the end with nothing selected so the next key press replaces the
			// whole display rather than part of it.
			aTextEdit.SelectionStart = aTextEdit.Text.Length;
			aTextEdit.SelectionLength = 0;
			ea.EatKey();
			return result;
		}

		/// <summary>
		/// Returns the current <see cref="Shortcut"/> based on the input focus.
		/// </summary>
		/// <returns>Returns the current <see cref="Shortcut"/>, or null if none can be found.</returns>
		private Shortcut GetCurrentShortcut()
		{
			// Key 1 is checked first, so if both report focus the first shortcut wins.
			if (Key1HasFocus)
			{
				return _FirstShortcut;
			}
			else if (Key2HasFocus)
			{
				return _SecondShortcut;
			}
			// Null when neither edit has focus, for example when a popup menu item was clicked
			// with focus elsewhere; callers must then do nothing.
			return null;
		}

		/// <summary>
		/// Returns the enumerated index of the key in which we have focus.
		/// </summary>
		/// <returns>Enumerated index of the current key with focus.</returns>
		private ShortcutKey GetCurrentShortcutKey()
		{
			if (Key1HasFocus)
			{
				return ShortcutKey.FirstKey;
			}
			else if (Key2HasFocus)
			{
				return ShortcutKey.SecondKey;
			}
			return ShortcutKey.None;
		}

		/// <summary>
		/// Updates the current shortcut based on the state of the modifier keys.
		/// </summary>
		private void UpdateModifiers()
		{
			// Menu items act on whichever edit has focus; without one the click changes nothing
			// and raises no event.
			Shortcut shortcut = GetCurrentShortcut();
			if (shortcut == null)
			{
				return;
			}

			shortcut.Alt = itmModifierAlt.Checked;
			shortcut.Ctrl = itmModifierCtrl.Checked;
			shortcut.Shift = itmModifierShift.Checked;
			shortcut.Extended = itmModifierExtended.Checked;
			shortcut.RightSide = itmModifierRightAlt.Checked;

			// A clone is sent so handlers cannot change the shortcut this control keeps editing.
			OnKeyChanged(GetCurrentShortcutKey(), shortcut.Clone());
		}

		/// <summary>
		/// Sets the key property of a shortcut to the specified key code and key state.
		/// </summary>
		/// <param name="aKeyCode">A a <see cref="System.Windows.Forms.Keys"/> value.</param>
		/// <param name="aKeyState">A key state value.</param>
		private void SetKeyTo(int aKeyCode, int aKeyState)
		{
			// Picking a special key from the menu replaces the whole key, so all modifiers are
			// reset before the new code and state are applied.
			Shortcut shortcut = GetCurrentShortcut();
			if (shortcut == null)
			{
				return;
			}

			shortcut.Alt = false;
			shortcut.Ctrl = false;
			shortcut.Shift = false;
			shortcut.Extended = false;
			shortcut.RightSide = false;
			shortcut.KeyCode = aKeyCode;
			shortcut.KeyState = aKeyState;

			// As in UpdateModifiers, listeners receive a copy rather than the stored shortcut.
			OnKeyChanged(GetCurrentShortcutKey(), shortcut.Clone());
		}

		/// <summary>
		/// Refreshes the shortcut display text in all configured key edits.
		/// </summary>
		/// <param name="key">The <see cref="ShortcutKey"/> to set display.</param>
		/// <param name="shortcut">The <see cref="Shortcut"/> containing the new display name.</param>
		private void RefreshShortcutsText(ShortcutKey key, Shortcut shortcut)
		{
			if (shortcut == null)
			{
				return;
			}
			// For ShortcutKey.None neither box is updated.
			if (key == ShortcutKey.FirstKey)
			{
				txtKey1.Text = shortcut.DisplayName;
			}
			else if (key == ShortcutKey.SecondKey)
			{
				txtKey2.Text = shortcut.DisplayName;
			}
		}

		#region Event Handling
		public event KeyChangedEventHandler KeyChanged;

		/// <summary>
		/// Raises the <see cref="KeyChanged"/> event.
		/// </summary>
		protected void OnKeyChanged(ShortcutKey key, Shortcut shortcut)
		{
			// The box text is refreshed before listeners run, so handlers see the display already
			// matching the shortcut.
			RefreshShortcutsText(key, shortcut);

			if (KeyChanged != null)
			{
				KeyChangedEventArgs ea = new KeyChangedEventArgs();
				ea.SetValues(key, shortcut);
				KeyChanged(this, ea);
			}
		}
		#endregion

		/// <summary>
		/// Enable or disable all configured controls.
		/// </summary>
		/// <param name="enable"><see langword="true"/> to enable controls, <see langword="false"/> to disable.</param>
		public void EnableControls(bool enable)
		{
			txtKey1.Enabled = enable;
			txtKey2.Enabled = enable;
			lblKey1.Enabled = enable;
			lblKey2.Enabled = enable;
			lblKeyPlus.Enabled = enable;
			lblKey2IsOptional.Enabled = enable;
		}

		/// <summary>
		/// Enable or disable all Key2 controls.
		/// </summary>
		/// <param name="enable"><see langword="true"/> to enable controls, <see langword="false"/> to disable.</param>
		public void EnableKey2Controls(bool enable)
		{
			txtKey2.Enabled = enable;
			lblKey2.Enabled = enable;
		}

		/// <summary>
		/// Move the focus to the Key 1 edit control.
		/// </summary>
		public void FocusKey1Edit()
		{
			txtKey1.Focus();
		}

		/// <summary>
		/// Move the focus to the Key 2 edit control.
		/// </summary>
		public void FocusKey2Edit()
		{
			txtKey2.Focus();
		}

		/// <summary>
		/// Set the Key 1 edit text property.
		/// </summary>
		/// <param name="text">The new text.</param>
		public void SetKey1Text(string text)
		{
			txtKey1.Text = text;
		}

		/// <summary>
		/// Set the Key 2 edit text property.
		/// </summary>
		/// <param name="text">The new text.</param>
		public void SetKey2Text(string text)
		{
			txtKey2.Text = text;
		}

		#region Properties
		/// <summary>
		/// Gets a value indicating whether the Key 1 editor has input focus.
		/// </summary>
		/// <value><see langword="true"/> if the Key 1 editor has focus, otherwise <see langword="false"/>.</value>
		public bool Key1HasFocus
		{
			get { return txtKey1.EditorContainsFocus; }
		}

		/// <summary>
		/// Gets a value indicating whether the Key 2 editor has input focus.
		/// </summary>
		/// <value><see langword="true"/> if the Key 2 editor has focus, otherwise <see langword="false"/>.</value>
		public bool Key2HasFocus
		{
			get { return txtKey2.EditorContainsFocus; }
		}
		/// <summary>
		/// The text stored in the second key edit box
		/// </summary>
		public string Key2Text
		{
			get
			{
				string s = txtKey2.Text;
				if (s == null)
				{
					s = String.Empty;
				}
				return s;
			}
		}
		#endregion

		#region Event Handlers for the popup menu

		/// <summary>
		/// User click Ctrl Modifier in popup context menu, so modify shortcut.
		/// </summary>
		private void itmModifierCtrl_Click(object sender, EventArgs e)
		{
			// The check mark is toggled here and the whole modifier set is then copied from the
			// menu items, so popKey_Popup must have loaded them from the current shortcut first.
			itmModifierCtrl.Checked = !itmModifierCtrl.Checked;
			UpdateModifiers();
		}

		/// <summary>
		/// User click Alt Modifier in popup context menu, so modify shortcut.
		/// </summary>
		private void itmModifierAlt_Click(object sender, EventArgs e)
		{
			itmModifierAlt.Checked = !itmModifierAlt.Checked;
			UpdateModifiers();
		}

		/// <summary>
		/// User click Right Alt Modifier in popup context menu, so modify shortcut.
		/// </summary>
		private void itmModifierRightAlt_Click(object sender, EventArgs e)
		{
			itmModifierRightAlt.Checked = !itmModifierRightAlt.Checked;
			UpdateModifiers();
		}

		/// <summary>
		/// User click Shift Modifier in popup context menu, so modify shortcut.
		/// </summary>
		private void itmModifierShift_Click(object sender, EventArgs e)
		{
			itmModifierShift.Checked = !itmModifierShift.Checked;
			UpdateModifiers();
		}

		/// <summary>
		/// User click Extended Modifier in popup context menu, so modify shortcut.
		/// </summary>
		private void itmModifierExtended_Click(object sender, EventArgs e)
		{
			itmModifierExtended.Checked = !itmModifierExtended.Checked;
			UpdateModifiers();
		}

		/// <summary>
		/// User click Delete Special Key in popup context menu, so modify shortcut.
		/// </summary>
		private void itmSpecialKeyDelete_Click(object sender, EventArgs e)
		{
			// The key code is the Keys.Delete value; the second argument is passed as the key
			// state for that key.
			SetKeyTo(46, 0x1530001);
		}

		/// <summary>
		/// User click Tab Special Key in popup context menu, so modify shortcut.
		/// </summary>
		private void itmSpecialKeyTab_Click(object sender, EventArgs e)
		{
			// The key code is the Keys.Tab value, with its matching key state.
			SetKeyTo(9, 0x0F0001);
		}

		/// <summary>
		/// User click Backspace Special Key in popup context menu, so modify shortcut.
		/// </summary>
		private void itmSpecialKeyBackspace_Click(object sender, EventArgs e)
		{
			// The key code is the Keys.Back value, with its matching key state.
			SetKeyTo(8, 0x0E0001);
		}
		#endregion

		#region Event Handlers for the KeyPressed Event
		/// <summary>
		/// User key pressed.
		/// </summary>
		/// <param name="ea">Event Arguments, contains pressed key.</param>
		private void events_KeyPressed(KeyPressedEventArgs ea)
		{
			// EventNexus reports every key press in the host, so presses are ignored unless one of
			// the two edits here has focus.
			if (!IsFocused(txtKey1) && !IsFocused(txtKey2))
			{
				return;
			}

			Shortcut shortcut = GetCurrentShortcut();
			if (shortcut == null)
			{
				return;
			}

			// Keys that move input focus are left to the form
			if (ea.KeyHasSubstance && !ea.KeyShiftsInputFocus)
			{
				if (IsFocused(txtKey1))
				{
					// If the user deletes the first key, disable the second
					bool b = HandleKey(ea, txtKey1, shortcut);

					// Key 2 is only usable while key 1 holds a key: clearing key 1 disables it and
					// storing a key enables it.
					txtKey2.Enabled = !b;
					lblKey2.Enabled = !b;
				}
				else if (IsFocused(txtKey2))
				{
					HandleKey(ea, txtKey2, shortcut);
				}
			}

			// Raised even for keys skipped above (no substance or focus-moving keys), so listeners
			// may get an event with an unchanged shortcut.
			OnKeyChanged(GetCurrentShortcutKey(), shortcut.Clone());
		}
		#endregion

		/// <summary>
		/// Synchronizes the modifier menu items with the current shortcut when the popup menu opens.
		/// </summary>
		/// <param name="sender">The menu that is being opened.</param>
		/// <param name="e">The arguments associated with the event.</param>
		private void popKey_Popup(object sender, EventArgs e)
		{
			// Loads the menu check marks from the focused shortcut so the toggle handlers start
			// from the shortcut's real state rather than the last menu use.
			Shortcut shortcut = GetCurrentShortcut();
			if (shortcut == null)
			{
				return;
			}

			itmModifierAlt.Checked = shortcut.Alt;
			itmModifierCtrl.Checked = shortcut.Ctrl;
			itmModifierShift.Checked = shortcut.Shift;
			itmModifierExtended.Checked = shortcut.Extended;
			itmModifierRightAlt.Checked = shortcut.RightSide;
		}

	}
}
