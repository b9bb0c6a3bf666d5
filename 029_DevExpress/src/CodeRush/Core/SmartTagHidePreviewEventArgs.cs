using System.Drawing;

namespace DevExpress.CodeRush.Core
{
    /// <summary>
    /// Provides event arguments for the SmartTagItem.HidePreview event.
    /// </summary>
    public class SmartTagHidePreviewEventArgs : SmartTagPreviewEventArgs
	{
        /// <summary>
        /// Defines a rectangle that marks the area where an item defines where the preview 
        /// ends.
        /// </summary>
        public SmartTagHidePreviewEventArgs(Rectangle rect) : base(rect)
		{
		}
	}
}
