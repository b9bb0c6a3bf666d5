/*
 * Options page code-behind for Structural Highlighting, registered under the same category and
 * page as the options container. LoadOptions loads the container and links each node to it through
 * ParentOptions. Selecting an item in nodeList publishes the node at that index through the
 * CurrentNodeHighlightingOptions dependency property. Restoring defaults rebuilds the node list,
 * relinks the nodes and restores the selection.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DevExpress.CodeRush.Foundation.Options;
using DevExpress.CodeRush.Platform.Options;
using DevExpress.CodeRush.Platform;


namespace DevExpress.CodeRush.VisualizePlugins.StructuralHighlighting.Options {
    [LanguageSupport(new string[] { "All Languages" })]
    [RegisterOptionsPage("Editor\\Painting", "Structural Highlighting")]
    public partial class StructuralHighlightingOptionsPage : OptionsPage {
        public static readonly DependencyProperty CurrentNodeHighlightingOptionsProperty =
            DependencyProperty.Register("CurrentNodeHighlightingOptions", typeof(NodeHighlightingOptions), typeof(StructuralHighlightingOptionsPage));
        
        internal StructuralHighlightingOptions Options => OptionsContainer as StructuralHighlightingOptions;

        public StructuralHighlightingOptionsPage() {
            Description = "This feature supplements your code with the lines highlighting the block boundaries. You can configure various Structural Highlighting options on this page.";
            Uri = new Uri("https://documentation.example/#CodeRushForRoslyn/CustomDocument115784/structhighlight");
            try {
                InitializeComponent();
            }
            catch { }
            HasMultipleLanguageSupport = false;
        }
        
        // Assumes nodeList shows GeneralNodes in the same order, because the selected index is
        // used directly as the collection position.
        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e) {
            int selectedIndex = nodeList.SelectedIndex;
            // A negative index means nothing is selected, so the current node is left as it is.
            if(selectedIndex < 0)
                return;
            var item = Options.GeneralNodes[selectedIndex];
            SetValue(CurrentNodeHighlightingOptionsProperty, item);
        }
        
        protected override OptionsContainer LoadOptions() {
            var result = LoadOptions<StructuralHighlightingOptions>();
            // Each node gets a back-reference to the container it belongs to.
            foreach(var item in result.GeneralNodes) {
                item.ParentOptions = result;
            }
            return result;
        }
        
        public override void OnRestoreDefaults() {
            // The index is captured before the node list is replaced, so the same row can be
            // selected again afterwards.
            int selectedIndex = nodeList.SelectedIndex;
            base.OnRestoreDefaults();
            Options.NodeOptionsResetToDefault();
            // The reset creates new node objects without ParentOptions, so the link must be set
            // again here.
            foreach(var item in Options.GeneralNodes) {
                item.ParentOptions = Options;
            }
            if(selectedIndex < 0)
                return;
            // The node is read from the new collection, because the old selected object was
            // discarded by the reset.
            var node = Options.GeneralNodes[selectedIndex];
            SetValue(CurrentNodeHighlightingOptionsProperty, node);
            nodeList.SelectedIndex = selectedIndex;
        }
    }
}
