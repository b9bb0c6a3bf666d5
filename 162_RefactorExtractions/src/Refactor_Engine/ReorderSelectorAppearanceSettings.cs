using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.UserControls;
using DevExpress.ZenmeRix.Controls.XtraEditors;

namespace Refactor_Engine {
    /// <summary>
    /// Options panel for the reorder selector (the selectors page shows it below the target picker's
    /// panel): two colour swatches and a fill opacity track bar edit a ReorderSelectorAppearance,
    /// which SaveOptions stores and hands to every reorder selector.
    /// </summary>
    public class ReorderSelectorAppearanceSettings : XtraUserControl {
        private ReorderSelectorAppearance _Appearance;
        private bool _UpdatingControls;
        private readonly ColorSwatch cswSelectorColor = new ColorSwatch();
        private readonly ColorSwatch cswCheckedSelectorColor = new ColorSwatch();
        private readonly TrackBarControl trbFillOpacity = new TrackBarControl();

        public ReorderSelectorAppearanceSettings() {
            TableLayoutPanel table = new TableLayoutPanel { ColumnCount = 2, RowCount = 3, Dock = DockStyle.Fill };
            AddRow(table, 0, "Selector Color:", cswSelectorColor);
            AddRow(table, 1, "Checked Selector Color:", cswCheckedSelectorColor);
            trbFillOpacity.Properties.Maximum = 255;
            AddRow(table, 2, "Fill Opacity:", trbFillOpacity);
            Controls.Add(table);
            cswSelectorColor.ColorChange += UpdateAppearance;
            cswCheckedSelectorColor.ColorChange += UpdateAppearance;
            trbFillOpacity.ValueChanged += UpdateAppearance;
        }

        static void AddRow(TableLayoutPanel table, int row, string caption, Control editor) {
            table.Controls.Add(new Label { Text = caption, AutoSize = true, TextAlign = ContentAlignment.MiddleLeft }, 0, row);
            table.Controls.Add(editor, 1, row);
        }

        private ReorderSelectorAppearance Appearance {
            get {
                if (_Appearance == null)
                    _Appearance = new ReorderSelectorAppearance();
                return _Appearance;
            }
        }

        private void UpdateControls() {
            _UpdatingControls = true;
            SelectorColor = Appearance.SelectorColor;
            CheckedSelectorColor = Appearance.CheckedSelectorColor;
            FillOpacity = Appearance.FillOpacity;
            _UpdatingControls = false;
        }

        private void UpdateAppearance(object sender, EventArgs e) {
            if (_UpdatingControls)
                return;
            Appearance.SelectorColor = SelectorColor;
            Appearance.CheckedSelectorColor = CheckedSelectorColor;
            Appearance.FillOpacity = FillOpacity;
        }

        public void LoadOptions(DecoupledStorage storage) {
            Appearance.LoadFrom(storage);
            UpdateControls();
        }

        public void SaveOptions(DecoupledStorage storage) {
            UpdateAppearance(this, EventArgs.Empty);
            Appearance.SaveTo(storage);
            SetupPickerOptions(storage);
        }

        public void ResetColors() {
            Appearance.ResetToDefaults();
            UpdateControls();
        }

        /// <summary>
        /// Applies stored settings to the reorder selectors without the options page; a null
        /// storage leaves them unchanged.
        /// </summary>
        public static void SetupPickerOptions(DecoupledStorage storage) {
            if (storage == null)
                return;
            ReorderSelectorAppearance appearance = new ReorderSelectorAppearance();
            appearance.LoadFrom(storage);
            ReorderSelector.Appearance = appearance;
        }

        public Color SelectorColor {
            get { return cswSelectorColor.Color; }
            set { cswSelectorColor.Color = value; }
        }
        public Color CheckedSelectorColor {
            get { return cswCheckedSelectorColor.Color; }
            set { cswCheckedSelectorColor.Color = value; }
        }
        public int FillOpacity {
            get { return trbFillOpacity.Value; }
            set { trbFillOpacity.Value = value; }
        }
    }
}
