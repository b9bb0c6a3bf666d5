// Stand-in for pieces of the control suite that can't be had (no registry serves it), used by the template editor
// page (003's CR_Templates): the colour editor with drop-down buttons, the default tool tip controller of a form's
// components and the tree list's drag image event. Only the members the parts call.
using System;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.ZenmeRix.Controls.XtraEditors.Controls;
using DevExpress.ZenmeRix.Controls.XtraEditors.Repository;

namespace DevExpress.ZenmeRix.Controls.XtraEditors.Repository {
	/// <summary>The settings of a colour editor with buttons (the drop-down that opens the colour dialog).</summary>
	public class RepositoryItemColorEdit : RepositoryItemColorPickEdit {
		public RepositoryItemColorEdit() { Buttons = new EditorButtonCollection(); }
		public EditorButtonCollection Buttons { get; private set; }
		protected override BaseEdit CreateEditorCore() { return new ColorEdit(); }
	}
}

namespace DevExpress.ZenmeRix.Controls.XtraEditors {
	/// <summary>A colour editor: the colour picker with the settings that carry its buttons.</summary>
	public class ColorEdit : ColorPickEdit {
		protected override RepositoryItem CreateRepositoryItem() { return new RepositoryItemColorEdit(); }
		public new RepositoryItemColorEdit Properties { get { return (RepositoryItemColorEdit)base.Properties; } }
	}
}

namespace DevExpress.ZenmeRix.Controls.Utils {
	/// <summary>
	/// A form's tool tip controller as a component: the controls given a tip through it show it through its
	/// DefaultController; the HTML setting is kept a control each.
	/// </summary>
	public class DefaultToolTipController : Component {
		readonly System.Collections.Generic.Dictionary<Control, DefaultBoolean> allowHtmlText = new System.Collections.Generic.Dictionary<Control, DefaultBoolean>();
		public DefaultToolTipController() { DefaultController = new ToolTipController(); }
		public DefaultToolTipController(IContainer container) : this() { container.Add(this); }
		public ToolTipController DefaultController { get; private set; }
		public void SetToolTip(Control control, string text) { DefaultController.SetToolTip(control, text); }
		public string GetToolTip(Control control) { return DefaultController.GetToolTip(control); }
		public void SetAllowHtmlText(Control control, DefaultBoolean value) { allowHtmlText[control] = value; }
		public DefaultBoolean GetAllowHtmlText(Control control) {
			DefaultBoolean value;
			return allowHtmlText.TryGetValue(control, out value) ? value : DefaultBoolean.Default;
		}
		protected override void Dispose(bool disposing) { if(disposing) DefaultController.Dispose(); base.Dispose(disposing); }
	}
}

namespace DevExpress.ZenmeRix.Controls.XtraTreeList {
	/// <summary>The image a dragged node shows over the tree; -1 shows none.</summary>
	public class CalcNodeDragImageIndexEventArgs : EventArgs {
		public CalcNodeDragImageIndexEventArgs(Nodes.TreeListNode node, int imageIndex) { Node = node; ImageIndex = imageIndex; }
		public Nodes.TreeListNode Node { get; private set; }
		public int ImageIndex { get; set; }
	}
	public delegate void CalcNodeDragImageIndexEventHandler(object sender, CalcNodeDragImageIndexEventArgs e);

	public partial class TreeList {
		public event CalcNodeDragImageIndexEventHandler CalcNodeDragImageIndex;
		/// <summary>The drag image of a node being dragged: 0 unless a handler changes it. A node dragged with no image
		/// (-1) can't be dropped here.</summary>
		protected internal int RaiseCalcNodeDragImageIndex(Nodes.TreeListNode node) {
			CalcNodeDragImageIndexEventArgs e = new CalcNodeDragImageIndexEventArgs(node, 0);
			if(CalcNodeDragImageIndex != null) CalcNodeDragImageIndex(this, e);
			return e.ImageIndex;
		}
	}
}
