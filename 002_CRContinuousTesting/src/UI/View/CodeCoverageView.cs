using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using CR_ContinuousTesting.UI.ViewModel;

namespace CR_ContinuousTesting.UI.View
{
    /// <summary>
    /// The coverage window's content: the hint, the tree of projects, types and methods with their coverage, the
    /// code view beside or below it (the splitter's orientation), and the totals. It makes its own view model.
    /// </summary>
    public class CodeCoverageView : UserControl
    {
        internal readonly CodePreviewView codePreview = new CodePreviewView();

        public CodeCoverageView()
        {
            var model = new CodeCoverageViewModel(this);
            DataContext = model;

            var hint = new DockPanel();
            var showRunner = new Button { Content = "Show test runner", Command = model.ShowTestRunnerCommand };
            var closeHint = new Button { Content = "x", Command = model.CloseHintCommand };
            DockPanel.SetDock(closeHint, Dock.Right);
            hint.Children.Add(closeHint);
            hint.Children.Add(new TextBlock { Text = "Run tests with coverage to see which code they reach." });
            hint.Children.Add(showRunner);
            hint.SetBinding(VisibilityProperty, "HintVisibility");

            var tree = new TreeView();
            tree.SetBinding(ItemsControl.ItemsSourceProperty, "HierarchyModel.Roots");
            var item = new HierarchicalDataTemplate { ItemsSource = new Binding("Children") };
            var name = new FrameworkElementFactory(typeof(TextBlock));
            name.SetBinding(TextBlock.TextProperty, new Binding("Name"));
            item.VisualTree = name;
            tree.ItemTemplate = item;
            tree.SelectedItemChanged += (sender, e) => model.SelectedItemChangedCommand.Execute(e);
            var goTo = new MenuItem { Command = model.ContextGotoClickCommand };
            goTo.SetBinding(HeaderedItemsControl.HeaderProperty, "ContextGotoHeader");
            goTo.SetBinding(IsEnabledProperty, "ContextGotoEnabled");
            tree.ContextMenu = new ContextMenu { Items = { goTo } };
            tree.ContextMenuOpening += (sender, e) => model.ContextMenuOpeningCommand.Execute(null);

            codePreview.SetBinding(DataContextProperty, "PreviewViewModel");
            var split = new SplitContainer();
            split.Children.Add(tree);
            split.Children.Add(codePreview);
            split.SetBinding(SplitContainer.OrientationProperty, new Binding("SplitterOrientation") { Mode = BindingMode.OneWay });

            var status = new TextBlock();
            status.SetBinding(TextBlock.TextProperty, new Binding("Status.Methods") { StringFormat = "Methods: {0}" });

            var panel = new DockPanel();
            DockPanel.SetDock(hint, Dock.Top);
            DockPanel.SetDock(status, Dock.Bottom);
            panel.Children.Add(hint);
            panel.Children.Add(status);
            panel.Children.Add(split);
            panel.SetBinding(IsEnabledProperty, "ContentEnabled");
            panel.SetBinding(Panel.BackgroundProperty, "Background");
            Content = panel;
        }
    }
}
