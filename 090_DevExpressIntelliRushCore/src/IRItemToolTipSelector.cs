/*
 * Chooses a tooltip template by the item's type, CompletionModel or SubCompletionModel; any other
 * item, null included, gets no template.
 */
using System.Windows.Controls;
using System.Windows;

namespace DevExpress.IntelliRush.Core {
    internal class IRItemToolTipSelector : DataTemplateSelector {
        public override DataTemplate SelectTemplate(object item, DependencyObject container) {
            if(item is CompletionModel)
                return CompletionToolTip;
            else if(item is SubCompletionModel) 
                return SubCompletionToolTip;

            return null;
        }

        public DataTemplate CompletionToolTip { get; set; }
        public DataTemplate SubCompletionToolTip { get; set; }
    }
}
