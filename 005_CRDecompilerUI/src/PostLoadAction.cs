/*
 * Declares a callback delegate that receives a single tree node.
 */
using System.Windows.Forms;

namespace CR_DecompilerUI {
	public delegate void PostLoadAction(TreeNode node);
}
