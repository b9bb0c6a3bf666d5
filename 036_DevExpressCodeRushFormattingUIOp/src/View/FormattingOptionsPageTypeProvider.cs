/*
 * Makes the formatting options page discoverable through MEF; the exported provider answers
 * GetOptionPageTypes with one page type, FormattingOptionsPage.
 */
using DevExpress.CodeRush.Platform;
using DevExpress.CodeRush.Foundation.Options;
using DevExpress.Xpf.Core;
using System.ComponentModel.Composition;

namespace DevExpress.CodeRush.Formatting.UI.Options.View {
    [Export(typeof(IOptionsPageTypeProvider))]
    class FormattingOptionsPageTypeProvider : IOptionsPageTypeProvider {
        public OptionsPageType[] GetOptionPageTypes() {
            return OptionsPageType.FromTypes(typeof(FormattingOptionsPage));
        }
    }
}
