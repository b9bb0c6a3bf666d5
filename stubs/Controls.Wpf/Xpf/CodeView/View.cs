using System.Collections.Generic;
// Stand-in for the view of DevExpress.Xpf.CodeView, the maker's WPF code viewer (not served by any
// registry): DocumentView draws its model's document line by line through a chain of painters
// (each decorator adds to what the painter it wraps draws), maps points to text positions, and
// reports its property changes; the colour format maps give the brushes and can be decorated the
// same way.
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DevExpress.Xpf.CodeView.ColorMaps;
using DevExpress.Xpf.CodeView.Selection;
using DevExpress.Xpf.CodeView.View;
using DevExpress.Xpf.CodeView.ViewModel;

namespace DevExpress.Xpf.CodeView.ColorMaps {
    public interface IColorFormatMap {
        Brush Foreground { get; }
        Brush Background { get; }
        // This map if it is a T, else (when searchDecorated) the first T among the maps it wraps.
        T GetDecorated<T>(bool searchDecorated) where T : class;
    }
    public class ColorFormatMap : IColorFormatMap {
        public Brush Foreground { get; set; } = Brushes.Black;
        public Brush Background { get; set; } = Brushes.Transparent;
        public T GetDecorated<T>(bool searchDecorated) where T : class { return this as T; }
    }
    public class ColorFormatMapDecorator : IColorFormatMap {
        public ColorFormatMapDecorator(IColorFormatMap map) {
            DecoratedMap = map ?? throw new ArgumentNullException(nameof(map));
        }
        public IColorFormatMap DecoratedMap { get; }
        public virtual Brush Foreground { get { return DecoratedMap.Foreground; } }
        public virtual Brush Background { get { return DecoratedMap.Background; } }
        public T GetDecorated<T>(bool searchDecorated) where T : class {
            return this as T ?? (searchDecorated ? DecoratedMap.GetDecorated<T>(true) : null);
        }
    }
}
namespace DevExpress.Xpf.CodeView.Decoration {
    // A map that keeps one colour map per dark theme; DecorateDarkMaps wraps each of them.
    public interface IThemingFormatMap : IColorFormatMap {
        void DecorateDarkMaps(Func<string, IColorFormatMap, IColorFormatMap> decorate);
    }
}
namespace DevExpress.Xpf.CodeView.View {
    public interface IDocumentOptions {
        IColorFormatMap FormatMap { get; }
    }
    public class DocumentViewOptions : IDocumentOptions {
        public IColorFormatMap FormatMap { get; set; }
    }
    public interface IDocumentPainter {
        DocumentView View { get; set; }
        TransformGroup Transform { get; }
        void BeforeRender(DrawingContext context, IDocument document);
        void Render(DrawingContext context, IDocument document);
    }
    // Draws the text in the format map's foreground under the painters' transform.
    public class DocumentPainter : IDocumentPainter {
        public DocumentView View { get; set; }
        public TransformGroup Transform { get; } = new TransformGroup();
        public virtual void BeforeRender(DrawingContext context, IDocument document) {
            Transform.Children.Clear();
        }
        public virtual void Render(DrawingContext context, IDocument document) {
            context.PushTransform(Transform);
            for(int line = 0; line < document.LineCount; line++) {
                Span span = document.GetLine(line);
                context.DrawText(View.CreateText(document.Text.Substring(span.Start, span.Length)), new Point(View.Padding.Left, View.Padding.Top + line * View.LineHeight));
            }
            context.Pop();
        }
    }
    public class DocumentPainterDecorator : IDocumentPainter {
        public DocumentPainterDecorator(IDocumentPainter painterForDecorate) {
            DecoratedPainter = painterForDecorate ?? throw new ArgumentNullException(nameof(painterForDecorate));
        }
        public IDocumentPainter DecoratedPainter { get; }
        public DocumentView View {
            get { return DecoratedPainter.View; }
            set { DecoratedPainter.View = value; }
        }
        public TransformGroup Transform { get { return DecoratedPainter.Transform; } }
        public virtual void BeforeRender(DrawingContext context, IDocument document) { DecoratedPainter.BeforeRender(context, document); }
        public virtual void Render(DrawingContext context, IDocument document) { DecoratedPainter.Render(context, document); }
    }
    public class DocumentView : Control, INotifyPropertyChanged {
        IDocumentViewModel model = new DocumentViewModel();
        IDocumentPainter painter;
        IDocumentOptions options = new DocumentViewOptions { FormatMap = new ColorFormatMap() };

