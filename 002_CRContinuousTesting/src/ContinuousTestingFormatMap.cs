using System.Windows.Media;

namespace CR_ContinuousTesting
{
    /// <summary>The coverage window's colours for the light or the dark theme, each with its brush.</summary>
    public class ContinuousTestingFormatMap : IContinuousTestingFormatMap
    {
        public void SetTheme(bool dark)
        {
            Covered = dark ? Color.FromRgb(0x2E, 0x5E, 0x2E) : Color.FromRgb(0xC8, 0xF0, 0xC8);
            NotCovered = dark ? Color.FromRgb(0x6E, 0x2A, 0x2A) : Color.FromRgb(0xF8, 0xC8, 0xC8);
            HintForeground = dark ? Color.FromRgb(0x99, 0x99, 0x99) : Color.FromRgb(0x6D, 0x6D, 0x6D);
            TextForeground = dark ? Color.FromRgb(0xF1, 0xF1, 0xF1) : Colors.Black;
            Background = dark ? Color.FromRgb(0x25, 0x25, 0x26) : Colors.White;
            SelectedBackground = dark ? Color.FromRgb(0x33, 0x99, 0xFF) : Color.FromRgb(0xCC, 0xE8, 0xFF);
        }

        public Color Covered { get; private set; }
        public Color NotCovered { get; private set; }
        public Color HintForeground { get; private set; }
        public Color TextForeground { get; private set; }
        public Color Background { get; private set; }
        public Color SelectedBackground { get; private set; }

        public Brush CoveredBrush { get { return new SolidColorBrush(Covered); } }
        public Brush NotCoveredBrush { get { return new SolidColorBrush(NotCovered); } }
        public Brush HintForegroundBrush { get { return new SolidColorBrush(HintForeground); } }
        public Brush TextForegroundBrush { get { return new SolidColorBrush(TextForeground); } }
        public Brush BackgroundBrush { get { return new SolidColorBrush(Background); } }
        public Brush SelectedBackgroundBrush { get { return new SolidColorBrush(SelectedBackground); } }
    }
}
