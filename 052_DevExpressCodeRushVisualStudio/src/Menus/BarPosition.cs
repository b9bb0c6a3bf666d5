/*
 * Positions a bar can take: an edge, floating, the menu bar, a popup, or Unknown as zero.
 */
namespace DevExpress.CodeRush.VisualStudio.Menus
{
    public enum BarPosition
    {
        Unknown = 0,
        Bottom = 1,
        Floating = 2,
        Left = 3,
        MenuBar = 4,
        Popup = 5,
        Right = 6,
        Top = 7
    }
}
