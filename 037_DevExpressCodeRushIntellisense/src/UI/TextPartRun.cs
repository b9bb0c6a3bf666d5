/*
 * Extends a WPF Run with a bindable PrimaryBrush dependency property, so a brush can be set on
 * each text part through bindings or styles. Both constructors only forward to Run.
 */
using DevExpress.Xpf.Core;
using System.ComponentModel;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media;

namespace DevExpress.CodeRush.Intellisense.UI
{
    public class TextPartRun : Run
    {
        public TextPartRun(string text)
            : base(text)
        {
        }
        public TextPartRun(string text, TextPointer insertionPosition)
            : base(text, insertionPosition)
        {
        }
        /// <summary>
        /// Defaults to null. With no metadata options, a change does not by itself invalidate
        /// layout or rendering.
        /// </summary>
        public static readonly DependencyProperty PrimaryBrushProperty =
        DependencyProperty.Register("PrimaryBrush", typeof(Brush), typeof(TextPartRun),
            new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));
        [Bindable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Brush PrimaryBrush
        {
            get { return (Brush)GetValue(PrimaryBrushProperty); }
            set { SetValue(PrimaryBrushProperty, value); }
        }
    }
}
