using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace DevExpress.IntelliRush.Core {
    /// <summary>
    /// A run of a formatted signature or description: its own colour (the primary brush) is the
    /// one it is drawn in, kept apart from the foreground a list's selection may give its text.
    /// </summary>
    public class TextPartRun : Run {
        public static readonly DependencyProperty PrimaryBrushProperty =
            DependencyProperty.Register("PrimaryBrush", typeof(Brush), typeof(TextPartRun),
                new PropertyMetadata(null, (d, e) => ((TextPartRun)d).Foreground = (Brush)e.NewValue));

        public TextPartRun(string text) : base(text) { }

        public Brush PrimaryBrush {
            get { return (Brush)GetValue(PrimaryBrushProperty); }
            set { SetValue(PrimaryBrushProperty, value); }
        }
    }
}
