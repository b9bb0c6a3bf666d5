/*
 * An options page that stacks two appearance editors in a one-column table: target picker settings
 * on row 1 and reorder selector settings on row 3, each under a bold label. Prepare and
 * options-changed events load both editors from the same storage. Commit saves both to that
 * storage, then refreshes the active picker so it redraws with the new look. Two static loaders
 * open the page storage, hand it to each settings type's static SetupPickerOptions, and dispose it
 * afterwards.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;

namespace Refactor_Engine {
	public class OptSelectors : OptionsPage {
		private System.Windows.Forms.Label lblPickerAppearance;
		private System.Windows.Forms.Label lblReorderSelectorAppearance;
		private TargetPickerAppearanceSettings psPicker;
		private ReorderSelectorAppearanceSettings ssReorderSelector;
		private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;

		private System.ComponentModel.Container components = null;

		public OptSelectors() {
			InitializeComponent();
		}

		protected override void Initialize() {
			base.Initialize();
		}

		public static string GetCategory() { return "Editor\\Refactoring"; }
		public static string GetPageName() { return "Selectors"; }
		public static DecoupledStorage Storage { get { return CodeRush.Options.GetStorage(GetCategory(), GetPageName()); } }
		public override string Category { get { return GetCategory(); } }
		public override string PageName { get { return GetPageName(); } }

		private void InitializeComponent() {
			this.lblPickerAppearance = new System.Windows.Forms.Label();
			this.lblReorderSelectorAppearance = new System.Windows.Forms.Label();
			this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
			this.ssReorderSelector = new Refactor_Engine.ReorderSelectorAppearanceSettings();
			this.psPicker = new Refactor_Engine.TargetPickerAppearanceSettings();
			this.tableLayoutPanel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.SuspendLayout();
			// 
			// lblPickerAppearance
			// 
			this.lblPickerAppearance.AutoSize = true;
			this.lblPickerAppearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.lblPickerAppearance.Location = new System.Drawing.Point(3, 4);
			this.lblPickerAppearance.Margin = new System.Windows.Forms.Padding(3, 4, 3, 4);
			this.lblPickerAppearance.Name = "lblPickerAppearance";
			this.lblPickerAppearance.Size = new System.Drawing.Size(155, 13);
			this.lblPickerAppearance.TabIndex = 8;
			this.lblPickerAppearance.Text = "Target Picker appearance";
			this.lblPickerAppearance.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// lblReorderSelectorAppearance
			// 
			this.lblReorderSelectorAppearance.AutoSize = true;
			this.lblReorderSelectorAppearance.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.lblReorderSelectorAppearance.Location = new System.Drawing.Point(3, 236);
			this.lblReorderSelectorAppearance.Margin = new System.Windows.Forms.Padding(3, 20, 3, 4);
			this.lblReorderSelectorAppearance.Name = "lblReorderSelectorAppearance";
			this.lblReorderSelectorAppearance.Size = new System.Drawing.Size(174, 13);
			this.lblReorderSelectorAppearance.TabIndex = 9;
			this.lblReorderSelectorAppearance.Text = "Reorder Selector appearance";
			this.lblReorderSelectorAppearance.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// tableLayoutPanel1
			// 
			this.tableLayoutPanel1.ColumnCount = 1;
			this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
			this.tableLayoutPanel1.Controls.Add(this.lblPickerAppearance, 0, 0);
			this.tableLayoutPanel1.Controls.Add(this.ssReorderSelector, 0, 3);
			this.tableLayoutPanel1.Controls.Add(this.psPicker, 0, 1);
			this.tableLayoutPanel1.Controls.Add(this.lblReorderSelectorAppearance, 0, 2);
			this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
			this.tableLayoutPanel1.Name = "tableLayoutPanel1";
			this.tableLayoutPanel1.RowCount = 4;
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
			this.tableLayoutPanel1.Size = new System.Drawing.Size(618, 591);
			this.tableLayoutPanel1.TabIndex = 11;
			// 
			// ssReorderSelector
			// 
			this.ssReorderSelector.AutoSize = true;
			this.ssReorderSelector.CheckedSelectorColor = System.Drawing.Color.Red;
			this.ssReorderSelector.Dock = System.Windows.Forms.DockStyle.Fill;
			this.ssReorderSelector.FillOpacity = 0;
			this.ssReorderSelector.Location = new System.Drawing.Point(3, 256);
			this.ssReorderSelector.Name = "ssReorderSelector";
			this.ssReorderSelector.SelectorColor = System.Drawing.Color.Red;
			this.ssReorderSelector.Size = new System.Drawing.Size(612, 332);
			this.ssReorderSelector.TabIndex = 10;
			// 
			// psPicker
			// 
			this.psPicker.Dock = System.Windows.Forms.DockStyle.Fill;
			this.psPicker.FillColor = System.Drawing.Color.LightCoral;
			this.psPicker.FillOpacity = 100;
			this.psPicker.LineColor = System.Drawing.Color.Red;
			this.psPicker.Location = new System.Drawing.Point(3, 24);
			this.psPicker.Name = "psPicker";
			this.psPicker.Size = new System.Drawing.Size(612, 189);
			this.psPicker.TabIndex = 7;
			// 
			// OptSelectors
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(7F, 16F);
			this.Controls.Add(this.tableLayoutPanel1);
			this.Name = "OptSelectors";
			this.CommitChanges += new DevExpress.CodeRush.Core.OptionsPage.CommitChangesEventHandler(this.OptSelectors_CommitChanges);
			this.PreparePage += new DevExpress.CodeRush.Core.OptionsPage.PreparePageEventHandler(this.OptSelectors_PreparePage);
			this.RestoreDefaults += new DevExpress.CodeRush.Core.OptionsPage.RestoreDefaultsEventHandler(this.OptSelectors_RestoreDefaults);
			this.tableLayoutPanel1.ResumeLayout(false);
			this.tableLayoutPanel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
			this.ResumeLayout(false);

		}

		protected override void Dispose( bool disposing ) {
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// ActivePicker is only touched when PickerIsActive reports a picker, so commits with no
		/// picker showing do nothing here.
		/// </summary>
		private void RefreshActivePicker() {
			if (CodeRush.Refactoring.PickerIsActive)
				CodeRush.Refactoring.ActivePicker.Refresh();
		}

		public static void LoadTargetPickerOptions() {
			// The using block disposes the storage once SetupPickerOptions returns.
			using (DecoupledStorage storage = Storage) {
				TargetPickerAppearanceSettings.SetupPickerOptions(storage);
			}
		}

		public static void LoadReorderSelectorOptions() {
			using (DecoupledStorage storage = Storage) {
				ReorderSelectorAppearanceSettings.SetupPickerOptions(storage);
			}
		}

		/// <summary>
		/// Both editors read from the one storage passed with the event.
		/// </summary>
		private void Reload(OptionsPageStorageEventArgs ea) {
			psPicker.LoadOptions(ea.Storage);
			ssReorderSelector.LoadOptions(ea.Storage);
		}

		protected override void HandleOptionsChanged(OptionsPageStorageEventArgs ea) {
			Reload(ea);
		}
		
		/// <summary>
		/// Only the editors' colors are reset; the stored settings change on the next commit.
		/// </summary>
		private void OptSelectors_RestoreDefaults(object sender, DevExpress.CodeRush.Core.OptionsPageEventArgs ea) {
			psPicker.ResetColors();
			ssReorderSelector.ResetColors();
		}

		private void OptSelectors_PreparePage(object sender, DevExpress.CodeRush.Core.OptionsPageStorageEventArgs ea) {
			Reload(ea);
		}

		private void OptSelectors_CommitChanges(object sender, DevExpress.CodeRush.Core.OptionsPageStorageEventArgs ea) {
			psPicker.SaveOptions(ea.Storage);
			ssReorderSelector.SaveOptions(ea.Storage);
			// Runs after both saves so the visible picker redraws with the just-saved settings.
			RefreshActivePicker();
		}
	}
}
