/*
 * A WPF control that turns its Content into formatted lines, sizes itself from them and draws
 * them. Setting Content runs the changed callback, which loads lines through the first registered
 * formatter that supports the content, requests layout and redraw, drops the cached metrics and
 * raises both change events. LinesInfo is rebuilt lazily from the current lines whenever it has
 * been cleared, and MeasureOverride reads it. OnRender calls the painter's BeforeRender once, then
 * RenderLine for each line in order, so the painter carries the vertical position from one line to
 * the next.
 */
#region using
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Media;
    using System.Windows.Threading;
#endregion using
namespace CR_ContinuousTesting.UI.View.CodeView {
    public class FormattedLineContainer : Control, IFormattedLineContainer {
        #region Events
        public event EventHandler LinesChanged;
        public event EventHandler ContentChanged;

        void RaiseLinesChanged() { if(LinesChanged != null) LinesChanged(this, null); }
        #endregion Events

        #region Fields and Properties
        #region Dependency Properties
        /// <summary>
        /// Its changed callback copies the new sequence into the formatters field, and the
        /// Formatters getter reads that field rather than the property value.
        /// </summary>
        public static readonly DependencyProperty FormattersProperty =
            DependencyProperty.Register(
                "Formatters",
                typeof(IEnumerable<IDataFormatter>),
                typeof(FormattedLineContainer),
                new FrameworkPropertyMetadata(null, FormattersPropertyChangedCallback));
        public static readonly DependencyProperty ContentProperty =
            DependencyProperty.Register(
                "Content",
                typeof(object),
                typeof(FormattedLineContainer),
                new FrameworkPropertyMetadata(null, ContentPropertyChangedCallback));
        #endregion dependency properties
        /// <summary>
        /// The lines that are measured and drawn. Only LoadLines and the Lines setter replace them.
        /// </summary>
        List<IFormattedLine> lines = new List<IFormattedLine>();
        List<IDataFormatter> formatters = new List<IDataFormatter>();
        /// <summary>
        /// Cached metrics for lines. Null means stale, and the LinesInfo getter rebuilds them on
        /// next access.
        /// </summary>
        FormattedLinesInfo linesInfo;
        IFormattedLinePainter painter;

        /// <summary>
        /// Recomputed on each read, so it follows the current Content and formatter list.
        /// </summary>
        public IDataFormatter ActiveFormatter { get { return GetSupportedFormatter(Content); } }

        #region wrapper properties
        public IEnumerable<IDataFormatter> Formatters {
            get { return formatters; }
            set { SetValue(FormattersProperty, value); }
        }
        public object Content {
            get { return GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }
        /// <summary>
        /// Replacing lines directly skips the formatters. It clears the cached metrics and redraws
        /// but does not request a new measure.
        /// </summary>
        public virtual IEnumerable<IFormattedLine> Lines {
            get { return lines; }
            set {
                lines.Clear();
                lines.AddRange(value);
                RaiseLinesChanged();
                InvalidateLinesInfo();
                InvalidateVisual();
            }
        }
        #endregion wrapper properties
        public IFormattedLinePainter Painter {
            get { return painter ?? (painter = CreatePainter()); }
            set { painter = value; }
        }
        #endregion Fields and Properties

