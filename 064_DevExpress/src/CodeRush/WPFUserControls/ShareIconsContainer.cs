using System.Windows.Controls;

namespace DevExpress.CodeRush.WPFUserControls {
    /// <summary>
    /// The panel of sharing icons in an achievement's template ("uxSharingIcons"); the presenter shows it
    /// while the pointer is over the achievement.
    /// </summary>
    public class ShareIconsContainer : StackPanel {
        public ShareIconsContainer() {
            Orientation = Orientation.Horizontal;
        }
    }
}
