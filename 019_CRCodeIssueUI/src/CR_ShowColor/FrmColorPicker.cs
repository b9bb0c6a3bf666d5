using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;

namespace CR_ShowColor
{
    /// <summary>
    /// The colour picker Show Color opens on a swatch: a page per palette
    /// (TabPages: the colour's channels and hex code, the web colours, all named colours, the system colours, the colours of
    /// the active document), each list sorted as ColorChooseDialog last kept it; picking a colour makes it SelectedColor,
    /// and the page open when the form closes is kept as the last palette.
    /// </summary>
    public class FrmColorPicker : Form
    {
        readonly TabControl _Pages = new TabControl { Dock = DockStyle.Fill };
        readonly Panel _Preview = new Panel { Dock = DockStyle.Left, Width = 48, BorderStyle = BorderStyle.FixedSingle };
        readonly TextBox _Hex = new TextBox { Width = 90, Top = 8, Left = 8 };
        readonly NumericUpDown[] _Channels = new NumericUpDown[4];
        readonly ListBox _DocumentColors;
        IGetDocColors _DocColors;
        Color _SelectedColor = Color.Black;
        bool _Updating;

        public FrmColorPicker()
        {
            Text = "Choose Color";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.Manual;
            ShowInTaskbar = false;
            MinimizeBox = false;
            MaximizeBox = false;
            Size = new Size(340, 360);

            TabPage picker = AddPage(TabPages.Picker);
            string[] names = { "A", "R", "G", "B" };
            for (int i = 0; i < 4; i++)
            {
                picker.Controls.Add(new Label { Text = names[i], Left = 8, Top = 44 + i * 28, Width = 20 });
                _Channels[i] = new NumericUpDown { Minimum = 0, Maximum = 255, Left = 32, Top = 40 + i * 28, Width = 66 };
                _Channels[i].ValueChanged += delegate { if (!_Updating) SetColor(Color.FromArgb((int)_Channels[0].Value, (int)_Channels[1].Value, (int)_Channels[2].Value, (int)_Channels[3].Value)); };
                picker.Controls.Add(_Channels[i]);
            }
            _Hex.TextChanged += delegate
            {
                Color color;
                if (!_Updating && ColorHelper.GetColorValueHex(_Hex.Text, out color))
                    SetColor(color);
            };
            picker.Controls.Add(_Hex);

            AddList(TabPages.Web, KnownColors(false).Where(color => color.A == 255), () => ColorChooseDialog.LastNamedColorSortOption);
            AddList(TabPages.Named, KnownColors(false), () => ColorChooseDialog.LastNamedColorSortOption);
            AddList(TabPages.System, KnownColors(true), () => SortOption.None);
            _DocumentColors = AddList(TabPages.Document, new Color[0], () => ColorChooseDialog.LastDocColorSortOption);

            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 34 };
            Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
            buttons.Controls.Add(cancel);
            buttons.Controls.Add(ok);
            AcceptButton = ok;
            CancelButton = cancel;
            Controls.Add(_Pages);
            Controls.Add(_Preview);
            Controls.Add(buttons);
            if (!string.IsNullOrEmpty(ColorChooseDialog.LastPaletteSelected))
                SelectedPage = ColorChooseDialog.LastPaletteSelected;
            SetColor(_SelectedColor);
        }

        static IEnumerable<Color> KnownColors(bool system)
        {
            foreach (KnownColor known in Enum.GetValues(typeof(KnownColor)))
            {
                Color color = Color.FromKnownColor(known);
                if (color.IsSystemColor == system && known != KnownColor.Transparent)
                    yield return color;
            }
        }

        TabPage AddPage(TabPages page)
        {
            TabPage result = new TabPage(page.ToString()) { Name = page.ToString() };
            _Pages.TabPages.Add(result);
            return result;
        }

