/*
 * A user control that stacks a toolbar, a property grid and a description pane with a splitter
 * between the grid and the pane. Two toolbar check buttons switch the grid between categorized and
 * flat display. The constructor builds the layout and then checks the categorized button. Both
 * button handlers set ShowRootCategories from the categorized button's state.
 */
using System.ComponentModel;
using System.Drawing;
using System.Xml.Serialization;

using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;

using DevExpress.ZenmeRix.Controls.XtraVerticalGrid;

namespace DevExpress.CodeRush.UserControls
{
  public class PropertyGrid : ZenmeRixUserControlInternal {

    private DevExpress.ZenmeRix.Controls.XtraVerticalGrid.PropertyDescriptionControl propertyDescriptionControl1;
    private System.ComponentModel.IContainer components;
    private DevExpress.ZenmeRix.Controls.XtraBars.BarManager barManager1;
    private DevExpress.ZenmeRix.Controls.XtraBars.Bar bar2;
    private DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl barDockControlTop;
    private DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl barDockControlBottom;
    private DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl barDockControlLeft;
    private DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl barDockControlRight;
    private DevExpress.ZenmeRix.Controls.XtraBars.BarCheckItem btnCategorized;
    private DevExpress.ZenmeRix.Controls.XtraBars.BarCheckItem btnAlphabeticaly;
    private DevExpress.ZenmeRix.Controls.XtraEditors.SplitterControl splitterControl1;
    private PropertyGridControl propertyGridControl1;

