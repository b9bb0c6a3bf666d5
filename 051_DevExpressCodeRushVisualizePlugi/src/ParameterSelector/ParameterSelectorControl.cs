/*
 * A WPF user control that can be created with a ParameterSelectorAdornmentModel as its data
 * context.
 */
using System.Windows.Controls;

namespace DevExpress.CodeRush.VisualizePlugins.ParameterSelector {
    public partial class ParameterSelectorControl : UserControl {
        public ParameterSelectorControl() {
            InitializeComponent();
        }

        /// <summary>
        /// Chains to the parameterless constructor, so InitializeComponent runs before the model is
        /// assigned as DataContext.
        /// </summary>
        public ParameterSelectorControl(ParameterSelectorAdornmentModel model) : this() {
            this.DataContext = model;
        }
    }
}
