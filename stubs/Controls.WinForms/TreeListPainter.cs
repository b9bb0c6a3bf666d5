// Stand-in for the control suite's tree list painter and clip saving (no registry serves it): the members the
// template editor page (003's CR_Templates) calls to draw a node's images itself.
using System;
using System.Collections.Generic;
using System.Drawing;
using DevExpress.ZenmeRix.Controls.XtraTreeList;

namespace DevExpress.ZenmeRix.Controls.XtraTreeList.Painter {
	/// <summary>Draws a node's state and select images as the tree list does.</summary>
	public class TreeListPaintHelper {
		readonly TreeList treeList;
		internal TreeListPaintHelper(TreeList treeList) { this.treeList = treeList; }
		public void DrawNodeSelectImage(CustomDrawNodeImagesEventArgs e) { TreeList.DrawImage(e.Graphics, treeList.SelectImageList, e.SelectImageIndex, e.SelectRect); }
		public void DrawNodeStateImage(CustomDrawNodeImagesEventArgs e) { TreeList.DrawImage(e.Graphics, treeList.StateImageList, e.StateImageIndex, e.StateRect); }
	}
	/// <summary>The tree list's painter.</summary>
	public class TreeListPainter {
		internal TreeListPainter(TreeList treeList) { DefaultPaintHelper = new TreeListPaintHelper(treeList); }
		public TreeListPaintHelper DefaultPaintHelper { get; private set; }
		/// <summary>A part needs drawing when it has an area.</summary>
		public bool NeedsRedraw(Rectangle bounds) { return bounds.Width > 0 && bounds.Height > 0; }
	}
}

namespace DevExpress.ZenmeRix.Controls.XtraTreeList {
	public partial class TreeList {
		Painter.TreeListPainter painter;
		public Painter.TreeListPainter Painter { get { return painter ?? (painter = new Painter.TreeListPainter(this)); } }
	}
}

namespace DevExpress.ZenmeRix.Controls.Utils.Paint {
	/// <summary>Saves a graphics' clip and puts it back: the handle names the saved clip.</summary>
	public class Clipping {
		readonly Dictionary<IntPtr, Region> saved = new Dictionary<IntPtr, Region>();
		int next;
		public IntPtr MySaveClip(Graphics g) {
			IntPtr handle = new IntPtr(++next);
			saved[handle] = g.Clip;
			return handle;
		}
		public void MyRestoreClip(Graphics g, IntPtr handle) {
			Region region;
			if(!saved.TryGetValue(handle, out region)) return;
			saved.Remove(handle);
			g.Clip = region;
			region.Dispose();
		}
	}
}
