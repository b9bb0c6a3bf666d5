namespace DevExpress.CodeRush.Core
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// A hint that tells what just happened and offers what can be done about it: a caption, the
    /// rows of an IActionControls, and, when CloseButtonVisible, a close button. Executing any of
    /// its action links raises ActionExecute. With HandleKeys, Escape hides it, and with
    /// NavigationEnabled the arrow keys move through its links and Enter executes the selected one.
    /// The hint services stack it at the bottom, with the shortcuts hint.
    /// </summary>
    public class ActionWindowHint : HintWindowBase
    {
        public delegate void ActionHandler(ActionLink action);

        private readonly Label _Caption;
        private readonly Label _CloseButton;
        private readonly List<ActionLink> _Links = new List<ActionLink>();
        private bool _HandleKeys = true;
        private bool _NavigationEnabled = true;

        public event ActionHandler ActionExecute;

        public ActionWindowHint(string caption, IActionControls controls)
        {
            HasBorder = true;
            BackColor = SystemColors.Info;
            AutoSize = true;
            AutoSizeMode = AutoSizeMode.GrowAndShrink;
            Padding = new Padding(4);

            TableLayoutPanel layout = new TableLayoutPanel();
            layout.AutoSize = true;
            layout.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            layout.ColumnCount = 2;
            layout.ColumnStyles.Add(new ColumnStyle());
            layout.ColumnStyles.Add(new ColumnStyle());

            _Caption = new Label();
            _Caption.AutoSize = true;
            _Caption.Text = caption;
            _Caption.Font = new Font(Font, FontStyle.Bold);
            layout.Controls.Add(_Caption, 0, 0);

            _CloseButton = new Label();
            _CloseButton.AutoSize = true;
            _CloseButton.Text = "\u00D7";
            _CloseButton.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            _CloseButton.Cursor = Cursors.Hand;
            _CloseButton.Visible = false;
            _CloseButton.Click += new EventHandler(CloseButton_Click);
            layout.Controls.Add(_CloseButton, 1, 0);

            int row = 1;
            if (controls != null)
                foreach (Control control in controls.GetControls())
                {
                    layout.Controls.Add(control, 0, row);
                    layout.SetColumnSpan(control, 2);
                    row++;
                    CollectLinks(control);
                }
            Controls.Add(layout);
        }

        void CollectLinks(Control control)
        {
            ActionLink link = control as ActionLink;
            if (link != null)
            {
                _Links.Add(link);
                link.Execute += new EventHandler(Link_Execute);
            }
            foreach (Control child in control.Controls)
                CollectLinks(child);
        }

        void Link_Execute(object sender, EventArgs e)
        {
            ActionHandler handler = ActionExecute;
            if (handler != null)
                handler((ActionLink)sender);
        }

        void CloseButton_Click(object sender, EventArgs e)
        {
            Hide();
        }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            if (_HandleKeys)
            {
                if (keyData == Keys.Escape)
                {
                    Hide();
                    return true;
                }
                if (_NavigationEnabled && _Links.Count > 0)
                {
                    int selected = _Links.FindIndex(link => link.Selected);
                    switch (keyData)
                    {
                        case Keys.Down:
                            Select(selected < 0 ? 0 : (selected + 1) % _Links.Count);
                            return true;
                        case Keys.Up:
                            Select(selected <= 0 ? _Links.Count - 1 : selected - 1);
                            return true;
                        case Keys.Enter:
                            if (selected >= 0)
                                _Links[selected].ExecuteAction();
                            return true;
                    }
                }
            }
            return base.ProcessCmdKey(ref msg, keyData);
        }

        void Select(int index)
        {
            for (int i = 0; i < _Links.Count; i++)
                _Links[i].Selected = i == index;
        }

        public bool CloseButtonVisible
        {
            get { return _CloseButton.Visible; }
            set { _CloseButton.Visible = value; }
        }
        public bool HandleKeys
        {
            get { return _HandleKeys; }
            set { _HandleKeys = value; }
        }
        public bool NavigationEnabled
        {
            get { return _NavigationEnabled; }
            set { _NavigationEnabled = value; }
        }
    }
}
