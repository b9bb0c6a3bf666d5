/*
 * Installs a light selection color map over the given map. If a theming map is found in the
 * decoration chain, each of its dark maps is also wrapped in a dark selection map.
 */
using System.Windows;
using DevExpress.Xpf.CodeView.ColorMaps;
using DevExpress.Xpf.CodeView.Decoration;

namespace DevExpress.CodeRush.Intellisense.SmartTag.UI.FilterEdit {
    class SelectionColorMap : ColorFormatMapDecorator {
        public SelectionColorMap(IColorFormatMap map)
            : base(new SelectionColorLightMap(map)) {
            IThemingFormatMap themeMap = map.GetDecorated<IThemingFormatMap>(true);
            if (themeMap != null) {
                themeMap.DecorateDarkMaps(
                    (name, m) => new SelectionColorDarkMap(m));
            }
        }
    }
}
