/*
 * Keeps a named, colored, switchable list of ActionKeyInfo items, saves and loads it through
 * DecoupledStorage, and builds a WPF grid that shows each item's description and shortcut. Storage
 * uses one section for the group's own values, plus one subsection per item named from the section
 * and the item's position. Load builds a group and fills it through Add, which also tells each new
 * item its parent group. Building the grid reads header fonts from Parent and styles from the
 * window's resources, so Parent must be set before BuildWPFControl or HeaderFontSize is used.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace CR_KeyMappingsWindow
{
    /// <summary>
    /// Enumerating a group yields its items in list order, which is also the order used for saving
    /// and for rows in the grid.
    /// </summary>
    public class ActionKeyInfoGroup : IEnumerable<ActionKeyInfo>
    {
        /// <summary>
        /// The owning collection, which supplies the header font and header font size.
        /// </summary>
        private ActionKeyInfoGroupCollection _Parent;

        /// <summary>
        /// The first four keys are value names inside a group's storage section.
        /// </summary>
        private const string STR_GroupName              = "Group Name";
        private const string STR_ItemColor              = "Item Color";
        private const string STR_ItemsCount             = "Items Count";
        private const string STR_Enabled                = "Enabled";
        /// <summary>
        /// The remaining keys are window resource keys; FindResource throws if a key is not
        /// defined.
        /// </summary>
        private const string STR_DescriptionLabelStyle  = "DescriptionLabelStyle";
        private const string STR_ShortcutLabelStyle     = "ShortcutsLabelStyle";
        private const string STR_RectangleStyle         = "RectangleStyle";
        private const string STR_GroupGridStyle         = "GroupGridStyle";
        private const string STR_HeaderLabelStyle       = "HeaderLabelStyle";
        private const string STR_RecatangleToolTip      = "RecatangleToolTip";

        private string _Name;
        private System.Windows.Media.Color _Color;
        private List<ActionKeyInfo> _ActionsList;
        /// <summary>
        /// False for a newly constructed group, while Load defaults it to true when no value is
        /// stored.
        /// </summary>
        private bool _Enabled;

        /// <summary>
        /// Only reached through the public constructor, which then sets the name and creates the
        /// item list.
        /// </summary>
        private ActionKeyInfoGroup()
        {
            _Color = System.Windows.Media.Colors.Yellow;
        }

        public ActionKeyInfoGroup(string name) : this()
        {
            _Name = name;
            _ActionsList = new List<ActionKeyInfo>();
        }

        /// <summary>
        /// For example, section "Group0" with index 3 gives "Group0.3", the subsection holding the
        /// fourth item.
        /// </summary>
        private static string GetItemSectionName(string section, int index)
        {
            return String.Format("{0}.{1}", section, index);
        }

        /// <summary>
        /// The header takes row 0 and spans both columns, so item rows start at row 1. DataContext
        /// is the group, so bindings in the header style resolve against its properties.
        /// </summary>
        private void BuildHeader(Grid grid, Window parentWindow)
        {
            var label = new Label();
            label.Content    = Name;
            label.FontFamily = Converter.ToMediaFontFamily(Parent.HeaderFont.FontFamily);
            label.FontStyle  = Converter.GetMediaFontStyle(Parent.HeaderFont);
            label.FontWeight = Converter.GetMediaFontWeight(Parent.HeaderFont);
            label.Style      = (Style)parentWindow.FindResource(STR_HeaderLabelStyle);
            label.DataContext = this;
            grid.Children.Add(label);
            Grid.SetRow(label, 0);
            Grid.SetColumn(label, 0);
            Grid.SetColumnSpan(label, 2);
        }

        /// <summary>
        /// Delegates to each item; the group's own name, color and flag are left unchanged.
        /// </summary>
        public void Reset()
        {
            foreach(var actionKeyInfo in this)
            {
                actionKeyInfo.Reset();
            }
        }

        /// <summary>
        /// Returns null for null storage, an empty section, or a missing or empty group name. Items
        /// whose Create returns null are skipped, so a group can load with fewer items than the
        /// stored count.
        /// </summary>
        public static ActionKeyInfoGroup Load(DevExpress.CodeRush.Core.DecoupledStorage storage, string section)
        {
            if (storage == null || String.IsNullOrEmpty(section))
                return null;
            string groupName = storage.ReadString(section, STR_GroupName, "");
            if (String.IsNullOrEmpty(groupName))
                return null;

            // Generate new group
            var group = new ActionKeyInfoGroup(groupName);
            // Read color
            System.Drawing.Color storageGroupColor = storage.ReadColor(section, STR_ItemColor, System.Drawing.Color.Yellow);

            // Storage holds a GDI color, and WPF needs a media color.
            group.Color = Converter.ToMediaColor(storageGroupColor);
            // Read "Enabled" property
            group.Enabled = storage.ReadBoolean(section, STR_Enabled, true);
            // Get items
            int itemsCount = storage.ReadInt32(section, STR_ItemsCount, 0);
            // A missing item count reads as zero, so such a group loads with no items.
            if (itemsCount == 0)
                return group;
            for (int i = 0; i < itemsCount; i++)
            {
                string actionSection  = GetItemSectionName(section, i);
                var    info           = ActionKeyInfo.Create(storage, actionSection);
                if (info != null)
                    group.Add(info);
            }
            return group;
        }

        /// <summary>
        /// Writes nothing when storage is null or the section is empty. Item i goes to subsection
        /// "section.i", matching what Load reads back.
        /// </summary>
        public void Save(DevExpress.CodeRush.Core.DecoupledStorage storage, string section)
        {
            if (storage == null || String.IsNullOrEmpty(section))
                return;
            // Store name, color and "Enabled" properties.
            storage.WriteString (section, STR_GroupName, Name);
            storage.WriteColor  (section, STR_ItemColor, Converter.ToGdiColor(Color));
            storage.WriteBoolean(section, STR_Enabled,   _Enabled);
            // Check have items or not and store items count.
            if (_ActionsList == null)
                return;
            int itemsCount = _ActionsList.Count;
            // The count is always written, so an emptied group stores zero and its old items are not
            // read back. Load relies on it to know how many subsections to read.
            storage.WriteInt32(section, STR_ItemsCount, itemsCount);
            // Store items.
            for (int i = 0; i < itemsCount; i++)
            {
                string actionSection = GetItemSectionName(section, i);
                _ActionsList[i].Save(storage, actionSection);
            }
        }

        /// <summary>
        /// Ignores null and items already in the list (by Contains), so an item is added and
        /// parented at most once.
        /// </summary>
        public void Add(ActionKeyInfo info)
        {
            if (_ActionsList == null || info == null)
                return;
            if (!_ActionsList.Contains(info))
            {
                _ActionsList.Add(info);
                info.SetParentGroup(this);
            }
        }

        public void AddRange(IEnumerable<ActionKeyInfo> infoList)
        {
            if (_ActionsList == null || infoList == null)
                return;
            foreach (var info in infoList)
            {
                Add(info);
            }
        }

        /// <summary>
        /// Empties the list without calling SetParentGroup on the removed items.
        /// </summary>
        public void Clear()
        {
            if (_ActionsList != null)
                _ActionsList.Clear();
        }

        /// <summary>
        /// Same sequence as the generic enumerator, for non-generic callers.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            if (_ActionsList == null)
                yield break;
            foreach (var info in _ActionsList)
            {
                yield return info;
            }
        }

        /// <summary>
        /// For [A,B,C], MoveDown(B) finds index 1, removes B to give [A,C], then inserts at 2 to
        /// give [A,C,B]. The last item or an absent item is left where it is.
        /// </summary>
        public void MoveDown(ActionKeyInfo item)
        {
            if (item == null || _ActionsList == null)
                return;
            var index = _ActionsList.IndexOf(item);
            if (index < 0 || (index + 1) >= _ActionsList.Count)
                return;
            _ActionsList.Remove(item);
            ++index;
            _ActionsList.Insert(index, item);
        }

        /// <summary>
        /// For [A,B,C], MoveUp(B) finds index 1, removes B, then inserts at 0 to give [B,A,C]. The
        /// first item or an absent item is left where it is.
        /// </summary>
        public void MoveUp(ActionKeyInfo item)
        {
            if (item == null || _ActionsList == null)
                return;
            var index = _ActionsList.IndexOf(item);
            if (index <= 0)
                return;
            _ActionsList.Remove(item);
            --index;
            _ActionsList.Insert(index, item);
        }

        /// <summary>
        /// Returns null for an empty or disabled group, so callers must check for null before
        /// placing the grid.
        /// </summary>
        public Grid BuildWPFControl(KeyboardMappingWindow parentWindow)
        {
            if (_ActionsList == null || _ActionsList.Count == 0 || !Enabled)
                return null;
            Grid result = new Grid();

            // Set some application-defined style.
            result.Style = (Style)parentWindow.FindResource(STR_GroupGridStyle);

            // Add two columns for "Glyphs" and "Names"
            result.ColumnDefinitions.Add(new ColumnDefinition());
            // The first column holds the description and the second the shortcut; each item's
            // rectangle spans both.
            result.ColumnDefinitions.Add(new ColumnDefinition());
            // Add one row at start.
            result.RowDefinitions.Add(new RowDefinition());

            result.DataContext = this;

            // Create group header.
            BuildHeader(result, parentWindow);
            var nameLabelStyle = (Style)parentWindow.FindResource(STR_DescriptionLabelStyle);
            var keyLabelStyle  = (Style)parentWindow.FindResource(STR_ShortcutLabelStyle);
            var rectStyle      = (Style)parentWindow.FindResource(STR_RectangleStyle);
            var tooltipStyle   = (Style)parentWindow.FindResource(STR_RecatangleToolTip);
            // Style lookups happen once before the loop, and every row shares them.
            foreach (var info in _ActionsList)
            {
                Label nameLabel = info.GetWPFDescriptionLabel(nameLabelStyle);
                Label keyLabel  = info.GetWPFShortcutLabel(keyLabelStyle);
                Rectangle rectangle = new Rectangle();
                rectangle.Style = rectStyle;
                rectangle.DataContext = info;
                ContentControl tooltip = new ContentControl();
                // For a window 1000 units wide, the tooltip is capped at 200.
                tooltip.MaxWidth = parentWindow.Width / 5;
                tooltip.DataContext = info;
                tooltip.Style = tooltipStyle;
                rectangle.ToolTip = tooltip;

                // An item without a description label gets no row at all.
                if (nameLabel != null)
                {
                    // The current row count is the index of the next new row, and AddGridControl
                    // creates that row. The rectangle is added before the labels, so the labels
                    // draw above it in the same cell.
                    int lastRowIndex = result.RowDefinitions.Count;
                    AddGridControl(result, rectangle, 0, lastRowIndex, 2);
                    AddGridControl(result, nameLabel, 0, lastRowIndex, 1);
                    AddGridControl(result, keyLabel,  1, lastRowIndex, 1);
                }
            }
            return result;
        }

        /// <summary>
        /// Adds rows until the requested index exists. With 2 rows and row 2, one row is added,
        /// giving 3 rows and newRow 2. A row index that already exists is used as given.
        /// </summary>
        private void AddGridControl(Grid grid, UIElement control, int column, int row, int columnSpan)
        {
            int newRow = row;
            if (row >= grid.RowDefinitions.Count)
            {
                while (row >= grid.RowDefinitions.Count)
                {
                    grid.RowDefinitions.Add(new RowDefinition());
                }
                newRow = grid.RowDefinitions.Count - 1;
            }
            grid.Children.Add(control);
            Grid.SetRow(control, newRow);
            Grid.SetColumn(control, column);
            Grid.SetColumnSpan(control, columnSpan);
        }

        /// <summary>
        /// Like Clear, this does not change the removed item's parent group.
        /// </summary>
        public void Remove(ActionKeyInfo info)
        {
            if (_ActionsList == null || info == null)
                return;
            if(_ActionsList.Contains(info))
                _ActionsList.Remove(info);
        }

        /// <summary>
        /// Exposes the live list, not a copy.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public IEnumerable<ActionKeyInfo> ActionKeyInfos
        {
            get { return _ActionsList; }
        }

        [System.ComponentModel.Browsable(false)]
        public int Count
        {
            get
            {
                if (_ActionsList != null)
                    return _ActionsList.Count;
                return 0;
            }
        }

        /// <summary>
        /// True as soon as any item reports Focused; false for an empty group.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public bool IsFocused
        {
            get
            {
                foreach (ActionKeyInfo actionKeyInfo in this)
                {
                    if (actionKeyInfo.Focused)
                        return true;
                }
                return false;
            }
        }

        [System.ComponentModel.Description("Gets or sets action group name.")]
        [System.ComponentModel.Category("Action Group")]
        public string Name
        {
            get { return _Name; }
            set { _Name = value; }
        }

        [System.ComponentModel.DisplayName("Group Color")]
        [System.ComponentModel.Description("Gets or sets actions group text color.")]
        [System.ComponentModel.Category("Action Group")]
        public System.Windows.Media.Color Color
        {
            get { return _Color; }
            set { _Color = value; }
        }

        [System.ComponentModel.Category("Action Group")]
        public bool Enabled
        {
            get { return _Enabled; }
            set { _Enabled = value; }
        }

        public ActionKeyInfoGroupCollection Parent
        {
            get { return _Parent; }
            set { _Parent = value; }
        }

        /// <summary>
        /// Returns null for any index outside the list, instead of throwing.
        /// </summary>
        public ActionKeyInfo this[int index]
        {
            get
            {
                if (index < 0 || _ActionsList == null || _ActionsList.Count == 0 || index >= _ActionsList.Count)
                    return null;
                return _ActionsList[index];
            }
        }

        /// <summary>
        /// Read through Parent, so it needs Parent to be set.
        /// </summary>
        public double HeaderFontSize
        {
            get { return Parent.HeaderFontSize; }
        }

        /// <summary>
        /// Yields lazily from the live list, so changing the list during a foreach throws
        /// InvalidOperationException from List's enumerator.
        /// </summary>
        public IEnumerator<ActionKeyInfo> GetEnumerator()
        {
            if (_ActionsList == null)
                yield break;
            foreach (var info in _ActionsList)
            {
                yield return info;
            }
        }
    }
}
