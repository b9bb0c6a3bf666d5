/*
 * Keeps visual infos in a plain list, in insertion order and with duplicates allowed, so the base
 * class queries can run over a set built by hand.
 */
namespace DevExpress.CodeRush.DebugVisualizer.UI.Caches {
    using DevExpress.CodeRush.DebugVisualizer.Core;
    using System.Collections.Generic;

    class SimpleVisualInfoCache : VisualInfoCacheBase {
        readonly List<ElementVisualInfo> visualInfos = new List<ElementVisualInfo>();

        public override IEnumerable<ElementVisualInfo> GetVisualInfos() {
            return visualInfos;
        }

        public void Add(ElementVisualInfo info) {
            visualInfos.Add(info);
        }
    }
}
