/*
 * Delegate type that maps an arbitrary object to an INodeInfo.
 */
using System.Windows.Forms;
using DevExpress.CodeRush.UserControls;

namespace CybeNia
{
	public delegate INodeInfo NodeInfoFunction(object obj);
}
