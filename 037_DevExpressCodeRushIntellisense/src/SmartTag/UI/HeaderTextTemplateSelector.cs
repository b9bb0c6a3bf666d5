/*
 * Picks the header template for a smart-tag menu. A menu view model with a CustomHeader uses
 * CustomPresenterDataTemplate when that is set, and otherwise DefaultPresenterDataTemplate.
 * Anything else goes to the base selector.
 */
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.CodeRush.Intellisense.SmartTag.UI
{
    internal class HeaderTextTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var viewModel = item as SmartTagMenuViewModel;
            if (viewModel == null)
                return base.SelectTemplate(item, container);

            if (viewModel.CustomHeader != null && CustomPresenterDataTemplate != null)
                return CustomPresenterDataTemplate;

            return DefaultPresenterDataTemplate;
        }

        public DataTemplate CustomPresenterDataTemplate { get; set; }
        public DataTemplate DefaultPresenterDataTemplate { get; set; }
    }
}
