/*
 * Reports the rectangles of the screens and a ScaleX value for horizontal scaling.
 */
using System.Collections.Generic;
using System.Windows;

namespace DevExpress.CodeRush.Intellisense.SmartTag {
    public interface IScreenInfoProvider {
        IEnumerable<Rect> GetScreenRects();
        double ScaleX { get; }
    }
}
