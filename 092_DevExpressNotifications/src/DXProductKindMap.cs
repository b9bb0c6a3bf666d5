/*
 * Maps platform names read from the registry to DXProductKind flags, ORs them into a mask, and
 * converts between bit positions and single-bit codes.
 */
using System.Collections.Generic;

namespace DevExpress.Notifications {
    public class DXProductKindMap {
        /// <summary>
        /// Keys are matched exactly, case included; a later MapKind call for the same name
        /// overwrites the earlier one.
        /// </summary>
        Dictionary<string, DXProductKind> kindMap; 
        public DXProductKindMap() {
            kindMap = new Dictionary<string, DXProductKind>();
            MapKind("ASP.NET", DXProductKind.DXperienceASP);
            MapKind("Dashboard", DXProductKind.Dashboard);
            MapKind("Docs", DXProductKind.Docs);
            MapKind("eXpressAppFramework", DXProductKind.XAF);
            MapKind("SL Components", DXProductKind.DXperienceSliverlight);
            MapKind("Windows Forms", DXProductKind.DXperienceWin);
            MapKind("WPF Components", DXProductKind.DXperienceWPF);
            MapKind("XtraReportsLightSwitch", DXProductKind.LightSwitchReports);
            MapKind("XtraReportsSL", DXProductKind.XtraReportsSL);
            MapKind("XtraReportsWeb", DXProductKind.XtraReportsWeb);
            MapKind("XtraReportsWin", DXProductKind.XtraReportsWin);
            MapKind("DevExtreme", DXProductKind.DevExtreme);
        }
        void MapKind(string productString, DXProductKind kind) {
            kindMap[productString] = kind; 
        }
        public long GetProductCodeFromId(int id) {
            // C# masks a long shift count to six bits, so id 64 gives 1 and id 63 gives the sign
            // bit.
            return 1L << id;
        }
        /// <summary>
        /// Counts right shifts until the value reaches zero, which gives the position of the
        /// highest set bit: 8 goes to 4, 2, 1, 0 and yields 3. Any code of 1 or less, negative
        /// codes included, yields 0.
        /// </summary>
        public int GetIdFromProductCode(long code) {
            int id = 0;
            while((code = code >> 1) > 0)
                id++;
            return id;
        }
        public DXProductKind GetProductKind(string productString) {
            DXProductKind kind;
            if(kindMap.TryGetValue(productString, out kind))
                return kind;
            return DXProductKind.Default; 
        }
        public DXProductKind GetProductKindMask(string[] products) {
            if(products == null)
                return DXProductKind.Default;
            DXProductKind mask = DXProductKind.Default;
            foreach(string product in products) {
                DXProductKind kind = GetProductKind(product);
                // Unknown names add nothing, so {"WPF Components", "Foo"} gives Default ORed with
                // DXperienceWPF.
                if(kind != DXProductKind.Default)
                    mask |= kind;
            }
            return mask;
        }
        public bool HasProductKind(DXProductKind value, DXProductKind kind) {
            // True only when every bit of kind is also set in value.
            return (value & kind) ==  kind;
        }
    }
}