    public PropertyGrid() {
      InitializeComponent();
      // Done after InitializeComponent, which wires the CheckedChanged handlers, so this initial
      // check reaches the grid's ShowRootCategories option.
      btnCategorized.Checked = true;
    }

    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      this.propertyGridControl1 = new DevExpress.ZenmeRix.Controls.XtraVerticalGrid.PropertyGridControl();
      this.propertyDescriptionControl1 = new DevExpress.ZenmeRix.Controls.XtraVerticalGrid.PropertyDescriptionControl();
      this.barManager1 = new DevExpress.ZenmeRix.Controls.XtraBars.BarManager(this.components);
      this.bar2 = new DevExpress.ZenmeRix.Controls.XtraBars.Bar();
      this.btnCategorized = new DevExpress.ZenmeRix.Controls.XtraBars.BarCheckItem();
      this.btnAlphabeticaly = new DevExpress.ZenmeRix.Controls.XtraBars.BarCheckItem();
      this.barDockControlTop = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
      this.barDockControlBottom = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
      this.barDockControlLeft = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
      this.barDockControlRight = new DevExpress.ZenmeRix.Controls.XtraBars.BarDockControl();
      this.splitterControl1 = new DevExpress.ZenmeRix.Controls.XtraEditors.SplitterControl();
      ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.propertyGridControl1)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.barManager1)).BeginInit();
      this.SuspendLayout();
      this.propertyGridControl1.Dock = System.Windows.Forms.DockStyle.Fill;
      this.propertyGridControl1.Location = new System.Drawing.Point(0, 24);
      this.propertyGridControl1.Name = "propertyGridControl1";
      this.propertyGridControl1.Size = new System.Drawing.Size(649, 252);
      this.propertyGridControl1.TabIndex = 0;
      this.propertyDescriptionControl1.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.propertyDescriptionControl1.Location = new System.Drawing.Point(0, 276);
      this.propertyDescriptionControl1.Name = "propertyDescriptionControl1";
      this.propertyDescriptionControl1.PropertyGrid = this.propertyGridControl1;
      this.propertyDescriptionControl1.Size = new System.Drawing.Size(649, 44);
      this.propertyDescriptionControl1.TabIndex = 1;
      this.propertyDescriptionControl1.TabStop = false;
      this.barManager1.AllowCustomization = false;
      this.barManager1.Bars.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.Bar[] {this.bar2});
      this.barManager1.DockControls.Add(this.barDockControlTop);
      this.barManager1.DockControls.Add(this.barDockControlBottom);
      this.barManager1.DockControls.Add(this.barDockControlLeft);
      this.barManager1.DockControls.Add(this.barDockControlRight);
      this.barManager1.Form = this;
      this.barManager1.Images = this.Images16x16;
      this.barManager1.Items.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.BarItem[] {this.btnCategorized,
                                                                                          this.btnAlphabeticaly});
      this.barManager1.MainMenu = this.bar2;
      this.barManager1.MaxItemId = 2;
      this.bar2.BarName = "Main menu";
      this.bar2.DockCol = 0;
      this.bar2.DockRow = 0;
      this.bar2.DockStyle = DevExpress.ZenmeRix.Controls.XtraBars.BarDockStyle.Top;
      this.bar2.LinksPersistInfo.AddRange(new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo[] {
                                                                                                      new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnCategorized),
                                                                                                      new DevExpress.ZenmeRix.Controls.XtraBars.LinkPersistInfo(this.btnAlphabeticaly)});
      this.bar2.OptionsBar.AllowQuickCustomization = false;
      this.bar2.OptionsBar.DisableClose = true;
      this.bar2.OptionsBar.DisableCustomization = true;
      this.bar2.OptionsBar.DrawDragBorder = false;
      this.bar2.OptionsBar.UseWholeRow = true;
      this.bar2.Text = "Main menu";
      this.btnCategorized.Caption = "Categorized";
      this.btnCategorized.GroupIndex = 1;
      this.btnCategorized.Hint = "Categorized";
      this.btnCategorized.Id = 0;
      this.btnCategorized.ImageIndex = 267;
      this.btnCategorized.Name = "btnCategorized";
      this.btnCategorized.CheckedChanged += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnCategorized_CheckedChanged);
      this.btnAlphabeticaly.Caption = "Alphabeticaly";
      this.btnAlphabeticaly.GroupIndex = 1;
      this.btnAlphabeticaly.Hint = "Alphabeticaly";
      this.btnAlphabeticaly.Id = 1;
      this.btnAlphabeticaly.ImageIndex = 268;
      this.btnAlphabeticaly.Name = "btnAlphabeticaly";
      this.btnAlphabeticaly.CheckedChanged += new DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventHandler(this.btnAlphabeticaly_CheckedChanged);
      this.barDockControlTop.CausesValidation = false;
      this.barDockControlTop.Dock = System.Windows.Forms.DockStyle.Top;
      this.barDockControlTop.Location = new System.Drawing.Point(0, 0);
      this.barDockControlTop.Size = new System.Drawing.Size(649, 24);
      this.barDockControlBottom.CausesValidation = false;
      this.barDockControlBottom.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.barDockControlBottom.Location = new System.Drawing.Point(0, 320);
      this.barDockControlBottom.Size = new System.Drawing.Size(649, 0);
      this.barDockControlLeft.CausesValidation = false;
      this.barDockControlLeft.Dock = System.Windows.Forms.DockStyle.Left;
      this.barDockControlLeft.Location = new System.Drawing.Point(0, 24);
      this.barDockControlLeft.Size = new System.Drawing.Size(0, 296);
      this.barDockControlRight.CausesValidation = false;
      this.barDockControlRight.Dock = System.Windows.Forms.DockStyle.Right;
      this.barDockControlRight.Location = new System.Drawing.Point(649, 24);
      this.barDockControlRight.Size = new System.Drawing.Size(0, 296);
      this.splitterControl1.Dock = System.Windows.Forms.DockStyle.Bottom;
      this.splitterControl1.Location = new System.Drawing.Point(0, 272);
      this.splitterControl1.Name = "splitterControl1";
      this.splitterControl1.Size = new System.Drawing.Size(649, 4);
      this.splitterControl1.TabIndex = 4;
      this.splitterControl1.TabStop = false;
      this.Controls.Add(this.splitterControl1);
      this.Controls.Add(this.propertyGridControl1);
      this.Controls.Add(this.propertyDescriptionControl1);
      this.Controls.Add(this.barDockControlLeft);
      this.Controls.Add(this.barDockControlRight);
      this.Controls.Add(this.barDockControlBottom);
      this.Controls.Add(this.barDockControlTop);
      this.Name = "PropertyGrid";
      this.Size = new System.Drawing.Size(649, 320);
      ((System.ComponentModel.ISupportInitialize)(this.Images16x16)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.propertyGridControl1)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.barManager1)).EndInit();
      this.ResumeLayout(false);
    }

    private void btnCategorized_CheckedChanged(object sender, DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventArgs e) {
      propertyGridControl1.OptionsView.ShowRootCategories = btnCategorized.Checked;
    }

    private void btnAlphabeticaly_CheckedChanged(object sender, DevExpress.ZenmeRix.Controls.XtraBars.ItemClickEventArgs e) {
      // Reads the categorized button rather than this one; the two buttons share GroupIndex 1, so
      // checking this button leaves the categorized button unchecked and root categories turn off.
      propertyGridControl1.OptionsView.ShowRootCategories = btnCategorized.Checked;
    }

    /// <summary>
    /// Exposes the inner grid so callers can configure it directly.
    /// </summary>
    public DevExpress.ZenmeRix.Controls.XtraVerticalGrid.PropertyGridControl PropertyGridControl {
      get { return propertyGridControl1; }
    }

  }
}
