using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using CR_ContinuousTesting.UI.View.CodeView;
using CR_ContinuousTesting.UI.ViewModel;

namespace CR_ContinuousTesting.UI.View
{
    /// <summary>
    /// The coverage window's code view: the selected method's file, line by line in the editor's colours, with the
    /// covered and uncovered sequence points highlighted. Its data context is the preview's view model.
    /// </summary>
    public class CodePreviewView : UserControl
    {
        internal readonly ScrollableLineContainer scrollableContainer = new ScrollableLineContainer();
        readonly SyntaxFormatter formatter = new SyntaxFormatter();
        readonly HighlightSpansPainter painter;
        CodePreviewViewModel model;

        public CodePreviewView()
        {
            painter = new HighlightSpansPainter(new ScrollableLinePainter(scrollableContainer));
            scrollableContainer.Painter = painter;
            scrollableContainer.RegisterDataFormatter(formatter);
            Content = new ScrollViewer
            {
                CanContentScroll = true,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Auto,
                Content = scrollableContainer
            };
            DataContextChanged += (sender, e) => Attach(e.NewValue as CodePreviewViewModel);
        }

        void Attach(CodePreviewViewModel newModel)
        {
            if (model != null)
                model.PropertyChanged -= ModelPropertyChanged;
            model = newModel;
            if (model != null)
                model.PropertyChanged += ModelPropertyChanged;
            Refresh();
        }
        void ModelPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            Refresh();
        }
        void Refresh()
        {
            if (model == null)
                return;
            formatter.Interop = model.Interop;
            painter.FormatMap = model.FormatMap;
            painter.ActiveSpans = model.ActiveSpans;
            painter.CoveredSpans = model.CoveredSpans;
            painter.NotCoveredSpans = model.NotCoveredSpans;
            Background = model.Background;
            scrollableContainer.Content = model.Content;
            scrollableContainer.InvalidateVisual();
        }
    }
}
