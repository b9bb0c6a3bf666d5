// Stand-in for the document and view-model layer of DevExpress.Xpf.CodeView, the maker's WPF code
// viewer (not served by any registry): text spans, the editable text document, the base document
// view model and its decorator chain (each decorator wraps a model and adds one feature; GetDecorated
// finds a feature anywhere in the chain), hyperlink contracts and categorized or grouped spans.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Media;
using DevExpress.Xpf.CodeView.ViewModel;

namespace DevExpress.Xpf.CodeView {
    public struct Span : IEquatable<Span> {
        public static readonly Span Empty = new Span(0, 0);
        public Span(int start, int length) {
            if(start < 0 || length < 0)
                throw new ArgumentOutOfRangeException(start < 0 ? nameof(start) : nameof(length));
            Start = start;
            Length = length;
        }
        public static Span FromBounds(int start, int end) { return new Span(Math.Min(start, end), Math.Abs(end - start)); }
        public int Start { get; }
        public int Length { get; }
        public int End { get { return Start + Length; } }
        public bool IsEmpty { get { return Length == 0; } }
        public bool Contains(int position) { return position >= Start && position < End; }
        public bool Equals(Span other) { return Start == other.Start && Length == other.Length; }
        public override bool Equals(object obj) { return obj is Span other && Equals(other); }
        public override int GetHashCode() { return Start * 397 ^ Length; }
        public override string ToString() { return "[" + Start + ".." + End + ")"; }
    }
    // One line of a text: its span without the line break, and how many tabs open it.
    public struct SpanWithTab : IEquatable<SpanWithTab> {
        public static readonly SpanWithTab Empty = new SpanWithTab(Span.Empty, 0);
        public SpanWithTab(Span span, int tabCount) { Span = span; TabCount = tabCount; }
        public Span Span { get; }
        public int TabCount { get; }
        public bool Equals(SpanWithTab other) { return Span.Equals(other.Span) && TabCount == other.TabCount; }
        public override bool Equals(object obj) { return obj is SpanWithTab other && Equals(other); }
        public override int GetHashCode() { return Span.GetHashCode() ^ TabCount; }
    }
    public static class CodeViewExtensions {
        // Splits at "\r\n", "\n" or "\r"; an empty line is SpanWithTab.Empty.
        public static IEnumerable<SpanWithTab> SplitLines(this string text) {
            int start = 0;
            for(int i = 0; i <= text.Length; i++) {
                if(i < text.Length && text[i] != '\r' && text[i] != '\n')
                    continue;
                int tabs = 0;
                while(start + tabs < i && text[start + tabs] == '\t')
                    tabs++;
                yield return i == start ? SpanWithTab.Empty : new SpanWithTab(new Span(start, i - start), tabs);
                if(i < text.Length - 1 && text[i] == '\r' && text[i + 1] == '\n')
                    i++;
                start = i + 1;
            }
        }
        public static Brush CreateFrozenBrush(this Color color, double opacity) {
            var brush = new SolidColorBrush(color) { Opacity = opacity };
            brush.Freeze();
            return brush;
        }
    }
    public interface IDocument {
        string Text { get; }
        int Length { get; }
        int LineCount { get; }
        Span GetLine(int lineIndex);
        int GetLineIndex(int position);
    }
    // The size of the laid-out text, set by the view that measures it.
    public class LinesInfo {
        public int Count { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
    }
}
namespace DevExpress.Xpf.CodeView.Editing {
    public interface IEditableDocument : IDocument {
        object SyncObj { get; }
        void Insert(int position, string text);
        void Remove(Span span);
        void CancelUpdateFormat();
        bool IsFormatUpdateCancelled { get; }
        void UpdateFormat();
        event EventHandler Changed;
    }
    public class EditableDocument : IEditableDocument {
        readonly StringBuilder text;
        List<int> lineStarts;
        public EditableDocument(string text) { this.text = new StringBuilder(text ?? string.Empty); }
        public object SyncObj { get; } = new object();
        public string Text { get { return text.ToString(); } }
        public int Length { get { return text.Length; } }
        public bool IsFormatUpdateCancelled { get; private set; }
        public event EventHandler Changed;
        List<int> LineStarts {
            get {
                if(lineStarts == null) {
                    lineStarts = new List<int> { 0 };
                    for(int i = 0; i < text.Length; i++) {
                        if(text[i] == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
                            i++;
                        if(text[i] == '\r' || text[i] == '\n')
                            lineStarts.Add(i + 1);
                    }
                }
                return lineStarts;
            }
        }
        public int LineCount { get { return LineStarts.Count; } }
        public Span GetLine(int lineIndex) {
            int start = LineStarts[lineIndex];
            int end = lineIndex + 1 < LineStarts.Count ? LineStarts[lineIndex + 1] : text.Length;
            while(end > start && (text[end - 1] == '\n' || text[end - 1] == '\r'))
                end--;
            return Span.FromBounds(start, end);
        }
        public int GetLineIndex(int position) {
            int index = LineStarts.BinarySearch(position);
            return index >= 0 ? index : ~index - 1;
        }
        public void Insert(int position, string value) {
            text.Insert(position, value);
            OnChanged();
        }
        public void Remove(Span span) {
            text.Remove(span.Start, span.Length);
            OnChanged();
        }
        // Formatting of the text is held back between CancelUpdateFormat and UpdateFormat.
        public void CancelUpdateFormat() { IsFormatUpdateCancelled = true; }
        public void UpdateFormat() {
            IsFormatUpdateCancelled = false;
            Changed?.Invoke(this, EventArgs.Empty);
        }
        void OnChanged() {
            lineStarts = null;
            if(!IsFormatUpdateCancelled)
                Changed?.Invoke(this, EventArgs.Empty);
        }
    }
}
namespace DevExpress.Xpf.CodeView.ViewModel {
    using DevExpress.Xpf.CodeView.Editing;
    public interface IDocumentViewModel : INotifyPropertyChanged {
        IDocument Document { get; }
        object Content { get; set; }
        LinesInfo LinesInfo { get; }
        // The outermost model of the chain this model belongs to.
        IDocumentViewModel Decorator { get; set; }
        void InvalidateMeasure();
        T GetDecorated<T>() where T : class;
    }
    // The innermost model: the document made from Content (its text), and the measured lines.
    public class DocumentViewModel : IDocumentViewModel {
        object content;
        IDocument document = new EditableDocument(string.Empty);
        IDocumentViewModel decorator;
        public event PropertyChangedEventHandler PropertyChanged;
        public IDocument Document { get { return document; } }
        public object Content {
            get { return content; }
            set {
                content = value;
                document = new EditableDocument(value?.ToString());
                if(document is IEditableDocument editable)
                    editable.Changed += (s, e) => RaisePropertyChanged(nameof(Document));
                RaisePropertyChanged(nameof(Content));
                RaisePropertyChanged(nameof(Document));
            }
        }
        public LinesInfo LinesInfo { get; } = new LinesInfo();
        public IDocumentViewModel Decorator { get { return decorator ?? this; } set { decorator = value; } }
        public void InvalidateMeasure() {
            LinesInfo.Count = Document.LineCount;
            RaisePropertyChanged(nameof(LinesInfo));
        }
        public T GetDecorated<T>() where T : class { return this as T; }
        protected void RaisePropertyChanged(string propertyName) {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
    // Wraps a model: forwards the document members and the change notifications of the wrapped
    // model, and becomes the Decorator of every model below it.
    public abstract class DocumentViewModelDecorator : IDocumentViewModel {
        IDocumentViewModel decorator;
        protected DocumentViewModelDecorator(IDocumentViewModel modelForDecorate) {
            DecoratedModel = modelForDecorate ?? throw new ArgumentNullException(nameof(modelForDecorate));
            DecoratedModel.Decorator = this;
            DecoratedModel.PropertyChanged += (s, e) => PropertyChanged?.Invoke(this, e);
        }
        public event PropertyChangedEventHandler PropertyChanged;
        public IDocumentViewModel DecoratedModel { get; }
        public IDocument Document { get { return DecoratedModel.Document; } }
        public object Content { get { return DecoratedModel.Content; } set { DecoratedModel.Content = value; } }
        public LinesInfo LinesInfo { get { return DecoratedModel.LinesInfo; } }
        public IDocumentViewModel Decorator {
            get { return decorator ?? this; }
            set { decorator = value; DecoratedModel.Decorator = value; }
        }
        public virtual void InvalidateMeasure() { DecoratedModel.InvalidateMeasure(); }
        public T GetDecorated<T>() where T : class { return this as T ?? DecoratedModel.GetDecorated<T>(); }
        protected void RaisePropertyChanged(string propertyName) {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
    public interface IScrollableViewModel : IDocumentViewModel {
        double HorizontalOffset { get; set; }
        double VerticalOffset { get; set; }
    }
    public class ScrollableViewModel : DocumentViewModelDecorator, IScrollableViewModel {
        double horizontalOffset, verticalOffset;
        public ScrollableViewModel(IDocumentViewModel modelForDecorate) : base(modelForDecorate) { }
        public double HorizontalOffset {
            get { return horizontalOffset; }
            set { if(horizontalOffset != value) { horizontalOffset = Math.Max(0, value); RaisePropertyChanged(nameof(HorizontalOffset)); } }
        }
        public double VerticalOffset {
            get { return verticalOffset; }
            set { if(verticalOffset != value) { verticalOffset = Math.Max(0, value); RaisePropertyChanged(nameof(VerticalOffset)); } }
        }
    }
}
namespace DevExpress.Xpf.CodeView.HyperLinks {
    public interface IHyperLink {
        Span Span { get; }
        string Tip { get; }
        void Execute();
    }
    // The query of one link lookup: the position asked about, and a bag where providers keep what
    // they worked out for it. The view that asks implements it.
    public interface IHyperLinkProviderContext {
        int Position { get; }
        CancellationToken CancellationToken { get; }
        bool TryGetPropertyValue(string name, out object value);
        void SetPropertyValue(string name, object value);
    }
    public interface IHyperLinkProvider {
        IHyperLink GetLink(IHyperLinkProviderContext context);
    }
}
namespace DevExpress.Xpf.CodeView.Categorized {
    public class CategorizedSpan {
        public CategorizedSpan(Span span, object category) {
            Span = span;
            Category = category;
        }
        public Span Span { get; }
        public object Category { get; }
    }
}
namespace DevExpress.Xpf.CodeView.Highlighting {
    public class SpanGroup {
        public SpanGroup(string name, IEnumerable<Span> spans) {
            Name = name;
            Spans = spans?.ToArray() ?? new Span[0];
        }
        public string Name { get; }
        public Span[] Spans { get; }
        public bool UseForeground { get; set; }
    }
}
