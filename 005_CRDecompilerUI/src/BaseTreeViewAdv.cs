/*
 * Declares a delegate that maps a tree node to its child nodes.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Security.Permissions;
using System.Collections;

namespace CR_DecompilerUI {
	internal delegate IEnumerable<TreeNode> ChildCollector(TreeNode info);
}
