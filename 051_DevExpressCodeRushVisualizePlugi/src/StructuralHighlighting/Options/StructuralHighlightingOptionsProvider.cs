/*
 * Exports one options page type, StructuralHighlightingOptionsPage, through MEF so the host can
 * discover and show it.
 */
using System.ComponentModel.Composition;
using DevExpress.CodeRush.Foundation.Options;

namespace DevExpress.CodeRush.VisualizePlugins.StructuralHighlighting.Options {
    [Export(typeof(IOptionsPageTypeProvider))]
    public class StructuralHighlightingOptionsProvider : IOptionsPageTypeProvider {
        public OptionsPageType[] GetOptionPageTypes() {
            return OptionsPageType.FromTypes(typeof(StructuralHighlightingOptionsPage));
        }
    }
}
