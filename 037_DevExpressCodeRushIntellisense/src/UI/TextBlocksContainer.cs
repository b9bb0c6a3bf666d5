/*
 * A WPF control that shows text parts as inlines on a first line and, on request, splits them over
 * two lines where the first line wraps. When TextParts is set, the second line is collapsed and
 * one inline is built per part, in order. The result goes both into AllTextParts and into
 * FirstLineItems; if TextParts is set off the owning thread, this rebuild is queued on the
 * dispatcher first. When TextIsWrapped becomes true, a queued step asks the PART_FirstLine block
 * where its second visual line starts. It then cuts AllTextParts at that inline, trims leading
 * whitespace from what follows, shows that remainder as the second line and sets IsWrapped.
 * Because AllTextParts holds the same inline objects the first line shows, the cut point can be
 * found by reference.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using DevExpress.CodeRush.Platform.Diagnostics;
using System.Windows.Media.TextFormatting;
using System.Windows.Threading;
using System.ComponentModel;

namespace DevExpress.CodeRush.Intellisense.UI {
    public class TextBlocksContainer : Control {

        /// <summary>
        /// These are the template parts PART_FirstLine and PART_SecondLine. Each stays null until a
        /// template supplies a FormattableTextBlock under that name, and the wrap split does
        /// nothing while either one is null.
        /// </summary>
        FormattableTextBlock firstLine;
        FormattableTextBlock secondLine;
        protected override void OnTemplateChanged(ControlTemplate oldTemplate, ControlTemplate newTemplate) {
            base.OnTemplateChanged(oldTemplate, newTemplate);
            // Template parts are looked up here only once the control is loaded. Before loading,
            // OnApplyTemplate performs the same lookup when WPF applies the template.
            if (IsLoaded && Template != null) {
                firstLine = Template.FindName("PART_FirstLine", this) as FormattableTextBlock;
                secondLine = Template.FindName("PART_SecondLine", this) as FormattableTextBlock;
            }
        }
        public override void OnApplyTemplate() {
            base.OnApplyTemplate();
            if (Template != null) {
                firstLine = Template.FindName("PART_FirstLine", this) as FormattableTextBlock;
                secondLine = Template.FindName("PART_SecondLine", this) as FormattableTextBlock;
            }
        }

        public static readonly DependencyProperty TextRunPropertiesProperty =
            DependencyProperty.Register("TextRunProperties", typeof(TextRunProperties), typeof(TextBlocksContainer), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));
        public TextRunProperties TextRunProperties {
            get { return (TextRunProperties)GetValue(TextRunPropertiesProperty); }
            set { SetValue(TextRunPropertiesProperty, value); }
        }

#pragma warning disable DXCA008
        public static DependencyProperty ItemsStyleProperty = DependencyProperty.Register("ItemsStyle", typeof(Style), typeof(TextBlocksContainer));
#pragma warning restore DXCA008
        [Bindable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public Style ItemsStyle {
            get { return GetValue(ItemsStyleProperty) as Style; }
            // Assigning null clears the local value instead of storing a null, so a value from a
            // style or a default can take effect again.
            set {
                if (value == null)
                    ClearValue(ItemsStyleProperty);
                else
                    SetValue(ItemsStyleProperty, value);
            }
        }

        /// <summary>
        /// The default is Collapsed, so the second line stays hidden until a wrap split makes it
        /// Visible.
        /// </summary>
        internal static readonly DependencyProperty SecondLineVisibilityProperty = DependencyProperty.Register("SecondLineVisibility", typeof(Visibility), typeof(TextBlocksContainer), new FrameworkPropertyMetadata(Visibility.Collapsed));
        [Bindable(true), DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)]
        public Visibility SecondLineVisibility {
            get { return (Visibility)GetValue(SecondLineVisibilityProperty); }
            set { SetValue(SecondLineVisibilityProperty, value); }
        }

        public static readonly DependencyProperty SecondLineItemsProperty = DependencyProperty.Register("SecondLineItems", typeof(IEnumerable<Inline>), typeof(TextBlocksContainer), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));
        [Bindable(true)]
        public IEnumerable<Inline> SecondLineItems {
            get { return (IEnumerable<Inline>)GetValue(SecondLineItemsProperty); }
            set { SetValue(SecondLineItemsProperty, value); }
        }

        public static readonly DependencyProperty FirstLineItemsProperty = DependencyProperty.Register("FirstLineItems", typeof(IEnumerable<Inline>), typeof(TextBlocksContainer), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None));
        [Bindable(true)]
        public IEnumerable<Inline> FirstLineItems {
            get { return (IEnumerable<Inline>)GetValue(FirstLineItemsProperty); }
            set { SetValue(FirstLineItemsProperty, value); }
        }

        /// <summary>
        /// Every change to TextParts rebuilds the inlines through OnTextPartsPropertyChanged, and
        /// that rebuild also collapses any second line from an earlier split.
        /// </summary>
        public static readonly DependencyProperty TextPartsProperty = DependencyProperty.Register("TextParts", typeof(IEnumerable<ITextPart>), typeof(TextBlocksContainer), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None, OnTextPartsPropertyChanged));
        [Bindable(true)]
        public IEnumerable<ITextPart> TextParts {
            get { return (IEnumerable<ITextPart>)GetValue(TextPartsProperty); }
            set { SetValue(TextPartsProperty, value); }
        }
        static void OnTextPartsPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            (d as TextBlocksContainer).OnTextPartsPropertyChanged();
        }

        void OnTextPartsPropertyChanged() {
            // Off the dispatcher's thread, the rebuild is queued at Input priority rather than run
            // in place, because it sets dependency properties on this control.
            if (!Dispatcher.CheckAccess()) {
                Action action = () => { OnTextPartsPropertyChangedDispatched(); };
                this.Dispatcher.BeginInvoke(DispatcherPriority.Input, action);
            } else
                OnTextPartsPropertyChangedDispatched();
        }
        /// <summary>
        /// The second line is reset before rebuilding, so inlines from an earlier split are not
        /// left showing beside the new text.
        /// </summary>
        void OnTextPartsPropertyChangedDispatched() {
            SecondLineVisibility = Visibility.Collapsed;
            SecondLineItems = null;
            UpdateInlines();
        }

        /// <summary>
        /// Holds the complete inline list from the last rebuild. HandleTextIsWrappedChanged splits
        /// this list, not FirstLineItems, which after a split holds only the first part.
        /// </summary>
        IEnumerable<Inline> AllTextParts { get; set; }
        void UpdateInlines() {
            try {
                var instance = this as TextBlocksContainer;
                // A call from the wrong thread is logged with a stack trace and skipped, instead
                // of throwing.
                if (!instance.Dispatcher.CheckAccess()) {
                    Log.SendErrorWithStackTrace("The calling thread cannot access this object because a different thread owns it.");
                    return;
                }
                List<Inline> ILs = new List<Inline>();
                // When TextParts is null, FirstLineItems becomes an empty list rather than null.
                if (instance.TextParts != null) {
                    IEnumerable<Inline> inlines = instance.TextParts.Select(x => x.CreateInline());
                    ILs.AddRange(inlines);
                }
                AllTextParts = ILs;
                instance.FirstLineItems = ILs;
            } catch (Exception e) {
                Log.SendException(e);
            }
        }

        [Bindable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool IsWrapped {
            get { return (bool)GetValue(IsWrappedProperty); }
            set { SetValue(IsWrappedProperty, value); }
        }
        public static DependencyProperty IsWrappedProperty = DependencyProperty.Register("IsWrapped", typeof(bool), typeof(TextBlocksContainer), new FrameworkPropertyMetadata(false));

        [Bindable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public bool TextIsWrapped {
            get { return (bool)GetValue(TextIsWrappedProperty); }
            set { SetValue(TextIsWrappedProperty, value); }
        }
        public static DependencyProperty TextIsWrappedProperty = DependencyProperty.Register("TextIsWrapped", typeof(bool), typeof(TextBlocksContainer), new FrameworkPropertyMetadata(false, OnTextIsWrappedChanged));

        static void OnTextIsWrappedChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) {
            (d as TextBlocksContainer).OnTextIsWrappedChanged();
        }
        /// <summary>
        /// Example: AllTextParts is [A, B, C, D] and the first line block reports C as the start of
        /// its second line. The first line then gets [A, B] and the second gets [C, D]. If C is
        /// only spaces, it trims to empty and is dropped; if D is " x", it becomes "x". The result
        /// is [A, B] on the first line and [D] on the second.
        /// </summary>
        void HandleTextIsWrappedChanged() {
            try {
                // The split is skipped when a template part is missing, when there are no text
                // parts, when the text fits on one line (no second-line element), or when the
                // reported inline is not in AllTextParts.
                if (firstLine == null || secondLine == null)
                    return;
                if (TextParts == null)
                    return;
                Inline firstInlineOfSecondLine = firstLine.GetFirstElementOfSecondLine();
                if (firstInlineOfSecondLine == null)
                    return;
                // This match is by reference, so an inline that does not belong to the current
                // AllTextParts gives null and stops the split.
                firstInlineOfSecondLine = AllTextParts.FirstOrDefault(x => x == firstInlineOfSecondLine);
                if (firstInlineOfSecondLine == null)
                    return;
                IEnumerable<Inline> firstLineInlines = AllTextParts.TakeWhile(x => x != firstInlineOfSecondLine).ToList();
                // The predicate returns true for each inline before the cut inline and false from
                // that inline on, so the second list starts with the cut inline itself.
                bool skip = true;
                List<Inline> secondLineInlines = AllTextParts.SkipWhile(x => {
                    if (skip && x != firstInlineOfSecondLine)
                        return true;
                    skip = false;
                    return skip;
                }).ToList();
                // Leading whitespace at the break point would indent the second line. Runs that
                // trim to nothing are removed and the next one is tried, until one has text left
                // or the list is empty.
                while (secondLineInlines.Count > 0) {
                    Run firstInlineAfterWrap = secondLineInlines[0] as Run;
                    // The trimmed text is written back into the Run object, which is also an entry
                    // in AllTextParts, so it stays trimmed until TextParts is rebuilt.
                    string newString = firstInlineAfterWrap.Text.TrimStart();
                    if (string.IsNullOrEmpty(newString)) {
                        secondLineInlines.Remove(firstInlineAfterWrap);
                        continue;
                    }
                    firstInlineAfterWrap.Text = newString;
                    break;
                }
                FirstLineItems = firstLineInlines.ToList();
                SecondLineItems = secondLineInlines;
                SecondLineVisibility = Visibility.Visible;
            } catch (Exception e) {
                Log.SendException(e);
            } finally {
                // IsWrapped is set even when the split was skipped or failed, which makes it mean
                // that a split was attempted, not that one succeeded.
                IsWrapped = true;
            }
        }
        /// <summary>
        /// A change to false queues nothing, so an earlier split stays in place until TextParts
        /// changes. The split itself is queued through Dispatcher.BeginInvoke rather than run
        /// inside the property change.
        /// </summary>
        protected virtual void OnTextIsWrappedChanged() {
            if (TextIsWrapped) {
                Action action = () => {
                    HandleTextIsWrappedChanged();
                };
                Dispatcher.BeginInvoke(action);
            }
        }
    }
}
