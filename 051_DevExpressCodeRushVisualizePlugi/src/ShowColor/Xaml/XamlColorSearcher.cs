/*
 * Keeps, in a static field, the color providers ColorServices returns for "XAML", fetching them
 * only while the cached array is still null.
 */
using System.ComponentModel.Composition;


namespace DevExpress.CodeRush.VisualizePlugins.ShowColor.Xaml
{
    sealed class XamlColorSearcher : ColorSearcher
    {
        private static ColorProvider[] providers;

        internal override ColorProvider[] GetProviders()
        {
            if (providers == null)
                providers = ColorServices.Instance.GetProviders("XAML");

            return providers;
        }
    }
}
