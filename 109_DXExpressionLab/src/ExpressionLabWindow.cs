using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.CodeRush.StructuralParser;

namespace DX_ExpressionLab {
	/// <summary>
	/// The tool window RunExpressionLab opens: the expression at the caret as a tree of the parts
	/// it is made of, each with its element type and text. It follows the caret while it shows.
	/// </summary>
	[Guid("6c2b3f9e-41d8-4a7c-9e25-8b0d5f13a6e7")]
	[Title("Expression Lab")]
	public class ExpressionLabWindow : ToolWindowPlugIn {
		private TreeView tvExpression;

		public ExpressionLabWindow() {
			InitializeComponent();
		}

		private void InitializeComponent() {
			this.tvExpression = new TreeView();
			((System.ComponentModel.ISupportInitialize)(this)).BeginInit();
			this.tvExpression.Dock = DockStyle.Fill;
			this.tvExpression.HideSelection = false;
			this.Controls.Add(this.tvExpression);
			this.Size = new System.Drawing.Size(300, 300);
			this.WindowShow += new EventHandler(ExpressionLabWindow_WindowShow);
			((System.ComponentModel.ISupportInitialize)(this)).EndInit();
		}

		public override void InitializePlugIn() {
			base.InitializePlugIn();
			EventNexus.CaretMoved += new CaretMovedEventHandler(EventNexus_CaretMoved);
		}

		public override void FinalizePlugIn() {
			EventNexus.CaretMoved -= new CaretMovedEventHandler(EventNexus_CaretMoved);
			base.FinalizePlugIn();
		}

		private void ExpressionLabWindow_WindowShow(object sender, EventArgs e) {
			ShowExpression(CodeRush.Source.Active);
		}

		private void EventNexus_CaretMoved(CaretMovedEventArgs ea) {
			if (Visible)
				ShowExpression(CodeRush.Source.Active);
		}

		/// <summary>
		/// Shows the outermost expression that holds the element; nothing when it is in none.
		/// </summary>
		public void ShowExpression(LanguageElement element) {
			Expression expression = null;
			for (LanguageElement current = element; current != null; current = current.Parent)
				if (current is Expression)
					expression = (Expression)current;
			tvExpression.BeginUpdate();
			try {
				tvExpression.Nodes.Clear();
				if (expression != null)
					tvExpression.Nodes.Add(CreateNode(expression));
				tvExpression.ExpandAll();
			}
			finally {
				tvExpression.EndUpdate();
			}
		}

		private static TreeNode CreateNode(LanguageElement element) {
			TreeNode node = new TreeNode(String.Format("{0}: {1}", element.ElementType, element.Name));
			node.Tag = element;
			for (int i = 0; i < element.DetailNodeCount; i++)
				AddChild(node, element.DetailNodes[i]);
			for (int i = 0; i < element.NodeCount; i++)
				AddChild(node, element.Nodes[i]);
			return node;
		}

		private static void AddChild(TreeNode node, object child) {
			LanguageElement element = child as LanguageElement;
			if (element != null)
				node.Nodes.Add(CreateNode(element));
		}

		public static EnvDTE.Window ShowWindow() {
			return CodeRush.ToolWindows.Show(typeof(ExpressionLabWindow).GUID);
		}
	}
}
