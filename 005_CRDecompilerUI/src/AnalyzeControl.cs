/*
 * A WinForms panel showing analysis results in a DevExpress tree list. AddElement has Analyzer
 * wrap a tree node's metadata in an analyzed node and appends it as a root row. Each row's
 * children are loaded only when it is first expanded. Double-clicking a member row asks the
 * initiator given to Show to select its metadata. Delete removes root rows, and the panel's close
 * button hides the control.
 */
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.ZenmeRix.Controls.XtraTreeList;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Columns;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;
using DevExpress.ZenmeRix.MetaData;
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Parser;

namespace CR_DecompilerUI {
	internal class AnalyzeControl : UserControl {
		IAnalyzeInitiator _Initiator;
		private System.ComponentModel.IContainer components;
		private TreeList tlElements;
		private TreeListColumn tlcElements;
		private PanelControl panelControl1;

		public AnalyzeControl() {
			InitializeComponent();
			// Rows pick their state image from this list by each node's ImageIndex.
			tlElements.StateImageList = IconHelper.CreateImageList();
		}

		/// <summary>
		/// A DetailsTreeNode tag loads its children before returning them, and an IAnalyzedNode tag
		/// returns its children as they are. Any other tag yields null.
		/// </summary>
		IEnumerable<TreeNode> GetChildren(TreeListNode parentNode) {
			var detailsTreeNode = parentNode.Tag as DetailsTreeNode;
			if (detailsTreeNode != null) {
				detailsTreeNode.LoadChildren();
				return detailsTreeNode.Children;
			}

			var analyzedNode = parentNode.Tag as IAnalyzedNode;
			if (analyzedNode != null) {
				return analyzedNode.Children;
			}

			return null;
		}

		public void AddElement(TreeNode node) {
			if (node == null)
				return;
			IMetaDataInfo info = node.Info;
			if (info == null)
				return;
			IAnalyzedNode analyzedNode = Analyzer.CreateAnalyzedNode(info, node, _Initiator);
			if (analyzedNode == null)
				return;
			TreeListNode treeNode = tlElements.AppendNode(new object[] { analyzedNode.Name }, null);
			treeNode.StateImageIndex = analyzedNode.ImageIndex;
			treeNode.Tag = analyzedNode;
			// Setting HasChildren shows an expand button before any child exists, so BeforeExpand
			// can fill the children on demand.
			treeNode.HasChildren = true;
		}

		public void Show(IAnalyzeInitiator initiator) {
			// AddElement passes the current initiator to Analyzer, so an initiator set here
			// reaches only nodes added afterward.
			_Initiator = initiator;
			this.Show();
		}

		public void Clear() {
			foreach (TreeListNode node in tlElements.Nodes) {
				if (node == null)
					continue;
				// A root whose tag is a TreeNode is cleared before all rows are dropped.
				var treeNode = node.Tag as TreeNode;
				if (treeNode != null) {
					treeNode.Clear();
					treeNode = null;
				}
			}
			tlElements.ClearNodes();
		}

		private void tlElements_BeforeExpand(object sender, BeforeExpandEventArgs e) {
			TreeListNode parentNode = e.Node;
			if (parentNode == null)
				return;
			// Child rows mean this node was expanded before, and returning here keeps its children
			// from being appended twice.
			if (parentNode.Nodes != null && parentNode.Nodes.Count > 0) {
				return;
			}

			IEnumerable<TreeNode> children = GetChildren(parentNode);
			tlElements.BeginUnboundLoad();
			foreach (TreeNode child in children) {
				TreeListNode childNode = tlElements.AppendNode(new object[] { child.Name }, parentNode);
				childNode.StateImageIndex = child.ImageIndex;
				childNode.Tag = child;
				childNode.HasChildren = true;
			}
			tlElements.EndUnboundLoad();
		}

		private void tlElements_DoubleClick(object sender, EventArgs e) {
			TreeListNode focusedNode = tlElements.FocusedNode;
			if (focusedNode == null)
				return;
			var memberNode = focusedNode.Tag as AnalyzedMemberNode;
			if (memberNode == null)
				return;
			if (_Initiator != null && memberNode != null)
				_Initiator.SelectObject(memberNode.Info);
		}

		private void panelControl1_CloseButtonClicked(object sender, EventArgs e) {
			this.Hide();
		}

		private void tlElements_KeyDown(object sender, KeyEventArgs e) {
			if (e.KeyCode == Keys.Delete) {
				TreeListNode focusedNode = tlElements.FocusedNode;
				// Only root rows can be deleted, and a focused child row is left alone.
				if (focusedNode == null || focusedNode.ParentNode != null)
					return;
				tlElements.Nodes.Remove(focusedNode);
			}
		}

		protected override void Dispose(bool disposing) {
			if (disposing && components != null) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent() {
			this.tlElements = new TreeList();
			this.tlcElements = new TreeListColumn();
			this.panelControl1 = new PanelControl();
			((System.ComponentModel.ISupportInitialize)(this.tlElements)).BeginInit();
			this.SuspendLayout();
			// 
			// tlElements
			// 
			this.tlElements.BorderStyle = BorderStyles.NoBorder;
			this.tlElements.Columns.AddRange(new TreeListColumn[] {
				this.tlcElements});
			this.tlElements.Dock = DockStyle.Fill;
			this.tlElements.Location = new Point(0, 21);
			this.tlElements.Name = "tlElements";
			this.tlElements.OptionsBehavior.Editable = false;
			this.tlElements.OptionsView.ShowColumns = false;
			this.tlElements.OptionsView.ShowHorzLines = false;
			this.tlElements.OptionsView.ShowIndicator = false;
			this.tlElements.OptionsView.ShowVertLines = false;
			this.tlElements.Size = new Size(400, 264);
			this.tlElements.TabIndex = 0;
			this.tlElements.BeforeExpand += new BeforeExpandEventHandler(this.tlElements_BeforeExpand);
			this.tlElements.DoubleClick += new EventHandler(this.tlElements_DoubleClick);
			this.tlElements.KeyDown += new KeyEventHandler(this.tlElements_KeyDown);
			// 
			// tlcElements
			// 
			this.tlcElements.Caption = "treeListColumn1";
			this.tlcElements.FieldName = "treeListColumn1";
			this.tlcElements.Name = "tlcElements";
			this.tlcElements.Visible = true;
			this.tlcElements.VisibleIndex = 0;
			// 
			// panelControl1
			// 
			this.panelControl1.Caption = "Analyze";
			this.panelControl1.Dock = DockStyle.Top;
			this.panelControl1.Location = new Point(0, 0);
			this.panelControl1.MinimumSize = new Size(0, 20);
			this.panelControl1.Name = "panelControl1";
			this.panelControl1.Size = new Size(400, 21);
			this.panelControl1.TabIndex = 1;
			this.panelControl1.CloseButtonClicked += new EventHandler(this.panelControl1_CloseButtonClicked);
			// 
			// AnalyzeControl
			// 
			this.AutoScaleDimensions = new SizeF(6F, 13F);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.tlElements);
			this.Controls.Add(this.panelControl1);
			this.Name = "AnalyzeControl";
			this.Size = new Size(400, 285);
			((System.ComponentModel.ISupportInitialize)(this.tlElements)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
