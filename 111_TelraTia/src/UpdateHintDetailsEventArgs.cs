using DevExpress.CodeRush.Core;
using DevExpress.CodeRush.PlugInCore;
using DevExpress.ZenmeRix.Controls.XtraTreeList.Nodes;

namespace TelraTia
{
    /// <summary>
    /// Passes the affected tree list node directly instead of an EventArgs object.
    /// </summary>
    public delegate void UpdateHintDetailsEventHandler(object sender, TreeListNode node);
}
