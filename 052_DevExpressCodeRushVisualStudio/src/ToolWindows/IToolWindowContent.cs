/*
 * Tool window content: its WPF control, its window bitmap and a button-face refresh call.
 */
using System.Windows.Controls;
using System.Windows.Media.Imaging;

namespace DevExpress.CodeRush.VisualStudio.ToolWindows
{
    public interface IToolWindowContent
    {
        void UpdateButtonFace();

        UserControl Control { get; }
        BitmapSource WindowBitmap { get; }
    }
}
