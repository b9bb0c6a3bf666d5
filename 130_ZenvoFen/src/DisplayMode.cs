using DevExpress.ZenmeRix.Controls.Data;

namespace ZenvoFen
{
    /// <summary>
    /// Describes the display style of shortcuts and folders in the commands map. DevExpress.ZenmeRix.Controls.XtraTreeList.TreeList provides 
    /// a more flexible tree display style. With the TreeList, however, it is not possible to separate folders 
    /// contents or to add special information to each folder. So this grid is useful when specific information
    /// about each folder or binding should be displayed.
    /// </summary>
    public enum DisplayMode
    {
        /// <summary>
        /// Displays shortcuts as a tree, like Windows Explorer. This is more flexible but not as informative. 
        /// </summary>
        Tree, 

        /// <summary>
        /// Displays shortcuts as a list where each folder can be expanded or collapsed. When expanded, this 
        /// mode provides general information about the folder. This is not as flexible but more informative. 
        /// </summary>
        Plain
    }
}
