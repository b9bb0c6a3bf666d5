/*
 * Shows and hides the smart tag and its popup menu for a set of SmartTagProviderBase providers. It
 * reports whether each of them is visible. It also supplies the screen points for placing the
 * popup menu and the big hint.
 */
using DevExpress.ZenmeRix.Controls.XtraBars;
using System.Drawing;

namespace DevExpress.CodeRush.Core {
  public interface ISmartTagEngine {
    void ShowSmartTag(SmartTagProviderBase[] providers);
    void HideSmartTag();
    /// <summary>
    /// The shorter ShowPopupMenu overloads leave handleKeys and showNotification to the
    /// implementation.
    /// </summary>
    void ShowPopupMenu(Point location, SmartTagProviderBase[] providers);
    void ShowPopupMenu(Point location, SmartTagProviderBase[] providers, bool showNotification);
    void ShowPopupMenu(Point location, SmartTagProviderBase[] providers, bool handleKeys, bool showNotification);
    void HidePopupMenu();
    void ClosePopupMenu();
    Point GetPopupMenuPoint();
    Point GetBigHintLocation();
    DevExpress.ZenmeRix.Controls.XtraBars.PopupMenu GetContentProvidersPopupMenu();
    bool IsSmartTagVisible { get; }
    bool IsPopupMenuVisible { get; }
  }
}
