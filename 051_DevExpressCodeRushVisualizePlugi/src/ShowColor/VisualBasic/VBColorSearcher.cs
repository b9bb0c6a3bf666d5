/*
 * Keeps, in a static field shared by every instance, the color providers ColorServices returns for
 * "Visual Basic", fetching them only while the cached array is null.
 */
using System.ComponentModel.Composition;


namespace DevExpress.CodeRush.VisualizePlugins.ShowColor.VisualBasic
{
    public sealed class VBColorSearcher : ColorSearcher
    {
        private static ColorProvider[] providers;

        internal override ColorProvider[] GetProviders()
        {
            if (providers == null)
                providers = ColorServices.Instance.GetProviders("Visual Basic");

            return providers;
        }
    }
}
