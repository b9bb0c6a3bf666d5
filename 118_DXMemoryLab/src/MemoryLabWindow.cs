/*
 * Shows the current managed heap size and the garbage collection count for each generation in a
 * dockable tool window, and lets the user force a collection. A timer calls RefreshTotalMemory
 * every three seconds, and the window's show event also calls it at once. The hide event turns the
 * timer off, so refreshes stop while the window is hidden. The Force GC button reads four
 * radio-style check boxes to choose between a full collection and a collection of one generation.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;
using DevExpress.CodeRush.Common;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.ZenmeRix.Controls.XtraEditors;
using DevExpress.ZenmeRix.PlugInCore;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;

namespace DX_MemoryLab
{
    [Guid("395eab78-ba8b-4dd5-8c30-4993af8235b8"),
     Title("Memory Lab"),
      SubMenu("&Diagnostics")]
    public class MemoryLabWindow : ToolWindowPlugIn
    {
        private DevExpress.ZenmeRix.PlugInCore.ZenmeRixEvents events;
        private System.Windows.Forms.Timer tmrCheckMemory;
        private DevExpress.ZenmeRix.Controls.XtraEditors.GroupControl grpGarbageCollection;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbtnGen0;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbtnGen1;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbtnGen2;
        private DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton btnForceGC;
        private DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit rbnAllGens;
        private DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl panel1;
        private System.Windows.Forms.Label lblGeneration2;
        private System.Windows.Forms.Label lblGeneration1;
        private System.Windows.Forms.Label lblGeneration0;
        private System.Windows.Forms.Label lblCollectionCount;
        private System.Windows.Forms.Label lblTotalMemorySize;
        private System.Windows.Forms.Label lblTotalMemory;
        private System.ComponentModel.IContainer components;

        public MemoryLabWindow()
        {
            InitializeComponent();
        }

        #region PlugIn Control

        /// <summary>
        /// Binary unit thresholds that RefreshTotalMemory uses to choose a unit: MEGABYTE is 1024
        /// squared and GIGABYTE is 1024 cubed, and both fit in an int.
        /// </summary>
        private const int KILOBYTE = 1024;
        private const int MEGABYTE = 1048576;
        private const int GIGABYTE = 1073741824;

        public override void InitializePlugIn()
        {
            base.InitializePlugIn();
        }

        public override void FinalizePlugIn()
        {
            base.FinalizePlugIn();
        }

        public static EnvDTE.Window ShowWindow()
        {
            // Guids can be found in the attribute for a given object type
            return CodeRush.ToolWindows.Show(typeof(MemoryLabWindow).GUID);
        }

        public static EnvDTE.Window HideWindow()
        {
            // Guids can be found in the attribute for a given object type
            return CodeRush.ToolWindows.Hide(typeof(MemoryLabWindow).GUID);
        }
        #endregion

        /// <summary>
        /// The timer starts enabled here with a 3000 ms interval, so it can tick before the first
        /// WindowShow.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MemoryLabWindow));
            this.events = new DevExpress.ZenmeRix.PlugInCore.ZenmeRixEvents();
            this.components = new System.ComponentModel.Container();
            this.tmrCheckMemory = new System.Windows.Forms.Timer(this.components);
            this.grpGarbageCollection = new DevExpress.ZenmeRix.Controls.XtraEditors.GroupControl();
            this.rbnAllGens = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.btnForceGC = new DevExpress.ZenmeRix.Controls.XtraEditors.SimpleButton();
            this.rbtnGen2 = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.rbtnGen1 = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.rbtnGen0 = new DevExpress.ZenmeRix.Controls.XtraEditors.CheckEdit();
            this.panel1 = new DevExpress.ZenmeRix.Controls.XtraEditors.PanelControl();
            this.lblGeneration2 = new System.Windows.Forms.Label();
            this.lblGeneration1 = new System.Windows.Forms.Label();
            this.lblGeneration0 = new System.Windows.Forms.Label();
            this.lblCollectionCount = new System.Windows.Forms.Label();
            this.lblTotalMemorySize = new System.Windows.Forms.Label();
            this.lblTotalMemory = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.events)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpGarbageCollection)).BeginInit();
            this.grpGarbageCollection.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.rbnAllGens.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbtnGen2.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbtnGen1.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbtnGen0.Properties)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.panel1)).BeginInit();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
            this.SuspendLayout();
            // 
            // tmrCheckMemory
            // 
            this.tmrCheckMemory.Enabled = true;
            this.tmrCheckMemory.Interval = 3000;
            this.tmrCheckMemory.Tick += new System.EventHandler(this.tmrCheckMemory_Tick);
            // 
            // grpGarbageCollection
            // 
            this.grpGarbageCollection.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.grpGarbageCollection.Appearance.Options.UseBackColor = true;
            this.grpGarbageCollection.Controls.Add(this.rbnAllGens);
            this.grpGarbageCollection.Controls.Add(this.btnForceGC);
            this.grpGarbageCollection.Controls.Add(this.rbtnGen2);
            this.grpGarbageCollection.Controls.Add(this.rbtnGen1);
            this.grpGarbageCollection.Controls.Add(this.rbtnGen0);
            this.grpGarbageCollection.Dock = System.Windows.Forms.DockStyle.Top;
            this.grpGarbageCollection.Location = new System.Drawing.Point(0, 91);
            this.grpGarbageCollection.Name = "grpGarbageCollection";
            this.grpGarbageCollection.Size = new System.Drawing.Size(240, 149);
            this.grpGarbageCollection.TabIndex = 2;
            this.grpGarbageCollection.Text = "Garbage Collection";
            // 
            // rbnAllGens
            // 
            this.rbnAllGens.EditValue = true;
            this.rbnAllGens.Location = new System.Drawing.Point(6, 93);
            this.rbnAllGens.Name = "rbnAllGens";
            this.rbnAllGens.Properties.Caption = "All Generations";
            this.rbnAllGens.Properties.CheckStyle = ((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)(-1));
            this.rbnAllGens.Properties.RadioGroupIndex = 0;
            this.rbnAllGens.Size = new System.Drawing.Size(104, 18);
            this.rbnAllGens.TabIndex = 4;
            this.rbnAllGens.Tag = "";
            // 
            // btnForceGC
            // 
            this.btnForceGC.Location = new System.Drawing.Point(8, 117);
            this.btnForceGC.Name = "btnForceGC";
            this.btnForceGC.Size = new System.Drawing.Size(75, 23);
            this.btnForceGC.TabIndex = 3;
            this.btnForceGC.Text = "Force GC";
            this.btnForceGC.Click += new System.EventHandler(this.btnForceGC_Click);
            // 
            // rbtnGen2
            // 
            this.rbtnGen2.Location = new System.Drawing.Point(6, 69);
            this.rbtnGen2.Name = "rbtnGen2";
            this.rbtnGen2.Properties.Caption = "Generation 2";
            this.rbtnGen2.Properties.CheckStyle = ((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)(-1));
            this.rbtnGen2.Properties.RadioGroupIndex = 0;
            this.rbtnGen2.Size = new System.Drawing.Size(104, 18);
            this.rbtnGen2.TabIndex = 2;
            this.rbtnGen2.TabStop = false;
            this.rbtnGen2.Tag = "";
            // 
            // rbtnGen1
            // 
            this.rbtnGen1.Location = new System.Drawing.Point(6, 45);
            this.rbtnGen1.Name = "rbtnGen1";
            this.rbtnGen1.Properties.Caption = "Generation 1";
            this.rbtnGen1.Properties.CheckStyle = ((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)(-1));
            this.rbtnGen1.Properties.RadioGroupIndex = 0;
            this.rbtnGen1.Size = new System.Drawing.Size(104, 18);
            this.rbtnGen1.TabIndex = 1;
            this.rbtnGen1.TabStop = false;
            this.rbtnGen1.Tag = "";
            // 
            // rbtnGen0
            // 
            this.rbtnGen0.Location = new System.Drawing.Point(6, 21);
            this.rbtnGen0.Name = "rbtnGen0";
            this.rbtnGen0.Properties.Caption = "Generation 0";
            this.rbtnGen0.Properties.CheckStyle = ((DevExpress.ZenmeRix.Controls.XtraEditors.Controls.CheckStyles)(-1));
            this.rbtnGen0.Properties.RadioGroupIndex = 0;
            this.rbtnGen0.Size = new System.Drawing.Size(104, 18);
            this.rbtnGen0.TabIndex = 0;
            this.rbtnGen0.TabStop = false;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.lblGeneration2);
            this.panel1.Controls.Add(this.lblGeneration1);
            this.panel1.Controls.Add(this.lblGeneration0);
            this.panel1.Controls.Add(this.lblCollectionCount);
            this.panel1.Controls.Add(this.lblTotalMemorySize);
            this.panel1.Controls.Add(this.lblTotalMemory);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(240, 91);
            this.panel1.TabIndex = 3;
            // 
            // lblGeneration2
            // 
            this.lblGeneration2.AutoSize = true;
            this.lblGeneration2.BackColor = System.Drawing.Color.Transparent;
            this.lblGeneration2.Location = new System.Drawing.Point(93, 60);
            this.lblGeneration2.Name = "lblGeneration2";
            this.lblGeneration2.Size = new System.Drawing.Size(15, 13);
            this.lblGeneration2.TabIndex = 12;
            this.lblGeneration2.Text = "#";
            // 
            // lblGeneration1
            // 
            this.lblGeneration1.AutoSize = true;
            this.lblGeneration1.BackColor = System.Drawing.Color.Transparent;
            this.lblGeneration1.Location = new System.Drawing.Point(93, 47);
            this.lblGeneration1.Name = "lblGeneration1";
            this.lblGeneration1.Size = new System.Drawing.Size(15, 13);
            this.lblGeneration1.TabIndex = 11;
            this.lblGeneration1.Text = "#";
            // 
            // lblGeneration0
            // 
            this.lblGeneration0.AutoSize = true;
            this.lblGeneration0.BackColor = System.Drawing.Color.Transparent;
            this.lblGeneration0.Location = new System.Drawing.Point(93, 34);
            this.lblGeneration0.Name = "lblGeneration0";
            this.lblGeneration0.Size = new System.Drawing.Size(15, 13);
            this.lblGeneration0.TabIndex = 10;
            this.lblGeneration0.Text = "#";
            // 
            // lblCollectionCount
            // 
            this.lblCollectionCount.AutoSize = true;
            this.lblCollectionCount.BackColor = System.Drawing.Color.Transparent;
            this.lblCollectionCount.Location = new System.Drawing.Point(5, 34);
            this.lblCollectionCount.Name = "lblCollectionCount";
            this.lblCollectionCount.Size = new System.Drawing.Size(89, 13);
            this.lblCollectionCount.TabIndex = 9;
            this.lblCollectionCount.Text = "Collection Count:";
            // 
            // lblTotalMemorySize
            // 
            this.lblTotalMemorySize.AutoSize = true;
            this.lblTotalMemorySize.BackColor = System.Drawing.Color.Transparent;
            this.lblTotalMemorySize.Location = new System.Drawing.Point(93, 10);
            this.lblTotalMemorySize.Name = "lblTotalMemorySize";
            this.lblTotalMemorySize.Size = new System.Drawing.Size(15, 13);
            this.lblTotalMemorySize.TabIndex = 8;
            this.lblTotalMemorySize.Text = "#";
            // 
            // lblTotalMemory
            // 
            this.lblTotalMemory.AutoSize = true;
            this.lblTotalMemory.BackColor = System.Drawing.Color.Transparent;
            this.lblTotalMemory.Location = new System.Drawing.Point(5, 10);
            this.lblTotalMemory.Name = "lblTotalMemory";
            this.lblTotalMemory.Size = new System.Drawing.Size(76, 13);
            this.lblTotalMemory.TabIndex = 7;
            this.lblTotalMemory.Text = "Total Memory:";
            // 
            // MemoryLabWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.grpGarbageCollection);
            this.Controls.Add(this.panel1);
            this.ImageIndex = ((DevExpress.CodeRush.Core.IntSerializedObject)(resources.GetObject("$this.ImageIndex")));
            this.Name = "MemoryLabWindow";
            this.Size = new System.Drawing.Size(240, 254);
            this.WindowHide += new System.EventHandler(this.MemoryLabWindow_WindowHide);
            this.WindowShow += new System.EventHandler(this.MemoryLabWindow_WindowShow);
            ((System.ComponentModel.ISupportInitialize)(this.events)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.grpGarbageCollection)).EndInit();
            this.grpGarbageCollection.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.rbnAllGens.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbtnGen2.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbtnGen1.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.rbtnGen0.Properties)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.panel1)).EndInit();
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this)).EndInit();
            this.ResumeLayout(false);
        }

        protected override void Dispose(bool disposing)
        {
            // The timer was created inside components, so disposing the container also disposes
            // the timer.
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        private void btnForceGC_Click(object sender, System.EventArgs e)
        {
            if (rbnAllGens.Checked)
                GC.Collect();
            else {
                // All four check boxes share RadioGroupIndex 0, so at most one is checked. If none
                // of the generation boxes is checked, gen stays 0. If Generation 2 is checked,
                // GC.Collect(2) runs, which collects generations 0 through 2.
                int gen = 0;
                if (rbtnGen1.Checked)
                    gen = 1;
                else if (rbtnGen2.Checked)
                    gen = 2;
                GC.Collect(gen);
            }
        }

        private void MemoryLabWindow_WindowShow(object sender, EventArgs e)
        {
            RefreshTotalMemory();
            // The refresh runs first so the labels show current figures right away instead of
            // after the first tick.
            tmrCheckMemory.Enabled = true;
        }

        private void MemoryLabWindow_WindowHide(object sender, EventArgs e)
        {
            tmrCheckMemory.Enabled = false;
        }

        private void tmrCheckMemory_Tick(object sender, EventArgs e)
        {
            RefreshTotalMemory();
        }

        private void RefreshTotalMemory()
        {
            // Passing false means no collection runs before measuring, so the figure can include
            // garbage not yet collected. For example, 1,572,864 bytes is at least MEGABYTE but
            // below GIGABYTE, so it is divided by 1,048,576 and shown as "1.5 MB".
            long total = GC.GetTotalMemory(false);
            if (total < KILOBYTE)
                lblTotalMemorySize.Text = string.Format("{0:#,#} bytes", total);
            else if (total < MEGABYTE)
                lblTotalMemorySize.Text = string.Format("{0:#,#.#} KB", total / (float)KILOBYTE);
            else if (total < GIGABYTE)
                lblTotalMemorySize.Text = string.Format("{0:#,#.#} MB", total / (float)MEGABYTE);
            else
                lblTotalMemorySize.Text = string.Format("{0:#,#.#} GB", total / (float)GIGABYTE);

            // The counts come straight from GC.CollectionCount, and the "#,0" format prints a
            // count of zero as "0" rather than an empty string.
            lblGeneration0.Text = string.Format("generation 0 - {0:#,0}", GC.CollectionCount(0));
            lblGeneration1.Text = string.Format("generation 1 - {0:#,0}", GC.CollectionCount(1));
            lblGeneration2.Text = string.Format("generation 2 - {0:#,0}", GC.CollectionCount(2));
        }

    }
}
