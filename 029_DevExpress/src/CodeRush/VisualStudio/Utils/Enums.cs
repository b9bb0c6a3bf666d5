/*
 * Enums naming item kinds to add, tool-window frame modes, and whether a project item is deleted
 * or excluded.
 */
using System.Windows.Forms;
using EnvDTE;

namespace DevExpress.CodeRush.VisualStudio.Utils
{
    public enum AddItemType
    {
        File,
        Directory
    }

    public enum FrameMode
    {
        Unknown = -1,
        Dock,
        Float,
        FloatOnly,
        MdiChild,
        AutoHide
    }

    public enum ProjectItemOperation
    {
        Delete,
        Exclude
    }
}
