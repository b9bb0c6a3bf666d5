namespace DevExpress.Notifications {
    using System;

    /// <summary>
    /// Installed product families as bits of a mask (DXProductKindMap); Default is no product.
    /// </summary>
    [Flags]
    public enum DXProductKind : long {
        Default = 0,
        DXperienceWin = 1L << 0,
        DXperienceASP = 1L << 1,
        DXperienceWPF = 1L << 2,
        DXperienceSliverlight = 1L << 3,
        XtraReportsWin = 1L << 4,
        XtraReportsWeb = 1L << 5,
        XtraReportsSL = 1L << 6,
        LightSwitchReports = 1L << 7,
        XAF = 1L << 8,
        Dashboard = 1L << 9,
        Docs = 1L << 10,
        DevExtreme = 1L << 11
    }
}