        ListBox AddList(TabPages page, IEnumerable<Color> colors, Func<SortOption> sortOption)
        {
            ListBox list = new ListBox { Dock = DockStyle.Fill, DrawMode = DrawMode.OwnerDrawFixed, ItemHeight = 18, Tag = sortOption };
            list.DrawItem += DrawColorItem;
            list.SelectedIndexChanged += delegate { if (!_Updating && list.SelectedItem is Color) SetColor((Color)list.SelectedItem); };
            FillList(list, colors);
            AddPage(page).Controls.Add(list);
            return list;
        }

        static void FillList(ListBox list, IEnumerable<Color> colors)
        {
            SortOption sort = ((Func<SortOption>)list.Tag)();
            list.Items.Clear();
            foreach (Color color in Sort(colors, sort))
                list.Items.Add(color);
        }

        /// <summary>The colours in the order the option names; None keeps their order.</summary>
        public static IEnumerable<Color> Sort(IEnumerable<Color> colors, SortOption option)
        {
            switch (option)
            {
                case SortOption.Name: return colors.OrderBy(GetName, StringComparer.OrdinalIgnoreCase);
                case SortOption.Hue: return colors.OrderBy(color => color.GetHue()).ThenBy(color => color.GetBrightness());
                case SortOption.Saturation: return colors.OrderBy(color => color.GetSaturation()).ThenBy(color => color.GetHue());
                case SortOption.Lightness: return colors.OrderBy(color => color.GetBrightness()).ThenBy(color => color.GetHue());
                // brightness as the eye sees it (the channels weighted)
                case SortOption.Brightness: return colors.OrderBy(color => 0.299 * color.R + 0.587 * color.G + 0.114 * color.B).ThenBy(color => color.GetHue());
                default: return colors;
            }
        }

        static string GetName(Color color)
        {
            if (color.IsNamedColor)
                return color.Name;
            return "#" + color.ToArgb().ToString("X8", CultureInfo.InvariantCulture);
        }

        void DrawColorItem(object sender, DrawItemEventArgs e)
        {
            ListBox list = (ListBox)sender;
            e.DrawBackground();
            if (e.Index < 0)
                return;
            Color color = (Color)list.Items[e.Index];
            Rectangle swatch = new Rectangle(e.Bounds.Left + 2, e.Bounds.Top + 2, 28, e.Bounds.Height - 4);
            using (Brush brush = new SolidBrush(color))
                e.Graphics.FillRectangle(brush, swatch);
            e.Graphics.DrawRectangle(SystemPens.ControlDark, swatch);
            TextRenderer.DrawText(e.Graphics, GetName(color), e.Font, new Point(swatch.Right + 6, e.Bounds.Top + 2), e.ForeColor);
        }

        void SetColor(Color color)
        {
            _SelectedColor = color;
            _Updating = true;
            try
            {
                _Preview.BackColor = Color.FromArgb(255, color);
                _Channels[0].Value = color.A;
                _Channels[1].Value = color.R;
                _Channels[2].Value = color.G;
                _Channels[3].Value = color.B;
                if (!_Hex.Focused)
                    _Hex.Text = "#" + color.ToArgb().ToString("X8", CultureInfo.InvariantCulture);
            }
            finally
            {
                _Updating = false;
            }
        }

        /// <summary>The engine that gives the colours used in the active document, listed on the Document page.</summary>
        public void SetDocColorsEngine(IGetDocColors docColors)
        {
            _DocColors = docColors;
            List<Color> colors = docColors == null ? null : docColors.GetColorsUsedInActiveDocument();
            FillList(_DocumentColors, colors == null ? new Color[0] : colors.Distinct());
        }

        public Color SelectedColor
        {
            get { return _SelectedColor; }
            set { SetColor(value); }
        }

        /// <summary>The name of the open page (a TabPages name); a name of no page leaves the page as it is.</summary>
        public string SelectedPage
        {
            get { return _Pages.SelectedTab == null ? string.Empty : _Pages.SelectedTab.Name; }
            set
            {
                foreach (TabPage page in _Pages.TabPages)
                    if (string.Equals(page.Name, value, StringComparison.OrdinalIgnoreCase))
                        _Pages.SelectedTab = page;
            }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            ColorChooseDialog.LastPaletteSelected = SelectedPage;
            base.OnFormClosed(e);
        }
    }
}
