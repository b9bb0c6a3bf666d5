using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraBars;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using Xunit;

namespace Controls.WinForms.Tests
{
    public class FormTests
    {
        /// <summary>A check box that a test can click as the user would.</summary>
        class ClickableCheckEdit : CheckEdit
        {
            public void ClickIt() { OnClick(EventArgs.Empty); }
        }

        [Fact]
        public void TreeListShowsAddedNodeCheckBoxTogglesAndBarButtonRaisesItemClick()
        {
            using (var form = new Form { Width = 400, Height = 300 })
            {
                var top = new BarDockControl { Dock = DockStyle.Top };
                var manager = new BarManager();
                var bar = new Bar { BarName = "Tools", DockStyle = BarDockStyle.Top };
                var button = new BarButtonItem { Caption = "Run" };
                var tree = new TreeList { Dock = DockStyle.Fill };
                var check = new ClickableCheckEdit { Dock = DockStyle.Bottom };
                check.Properties.Caption = "Enabled";
                tree.Columns.Add(new TreeListColumn { Caption = "Name", FieldName = "Name", VisibleIndex = 0 });
                form.Controls.Add(tree);
                form.Controls.Add(check);
                form.Controls.Add(top);
                manager.Bars.Add(bar);
                manager.DockControls.Add(top);
                manager.Form = form;
                manager.Items.Add(button);
                bar.LinksPersistInfo.Add(new LinkPersistInfo(button));

                var painted = new List<string>();
                tree.CustomDrawNodeCell += (s, e) => painted.Add(e.CellText);
                form.Show();
                TreeListNode parent = tree.AppendNode(new object[] { "Solution" }, null);
                TreeListNode child = tree.AppendNode(new object[] { "Project" }, parent);
                tree.Refresh();
                Application.DoEvents();
                Assert.Contains("Solution", painted);
                Assert.DoesNotContain("Project", painted);
                parent.Expanded = true;
                painted.Clear();
                tree.Refresh();
                Assert.Equal(new[] { "Solution", "Project" }, painted.ToArray());
                Assert.Equal(1, tree.GetVisibleIndexByNode(child));

                int changes = 0;
                check.CheckedChanged += delegate { changes++; };
                check.ClickIt();
                Assert.True(check.Checked);
                check.ClickIt();
                Assert.False(check.Checked);
                Assert.Equal(2, changes);

                ItemClickEventArgs clicked = null;
                button.ItemClick += (s, e) => clicked = e;
                ToolStrip strip = (ToolStrip)bar.ItemLinks[0].BarControl;
                Assert.Same(top, strip.Parent);
                strip.Items[0].PerformClick();
                Assert.NotNull(clicked);
                Assert.Same(button, clicked.Item);
                Assert.Same(bar.ItemLinks[0], clicked.Link);
            }
        }
    }
}
