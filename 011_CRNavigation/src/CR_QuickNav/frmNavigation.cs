using System;
using System.Collections.Generic;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.UserControls;

namespace CR_QuickNav
{
    /// <summary>
    /// The quick navigation dialog: a filter box over the list of declarations (or files) that
    /// pass the action's type, member, access and location filters and whose name matches the
    /// typed text (wildcards or the capitals of a camel-case name). Enter jumps to the focused
    /// entry, Escape drops the dialog, Up and Down move through the list.
    /// </summary>
    public class frmNavigation : Form
    {
        TextBox txtFilter;
        ListBox lstElements;
        ElementsHintForm _Hint;

        SynchronizationContext _Context;
        ElementWrapperList _Elements;
        readonly CStringFilter _StringFilter = new CStringFilter();
        LocationFilters _Location = LocationFilters.AllFiles;
        AccessFilters _Access = AccessFilters.All;
        ElementTypes _Types = ElementTypes.All;

        public frmNavigation()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            txtFilter = new TextBox();
            lstElements = new ListBox();
            SuspendLayout();
            txtFilter.Dock = DockStyle.Top;
            txtFilter.TextChanged += delegate { UpdateList(); };
            txtFilter.KeyDown += txtFilter_KeyDown;
            lstElements.Dock = DockStyle.Fill;
            lstElements.DrawMode = DrawMode.OwnerDrawFixed;
            lstElements.ItemHeight = 18;
            lstElements.IntegralHeight = false;
            lstElements.DrawItem += lstElements_DrawItem;
            lstElements.DoubleClick += delegate { AcceptQuickNav(); };
            Controls.Add(lstElements);
            Controls.Add(txtFilter);
            ClientSize = new Size(420, 320);
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            KeyPreview = true;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterScreen;
            ResumeLayout(false);
            PerformLayout();
        }

        /// <summary>
        /// Takes the list and the filters the action passed (positional: type, member, access,
        /// location; "Files" alone lists the files) and fills the list; a list still loading
        /// fills it again once loaded, on the plug-in's thread.
        /// </summary>
        public void Start(SynchronizationContext context, ElementWrapperList elements, string[] filters)
        {
            _Context = context;
            _Elements = elements;
            ReadFilters(filters);
            if (elements != null && !elements.IsLoaded)
                elements.Loaded += ehElementsLoaded;
            UpdateList();
        }

        private void ReadFilters(string[] filters)
        {
            if (filters == null)
                return;
            if (filters.Length == 1 && String.Compare(filters[0], "Files", true) == 0)
            {
                _Types = ElementTypes.SourceFile;
                return;
            }
            ElementTypes types = ElementTypes.Empty;
            for (int i = 0; i < filters.Length; i++)
            {
                if (String.IsNullOrEmpty(filters[i]))
                    continue;
                ElementTypes type;
                AccessFilters access;
                LocationFilters location;
                if (i < 2 && Enum.TryParse(filters[i], true, out type))
                    types |= type;
                else if (i == 2 && Enum.TryParse(filters[i], true, out access))
                    _Access = access;
                else if (i == 3 && Enum.TryParse(filters[i], true, out location))
                    _Location = location;
            }
            if (types != ElementTypes.Empty)
                _Types = types;
        }

        private void ehElementsLoaded(object sender, EventArgs e)
        {
            ((ElementWrapperList)sender).Loaded -= ehElementsLoaded;
            if (_Context != null)
                _Context.Post(delegate { if (!IsDisposed) UpdateList(); }, null);
            else if (IsHandleCreated)
                BeginInvoke(new MethodInvoker(UpdateList));
        }

        /// <summary>Refills the list with the entries that pass the filters, best matches first.</summary>
        private void UpdateList()
        {
            string filterText = txtFilter.Text;
            _StringFilter.Init(filterText);
            List<ElementWrapper> accepted = new List<ElementWrapper>();
            if (_Elements != null)
                foreach (ElementWrapper wrapper in _Elements)
                    if (ElementFilter.Accept(_Location, _Access, _Types, true, filterText, _StringFilter, wrapper))
                        accepted.Add(wrapper);
            accepted.Sort(new InvariantCaseElementComparer(true));
            lstElements.BeginUpdate();
            lstElements.Items.Clear();
            lstElements.Items.AddRange(accepted.ToArray());
            lstElements.EndUpdate();
            if (accepted.Count > 0)
                lstElements.SelectedIndex = 0;
        }

        private void lstElements_DrawItem(object sender, DrawItemEventArgs e)
        {
            if (e.Index < 0)
                return;
            ElementWrapper wrapper = lstElements.Items[e.Index] as ElementWrapper;
            if (wrapper == null)
                return;
            string filter = _StringFilter.CamelCaseFilter != null && _StringFilter.CamelCaseFilter.IsValid ? _StringFilter.CamelCaseFilter.UpperCaseMask : txtFilter.Text;
            wrapper.Draw(e.Graphics, e.Bounds, e.ForeColor, filter, false, (e.State & DrawItemState.Selected) != 0, txtFilter.Text.Length > 0);
        }

        private void txtFilter_KeyDown(object sender, KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Down: SelectNextItem(); break;
                case Keys.Up: SelectPreviousItem(); break;
                case Keys.Enter: AcceptQuickNav(); break;
                case Keys.Escape: CancelQuickNav(); break;
                default: return;
            }
            e.Handled = true;
        }

        private ElementWrapper ActiveElement
        {
            get { return lstElements.SelectedItem as ElementWrapper; }
        }

        public void SelectNextItem()
        {
            if (lstElements.SelectedIndex < lstElements.Items.Count - 1)
                lstElements.SelectedIndex++;
        }

        public void SelectPreviousItem()
        {
            if (lstElements.SelectedIndex > 0)
                lstElements.SelectedIndex--;
        }

        /// <summary>Shows where the focused entry lives (member, type, namespace, file) in a hint beside the list.</summary>
        public void ShowQuickPreview()
        {
            HidePreview();
            ElementWrapper wrapper = ActiveElement;
            if (wrapper == null)
                return;
            _Hint = new ElementsHintForm(wrapper);
            _Hint.ShowAt(new Point(Right, Top));
        }

        private void HidePreview()
        {
            if (_Hint == null)
                return;
            _Hint.Hide();
            _Hint.Dispose();
            _Hint = null;
        }

        public void CancelQuickNav()
        {
            HidePreview();
            Close();
        }

        /// <summary>Closes the dialog and opens the focused entry's file, with the caret on its name.</summary>
        public void AcceptQuickNav()
        {
            ElementWrapper wrapper = ActiveElement;
            CancelQuickNav();
            if (wrapper == null || String.IsNullOrEmpty(wrapper.Path))
                return;
            CodeRush.File.Activate(wrapper.Path);
            if (!wrapper.Range.IsEmpty)
                CodeRush.Caret.MoveTo(wrapper.Range.Start);
        }

        public void SetFilterString(string filterText)
        {
            txtFilter.Text = filterText;
        }
    }
}
