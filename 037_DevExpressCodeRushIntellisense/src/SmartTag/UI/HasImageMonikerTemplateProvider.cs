/*
 * Supplies the image-moniker template for owners that have a moniker. A null owner, or one without
 * a moniker, gets null. Owners that do not implement IHasPresenterBrushes raise ArgumentException,
 * and the rest get the configured DataTemplate.
 */
using DevExpress.CodeRush.Foundation.SmartTag.UI;
using DevExpress.CodeRush.Wpf;
using DevExpress.Mvvm;
using DevExpress.Mvvm.UI;
using System;
using System.Windows;

namespace DevExpress.CodeRush.Intellisense.SmartTag.UI
{
    public class HasImageMonikerTemplateProvider : ServiceBase, IHasImageMonikerTemplateProvider
    {
        public DataTemplate DataTemplate { get; set; }

        public DataTemplate GetDataTemplate(IHasImageMoniker owner)
        {
            if (owner == null || !owner.HasMoniker)
                return null;
            if (owner is IHasPresenterBrushes == false)
                throw new ArgumentException("ImageMonikerOwner should implement IHasPresenterBrushes");
            return DataTemplate;
        }
    }
}
