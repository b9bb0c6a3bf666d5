/*
 * One installed full version, such as "13.1.5", with its platform names; GetProductKindMask maps
 * those names to flags through a new DXProductKindMap on each call.
 */
namespace DevExpress.Notifications {
    using System;

    public class DXInstalledProductInfo {
        public string Version { get; set; }
        public string[] Products { get; set; }
        public DXProductKind GetProductKindMask() {
            DXProductKindMap map = new DXProductKindMap();
            return map.GetProductKindMask(Products);
        }
    }
}