        public DocumentView() {
            Painter = new DocumentPainter();
            model.PropertyChanged += ehModelPropertyChanged;
        }
        public event PropertyChangedEventHandler PropertyChanged;
        public IDocumentViewModel Model {
            get { return model; }
            set {
                model.PropertyChanged -= ehModelPropertyChanged;
                model = value ?? throw new ArgumentNullException(nameof(value));
                model.PropertyChanged += ehModelPropertyChanged;
                OnChanged(nameof(Model));
            }
        }
        public IDocumentPainter Painter {
            get { return painter; }
            set {
                painter = value ?? throw new ArgumentNullException(nameof(value));
                painter.View = this;
                OnChanged(nameof(Painter));
            }
        }
        public IDocumentOptions Options {
            get { return options; }
            set { options = value; OnChanged(nameof(Options)); }
        }
        internal double LineHeight { get { return CreateText("X").Height; } }
        internal FormattedText CreateText(string text) {
            Brush foreground = Options?.FormatMap?.Foreground ?? Foreground;
            return new FormattedText(text, CultureInfo.CurrentUICulture, FlowDirection.LeftToRight,
                new Typeface(FontFamily, FontStyle, FontWeight, FontStretch), FontSize, foreground, 1.0);
        }
        public void InvalidateFormat() {
            InvalidateMeasure();
            InvalidateVisual();
        }
        // The text position nearest to the point; with exact set, -1 when the point is off the text.
        public int GetPosition(Point point, bool exact) {
            IDocument document = Model.Document;
            double y = point.Y - Padding.Top;
            int line = (int)Math.Floor(y / LineHeight);
            if(exact && (line < 0 || line >= document.LineCount))
                return -1;
            Span span = document.GetLine(Math.Max(0, Math.Min(document.LineCount - 1, line)));
            string text = document.Text.Substring(span.Start, span.Length);
            double x = point.X - Padding.Left;
            for(int column = 0; column < text.Length; column++) {
                double before = CreateText(text.Substring(0, column)).WidthIncludingTrailingWhitespace;
                double after = CreateText(text.Substring(0, column + 1)).WidthIncludingTrailingWhitespace;
                if(x < (before + after) / 2)
                    return exact && x < 0 ? -1 : span.Start + column;
            }
            return exact && x > CreateText(text).WidthIncludingTrailingWhitespace ? -1 : span.End;
        }
        // The top-left corner of the character at the position.
        public Point GetPoint(int position) {
            IDocument document = Model.Document;
            int line = document.GetLineIndex(Math.Max(0, Math.Min(document.Length, position)));
            Span span = document.GetLine(line);
            int column = Math.Max(0, Math.Min(span.Length, position - span.Start));
            double x = CreateText(document.Text.Substring(span.Start, column)).WidthIncludingTrailingWhitespace;
            return new Point(Padding.Left + x, Padding.Top + line * LineHeight);
        }
        protected override Size MeasureOverride(Size constraint) {
            IDocument document = Model.Document;
            double width = 0;
            for(int line = 0; line < document.LineCount; line++) {
                Span span = document.GetLine(line);
                width = Math.Max(width, CreateText(document.Text.Substring(span.Start, span.Length)).WidthIncludingTrailingWhitespace);
            }
            LinesInfo info = Model.LinesInfo;
            info.Count = document.LineCount;
            info.Width = width + Padding.Left + Padding.Right;
            info.Height = document.LineCount * LineHeight + Padding.Top + Padding.Bottom;
            return new Size(info.Width, info.Height);
        }
        protected override void OnRender(DrawingContext drawingContext) {
            base.OnRender(drawingContext);
            drawingContext.DrawRectangle(Options?.FormatMap?.Background ?? Background ?? Brushes.Transparent, null, new Rect(RenderSize));
            IDocument document = Model.Document;
            Painter.BeforeRender(drawingContext, document);
            Painter.Render(drawingContext, document);
        }
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e) {
            base.OnPropertyChanged(e);
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(e.Property.Name));
        }
        void OnChanged(string propertyName) {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            InvalidateFormat();
        }
        void ehModelPropertyChanged(object sender, PropertyChangedEventArgs e) {
            if(e.PropertyName != nameof(IDocumentViewModel.LinesInfo))
                InvalidateFormat();
        }
    }
}
namespace DevExpress.Xpf.CodeView.Selection {
    // Adds the selection background and the caret, in the colours of the view's selection colour map.
    public class SelectionPainter : DocumentPainterDecorator {
        public SelectionPainter(IDocumentPainter painterForDecorate) : base(painterForDecorate) { }
        public override void Render(DrawingContext context, IDocument document) {
            ISelectionViewModel selection = View.Model.GetDecorated<ISelectionViewModel>();
            ISelectionColorMap colors = View.Options?.FormatMap?.GetDecorated<ISelectionColorMap>(true);
            if(selection != null) {
                context.PushTransform(Transform);
                double lineHeight = View.LineHeight;
                Span span = selection.Selection;
                if(!span.IsEmpty) {
                    Brush brush = colors?.SelectedBackgroundBrush ?? SystemColors.HighlightBrush;
                    for(int line = document.GetLineIndex(span.Start); line <= document.GetLineIndex(span.End); line++) {
                        Span lineSpan = document.GetLine(line);
                        Point from = View.GetPoint(Math.Max(span.Start, lineSpan.Start));
                        Point to = View.GetPoint(Math.Min(span.End, lineSpan.End));
                        context.DrawRectangle(brush, null, new Rect(from, new Point(Math.Max(to.X, from.X + 2), from.Y + lineHeight)));
                    }
                }
                if(selection.HasCursor && selection.ShowCursor) {
                    Point caret = View.GetPoint(selection.CursorPosition);
                    Brush caretBrush = new SolidColorBrush(colors?.BarCursorBackground ?? Colors.Black);
                    context.DrawRectangle(caretBrush, null, new Rect(caret.X, caret.Y, 1, lineHeight));
                }
                context.Pop();
            }
            base.Render(context, document);
        }
    }
}
namespace DevExpress.Xpf.CodeView {
    // The formatters a code view hands its line container (colouring of spans); the stand-in draws plain text.
    public interface IDocumentFormatter {
    }
    // The code viewer's line container: the document view of its content (the content's text, as DocumentViewModel
    // makes it), with the formatters the view hands it.
    public class LineContainer : DocumentView {
        public object Content {
            get { return Model.Content; }
            set { Model.Content = value; }
        }
        public IEnumerable<IDocumentFormatter> Formatters { get; set; }
    }
}
