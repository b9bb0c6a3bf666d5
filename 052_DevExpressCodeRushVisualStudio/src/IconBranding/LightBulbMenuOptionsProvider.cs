/*
 * Exports this provider through MEF as an IOptionsPageTypeProvider that offers exactly one page
 * type, LightBulbMenuOptionsPage.
 */
using System;
using System.ComponentModel.Composition;
using DevExpress.CodeRush.Foundation.Options;

namespace DevExpress.CodeRush.VisualStudio.IconBranding {
    [Export(typeof(IOptionsPageTypeProvider))]
    public class LightBulbMenuOptionsProvider : IOptionsPageTypeProvider {
        public OptionsPageType[] GetOptionPageTypes() {
            return OptionsPageType.FromTypes(new Type[] { typeof(LightBulbMenuOptionsPage) });
        }
    }
}
