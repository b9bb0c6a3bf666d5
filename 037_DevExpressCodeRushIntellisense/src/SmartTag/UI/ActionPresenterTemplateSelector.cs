/*
 * Chooses the item template for a smart-tag menu entry. An entry view model with a Presenter gets
 * CustomPresenterDataTemplate when that template is set, and any other entry view model gets
 * DefaultPresenterDataTemplate. Other objects fall back to the base selector.
 */
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.CodeRush.Intellisense.SmartTag.UI
{
    internal class ActionPresenterTemplateSelector : DataTemplateSelector
    {
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            var viewModel = item as SmartTagMenuItemViewModel;
            if (viewModel == null)
                return base.SelectTemplate(item, container);

            if (viewModel.Presenter != null && CustomPresenterDataTemplate != null)
                return CustomPresenterDataTemplate;

            return DefaultPresenterDataTemplate;
        }

        public DataTemplate CustomPresenterDataTemplate { get; set; }
        public DataTemplate DefaultPresenterDataTemplate { get; set; }
    }
}