        #region Methods
        #region wrapper methods
        /// <summary>
        /// The assignment pushes the list into the dependency property. When the changed callback
        /// runs, it replaces the field with a new copy.
        /// </summary>
        public void RegisterDataFormatter(IDataFormatter formatter) {
            formatters.Add(formatter);
            Formatters = formatters;
        }
        public void UnRegisterDataFormatter(IDataFormatter formatter) {
            formatters.Remove(formatter);
            Formatters = formatters;
        }
        #endregion
        void RaiseContentChanged() { if (this.ContentChanged != null) this.ContentChanged(this, null); }
        static void FormattersPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            FormattedLineContainer container = (FormattedLineContainer)d;
            IEnumerable<IDataFormatter> formatters = (IEnumerable<IDataFormatter>)e.NewValue;
            // A null value leaves an empty list, so formatter lookups find nothing rather than
            // failing.
            container.formatters = (formatters != null) ? new List<IDataFormatter>(formatters) : new List<IDataFormatter>();
        }
        static void ContentPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            ((FormattedLineContainer)d).OnContentChanged(e.OldValue, e.NewValue);
        }
        /// <summary>
        /// Deferred: the formatter is chosen and run only when the caller enumerates. Null content,
        /// or content that no formatter supports, yields no lines.
        /// </summary>
        IEnumerable<IFormattedLine> GetFormattedLines(object content) {
            if(content == null)
                yield break;

            IDataFormatter formatter = GetSupportedFormatter(content);
            if(formatter == null)
                yield break;
            foreach(IFormattedLine line in formatter.GetFormattedLines(content))
                yield return line;
        }
        /// <summary>
        /// Registration order decides: the first formatter whose SupportsType accepts the content
        /// wins.
        /// </summary>
        IDataFormatter GetSupportedFormatter(object newContent) {
            if(formatters == null)
                return null;

            foreach(IDataFormatter formatter in formatters)
                if(formatter.SupportsType(newContent))
                    return formatter;

            return null;
        }
        protected virtual FormattedLinePainter CreatePainter() {
            return new FormattedLinePainter(this);
        }
        protected void InvalidateLinesInfo() {
            LinesInfo = null;
        }
        /// <summary>
        /// If the formatter throws partway through, the lines already added stay, and the exception
        /// message and stack trace follow. Each of those is formatted by whichever formatter
        /// accepts a string, and is left out when none does or when the value is null.
        /// </summary>
        protected void LoadLines(object content) {
            lines.Clear();

            try {
                foreach(IFormattedLine line in GetFormattedLines(content))
                    lines.Add(line);
            } catch(Exception ex) {
                foreach(IFormattedLine line in GetFormattedLines(ex.Message))
                    lines.Add(line);

                foreach(IFormattedLine line in GetFormattedLines(ex.StackTrace))
                    lines.Add(line);
            }
        }
        /// <summary>
        /// Measure and arrange run in a later layout pass, so clearing the cached metrics after
        /// requesting them still gives the measure metrics built from the new lines.
        /// </summary>
        protected virtual void OnContentChanged(object oldContent, object newContent) {
            LoadLines(newContent);
            InvalidateMeasure();
            InvalidateArrange();
            InvalidateVisual();
            InvalidateLinesInfo();
            RaiseContentChanged();
            RaiseLinesChanged();
        }
        protected override void OnRender(DrawingContext drawingContext) {
            IFormattedLinePainter painter = Painter;
            painter.BeforeRender(drawingContext);

            foreach(IFormattedLine line in lines)
                painter.RenderLine(line);
        }
        /// <summary>
        /// Takes all the space offered; the painter clips spans against RenderSize.
        /// </summary>
        protected override Size ArrangeOverride(Size arrangeBounds) {
            return arrangeBounds;
        }
        /// <summary>
        /// The desired size is the text extent capped by the constraint, so an infinite constraint
        /// yields the full extent. Any failure is logged and reported as an empty size.
        /// </summary>
        protected override Size MeasureOverride(Size constraint) {
            try {
                FormattedLinesInfo info = this.LinesInfo;
                double measuredWidth, measuredHeight;

                measuredWidth = Math.Min(constraint.Width, info.ExtentWidth);
                measuredHeight = Math.Min(constraint.Height, info.ExtentHeight);

                return new Size(measuredWidth, measuredHeight);
            } catch(Exception ex) {
                DevExpress.CodeRush.Diagnostics.Core.Log.SendException(ex);
                return Size.Empty;
            }
        }
        /// <summary>
        /// Reloads from the same Content. Changing Formatters alone does not reload lines, so
        /// calling this applies a new formatter set.
        /// </summary>
        public void InvalidateLines() {
            LoadLines(Content);

            InvalidateMeasure();
            InvalidateArrange();
            InvalidateVisual();
            this.InvalidateLinesInfo();
            RaiseContentChanged();
            RaiseLinesChanged();
        }
        public FormattedLinesInfo LinesInfo {
            get { return linesInfo ?? (linesInfo = new FormattedLinesInfo(lines)); }
            protected set { linesInfo = value; }
        }
        #endregion
    }
}
