/*
 * Chooses the item template for the provider list. A ProviderViewModel with HasCustomPresenter
 * gets CustomPresenterDataTemplate. Every other item, including null and non-ProviderViewModel
 * items, gets DefaultDataTemplate. A template that was never assigned comes back as null.
 */
using System.Windows;
using System.Windows.Controls;

namespace DevExpress.CodeRush.VisualStudio.PackageInstallerUI {
    public class ProviderTemplateSelector : DataTemplateSelector {
        public override DataTemplate SelectTemplate(object item, DependencyObject container) {
            var model = item as ProviderViewModel;

            if (model != null && model.HasCustomPresenter) {
                return CustomPresenterDataTemplate;
            }

            return DefaultDataTemplate;
        }

        public DataTemplate CustomPresenterDataTemplate { get; set; }
        public DataTemplate DefaultDataTemplate { get; set; }
    }
}
