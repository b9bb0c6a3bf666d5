using DevExpress.ZenmeRix.Controls.Data;

namespace ZenvoFen
{
    /// <summary>
    /// Defines ability to programmatically manipulate a folder's visibility and enabled properties
    /// elsewhere in the DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList.
    /// </summary>
    public enum FolderState
    {
        /// <summary>
        /// Indicates the folder's contents are expanded and visible in the tree view.
        /// </summary>
        Expanded, 

        /// <summary>
        /// Indicates the folder's contents are collapsed and not visible in the tree view.
        /// </summary>
        Collapsed 
    }
}
